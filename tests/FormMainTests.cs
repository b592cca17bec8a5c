/*
 * Checks the runner window end to end: each test clicks its private Start and Stop buttons, reads
 * its server field and player lists through reflection, and asserts on the real processes they
 * hold. A timer answers the message boxes that open while a click blocks. xUnit builds a new
 * instance per test, so each test gets its own shown window, and Dispose kills every process of
 * the four names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PlayersRunner.Tests
{
    /// <summary>
    /// Drives the "Runner" window as the program opens it, with the stand-ins that stubs/build.sh
    /// puts beside the test program: server\rcssserver.exe and team/player, goalie and coach.
    /// Runs in the test program's folder, where the boxes' data\team.ini and data\oppo.ini are.
    /// </summary>
    public class FormMainTests : IDisposable
    {
        private FormMain form = new FormMain();

        public FormMainTests()
        {
            // Showing the window makes its buttons visible, which PerformClick needs before it
            // raises Click.
            form.Show();
        }

        public void Dispose()
        {
            // Kills by name, not just what the lists hold, so a server from RunOldServer or the
            // earlier window ends too; later tests expect one rcssserver or none.
            foreach (Process p in new[] { "rcssserver", "player", "goalie", "coach" }.SelectMany(Process.GetProcessesByName))
                if (!p.HasExited)
                    p.Kill();
            form.Dispose();
        }

        private T Field<T>(string name, Form owner = null)
        {
            owner = owner ?? form;
            // GetField gives null for an unknown name, so a wrong name fails here with
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private string[] Started(string list)
        {
            // Turns each process into "FileName Arguments" as set at launch, the shape the Start
            // test's expected strings use.
            return Field<List<Process>>(list).Select(p => p.StartInfo.FileName + " " + p.StartInfo.Arguments).ToArray();
        }

        private IEnumerable<Process> Tracked()
        {
            return Field<List<Process>>("players").Concat(Field<List<Process>>("opponents"));
        }

        private static string WriteIni(string general, string players)
        {
            string path = Path.GetTempFileName();
            // The given general lines follow host=localhost, and the given players lines follow
            // the empty p3, ahead of the p lines appended next.
            File.WriteAllText(path, "[general]\nhost=localhost\n" + general + "\n[players]\np3=\n" + players);
            // Appends p1 to p11 but p3; for i=11 that is "p11=-t %TEAM% -h %HOST% -n 11", which
            // the Start test expects as the goalie.
            for (int i = 1; i <= 11; i++)
                if (i != 3)
                    File.AppendAllText(path, "p" + i + "=-t %TEAM% -h %HOST% -n " + i + "\n");
            return path;
        }

        /// <summary>
        /// Clicks the button named text of the message box that the next call opens.
        /// </summary>
        private static void Answer(string text)
        {
            // A Windows Forms timer ticks on the UI thread, and the modal message box keeps
            // pumping messages there, so the tick runs while the box blocks the click that opened
            // it.
            Timer timer = new Timer();
            // Polls every 100 ms until a button with that text shows up; until then the timer
            // keeps running.
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Every open form is searched, and ampersands are stripped because a button's text
                // may hold one to mark its access key.
                foreach (Form box in Application.OpenForms)
                    foreach (Control c in box.Controls)
                        if (c is Button && c.Text.Replace("&", "") == text)
                        {
                            // Stopping first keeps the timer from clicking a later box.
                            timer.Stop();
                            ((Button)c).PerformClick();
                            return;
                        }
            };
            timer.Start();
        }

        private void Click(string button)
        {
            Field<Button>(button).PerformClick();
        }

        private static Process RunOldServer()
        {
            // Started outside the window so Start finds a server it did not launch; the pause
            // gives the process time to get going.
            Process old = Process.Start(Path.Combine(Application.StartupPath, "server/rcssserver.exe"));
            System.Threading.Thread.Sleep(300);
            return old;
        }

        [Fact]
        public void StartRunsServerThenEachTeamAsItsIniFileSays()
        {
            string team = Path.Combine(Application.StartupPath, "team");
            Field<TextBox>("txbTeammates").Text = WriteIni("team=Home\npexe=" + team + "/player\ngexe=" + team + "/goalie\ncexe=" + team + "/coach\ngoalie_first=1", "");
            // The opponents give bare program names with wd as their folder and add p12, while the
            // teammates give full paths and goalie_first=1.
            Field<TextBox>("txbOpponents").Text = WriteIni("team=Guests\npexe=player\ngexe=goalie\ncexe=coach\nwd=" + team, "p12=-c %TEAM%\n");

            Click("btnStart");

            Process server = Field<Process>("pcsServer");
            Assert.False(server.HasExited);
            // Only one rcssserver may run, and it must be the one the window holds.
            Assert.Equal(server.Id, Assert.Single(Process.GetProcessesByName("rcssserver")).Id);
            int[] field = { 1, 2, 4, 5, 6, 7, 8, 9, 10 };
            // Teammates: the goalie from p11 comes first, then p1 to p10 without the empty p3,
            // paths as written.
            Assert.Equal(new[] { team + "/goalie -t Home -h localhost -n 11" }
                .Concat(field.Select(i => team + "/player -t Home -h localhost -n " + i)), Started("players"));
            // Opponents: names are joined to wd with a backslash, players first, then the goalie
            // and the coach with p12's arguments.
            Assert.Equal(field.Select(i => team + "\\player -t Guests -h localhost -n " + i)
                .Concat(new[] { team + "\\goalie -t Guests -h localhost -n 11", team + "\\coach -c Guests" }), Started("opponents"));
            Assert.All(Tracked(), p => Assert.False(p.HasExited));
        }

        [Fact]
        public void StartAskedToTerminateARunningServerRunsANewOne()
        {
            Process old = RunOldServer();

            // Set before the click, since the question box blocks until answered.
            Answer("Yes");
            Click("btnStart");

            Assert.True(old.WaitForExit(5000));
            Assert.False(Field<Process>("pcsServer").HasExited);
            // 24 is the count the boxes' data\team.ini and data\oppo.ini give for both teams.
            Assert.Equal(24, Tracked().Count());
        }

        [Fact]
        public void StartToldToKeepARunningServerKeepsItAndStopKillsIt()
        {
            Process old = RunOldServer();

            Answer("No");
            Click("btnStart");

            Assert.False(old.HasExited);
            // Keeping the old server leaves the window without one of its own, yet it still starts
            // the teams.
            Assert.Null(Field<Process>("pcsServer"));
            Assert.Equal(24, Tracked().Count());
            Click("btnStop");
            // Stop also ends the server it never started.
            Assert.True(old.HasExited);
        }

        [Fact]
        public void StopKillsServerThenEveryPlayerOfTheShippedTeamsAndDoesNoHarmBeforeStart()
        {
            // Stop before any Start must not throw.
            Click("btnStop");
            Click("btnStart");
            Process server = Field<Process>("pcsServer");

            Click("btnStop");

            Assert.True(server.HasExited);
            Assert.Empty(Process.GetProcessesByName("rcssserver"));
            // The lists keep their processes after Stop, so each can be checked for exit.
            Assert.Equal(24, Tracked().Count());
            Assert.All(Tracked(), p => Assert.True(p.HasExited));
        }

        [Fact]
        public void EarlierWindowStopsTheServerAndPlayersOfEachStartOnceOrTwice()
        {
            // Form1 has the same private field names, read here by passing it as owner.
            using (Form1 earlier = new Form1())
            {
                earlier.Show();
                List<Process> started = new List<Process>();
                for (int round = 0; round < 2; round++)
                {
                    Field<Button>("btnStart", earlier).PerformClick();
                    started.Add(Field<Process>("pcsServer", earlier));
                    started.AddRange(Field<List<Process>>("players", earlier).Concat(Field<List<Process>>("opponents", earlier)));
                }

                // Two Starts still leave just one server running.
                Assert.Single(Process.GetProcessesByName("rcssserver"));
                Field<Button>("btnStop", earlier).PerformClick();
                Field<Button>("btnStop", earlier).PerformClick();

                // 46 is two rounds of 23: each round adds the server and 22 players.
                Assert.Equal(46, started.Count);
                Assert.All(started, p => Assert.True(p.WaitForExit(5000)));
            }
        }

        [Fact]
        public void ClosingAsksAndStopsEverythingOnlyOnYes()
        {
            bool cancel = false;
            // Records e.Cancel on every close attempt, so the test sees whether the answer kept
            // the window open.
            form.FormClosing += (sender, e) => cancel = e.Cancel;
            Click("btnStart");
            Process server = Field<Process>("pcsServer");

            Answer("No");
            form.Close();

            Assert.True(cancel);
            Assert.True(form.Visible);
            Assert.False(server.HasExited);
            Assert.All(Tracked(), p => Assert.False(p.HasExited));

            // On Yes the close goes through and the server and every player end.
            Answer("Yes");
            form.Close();

            Assert.False(cancel);
            Assert.True(server.HasExited);
            Assert.All(Tracked(), p => Assert.True(p.HasExited));
        }
    }
}
