/*
 * UI tests that open MainForm modally with a check list path and drive it from a WinForms timer
 * that runs on the form's own UI thread. Show reaches the form's private controls by reflection.
 * It lets the timer close message boxes and press Next twice, then returns the exit code, heading,
 * button text and result text. The overload taking a CheckRun first writes the JSON into that
 * run's folder. Each test then checks the text, colours and exit code for a failing, a passing and
 * an unreadable check list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using Xunit;

namespace InstallVerification.Tests
{
    /// <summary>
    /// Shows MainForm as Program does, under the X display the test command starts; a timer closes
    /// each message box, presses Next once the run has ended, records the result view, and presses
    /// the button again, which closes the form.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// Filled partly before the dialog opens and partly after it closes; Error keeps the first
        /// exception seen from the UI thread or the timer.
        /// </summary>
        private class Outcome
        {
            public int ExitCode;
            public Exception Error;
            public Label Heading;
            public RichTextBox Result;
            public string Button;

            public string Text
            {
                // Turns \r\n into \n so that patterns and expected strings need only \n.
                get { return Result.Text.Replace("\r\n", "\n"); }
            }
        }

        private static T Control<T>(MainForm form, string name)
        {
            // GetField finds private instance fields by exact name; a name MainForm lacks makes
            // GetField return null, and this line then throws a NullReferenceException.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static Outcome Show(string jsonPath)
        {
            // The array mirrors the command line: the check list path, then the version.
            MainForm form = new MainForm(new[] { jsonPath, "1.0" });
            Button next = Control<Button>(form, "buttonNext");
            Outcome outcome = new Outcome { Heading = Control<Label>(form, "label1"), Result = Control<RichTextBox>(form, "textBoxResult") };
            // With a handler attached to Application.ThreadException, unhandled UI-thread
            // exceptions are recorded instead of raising the default error dialog.
            ThreadExceptionEventHandler onError = (sender, e) => outcome.Error = e.Exception;
            // Ticks every 50 ms inside the message loop that ShowDialog runs, so the handler can
            // touch controls without Invoke.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                try
                {
                    // Any open form other than MainForm is taken to be a message box and closed,
                    // so Next is pressed only when nothing else is showing.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box != null)
                    {
                        box.Close();
                    }
                    else if (next.Enabled && next.Text == "Next")
                    {
                        // The first click after the run shows the result view and relabels the
                        // button; that label is recorded before the timer stops, so no later tick
                        // clicks again.
                        next.PerformClick();
                        outcome.Button = next.Text;
                        timer.Stop();
                        next.PerformClick();
                    }
                }
                catch (Exception ex)
                {
                    // Closes the form as Next's second click does, so that no question is asked.
                    outcome.Error = ex;
                    timer.Stop();
                    typeof(MainForm).GetField("bContinue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
                    form.Close();
                }
            };

            Application.ThreadException += onError;
            timer.Start();
            // Blocks until the form closes, while the timer keeps ticking inside it.
            form.ShowDialog();
            timer.Dispose();
            Application.ThreadException -= onError;
            // Resets the log sink, so no later test writes to a log left over from this form.
            Utils.SetLog(null);
            outcome.ExitCode = form.ExitCode;
            return outcome;
        }

        private static Outcome Show(CheckRun run, string json)
        {
            string path = Path.Combine(run.Folder, "checklist.json");
            File.WriteAllText(path, json);
            // The directory is set so that MainForm runs in the folder that holds this run's
            // config.
            Directory.SetCurrentDirectory(run.Folder);
            return Show(path);
        }

        private static Color ColorAt(RichTextBox box, string text)
        {
            // Selects the first occurrence of the text; SelectionColor then gives that range's
            // colour.
            box.Select(box.Text.IndexOf(text), text.Length);
            return box.SelectionColor;
        }

        private static void AssertHardwareSection(Outcome outcome)
        {
            // The CPU line must begin with a non-space character, and RAM must be a positive whole
            // number of MB with no leading zero.
            Assert.Matches(new Regex(@"\[H/W Information\]\nCPU : \S.*\nRAM : [1-9][0-9]*MB\n"), outcome.Text);
        }

        [Fact]
        public void FailingRunShowsEachFailItemInTheFailView()
        {
            CheckRun.SetRegistry(CheckRun.Key, "Version", "2.0.1");
            // The config has no premiumVersion key, so the $ConfigVersion case fails alongside the
            // missing registry name.
            Outcome outcome = Show(new CheckRun("a = b\n"), CheckRun.Suite("REGISTRY",
                "{ Name: 'missing', " + CheckRun.RegKeyJson + ", RegName: 'Missing', Mandatory: true, FailComment: 'Reinstall it.' }",
                "{ Name: 'version', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '$ConfigVersion', Mandatory: true }"));

            Assert.Null(outcome.Error);
            Assert.Equal(1, outcome.ExitCode);
            // After the first click, the button reads "Close" when something failed and "Continue"
            // when all passed.
            Assert.Equal("Close", outcome.Button);
            Assert.Equal(Color.Red, outcome.Heading.ForeColor);
            string failLine = @"[FAIL] Registry Check : Registry Not Found : " + CheckRun.Key + @"\Missing";
            Assert.Contains(failLine + "\n<To Do>\nReinstall it.\n", outcome.Text);
            // The trailing space before \n is part of the expected message.
            Assert.Contains(", no data in config.properties \n", outcome.Text);
            Assert.Equal(Color.Red, ColorAt(outcome.Result, failLine));
            Assert.Equal(Color.Blue, ColorAt(outcome.Result, "<To Do>"));
            Assert.Equal(Color.Red, ColorAt(outcome.Result, "no data in config.properties"));
            AssertHardwareSection(outcome);
        }

        [Fact]
        public void PassingRunShowsNoIssueAndTheInfoList()
        {
            CheckRun.SetRegistry(CheckRun.Key, "Version", "2.0.1");
            Outcome outcome = Show(new CheckRun("a = b\n"), CheckRun.Suite("REGISTRY", "{ Name: 'Server Version', " + CheckRun.RegKeyJson + ", RegName: 'Version', Mandatory: true }"));

            Assert.Null(outcome.Error);
            Assert.Equal(0, outcome.ExitCode);
            Assert.Equal("Continue", outcome.Button);
            Assert.Equal(Color.Blue, outcome.Heading.ForeColor);
            Assert.StartsWith("No issue found.\n", outcome.Text);
            Assert.Contains("Windows User Name = " + Environment.UserName + "\nServer Version = 2.0.1\n", outcome.Text);
            AssertHardwareSection(outcome);
        }

        [Fact]
        public void UnreadableCheckListGivesNoJsonAndTheFailView()
        {
            // The path given is relative and names no file, so the check list cannot be read from
            // the current folder.
            Directory.SetCurrentDirectory(new CheckRun("a = b\n").Folder);
            Outcome outcome = Show("no-such-checklist.json");

            Assert.Null(outcome.Error);
            // An unreadable check list maps to the NoJson exit code instead of 0 or 1.
            Assert.Equal((int)StatusCheckExitCode.NoJson, outcome.ExitCode);
            Assert.Equal("Close", outcome.Button);
            Assert.Equal(Color.Red, outcome.Heading.ForeColor);
        }
    }
}
