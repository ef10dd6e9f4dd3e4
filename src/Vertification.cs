/*
 * Runs installation checks and gathers their outcome. Run first records the Windows user and
 * administrator privilege, then loads conf\config.properties into properties, then deserializes
 * the JSON given to the constructor into TestCaseSuite objects and hands each suite's cases to the
 * check method chosen by its category. Every check logs a [PASS] or [FAIL] line through
 * Utils.WriteLine; failed mandatory cases append to failList and clear totalResult, while many
 * passes append an InfoItem to infoList. Callers build the object, call Run, then read
 * TotalResult, InfoList and FailList. DatabaseTest and RegistryTest read properties, so they only
 * work after Run has loaded it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;

using Newtonsoft.Json;

using InstallVerification.TestCase;


namespace InstallVerification
{
    /// <summary>
    /// Holds the state of one verification pass; every check method writes into the same
    /// totalResult, infoList and failList fields.
    /// </summary>
    public class Vertification
    {
        /// <summary>
        /// JSON text of the suite array, read once by Run. Inside the check methods a loop variable
        /// also named tc hides this field, so there tc means the current test case.
        /// </summary>
        private string tc = null;
        /// <summary>
        /// Passed unchanged from the constructor to DatabaseTest as its destVersion argument.
        /// </summary>
        private string targetVersion = null;

        /// <summary>
        /// Set true by the constructor and only ever set to false afterwards, so a single failure
        /// anywhere decides the result. Run never resets it, and calling Run again also keeps
        /// appending to both lists.
        /// </summary>
        private bool totalResult;
        public bool TotalResult
        {
            get { return totalResult; }
        }

        /// <summary>
        /// Builds a new array on each read by calling ToString on every stored item, so the caller
        /// gets a snapshot; an empty list yields an empty array.
        /// </summary>
        public string[] InfoList
        {
            get
            {
                string[] arr = new string[infoList.Count];
                for (int i = 0; i < infoList.Count; ++i)
                    arr[i] = infoList[i].ToString();

                return arr;
            }
        }
        /// <summary>
        /// Same snapshot approach as InfoList. Entries are mostly FailItem objects, but some paths
        /// store formatted strings, and ToString renders either kind.
        /// </summary>
        public string[] FailList
        {
            get
            {
                string[] arr = new string[failList.Count];
                for (int i = 0; i < failList.Count; ++i)
                    arr[i] = failList[i].ToString();

                return arr;
            }
        }

        /// <summary>
        /// Untyped ArrayLists, because failList receives both FailItem objects and plain strings.
        /// </summary>
        private ArrayList infoList = new ArrayList();
        private ArrayList failList = new ArrayList();

        /// <summary>
        /// Null until Run loads config.properties; the DATABASE branch and the $ConfigVersion
        /// registry mode read keys from it.
        /// </summary>
        Dictionary<string, string> properties;

        /// <summary>
        /// Stores the inputs only; no check runs until Run is called.
        /// </summary>
        public Vertification(string jsonTC, string targetVersion)
        {
            this.totalResult = true;
            this.tc = jsonTC;
            this.targetVersion = targetVersion;
        }

        /// <summary>
        /// Runs the whole pass in a fixed order: user info, config load, then the suites in the
        /// order the JSON lists them.
        /// </summary>
        public void Run()
        {
            Utils.WriteLine("=================================================================");
            Utils.WriteLine(" User Info");
            Utils.WriteLine("=================================================================");

            String userName = Utils.GetCurrentUserName();
            Utils.WriteLine("[PASS] Windows User Name : " + userName);
            infoList.Add(new InfoItem("Windows User Name", userName));

            // Lack of administrator rights is recorded as a failure but does not stop the run; the
            // config load and the suites still execute.
            if (Utils.IsAdministrator())
            {
                Utils.WriteLine("[PASS] administrator privilege = TRUE");
            }
            else
            {
                Utils.WriteLine("[FAIL] administrator privilege = FALSE");
                failList.Add(new FailItem("Authority Check", "You don't have administrator authority.", "You need to run as administrator."));
                totalResult = false;
            }
            Utils.WriteLine();

            Utils.WriteLine("=================================================================");
            Utils.WriteLine(" Load \"config.properties\"");
            Utils.WriteLine("=================================================================");

            // An exception while reading the file prints only its message and ends Run with
            // totalResult false. No FailItem is added, so FailList can be empty even though
            // TotalResult is false.
            try
            {
                properties = Utils.GetJavaProperties(Path.Combine("conf", "config.properties"));
            }
            catch (Exception e)
            {
                Utils.WriteLine(e.Message);
                totalResult = false;
                return;
            }

            // A null result is handled separately from an exception: it adds a FailItem pointing
            // to the conf folder under the current working directory, then stops before any suite
            // runs.
            if (properties == null)
            {
                Utils.WriteLine("[FAIL] Can't get \"config.properties.\"");
                failList.Add(new FailItem("Load config.properties", "Config.properties load failed.", String.Format(@"Check {0}\conf\config.properties", Directory.GetCurrentDirectory())));

                totalResult = false;
                return;
            }
            else
            {
                Utils.WriteLine("[PASS] \"config.properties\" loaded.");
            }
            Utils.WriteLine();

            // Deserialization goes through JsonTestCaseConverter. Each suite's TestCases array is
            // typed as TestCaseBase, and each check method below casts every element to the
            // subtype it expects.
            TestCaseSuite[] testCaseSuites = JsonConvert.DeserializeObject<TestCaseSuite[]>(tc, new JsonTestCaseConverter());

            foreach (TestCaseSuite ts in testCaseSuites)
            {
                // Upper-casing makes the category match case-insensitive, so "Registry" selects
                // the REGISTRY branch. A category that matches no case label runs nothing, and
                // only the blank line below is printed.
                String category = ts.TestCategory.ToUpper();
                switch (category)
                {
                    case "DATABASE":
                        // The database check runs only when this registry value is exactly "1". A
                        // missing, empty or different value leaves the switch through the inner
                        // break without printing a header or recording anything.
                        string bComplete = RegistryCheck.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\MagicInfo-i\Server\Premium", "bComplete");
                        if (String.IsNullOrEmpty(bComplete) || !bComplete.Equals("1"))
                        {
                            break;
                        }

                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" Database Check");
                        Utils.WriteLine("=================================================================");
                        // wsrm.premiumVersion is optional and becomes null when absent. wsrm.url,
                        // wsrm.username and wsrm.password are read with the indexer, which throws
                        // KeyNotFoundException if a key is missing, and Run does not catch that.
                        DatabaseTest(properties.ContainsKey("wsrm.premiumVersion") ? properties["wsrm.premiumVersion"] : null, targetVersion, properties["wsrm.url"], properties["wsrm.username"], properties["wsrm.password"]);
                        break;
                    case "REGISTRY":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" Registry Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        RegistryTest(ts.TestCases);
                        break;
                    case "SERVICESTATUS":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" Service Status Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        ServiceStatusTest(ts.TestCases);
                        break;
                    case "TOMCATVERSION":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" Tomcat Version Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        TomcatVersionCheck(ts.TestCases);
                        break;
                    case "FILEAUTHORITY":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" File / Directory Writable Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        FileAuthorityTest(ts.TestCases);
                        break;
                    case "TCNATIVE":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" TC Native File Size Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        TcNativeTest(ts.TestCases);
                        break;
                    case "SERVERXML":
                        Utils.WriteLine("=================================================================");
                        Utils.WriteLine(" Server.xml Check : " + ts.TestName);
                        Utils.WriteLine("=================================================================");
                        ServerXMLTest(ts.TestCases);
                        break;
                }
                // A blank line follows every suite, including a skipped DATABASE suite and an
                // unknown category.
                Utils.WriteLine();
            }
        }

        /// <summary>
        /// Passes a case when two files under the same registry-provided base directory have equal
        /// byte lengths. Any exception, including a missing file, a missing registry value or a
        /// case of the wrong subtype, is caught per case, so later cases still run.
        /// </summary>
        private void TcNativeTest(TestCaseBase[] testCases)
        {
            foreach (TestCaseBase tc in testCases)
            {
                try
                {
                    // The as cast yields null for a case of another subtype. The next line then
                    // throws and the catch below handles it, which is why the catch reads
                    // tc.Mandatory rather than test.Mandatory.
                    TestCaseTcNative test = (tc as TestCaseTcNative);
                    String reg = RegistryCheck.GetValue(test.RegKey, test.RegName);
                    // Paths are joined by plain concatenation, so each relative part must carry
                    // its own leading separator: base C:\App plus \bin\a.dll gives
                    // C:\App\bin\a.dll. A null registry value concatenates as empty, leaving only
                    // the relative part.
                    String current_file = reg + test.FilePathBin;
                    String magicinfo_file = reg + test.FilePathTomcat;

                    // FileInfo.Length throws FileNotFoundException for a missing file, so an
                    // absent file reaches the catch instead of comparing as unequal.
                    if (new FileInfo(current_file).Length == new FileInfo(magicinfo_file).Length)
                    {
                        Utils.WriteLine("[PASS] TC Native Test");
                    }
                    else
                    {
                        Utils.WriteLine("[FAIL] TC Native Test");

                        // Non-mandatory mismatches are only logged. They add nothing to failList
                        // and leave totalResult alone; every check method below follows the same
                        // rule.
                        if (test.Mandatory)
                        {
                            failList.Add(new FailItem("TC Native Test Test", "File size equal check", test.FailComment));
                            totalResult = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.WriteLine(e.Message);
                    Utils.WriteLine("[FAIL] Can't get TC Native-dll.");
                    if (tc.Mandatory)
                    {
                        failList.Add(new FailItem("TcNative Check", "Can't get TC Native files.", "Check your bin and tomcat directories " + Directory.GetCurrentDirectory() + "\\tomcat"));
                        totalResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads server.xml from a registry base path plus ServerXMLFilePath. A case passes only
        /// when both parts are found: under some Service, a Connector matching ConnectorContent;
        /// and under some Engine and Host, a Context containing a fixed name. Only direct children
        /// are walked at each level: Server root, then Service, then Connector or Engine, then
        /// Host, then Context.
        /// </summary>
        private void ServerXMLTest(TestCaseBase[] testCases)
        {
            foreach (TestCaseBase tc in testCases)
            {
                // Both flags are reset for each case and only ever change to true, so a match in
                // any Service or Host is enough.
                bool portResult = false;
                bool contextResult = false;

                try
                {
                    TestCaseServerXML test = (tc as TestCaseServerXML);
                    String reg = RegistryCheck.GetValue(test.RegKey, test.RegName);
                    // Joined by concatenation as in TcNativeTest, so ServerXMLFilePath must start
                    // with a separator.
                    String serverXMLPath = reg + test.ServerXMLFilePath;

                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // Load throws for a missing or malformed file. The catch below records that as
                    // the "Can't get Server.xml" failure.
                    doc.Load(serverXMLPath);

                    foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        if (node.Name.Equals("Service"))
                        {
                            foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                            {
                                if (childNode.Name.Equals("Connector"))
                                {
                                    // A Connector counts only if its serialized markup contains
                                    // the literal on this line and is also exactly equal,
                                    // character for character, to ConnectorContent. Any difference
                                    // in attribute order, quoting or spacing from the OuterXml
                                    // text makes it fail.
                                    if (childNode.OuterXml.Contains("7001"))
                                    {
                                        if (childNode.OuterXml.Equals(test.ConnectorContent))
                                        {
                                            portResult = true;
                                        }
                                    }
                                }
                                else if (childNode.Name.Equals("Engine"))
                                {
                                    foreach (System.Xml.XmlNode hostNode in childNode.ChildNodes)
                                    {
                                        if (hostNode.Name.Equals("Host"))
                                        {
                                            foreach (System.Xml.XmlNode contextNode in hostNode.ChildNodes)
                                            {
                                                if (contextNode.Name.Equals("Context"))
                                                {
                                                    // Contains is a substring test on the whole Context
                                                    // markup, so the name may appear in any attribute.
                                                    if (contextNode.OuterXml.Contains("MagicInfoLayoutEditor"))
                                                    {
                                                        contextResult = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            // The two breaks stop the Context and Host loops once
                                            // a match is found. The outer loops keep walking, but
                                            // that cannot undo the result, because the flags only
                                            // become true.
                                            if (contextResult)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (portResult && contextResult)
                    {
                        Utils.WriteLine("[PASS] ServerXML Test");
                    }
                    else
                    {
                        Utils.WriteLine("[FAIL] ServerXML Test");
                        if (test.Mandatory)
                        {
                            failList.Add(new FailItem("ServerXML Test", "Connector or Context check failed : " + serverXMLPath, test.FailComment));
                            totalResult = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.WriteLine(e.Message);
                    Utils.WriteLine("[FAIL] Can't get Server.xml from tomcat\\conf");
                    if (tc.Mandatory)
                    {
                        failList.Add(new FailItem("ServerXML Test", "Can't get Server.xml.", "Check your server.xml " + Directory.GetCurrentDirectory() + "\\tomcat\\conf"));
                        totalResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the Tomcat under TomcatPath has an expected major version by checking
        /// for bin\tomcat{version}.exe. ExpectedResult holds either one version or a comma list. On
        /// failure, the bin folder is scanned so the message can report which version is actually
        /// present.
        /// </summary>
        private void TomcatVersionCheck(TestCaseBase[] testCases)
        {
            String pathBin = @"\bin";

            foreach (TestCaseBase tc in testCases)
            {
                try
                {
                    TestCaseTomcatVersion test = (tc as TestCaseTomcatVersion);
                    // Example: TomcatPath C:\tc with ExpectedResult "8, 9" checks
                    // C:\tc\bin\tomcat8.exe, then C:\tc\bin\tomcat9.exe, since Trim drops the
                    // space; the first file that exists passes the case. A null ExpectedResult
                    // throws here and lands in the catch.
                    if (test.ExpectedResult.Contains(","))
                    {
                        bool result = false;
                        foreach (string item in test.ExpectedResult.Split(','))
                        {
                            if (File.Exists(String.Format(@"{0}\bin\tomcat{1}.exe", test.TomcatPath, item.Trim())))
                            {
                                Utils.WriteLine("[PASS] Expected Result : {0}", test.ExpectedResult);
                                // The full ExpectedResult text is recorded, not the version that
                                // matched, so the example above stores "8, 9".
                                infoList.Add(new InfoItem(test.Name, test.ExpectedResult));
                                result = true;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        if (!result)
                        {
                            Utils.WriteLine("[FAIL] Expected Result : {0}", test.ExpectedResult);

                            // Recovers the installed version from file names in bin: the part
                            // after "tomcat" and before the last ".exe" is parsed. tomcat9.exe
                            // gives 9. tomcat.exe is skipped because "tomcat" is only 6
                            // characters. tomcat9w.exe gives "9w", which fails to parse. Each
                            // successful parse overwrites the previous one, so the last parsable
                            // name in GetFiles order wins. A missing bin folder makes GetFiles
                            // throw into the outer catch.
                            string[] tomcatArray = Directory.GetFiles(test.TomcatPath + pathBin);
                            int tomcatMajorVersion = 0;
                            foreach (string s in tomcatArray)
                            {
                                if (s.Contains(".exe"))
                                {
                                    String temp = Path.GetFileName(s.Remove(s.LastIndexOf(".exe")));
                                    if (temp.IndexOf("tomcat") == 0)
                                    {
                                        if (temp.Length > 6)
                                        {
                                            String majorVersion = temp.Substring(6);
                                            try
                                            {
                                                // A FormatException or OverflowException from Parse
                                                // is swallowed, leaving tomcatMajorVersion at its
                                                // earlier value.
                                                tomcatMajorVersion = int.Parse(majorVersion);
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }

                            if (test.Mandatory)
                            {
                                // A value above 0 means some tomcatN.exe was parsed, so the
                                // message names the version found. A value of 0 means none parsed,
                                // and tomcat0.exe also lands here; the case then reports that
                                // Tomcat was not found.
                                if (tomcatMajorVersion > 0)
                                {
                                    failList.Add(new FailItem("Tomcat Version Check", String.Format("Your tomcat version is {0}. But expected tomcat version is {1}", tomcatMajorVersion, test.ExpectedResult), test.FailComment));
                                }
                                else
                                {
                                    failList.Add(new FailItem("Tomcat Version Check", "Can't find tomcat.", test.FailComment));
                                }
                                totalResult = false;
                            }
                        }
                    }
                    else
                    {

                        // Single-version form, with the same existence test and the same fallback
                        // scan as the list branch above, using ExpectedResult whole; for example,
                        // "9" checks tomcat9.exe.
                        if (File.Exists(String.Format(@"{0}\bin\tomcat{1}.exe", test.TomcatPath, test.ExpectedResult)))
                        {
                            Utils.WriteLine("[PASS] Expected Result : {0}", test.ExpectedResult);
                            infoList.Add(new InfoItem(test.Name, test.ExpectedResult));
                        }
                        else
                        {
                            Utils.WriteLine("[FAIL] Expected Result : {0}", test.ExpectedResult);

                            string[] tomcatArray = Directory.GetFiles(test.TomcatPath + pathBin);
                            int tomcatMajorVersion = 0;
                            foreach (string s in tomcatArray)
                            {
                                if (s.Contains(".exe"))
                                {
                                    String temp = Path.GetFileName(s.Remove(s.LastIndexOf(".exe")));
                                    if (temp.IndexOf("tomcat") == 0)
                                    {
                                        if (temp.Length > 6)
                                        {
                                            String majorVersion = temp.Substring(6);
                                            try
                                            {
                                                tomcatMajorVersion = int.Parse(majorVersion);
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }

                            if (test.Mandatory)
                            {
                                if (tomcatMajorVersion > 0)
                                {
                                    failList.Add(new FailItem("Tomcat Version Check", String.Format("Your tomcat version is {0}. But expected tomcat version is {1}", tomcatMajorVersion, test.ExpectedResult), test.FailComment));
                                }
                                else
                                {
                                    failList.Add(new FailItem("Tomcat Version Check", "Can't find tomcat.", test.FailComment));
                                }
                                totalResult = false;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception in a case, such as a missing bin folder, becomes one generic
                    // failure pointing to the tomcat folder under the current working directory.
                    Utils.WriteLine(e.Message);
                    Utils.WriteLine("[FAIL] Can't get Tomcat version.");
                    if (tc.Mandatory)
                    {
                        failList.Add(new FailItem("Tomcat Version Check", "Can't get Tomcat version.", "Check your tomcat directory. " + Directory.GetCurrentDirectory() + "\\tomcat"));
                        totalResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the writability of a file or directory with ExpectedResult; an empty FileName
        /// selects the directory form. Writable here means the negation of FileCheck.IsFileLocked
        /// or IsDirectoryLocked, so ExpectedResult false passes when the target is reported locked.
        /// </summary>
        private void FileAuthorityTest(TestCaseBase[] testCases)
        {
            foreach (TestCaseBase tc in testCases)
            {
                try
                {
                    TestCaseFileAuthority test = (tc as TestCaseFileAuthority);
                    if (!String.IsNullOrEmpty(test.FileName))
                    {
                        // The file path is FilePath, a backslash, then FileName; for example,
                        // C:\data plus log.txt gives C:\data\log.txt.
                        bool currentResult = !FileCheck.IsFileLocked(test.FilePath + @"\" + test.FileName);
                        if (test.ExpectedResult == currentResult)
                        {
                            Utils.WriteLine("[PASS] File Writable Test ({0})", test.FilePath + @"\" + test.FileName);
                        }
                        else
                        {
                            Utils.WriteLine("[FAIL] File Writable Test ({0})", test.FilePath + @"\" + test.FileName);

                            if (test.Mandatory)
                            {
                                failList.Add(new FailItem("File Writable Test", String.Format("There is no writable \"{0}\\{1}\"", test.FilePath, test.FileName), test.FailComment));
                                totalResult = false;
                            }
                        }
                    }
                    else
                    {
                        bool currentResult = !FileCheck.IsDirectoryLocked(test.FilePath);
                        if (test.ExpectedResult == currentResult)
                        {
                            Utils.WriteLine("[PASS] Directory Writable Test ({0})", test.FilePath);
                        }
                        else
                        {
                            Utils.WriteLine("[FAIL] Directory Writable Test ({0})", test.FilePath);

                            if (test.Mandatory)
                            {
                                failList.Add(new FailItem("Directory Writable Test", String.Format("There is no writable \"{0}\"", test.FilePath), test.FailComment));
                                totalResult = false;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions here print only their message, with no [FAIL] line. A mandatory
                    // case clears totalResult without adding anything to failList.
                    Utils.WriteLine(e.Message);
                    if (tc.Mandatory)
                    {
                        totalResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares each Windows service's status text, from Utils.GetWindowsServiceStatus, with
        /// ExpectedResult. The cast sits outside the try, so a case of another subtype gives a null
        /// test, which the else branch of the catch handles.
        /// </summary>
        private void ServiceStatusTest(TestCaseBase[] testCases)
        {
            foreach (TestCaseBase tc in testCases)
            {
                TestCaseServiceStatus test = (tc as TestCaseServiceStatus);

                try
                {
                    String status = Utils.GetWindowsServiceStatus(test.ServiceName).ToString();

                    // Both sides are upper-cased, so the comparison ignores case: "Running"
                    // matches "RUNNING". A null ExpectedResult throws here and goes to the catch.
                    if (status.ToUpper().Equals(test.ExpectedResult.ToUpper()))
                    {
                        Utils.WriteLine("[PASS] Service Name = {0}, Expected Result = {1}, Current Status = {2}", test.ServiceName, test.ExpectedResult, status);
                    }
                    else
                    {
                        Utils.WriteLine("[FAIL] Service Name = {0}, Expected Result = {1}, Current Status = {2}", test.ServiceName, test.ExpectedResult, status);
                        if (test.Mandatory)
                        {
                            failList.Add(new FailItem("Service Status Check", String.Format("Service Name is {0}. Current status is {1}. Expected status is {2}", test.ServiceName, status, test.ExpectedResult), test.FailComment));
                            totalResult = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.WriteLine(e.Message);
                    // For a typed case, the FailItem is built from the exception message and
                    // always printed, but stored only when mandatory. For a null test, the
                    // property access in the try has already thrown, and a plain string is stored
                    // instead.
                    if (test != null)
                    {
                        Utils.WriteLine("[FAIL] Service Name = {0}, Expected Result = {1}", test.ServiceName, test.ExpectedResult);
                        FailItem fail = new FailItem("Service Status Check", e.Message, test.FailComment);
                        Utils.WriteLine(fail.ToString());
                        if (test.Mandatory)
                        {
                            failList.Add(fail);
                            totalResult = false;
                        }
                    }
                    else
                    {
                        Utils.WriteLine("[FAIL] Test Case Name = {0}", tc.Name);
                        if (tc.Mandatory)
                        {
                            failList.Add(String.Format("[FAIL] Test Case Name = {0}", tc.Name));
                            totalResult = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Connects through the IDatabase that Utils.GetDatabaseTest returns for the configured URL
        /// and credentials. Failures here are always added to failList, since there is no Mandatory
        /// flag to consult. After connecting, a PostgreSQLTest must report major version 9 or
        /// higher, while an MSSQLTest only records an info item; any other implementation passes
        /// with nothing recorded.
        /// </summary>
        private void DatabaseTest(String currentVersion, String destVersion, String configDBURL, String id, String password)
        {
            IDatabase database = Utils.GetDatabaseTest(configDBURL, id, password);
            if (database.Connect())
            {
                Utils.WriteLine("[PASS] DB Connect Test");

                if (database is PostgreSQLTest)
                {
                    String databaseVersion = ((PostgreSQLTest)database).GetPostgresVersion();
                    if (String.IsNullOrEmpty(databaseVersion))
                    {
                        Utils.WriteLine("[FAIL] PostgreSQL Version Check Failed.");
                        failList.Add(new FailItem("PostgreSQL Version Check", "PostgreSQL Version Check Failed.", "Check your PostgreSQL."));
                        totalResult = false;
                    }
                    else
                    {
                        try
                        {
                            // The major version is the text before the first '.', parsed as an
                            // integer: "9.6" gives 9 and passes, while "8.4" gives 8 and fails. A
                            // value with no '.' or a non-numeric prefix throws, and the catch
                            // reports it as a failed check.
                            if (int.Parse(databaseVersion.Remove(databaseVersion.IndexOf('.'))) < 9)
                            {
                                Utils.WriteLine("[FAIL] PostgreSQL Version Check Failed. Current Version is " + databaseVersion);
                                failList.Add(new FailItem("PostgreSQL Version Check", "PostgreSQL Version Check Failed. Current Version is " + databaseVersion, "The MagicInfo Server version which will be installed does not support PostgreSQL version less than 9. Please follow the step below and retry updating MagicInfo Server.\r\n\r\n1) Backup current database\r\n2) Install PostgreSQL version same or above 9.0\r\n3) Restore the database"));
                                totalResult = false;
                            }
                            else
                            {
                                Utils.WriteLine("[PASS] PostgreSQL Version Check. Current Version is {0}", databaseVersion);
                                infoList.Add(new InfoItem("Database ", "PostgreSQL " + databaseVersion));
                            }
                        }
                        catch (Exception)
                        {
                            Utils.WriteLine("[FAIL] PostgreSQL Version Check Failed. Current Version is " + databaseVersion);
                            failList.Add(new FailItem("PostgreSQL Version Check", "PostgreSQL Version Check Failed. Current Version is " + databaseVersion, "Check your PostgreSQL."));
                            totalResult = false;
                        }
                    }
                }
                else if (database is MSSQLTest)
                {
                    infoList.Add(new InfoItem("Database : ", "MSSQL"));
                }
            }
            else
            {
                Utils.WriteLine("[FAIL] DB Connect Check");
                failList.Add(new FailItem("Database Connect Check", "DB Connect failed.", "Check your database."));
                totalResult = false;
            }

            // Close runs after both the connected and the failed-connection paths.
            database.Close();
        }

        /// <summary>
        /// Checks registry values in one of three modes chosen by ExpectedResult. Empty means any
        /// non-empty value passes. The literal $ConfigVersion compares the value with the version
        /// from config.properties. Anything else is an exact, case-sensitive match, or a match
        /// against any one of several alternatives when ExpectedResultSplitChar is set and present.
        /// Unlike the other check methods, there is no try/catch here, so an exception in a case
        /// leaves Run and stops the remaining suites.
        /// </summary>
        private void RegistryTest(TestCaseBase[] testCases)
        {
            foreach (TestCaseBase tc in testCases)
            {
                TestCaseRegistry test = (tc as TestCaseRegistry);
                String currentValue = RegistryCheck.GetValue(test.RegKey, test.RegName);

                if (String.IsNullOrEmpty(test.ExpectedResult))
                {
                    if (String.IsNullOrEmpty(currentValue))
                    {
                        Utils.WriteLine("[FAIL] Registry Not Found : " + test.RegName);
                        if (test.Mandatory)
                        {
                            failList.Add(new FailItem("Registry Check", String.Format("Registry Not Found : {0}\\{1}", test.RegKey, test.RegName), test.FailComment));
                            totalResult = false;
                        }
                    }
                    else
                    {
                        Utils.WriteLine("[PASS] Name : {0}, Expected Result : Not Null, Current Value : {1}", test.Name, currentValue);
                        infoList.Add(new InfoItem(test.Name, currentValue));
                    }
                }
                else if (test.ExpectedResult.Equals("$ConfigVersion"))
                {
                    string config = properties.ContainsKey("wsrm.premiumVersion") ? properties["wsrm.premiumVersion"] : null;
                    if (config != null)
                    {
                        // Keeps only the text after the last '-': "rel-2.0.1" gives "2.0.1".
                        // Without a '-', LastIndexOf returns -1, so Substring(0) keeps the whole
                        // string.
                        config = config.Substring(config.LastIndexOf('-') + 1);

                        if (currentValue.Equals(config))
                        {
                            Utils.WriteLine("[PASS] Check MagicInfo Version");
                            infoList.Add(new InfoItem(test.Name, currentValue));
                        }
                        else
                        {
                            Utils.WriteLine("[FAIL] Check MagicInfo Version. Registry = {0}, config.properties = {1}", currentValue, config);
                            if (test.Mandatory)
                            {
                                failList.Add(new FailItem(test.Name, String.Format("Registry = {0}, config.properties = {1}", currentValue, config), test.FailComment));
                                totalResult = false;
                            }
                        }
                    }
                    else
                    {
                        // A missing wsrm.premiumVersion fails the case; on the mandatory path, a
                        // plain string is stored instead of a FailItem.
                        Utils.WriteLine("[FAIL] Check MagicInfo Version. Registry = {0}, no data in config.properties ", currentValue);
                        if (test.Mandatory)
                        {
                            failList.Add(String.Format("[FAIL] Check MagicInfo Version. Registry = {0}, no data in config.properties ", currentValue));
                            totalResult = false;
                        }
                    }
                }
                else
                {
                    // A non-empty expectation with no registry value fails before any comparison
                    // is made.
                    if (String.IsNullOrEmpty(currentValue))
                    {
                        Utils.WriteLine("[FAIL] Registry Not Found : " + test.RegName);
                        if (test.Mandatory)
                        {
                            failList.Add(String.Format("[FAIL] Registry Not Found : " + test.RegName));
                            totalResult = false;
                        }
                    }
                    else
                    {
                        // ExpectedResult를 체크하는 부분
                        if (!String.IsNullOrEmpty(test.ExpectedResultSplitChar) && test.ExpectedResult.Contains(test.ExpectedResultSplitChar))
                        {
                            if (test.ExpectedResult.Contains(test.ExpectedResultSplitChar))
                            {
                                // The separator is a string, so it may be several characters, and
                                // StringSplitOptions.None keeps empty pieces. Example:
                                // ExpectedResult "A|B" with separator "|" gives A and B, and a
                                // current value of B passes. Each piece must equal the value
                                // exactly, with no trimming.
                                String[] expectedResultArray = test.ExpectedResult.Split(new string[] { test.ExpectedResultSplitChar }, StringSplitOptions.None);
                                bool result = false;
                                foreach (string expected in expectedResultArray)
                                {
                                    if (expected.Equals(currentValue))
                                    {
                                        result = true;
                                        break;
                                    }
                                }

                                if (result)
                                {
                                    Utils.WriteLine("[PASS] Name : {0}, Expected Result : {1}, Current Value : {2}", test.Name, test.ExpectedResult, currentValue);
                                    infoList.Add(new InfoItem(test.Name, currentValue));
                                }
                                else
                                {
                                    Utils.WriteLine("[FAIL] Name : {0}, Expected Result : {1}, Current Value : {2}", test.Name, test.ExpectedResult, currentValue);
                                    if (test.Mandatory)
                                    {
                                        failList.Add(new FailItem("Registry Check", String.Format("{0}\\{1}\r\n  Current Value = {2}, Expected Value = {3}", test.RegKey, test.RegName, currentValue, test.ExpectedResult), test.FailComment));
                                        totalResult = false;
                                    }
                                }
                            }
                        }
                        else if (currentValue.Equals(test.ExpectedResult))
                        {
                            Utils.WriteLine("[PASS] Name : {0}, Expected Result : {1}, Current Value : {2}", test.Name, test.ExpectedResult, currentValue);
                            infoList.Add(new InfoItem(test.Name, currentValue));
                        }
                        else
                        {
                            Utils.WriteLine("[FAIL] Name : {0}, Expected Result : {1}, Current Value : {2}", test.Name, test.ExpectedResult, currentValue);
                            if (test.Mandatory)
                            {
                                failList.Add(new FailItem("Registry Check", String.Format("Registry Not Found : {0}\\{1}", test.RegKey, test.RegName), test.FailComment));
                                totalResult = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
