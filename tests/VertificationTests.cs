/*
 * Tests Vertification.Run for each check category, building conditions through CheckRun (config
 * text, registry values, files) and asserting on InfoList, FailList, TotalResult or the captured
 * log. Two tests call helpers directly: FileCheck.IsDirectoryLocked against a thread racing on the
 * same path, and Utils.GetJavaProperties on an ENC(...) value. Messages are mostly matched by
 * prefix or substring, so these tests tie down how each message begins rather than its full
 * wording.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using Xunit;

namespace InstallVerification.Tests
{
    public class VertificationTests
    {
        [Fact]
        public void UserNameIsListedAndMissingConfigStopsTheRun()
        {
            // A null config means no config.properties exists; the single registry case is there
            // to show that it never runs.
            CheckRun run = new CheckRun(null).Run(CheckRun.Suite("REGISTRY", "{ Name: 'r', " + CheckRun.RegKeyJson + ", RegName: 'None', Mandatory: true }"));

            // The user name is listed even though loading the config fails.
            Assert.Contains("Windows User Name = " + Environment.UserName, run.Result.InfoList);
            Assert.StartsWith("[FAIL] Load config.properties : ", Assert.Single(run.Result.FailList));
            // No "Registry Check" line in the log shows that the run stopped before any check.
            Assert.DoesNotContain(run.Log, l => l.Contains("Registry Check"));
            Assert.False(run.Result.TotalResult);
        }

        [Fact]
        public void ConfigVersionComparesTheTrimmedFirstKeyAndFailsWithoutIt()
        {
            CheckRun.SetRegistry(CheckRun.Key, "Version", "2.0.1");
            // The lowercase category still selects the registry checks, as the passing run below
            // shows.
            string json = CheckRun.Suite("registry", "{ Name: 'version', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '$ConfigVersion', Mandatory: true }");

            // Trace: the comment line is skipped, and the first premiumVersion, "  Server-2.0.1
            // ", is trimmed and compared as 2.0.1, so the test passes; the second key, 9.9, would
            // fail, so it must be ignored.
            CheckRun run = new CheckRun("# comment\n  wsrm.premiumVersion =  Server-2.0.1  \nwsrm.premiumVersion = Server-9.9\n").Run(json);
            Assert.Contains("version = 2.0.1", run.Result.InfoList);
            Assert.Empty(run.Result.FailList);
            Assert.True(run.Result.TotalResult);

            // Without a premiumVersion key, the $ConfigVersion case fails with the no-data
            // message.
            run = new CheckRun("wsrm.url = x\n").Run(json);
            Assert.Contains("no data in config.properties", Assert.Single(run.Result.FailList));
            Assert.False(run.Result.TotalResult);
        }

        [Fact]
        public void RegistryRules()
        {
            CheckRun.SetRegistry(CheckRun.Key, "Version", "2.0.1");
            CheckRun run = new CheckRun("a = b\n").Run(CheckRun.Suite("REGISTRY",
                "{ Name: 'any', " + CheckRun.RegKeyJson + ", RegName: 'Version', Mandatory: true }",
                "{ Name: 'absent', " + CheckRun.RegKeyJson + ", RegName: 'Missing', Mandatory: true }",
                "{ Name: 'listed', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '1.0|2.0.1', ExpectedResultSplitChar: '|', Mandatory: true }",
                "{ Name: 'unlisted', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '1.0|3.0', ExpectedResultSplitChar: '|', Mandatory: true }",
                "{ Name: 'exact', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '2.0.1', Mandatory: true }",
                "{ Name: 'other', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '3.0', Mandatory: true }",
                "{ Name: 'optional', " + CheckRun.RegKeyJson + ", RegName: 'Version', ExpectedResult: '4.0', Mandatory: false }"));

            // Skip(1) drops the user name line; only passing cases follow, in suite order, each as
            // "Name = value".
            Assert.Equal(new[] { "any = 2.0.1", "listed = 2.0.1", "exact = 2.0.1" }, run.Result.InfoList.Skip(1));
            // absent, unlisted and other fail; optional also fails but is not counted because it
            // is not mandatory.
            Assert.Equal(3, run.Result.FailList.Length);
            Assert.StartsWith(@"[FAIL] Registry Check : Registry Not Found : " + CheckRun.Key + @"\Missing", run.Result.FailList[0]);
            // With a split character, the value must equal one of the pieces; the message shows
            // the whole unsplit list.
            Assert.Contains("Current Value = 2.0.1, Expected Value = 1.0|3.0", run.Result.FailList[1]);
            // A value that differs from a single expected value is reported under the "Registry
            // Not Found" wording, naming the Version entry.
            Assert.StartsWith(@"[FAIL] Registry Check : Registry Not Found : " + CheckRun.Key + @"\Version", run.Result.FailList[2]);
            // A non-mandatory mismatch still logs a FAIL line, but FailList does not get it.
            Assert.Contains(run.Log, l => l.StartsWith("[FAIL] Name : optional"));
        }

        [Fact]
        public void TomcatVersionPassesOnItsExeAndNamesTheOneFound()
        {
            CheckRun run = new CheckRun("a = b\n");
            // Both tomcat9.exe and tomcat9w.exe exist, and the test expects version 9 to be
            // reported.
            run.MakeFile("tomcat/bin/tomcat9.exe", 1);
            run.MakeFile("tomcat/bin/tomcat9w.exe", 1);
            string tomcatPath = "TomcatPath: '" + Path.Combine(run.Folder, "tomcat") + "', Mandatory: true";

            // Expected lists are split on commas, and spaces after a comma are allowed: '8, 9'
            // passes.
            run.Run(CheckRun.Suite("TOMCATVERSION",
                "{ Name: 'single', " + tomcatPath + ", ExpectedResult: '9' }",
                "{ Name: 'list', " + tomcatPath + ", ExpectedResult: '8, 9' }",
                "{ Name: 'old', " + tomcatPath + ", ExpectedResult: '8' }",
                "{ Name: 'old list', " + tomcatPath + ", ExpectedResult: '7,8' }"));

            Assert.Contains("single = 9", run.Result.InfoList);
            Assert.Contains("list = 8, 9", run.Result.InfoList);
            Assert.Equal(2, run.Result.FailList.Length);
            // Each tomcat fail message continues with \r\n after the expected list.
            Assert.StartsWith("[FAIL] Tomcat Version Check : Your tomcat version is 9. But expected tomcat version is 8\r\n", run.Result.FailList[0]);
            Assert.StartsWith("[FAIL] Tomcat Version Check : Your tomcat version is 9. But expected tomcat version is 7,8\r\n", run.Result.FailList[1]);
        }

        [Fact]
        public void FileAndDirectoryWritable()
        {
            CheckRun run = new CheckRun("a = b\n");
            run.MakeFile("data/free.txt", 1);
            string held = run.MakeFile("data/held.txt", 1);
            string data = "FilePath: '" + Path.Combine(run.Folder, "data") + "', ExpectedResult: true, Mandatory: true";

            // FileShare.None holds an exclusive handle for the whole run, so held.txt cannot be
            // opened for writing.
            using (new FileStream(held, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // 'directory' has no FileName, so the data folder itself is tested; 'missing'
                // names a folder that does not exist.
                run.Run(CheckRun.Suite("FILEAUTHORITY",
                    "{ Name: 'free', FileName: 'free.txt', " + data + " }",
                    "{ Name: 'held', FileName: 'held.txt', " + data + " }",
                    "{ Name: 'directory', " + data + " }",
                    "{ Name: 'missing', FilePath: '" + Path.Combine(run.Folder, "missing") + "', ExpectedResult: true, Mandatory: true }"));
            }

            Assert.Equal(2, run.Result.FailList.Length);
            // The message joins folder and file name with a backslash, whatever separator
            // Path.Combine uses on this system.
            Assert.StartsWith("[FAIL] File Writable Test : There is no writable \"" + Path.Combine(run.Folder, "data") + "\\held.txt\"", run.Result.FailList[0]);
            Assert.StartsWith("[FAIL] Directory Writable Test : There is no writable \"" + Path.Combine(run.Folder, "missing") + "\"", run.Result.FailList[1]);
            Assert.Contains("[PASS] Directory Writable Test (" + Path.Combine(run.Folder, "data") + ")", run.Log);
            // The directory check must leave the folder in place after probing it.
            Assert.True(Directory.Exists(Path.Combine(run.Folder, "data")));
        }

        [Fact]
        public void TcNativeComparesFileSizes()
        {
            CheckRun run = new CheckRun("a = b\n");
            // InstallPath points at the run folder, and FilePathBin and FilePathTomcat are
            // appended to it: 10 bytes against 10 passes, 10 against 11 fails.
            CheckRun.SetRegistry(CheckRun.Key, "InstallPath", run.Folder);
            run.MakeFile("bin/same.dll", 10);
            run.MakeFile("tomcat/bin/same.dll", 10);
            run.MakeFile("bin/other.dll", 10);
            run.MakeFile("tomcat/bin/other.dll", 11);

            run.Run(CheckRun.Suite("TCNATIVE",
                "{ Name: 'same', " + CheckRun.RegKeyJson + @", RegName: 'InstallPath', FilePathBin: '\\bin\\same.dll', FilePathTomcat: '\\tomcat\\bin\\same.dll', Mandatory: true }",
                "{ Name: 'other', " + CheckRun.RegKeyJson + @", RegName: 'InstallPath', FilePathBin: '\\bin\\other.dll', FilePathTomcat: '\\tomcat\\bin\\other.dll', Mandatory: true }"));

            Assert.Contains("[PASS] TC Native Test", run.Log);
            Assert.StartsWith("[FAIL] TC Native Test Test : File size equal check", Assert.Single(run.Result.FailList));
        }

        [Fact]
        public void ServerXmlPassesOnTheConnectorAndTheEditorContext()
        {
            const string connector = "<Connector port=\"7001\" protocol=\"HTTP/1.1\" />";
            CheckRun run = new CheckRun("a = b\n");
            CheckRun.SetRegistry(CheckRun.Key, "InstallPath", run.Folder);
            // MakeFile creates the folders and an empty file, which is then overwritten with the
            // XML; the editor Context sits inside Host.
            File.WriteAllText(run.MakeFile("tomcat/conf/server.xml", 0), "<Server><Service name=\"Catalina\">" + connector +
                "<Engine><Host name=\"localhost\"><Context path=\"/editor\" docBase=\"MagicInfoLayoutEditor\" /></Host></Engine></Service></Server>");
            string testCase = "{ Name: 'xml', " + CheckRun.RegKeyJson + @", RegName: 'InstallPath', ServerXMLFilePath: '\\tomcat\\conf\\server.xml', ConnectorContent: '";

            // A single non-mandatory case whose connector appears in the file passes.
            run.Run(CheckRun.Suite("SERVERXML", testCase + connector + "' }"));
            Assert.Contains("[PASS] ServerXML Test", run.Log);
            Assert.Empty(run.Result.FailList);

            // This run reuses the same CheckRun, so Log keeps the first run's lines; one PASS from
            // each run makes two.
            run.Run(CheckRun.Suite("SERVERXML", testCase + connector + "' }", testCase + connector.Replace("HTTP/1.1", "AJP/1.3") + "', Mandatory: true }",
                testCase.Replace("server.xml", "missing.xml") + connector + "', Mandatory: true }"));
            Assert.Equal(2, run.Log.Count(l => l == "[PASS] ServerXML Test"));
            // The AJP connector does not appear in the file, and missing.xml does not exist, so
            // both mandatory cases fail.
            Assert.Equal(2, run.Result.FailList.Length);
            Assert.StartsWith("[FAIL] ServerXML Test : ", run.Result.FailList[0]);
            Assert.StartsWith("[FAIL] ServerXML Test : ", run.Result.FailList[1]);
            Assert.False(run.Result.TotalResult);
        }

        [Fact]
        public void DirectoryIsRenamedBackWhenItsFirstReturnFails()
        {
            string data = Path.Combine(new CheckRun("a = b\n").Folder, "data");
            Directory.CreateDirectory(data);
            Thread blocker = new Thread(() =>
            {
                // Waits up to 5 s for the directory to disappear under its name, then keeps a file
                // at that path for 300 ms so that the first attempt to move it back fails.
                if (SpinWait.SpinUntil(() => !Directory.Exists(data), 5000))
                {
                    File.WriteAllText(data, "");
                    Thread.Sleep(300);
                    File.Delete(data);
                }
            });
            blocker.Start();

            // The test expects IsDirectoryLocked to return true and to retry until the path is
            // free again.
            Assert.True(FileCheck.IsDirectoryLocked(data));
            blocker.Join();
            // The directory must exist again under its own name once the blocking file is gone.
            Assert.True(Directory.Exists(data));
        }

        [Fact]
        public void ServiceStatusFollowsTheRunningProcesses()
        {
            // ServiceController finds the "service" among running processes by name, so a sleep
            // process stands for a running service.
            using (Process sleep = Process.Start("sleep", "60"))
            {
                CheckRun run = new CheckRun("a = b\n").Run(CheckRun.Suite("SERVICESTATUS",
                    "{ Name: 'running', ServiceName: 'sleep', ExpectedResult: 'Running', Mandatory: true }",
                    "{ Name: 'stopped', ServiceName: 'no-such-service', ExpectedResult: 'Running', Mandatory: true }"));
                // The process is killed right after the run; disposing a Process object at the end
                // of the using block does not end the process.
                sleep.Kill();

                Assert.Contains("[PASS] Service Name = sleep, Expected Result = Running, Current Status = Running", run.Log);
                Assert.StartsWith("[FAIL] Service Status Check : Service Name is no-such-service. Current status is Stopped. Expected status is Running", Assert.Single(run.Result.FailList));
            }
        }

        [Fact]
        public void EncValuesAreReadInClearBesidePlainValues()
        {
            // The encoded text includes '=' and quotes, to show that they come back intact after
            // decoding.
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes("s3cret=\"x\""));
            CheckRun run = new CheckRun("wsrm.username = admin\nwsrm.password = ENC(" + encoded + ")\n");

            Dictionary<string, string> properties = Utils.GetJavaProperties(Path.Combine(run.Folder, "conf", "config.properties"));

            Assert.Equal("admin", properties["wsrm.username"]);
            // The ENC(...) value is returned decoded, while a plain value is returned as written.
            Assert.Equal("s3cret=\"x\"", properties["wsrm.password"]);
        }
    }
}
