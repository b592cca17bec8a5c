/*
 * Starts a server from the "server" folder under the startup path, waits briefly, then reads two
 * INI files named in the text boxes and launches eleven processes for each, keeping them in two
 * lists. The server and both lists are shared between the two buttons. Stop kills the server,
 * waits for it to exit, then kills every listed process still running. Start always runs Stop
 * first.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

namespace PlayersRunner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Section and key names read from each INI file; players are keyed p1 to p11 under the
        /// "players" section.
        /// </summary>
        private static string GENERAL = "general";
        private static string PLAYERS = "players";
        private static string PLAYER = "p";

        private static string TEAMNAME="team";
        private static string HOSTNAME="host";
        private static string PEXECUTABLE = "pexe";
        private static string GEXECUTABLE = "gexe";
        private static string CEXECUTABLE = "cexe";

        /// <summary>
        /// Placeholders in a player's argument string, replaced with the team and host values from
        /// the general section.
        /// </summary>
        private static string TEAMATTR ="%TEAM%";
        private static string HOSTATTR ="%HOST%";

        private static string SERVERPROCESS = "rcssserver.exe";
        private static string SERVERPROCESSDIR = "server";

        private static string WORKINGDIR = "wd";

        /// <summary>
        /// Stays null until the first Start, and Stop returns early while it is null.
        /// </summary>
        private Process pcsServer = null;

        private List<Process> players = new List<Process>();
        private List<Process> opponents = new List<Process>();
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For example, nr 3 gives "p3".
        /// </summary>
        private string GetPlayerName(int nr)
        {
            return PLAYER + nr.ToString();
        }

        /// <summary>
        /// For example, "-t %TEAM% -h %HOST%" with team "A" and host "localhost" becomes "-t A -h
        /// localhost".
        /// </summary>
        private string GetAttributes(string attr, string team, string host)
        {
            return (attr.Replace(TEAMATTR, team).Replace(HOSTATTR,host));
        }

        private void LoadConfig(string filename, List<Process> list)
        {            
            // Only the list entries are dropped here; the processes themselves are not killed by
            // this method.
            if (list != null)
                list.Clear();

            IniFile ini = new IniFile(filename);

            string teamname = ini.IniReadValue(GENERAL, TEAMNAME);
            string hostname = ini.IniReadValue(GENERAL, HOSTNAME);

            string pexe = ini.IniReadValue(GENERAL, PEXECUTABLE);
            string gexe = ini.IniReadValue(GENERAL, GEXECUTABLE);
            string cexe = ini.IniReadValue(GENERAL, CEXECUTABLE);

            string workingdir =  ini.IniReadValue(GENERAL,WORKINGDIR);

            // Players 1 to 10 run pexe and player 11 runs gexe, each with its own argument line,
            // all in the configured working directory. Launches are 50 ms apart.
            for (int i = 1; i <= 11; i++) {
                string attr = GetAttributes(ini.IniReadValue(PLAYERS, GetPlayerName(i)), teamname, hostname);
                Process process = null;
                switch (i)
                {
                    case 11:
                        process = CreateProcess(gexe, attr, workingdir);
                        break;
                    case 12:
                        process = CreateProcess(cexe, attr, workingdir);
                        break;
                    default:
                        process = CreateProcess(pexe, attr, workingdir);
                        break;
                }
                list.Add(process);
                Thread.Sleep(50);
            }
        }

        private Process CreateProcess(string filename, string args)
        {
            return CreateProcess(filename, args,Application.StartupPath);
        }

        /// <summary>
        /// If filename exists as given, the working directory is dir, or the file's parent folder
        /// when dir is empty. Otherwise the file is looked up as dir\filename.
        /// </summary>
        private Process CreateProcess(string filename, string args,string dir)
        {
            ProcessStartInfo p = new ProcessStartInfo();

            p.CreateNoWindow = true;
            p.ErrorDialog = true;

            if (File.Exists(filename))
            {
                if (!string.IsNullOrEmpty(dir))
                    p.WorkingDirectory = dir;
                else
                    p.WorkingDirectory = Directory.GetParent(filename).FullName;

                p.FileName = filename;
            }
            else if (File.Exists(dir + "\\" + filename))
            {
                if (!string.IsNullOrEmpty(dir))
                    p.WorkingDirectory = dir;
                else
                    p.WorkingDirectory = dir;

                p.FileName = dir + "\\" + filename;
            }
            p.Arguments = args;
            p.RedirectStandardOutput = false;
            p.RedirectStandardInput = false;
            p.WindowStyle = ProcessWindowStyle.Hidden;

            Process child = Process.Start(p);
            // Lets the process raise its Exited event.
            child.EnableRaisingEvents = true;

            return child;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // What an earlier Start ran is stopped first, so none of it runs on untracked.
            btnStop_Click(sender, e);
            pcsServer =  CreateProcess(SERVERPROCESS, "", Application.StartupPath + "\\" + SERVERPROCESSDIR);

            // Player launches begin 300 ms after the server starts. The UI thread is blocked for
            // this time.
            Thread.Sleep(300);

            LoadConfig(txbTeammates.Text, players);
            LoadConfig(txbOpponents.Text, opponents);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            if (pcsServer == null)
                return;

            if (!pcsServer.HasExited)
                pcsServer.Kill();
            // Blocks the form until the server has exited, then kills every player.
            pcsServer.WaitForExit();
            // Both lists are walked in turn: teammates first, then opponents. Processes that have
            // already ended are skipped.
            foreach (List<Process> list in new List<Process>[] { players, opponents })
                foreach (Process p in list)
                    if (!p.HasExited)
                        p.Kill();
        }
    }
}
