/*
 * Entry point that asks whether to run the status check. It exits with Cancel (9) on No and with
 * MissingArgument (3) unless exactly two arguments are given; otherwise it shows MainForm modally
 * and exits with the form's ExitCode.
 */
using System;
using System.Windows.Forms;

namespace InstallVerification
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (MessageBox.Show("You can check the current status of MagicInfo Server to see if the environment is ready for update.\r\n\r\nWould you like to proceed status checking process?\r\n\r\nYes: Proceed status checking process before the update.\r\nNo: Skip and start the update.", "MagicInfo Setup", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                Environment.Exit((int)InstallVerification.StatusCheckExitCode.Cancel);
            }

            if (args.Length != 2)
            {
                Environment.Exit((int)InstallVerification.StatusCheckExitCode.MissingArgument);
            }

            MainForm form = new MainForm(args);
            // ShowDialog blocks until the form closes, so ExitCode is final when it is read below.
            form.ShowDialog();

            Environment.Exit(form.ExitCode);
        }
    }
}
