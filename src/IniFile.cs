using System;
using System.IO;

namespace PlayersRunner
{
    /// <summary>
    /// Reads an INI file: [section] headers and key=value lines, names matched without regard
    /// to case. A missing file, section or key gives "". A relative path is taken from the
    /// current folder.
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string INIPath)
        {
            path = Path.GetFullPath(INIPath);
        }

        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
                return "";
            string section = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                    section = text.Substring(1, text.Length - 2).Trim();
                else if (String.Equals(section, Section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = text.IndexOf('=');
                    if (eq > 0 && String.Equals(text.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                        return text.Substring(eq + 1).Trim();
                }
            }
            return "";
        }
    }
}
