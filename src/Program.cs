/*
 * Runs the runner window's message loop until that window closes.
 */
using System;
using System.Windows.Forms;

namespace PlayersRunner
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormMain());
        }
    }
}
