/*
 * Starts a server process and two teams of player processes from a small window, and kills them
 * again. Start looks for a running server by process name, offers to replace it, then reads the
 * two ini files named in the text boxes. Each file's general section supplies team, host,
 * executables, working directory and goalie_first, and its players section supplies one argument
 * template per slot. Every process started is kept in a field or list, so Stop or closing the
 * window can kill the server first, pause, and then kill each listed player.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PlayersRunner
{
    public class FormMain : Form
    {
        /// <summary>
        /// GENERAL and PLAYERS name ini sections, the strings from PLAYER to GOALIE_FIRST (except
        /// TEAMATTR and HOSTATTR) are keys, and TEAMATTR and HOSTATTR are placeholders replaced in
        /// player arguments.
        /// </summary>
        private static string GENERAL = "general";
        private static string PLAYERS = "players";
        private static string PLAYER = "p";
        private static string TEAMNAME = "team";
        private static string HOSTNAME = "host";
        private static string PEXECUTABLE = "pexe";
        private static string GEXECUTABLE = "gexe";
        private static string CEXECUTABLE = "cexe";
        private static string TEAMATTR = "%TEAM%";
        private static string HOSTATTR = "%HOST%";
        /// <summary>
        /// Used both as the file started from the server subfolder and, without its extension, as
        /// the process name searched for.
        /// </summary>
        private static string SERVERPROCESS = "rcssserver.exe";
        private static string SERVERPROCESSDIR = "server";
        private static string WORKINGDIR = "wd";
        private static string GOALIE_FIRST = "goalie_first";

        private IContainer components;
        private Button btnStart;
        private TextBox txbTeammates;
        private TextBox txbOpponents;
        private Button btnStop;
        /// <summary>
        /// Server started by this form; Kill sets it back to null.
        /// </summary>
        private Process pcsServer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            this.btnStart = new Button();
            this.txbTeammates = new TextBox();
            this.txbOpponents = new TextBox();
            this.btnStop = new Button();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Location = new Point(12, 12);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // txbTeammates
            // 
            this.txbTeammates.Location = new Point(13, 42);
            this.txbTeammates.Name = "txbTeammates";
            this.txbTeammates.Size = new Size(100, 20);
            this.txbTeammates.TabIndex = 1;
            this.txbTeammates.Text = "data\\team.ini";
            // 
            // txbOpponents
            // 
            this.txbOpponents.Location = new Point(13, 69);
            this.txbOpponents.Name = "txbOpponents";
            this.txbOpponents.Size = new Size(100, 20);
            this.txbOpponents.TabIndex = 2;
            this.txbOpponents.Text = "data\\oppo.ini";
            // 
            // btnStop
            // 
            this.btnStop.Location = new Point(94, 11);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(75, 23);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(181, 98);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.txbOpponents);
            this.Controls.Add(this.txbTeammates);
            this.Controls.Add(this.btnStart);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.Text = "Runner";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Player processes of each team, refilled by LoadConfig and emptied of live processes by
        /// KillConfig.
        /// </summary>
        private List<Process> players = new List<Process>();
        private List<Process> opponents = new List<Process>();

        /// <summary>
        /// For example, slot 7 gives the key "p7".
        /// </summary>
        private string GetPlayerName(int nr)
        {
            return PLAYER + nr.ToString();
        }

        /// <summary>
        /// For example, "-t %TEAM% -h %HOST%" with team "A" and host "local" becomes "-t A -h
        /// local".
        /// </summary>
        private string GetAttributes(string attr, string team, string host)
        {
            return attr.Replace(TEAMATTR, team).Replace(HOSTATTR, host);
        }

        private void AddPlayer(int nr, string team, string host, string exe, IniFile file, string wd, List<Process> list)
        {
            string attr = GetAttributes(file.IniReadValue(PLAYERS, GetPlayerName(nr)), team, host);
            // An empty result skips the slot, so a file may define fewer than twelve players.
            if (!String.IsNullOrEmpty(attr))
            {
                Process proc = CreateProcess(exe, attr, wd);
                list.Add(proc);
                // Let other applications set up their hooks:
                System.Threading.Thread.Sleep(50);
            }
        }

        private void LoadConfig(string filename, List<Process> list)
        {
            // Processes started by an earlier Start are killed before the list is refilled.
            if (list != null)
            {
                KillConfig(list);
                list.Clear();
            }
            IniFile file = new IniFile(filename);
            string team = file.IniReadValue(GENERAL, TEAMNAME);
            string host = file.IniReadValue(GENERAL, HOSTNAME);
            string pexe = file.IniReadValue(GENERAL, PEXECUTABLE);
            string gexe = file.IniReadValue(GENERAL, GEXECUTABLE);
            string cexe = file.IniReadValue(GENERAL, CEXECUTABLE);
            string wd = file.IniReadValue(GENERAL, WORKINGDIR);
            // Only the value "1" after trimming counts, so " 1 " enables it but "true" does not.
            bool goalie_first = (file.IniReadValue(GENERAL, GOALIE_FIRST).Trim().Equals("1"));
            if (goalie_first)
            {
                // Slot 11 is started ahead of the others with the gexe executable.
                AddPlayer(11, team, host, gexe, file, wd, list);
                // Give enough time to handshake the server:
                System.Threading.Thread.Sleep(300);
            }
            // Slots 1 to 10 use pexe, slot 11 uses gexe unless already started above, and slot 12
            // uses cexe, each one 50 ms after the last.
            for (int i = 1; i <= 12; i++)
            {
                switch (i)
                {
                    case 11:
                        if (goalie_first)
                            break;
                        AddPlayer(i, team, host, gexe, file, wd, list);
                        break;
                    case 12:
                        AddPlayer(i, team, host, cexe, file, wd, list);
                        break;
                    default:
                        AddPlayer(i, team, host, pexe, file, wd, list);
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves filename against the application's startup folder.
        /// </summary>
        private Process CreateProcess(string filename, string args)
        {
            return CreateProcess(filename, args, Application.StartupPath);
        }

        /// <summary>
        /// Start new process.
        /// </summary>
        /// <param name="filename">Process path.</param>
        /// <param name="args">Process arguments.</param>
        /// <param name="dir">Working directory.</param>
        private Process CreateProcess(string filename, string args, string dir)
        {
            ProcessStartInfo PSI = new ProcessStartInfo();
            PSI.CreateNoWindow = true;
            PSI.ErrorDialog = true;
            // A filename found as given runs in dir, or in its own folder when dir is empty;
            // otherwise the file is looked for as dir\filename and runs in dir.
            if (File.Exists(filename))
            {
                if (!String.IsNullOrEmpty(dir))
                    PSI.WorkingDirectory = dir;
                else
                    PSI.WorkingDirectory = System.IO.Directory.GetParent(filename).FullName;
                PSI.FileName = filename;
            }
            else if (File.Exists(dir + "\\" + filename))
            {
                if (!String.IsNullOrEmpty(dir))
                    PSI.WorkingDirectory = dir;
                else
                    PSI.WorkingDirectory = dir;
                PSI.FileName = dir + "\\" + filename;
            }
            PSI.Arguments = args;
            PSI.RedirectStandardOutput = false;
            PSI.RedirectStandardInput = false;
            PSI.WindowStyle = ProcessWindowStyle.Hidden;
            Process process = Process.Start(PSI);
            process.EnableRaisingEvents = true;
            return process;
        }

        private void Kill()
        {
            // When this form started no server, any running process with the server's name is
            // killed instead.
            Process p = this.pcsServer;
            if (p == null) 
                p = ServerProcess();
            if (p != null)
            {
                if (!p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
                this.pcsServer = null;
            }
            // Players are killed only after a three-second pause following the server.
            System.Threading.Thread.Sleep(3000);
            KillConfig(players);
            KillConfig(opponents);
        }

        /// <summary>
        /// Processes that have already exited are skipped, and each kill waits until the process
        /// ends; the list itself is not cleared here.
        /// </summary>
        private void KillConfig(List<Process> list)
        {
            foreach (Process p in list)
            {
                if (!p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
            }
        }

        private Process ServerProcess()
        {
            // With several matches, only the first is returned.
            Process[] ps = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(SERVERPROCESS));
            if (ps.Length > 0)
                return ps[0];
            else
                return null;
        }

        private bool IsServerRunning()
        {
            return ServerProcess() != null;
        }

        private void RunServer()
        {
            // The server runs from the server folder under the startup folder, with a 300 ms pause
            // before anything else starts.
            pcsServer = CreateProcess(SERVERPROCESS, "", Application.StartupPath + "\\" + SERVERPROCESSDIR);
            System.Threading.Thread.Sleep(300);
        }

        /// <summary>
        /// If the user declines to terminate an existing server, that server is kept and the teams
        /// are started against it.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            if (!IsServerRunning())
                RunServer();
            else if (MessageBox.Show("Server is already running!\nTerminate?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The new server starts once the old one has exited. If the user answers No, the
                // running server is kept and the teams still start.
                Process old = ServerProcess();
                old.Kill();
                old.WaitForExit();
                RunServer();
            }
            // Teammates start before opponents, and each LoadConfig first kills whatever its list
            // still holds from an earlier Start.
            LoadConfig(txbTeammates.Text, this.players);
            LoadConfig(txbOpponents.Text, this.opponents);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Kill();
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Yes kills the server and all players before the window closes; No cancels the close.
            if (MessageBox.Show("Really terminate game?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Kill();
            else
                e.Cancel = true;
        }
    }
}
