/*
 * Runs the checks on a BackgroundWorker and then shows their outcome. Shown starts the worker, and
 * DoWork reads the JSON path and version from args, runs Vertification, and stores ExitCode plus
 * the fail and info lists; RunWorkerCompleted then enables Next, and sets ExitCode to NoJson when
 * the check list could not be read. The first Next click swaps the log box for the result box and
 * fills it from those lists, and a second click closes the form.
 * The form also implements ILog, so everything written through Utils.WriteLine during the run
 * appears in textBoxLog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace InstallVerification
{
	public partial class MainForm : Form , ILog
	{
        private BackgroundWorker worker;
        private string[] args;
        /// <summary>
        /// Set at the end of DoWork and read only after completion, by buttonNext_Click; failList
        /// stays empty when the check list could not be read.
        /// </summary>
        string[] failList = new string[0];
        string[] infoList;
        /// <summary>
        /// bCancel marks a close started by the Cancel button, and bContinue marks a close started
        /// by Next after the result is shown; MainForm_FormClosing asks for confirmation unless
        /// bContinue is set.
        /// </summary>
        private bool bCancel = false;
        private bool bContinue = false;
        /// <summary>
        /// Value the process exits with: DoWork sets it from the run result, RunWorkerCompleted sets
        /// it to NoJson if the check list could not be read, and it becomes Cancel if the user
        /// confirms closing.
        /// </summary>
        public int ExitCode { get; set; }

		public MainForm(string[] args)
		{
			InitializeComponent();

            this.args = args;

			// Create a background worker thread that ReportsProgress &
			// SupportsCancellation
			// Hook up the appropriate events.
			worker = new BackgroundWorker();

			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;

			worker.DoWork += new DoWorkEventHandler(worker_DoWork);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // Next stays disabled and the result controls stay hidden until the worker finishes,
            // so the result view can't be opened on incomplete lists.
            buttonNext.Enabled = false;

            label1.Visible = false;
            textBoxResult.Visible = false;
        }

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
            // From here on, Utils.WriteLine output also goes into textBoxLog, besides the console
            // and verification.txt.
            Utils.SetLog(this);

            Utils.WriteLine("Install Verification Start");
            Utils.WriteLine("args count = " + args.Length);

            foreach (string s in args)
            {
                Utils.WriteLine(s);
            }

            // Program exits before creating the form unless exactly two arguments are given: the
            // JSON check-list path, then the target version.
            String jsonFile = "";
            string version = "";
            //Get JSON File

            if (args.Length == 2)
            {
                jsonFile = args[0];
                version = args[1];
            }
            else
            {
                ExitCode = (int)StatusCheckExitCode.MissingArgument;
            }

            // Exceptions from reading the file or constructing Vertification fall outside the try
            // below; BackgroundWorker hands them to RunWorkerCompleted as e.Error.
            string jsonContents = File.ReadAllText(jsonFile);
            Vertification vertification = new Vertification(jsonContents,version);

            try
            {
                vertification.Run();

                Utils.WriteLine("=================================================================");
                Utils.WriteLine(" Total Result");
                Utils.WriteLine("=================================================================");
                Utils.WriteLine("[{0}]", vertification.TotalResult ? "PASS" : "FAIL");
                Utils.WriteLine();

                // TotalResult false means at least one check failed, giving HaveFailItem (1); true
                // gives Success (0), which buttonNext_Click tests to choose the pass view.
                if (vertification.TotalResult)
                {
                    ExitCode = (int)StatusCheckExitCode.Success;
                }
                else
                {
                    ExitCode = (int)StatusCheckExitCode.HaveFailItem;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLine(ex.Message);
                Utils.WriteLine();
                Utils.WriteLine("=================================================================");
                Utils.WriteLine(" Total Result");
                Utils.WriteLine("=================================================================");
                Utils.WriteLine("[FAIL]");
                Utils.WriteLine();

                // Any exception from Run is logged and reported as StatusCheckExitCode.Exception,
                // and the lists below are still collected so that partial results can be shown.
                ExitCode = (int)StatusCheckExitCode.Exception;
            }


            // Read after the try/catch so the lists are collected whether Run completed or threw.
            failList = vertification.FailList;
            infoList = vertification.InfoList;

        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only for exceptions escaping DoWork, when the check list could not be
            // read; it is logged and reported as NoJson.
            if (e.Error != null)
            {
                Utils.WriteLine(e.Error.Message);
                ExitCode = (int)StatusCheckExitCode.NoJson;
            }

            buttonNext.Enabled = true;
            buttonCancel.Enabled = false;

            MessageBox.Show("Test Complete.\r\nPlease press Next button.", "MagicInfo Setup", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// ILog implementation used by Utils; each overload appends to textBoxLog and ends the
        /// entry with CRLF. Calls from the worker thread are passed to the form's thread, which
        /// owns textBoxLog.
        /// </summary>
        public void WriteLine()
        {
            WriteLine("");
        }

        public void WriteLine(string str)
        {
            if (textBoxLog.InvokeRequired)
            {
                textBoxLog.Invoke(new Action<string>(WriteLine), str);
                return;
            }
            textBoxLog.AppendText(str + "\r\n");
        }

        /// <summary>
        /// string.Format throws FormatException if the braces in text don't match args.
        /// </summary>
        public void WriteLine(string text, params object[] args)
        {
            WriteLine(string.Format(text, args));
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Starting the worker on Shown rather than in the constructor lets the window appear
            // before the checks begin.
            worker.RunWorkerAsync();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close asks for confirmation except the one from Next's Close/Continue click,
            // since the Cancel button sets bCancel and the title-bar close leaves bContinue false.
            // Yes sets ExitCode to Cancel (9) and lets the form close, while No resets bCancel and
            // cancels the close.
            if (bCancel || !bContinue)
            {
                if (MessageBox.Show(this, "Would you like to cancel?", "MagicInfo Setup", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ExitCode = (int)StatusCheckExitCode.Cancel;
                }
                else
                {
                    bCancel = false;
                    e.Cancel = true;
                }
            }
        }

        private void PrintHWInformation()
        {
            //Print H/W Information
            try
            {
                string name = "";

                // Win32_Processor supplies the CPU name and Win32_PhysicalMemory supplies the
                // module sizes; the using blocks dispose the searchers.
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_Processor"))
                using (ManagementObjectSearcher mos2 = new ManagementObjectSearcher("select * from Win32_PhysicalMemory"))
                {
                    foreach (ManagementObject mo in mos.Get())
                    {
                        // Overwritten on each row, so with several processors the last one's name
                        // is shown.
                        name = mo["Name"].ToString();
                    }

                    ulong Total_Physical_Memory = 0;

                    foreach (ManagementObject module in mos2.Get())
                    {
                        // Capacity is given in bytes per module; for example, two 8 GiB modules
                        // sum to 17179869184, which the integer division below turns into 16384
                        // MB.
                        Total_Physical_Memory += Convert.ToUInt64(module.Properties["Capacity"].Value);
                    }

                    string memory = (Total_Physical_Memory / 1024 / 1024).ToString();

                    // point marks where the heading starts, so selecting the heading's length from
                    // there colours and bolds only the heading.
                    int point = textBoxResult.Text.Length;
                    textBoxResult.AppendText("[H/W Information]\r\n");
                    textBoxResult.Select(point, "[H/W Information]".Length);
                    textBoxResult.SelectionColor = Color.Blue;
                    textBoxResult.SelectionFont = new Font(textBoxResult.SelectionFont.FontFamily,
                                            textBoxResult.SelectionFont.Size, FontStyle.Bold);
                    textBoxResult.AppendText("CPU : " + name + "\r\n");
                    textBoxResult.AppendText("RAM : " + memory + "MB\r\n");
                    
                    DriveInfo[] allDrives = DriveInfo.GetDrives();

                    foreach (DriveInfo d in allDrives)
                    {
                        // Drives that are not ready, such as empty optical drives, are skipped
                        // because reading their space would throw.
                        if (d.IsReady)
                        {
                            // Bytes are divided by 1024 three times to get GiB shown with two
                            // decimals; for example, 53687091200 bytes prints 50.00GB.
                            textBoxResult.AppendText(string.Format("HDD ({0}) : {1:f2}GB available.\r\n",d.Name,d.AvailableFreeSpace/1024d/1024d/1024d));
                        }
                    }
                }
            }
            catch
            {
            }
            // Runs even when a query failed, because the catch above swallows every error, so the
            // section always ends with a blank line.
            textBoxResult.AppendText("\r\n");
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // The button's text holds the state: after the first click it reads Continue (pass) or
            // Close (fail), and the next click closes the form with bContinue set, so no
            // confirmation is asked.
            if (buttonNext.Text.Equals("Close") || buttonNext.Text.Equals("Continue"))
            {
                bContinue = true;
                Close();
                return;
            }

            textBoxLog.Visible = false;
            textBoxResult.Visible = true;

            label1.Visible = true;

            // Every code but Success, including an exception or a missing argument, gets the fail
            // view.
            if (ExitCode == (int)StatusCheckExitCode.Success)
            {
                buttonNext.Text = "Continue";
                // Cancel is re-enabled only on pass, so the user can still stop before continuing.
                buttonCancel.Enabled = true;
                label1.ForeColor = Color.Blue;
                label1.Text = "Status Checking Process Pass.\r\nWill continue to update MagicInfo Server. ";

                textBoxResult.AppendText("No issue found.\r\n\r\n");

                PrintHWInformation();

                int point = textBoxResult.Text.Length;
                textBoxResult.AppendText("[MagicInfo Information]\r\n");
                textBoxResult.Select(point, "[MagicInfo Information]".Length);
                textBoxResult.SelectionColor = Color.Blue;
                textBoxResult.SelectionFont = new Font(textBoxResult.SelectionFont.FontFamily,
                                        textBoxResult.SelectionFont.Size, FontStyle.Bold);
                foreach (string s in infoList)
                {
                    textBoxResult.AppendText(s + "\r\n");
                }
            }
            else
            {
                buttonNext.Text = "Close";
                label1.ForeColor = Color.Red;
                label1.Text = "Status Checking Process shows fail item(s).\r\nThese are mendatory issues which can cause update failure.\r\nPlease take action as guide then restart the update. ";

                PrintHWInformation();

                // Each entry is expected in FailItem.ToString form: a [FAIL] heading line, a <To
                // Do> line, then the guidance.
                foreach (string s in failList)
                {
                    Console.WriteLine(s);
                    int point = textBoxResult.Text.Length;
                    textBoxResult.AppendText(s);

                    if (s.Contains("[FAIL]"))
                    {
                        // The red span runs from [FAIL] for as many characters as precede the
                        // entry's first CRLF, or the whole entry if it has none. With [FAIL] at
                        // position 0, as FailItem.ToString produces, "[FAIL] Disk : low\r\n<To
                        // Do>\r\n..." colours the 17 characters of its first line.
                        int start = s.IndexOf("[FAIL]") + point;
                        int length = s.IndexOf("\r\n");

                        if (length < 0) length = s.Length;

                        textBoxResult.Select(start, length);
                        textBoxResult.SelectionColor = Color.Red;
                        textBoxResult.SelectionFont = new Font(textBoxResult.SelectionFont.FontFamily,
                                            textBoxResult.SelectionFont.Size, FontStyle.Bold);
                    }

                    if (s.Contains("<To Do>"))
                    {
                        // Searched in the box text from point, so an earlier entry's <To Do> isn't
                        // matched again.
                        int start = textBoxResult.Text.IndexOf("<To Do>", point);

                        int length = "<To Do>".Length;

                        textBoxResult.Select(start, length);
                        textBoxResult.SelectionColor = Color.Blue;
                        textBoxResult.SelectionFont = new Font(textBoxResult.SelectionFont.FontFamily,
                                            textBoxResult.SelectionFont.Size, FontStyle.Bold);
                    }

                    textBoxResult.AppendText("\r\n\r\n");
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which asks the user to confirm.
            bCancel = true;
            Close();
        }
	}
}
