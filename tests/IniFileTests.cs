/*
 * Writes a temp INI with mixed CRLF and LF line ends and checks trimmed values, section and key
 * matching in any case, a key read from its own section when repeated elsewhere, and "" for an
 * empty value, a missing key or section, or a deleted file.
 */
using System.IO;
using Xunit;

namespace PlayersRunner.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void ReadsValuesBySectionAndKeyAndGivesEmptyWhenMissing()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "[general]\r\nteam = Home \r\n\r\n[Players]\nP1=-t %TEAM%\np2=\nteam=Other\n");
            IniFile file = new IniFile(path);

            Assert.Equal("Home", file.IniReadValue("general", "team"));
            Assert.Equal("-t %TEAM%", file.IniReadValue("players", "p1"));
            Assert.Equal("Other", file.IniReadValue("PLAYERS", "TEAM"));
            Assert.Equal("", file.IniReadValue("players", "p2"));
            Assert.Equal("", file.IniReadValue("players", "p3"));
            Assert.Equal("", file.IniReadValue("coach", "team"));
            File.Delete(path);
            Assert.Equal("", new IniFile(path).IniReadValue("general", "team"));
        }
    }
}
