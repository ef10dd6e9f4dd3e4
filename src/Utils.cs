/*
 * Shared static helpers for the checks: reading properties files, running java.exe on values
 * marked ENC(, querying a Windows service, building an IDatabase from a JDBC URL, identity
 * queries, and logging. Every WriteLine goes to the console and verification.txt, and also to the
 * ILog registered by SetLog, which MainForm sets to itself.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Diagnostics;
using System.ServiceProcess;

using System.Security.Principal;
using System.Windows.Forms;

namespace InstallVerification
{
    public class Utils
    {
        /// <summary>
        /// Parses key=value lines into a dictionary, returning null if the file is missing or if
        /// handling any line throws, including a failing GetPassword.
        /// </summary>
        public static Dictionary<String,String> GetJavaProperties(String filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            Dictionary<String, String> ret = null;

            try
            {
                ret = new Dictionary<string,string>();

                string[] lines = File.ReadAllLines(filePath);

                foreach (string s in lines)
                {
                    string temp = s.Trim();

                    // Lines whose trimmed text starts with # are treated as comments, and blank
                    // lines or lines without = are skipped as well.
                    if (temp.IndexOf("#") != 0)
                    {
                        int index = temp.IndexOf('=');

                        if (index >= 0)
                        {
                            // The split is at the first =, so values may contain =; for example, "
                            // url = a=b " gives the key "url" and the value "a=b".
                            string key = temp.Remove(index).Trim();

                            string value = temp.Substring(index + 1).Trim();

                            if (value.IndexOf("ENC(") == 0)
                            {
                                value = GetPassword(value);
                            }

                            // The first occurrence of a key wins; later duplicates are logged and
                            // dropped.
                            if (ret.ContainsKey(key))
                            {
                                WriteLine("There is same key. {0} is ignored.",key);
                            }
                            else
                            {
                                ret.Add(key, value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLine(ex.Message);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Runs java.exe with DBPatchManager and the quoted value as arguments, escaping embedded
        /// double quotes as \", and returns the trimmed standard output.
        /// </summary>
        private static String GetPassword(string encStr)
        {

            Process p = Process.Start(new ProcessStartInfo("java.exe", string.Format(@"DBPatchManager ""{0}""", encStr.Replace("\"", "\\\"")))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });

            if (p == null)
            {
                throw new InvalidOperationException("??");
            }

            // Standard output is read to the end before WaitForExit, so the child cannot block on
            // a full output pipe while this thread waits for it to exit.
            String ret = p.StandardOutput.ReadToEnd();

            p.WaitForExit();

            p.Close();

            return ret.Trim();
        }

        /// <summary>
        /// ServiceController.Status throws InvalidOperationException when no service with that name
        /// exists.
        /// </summary>
        public static ServiceControllerStatus GetWindowsServiceStatus(string serviceName)
        {
            using (ServiceController sc = new ServiceController(serviceName))
            {
                return sc.Status;
            }
        }

        /// <summary>
        /// Turns a JDBC URL into an ADO.NET connection string and a matching IDatabase; the
        /// connection is not opened here.
        /// </summary>
        public static IDatabase GetDatabaseTest(string configDBURL, string id, string password)
        {
            IDatabase db = null;

            try
            {
                string host = "";
                string port = "";
                string databaseName = "";
                string connectionString = "";

                string[] configDBURLTokens = configDBURL.Split(new string[] { "//" }, StringSplitOptions.None);

                string[] configDBURLTokens1 = configDBURLTokens[0].Split(new char[] { ':' });

                if (configDBURLTokens1[1].Equals("postgresql"))
                {
                    // In jdbc:postgresql://dbhost:5432/mi, '/' separates "dbhost:5432" from the
                    // database "mi", and ':' then separates the host dbhost from the port 5432,
                    // which is also the port taken when the URL names none.
                    string[] configDBURLTokens2 = configDBURLTokens[1].Split(new char[] { '/' });

                    databaseName = configDBURLTokens2[1];

                    string[] configDBURLTokens3 = configDBURLTokens2[0].Split(new char[] { ':' });

                    host = configDBURLTokens3[0];
                    port = configDBURLTokens3.Length > 1 ? configDBURLTokens3[1] : "5432";

                    connectionString = string.Format("Server={0};Port={1};Username={2};Password={3};Database={4}",
                                                        host, port, id, password, databaseName);

                    db = new PostgreSQLTest();
                }
                else if (configDBURLTokens1[1].Equals("sqlserver"))
                {
                    // Two SQL Server layouts are handled: properties serverName=, port= and
                    // databaseName= separated by ';', or the host:port;databaseName= form in the
                    // else branch.
                    if(configDBURLTokens[1].Contains("serverName="))
                    {
                        string[] configDBURLTokens2 = configDBURLTokens[1].Split(new char[] { ';' });

                        for (int i=0; i < configDBURLTokens2.Length; i++)
                        {
                            if(configDBURLTokens2[i].Contains("serverName="))
                            {
                                int index = configDBURLTokens2[i].IndexOf("serverName=");
                                host = configDBURLTokens2[i].Substring(index + "serverName=".Length);

                                // The C# literal is two backslashes; if present, the host is cut
                                // at their last occurrence, dropping what follows.
                                if(host.Contains("\\\\"))
                                {
                                    host = host.Remove(host.LastIndexOf("\\\\"));
                                }
                            }else if(configDBURLTokens2[i].Contains("port="))
                            {
                                // The text after port= is joined to host with a comma below,
                                // giving the host,port form SqlConnection expects.
                                port = configDBURLTokens2[i].Substring(configDBURLTokens2[i].IndexOf("port=") + "port=".Length);
                            }
                            else if(configDBURLTokens2[i].Contains("databaseName="))
                            {
                                databaseName = configDBURLTokens2[i].Substring(configDBURLTokens2[i].IndexOf("databaseName=") + "databaseName=".Length);
                            }
                        }                        

                        host = host + "," + port;

                        connectionString = string.Format("server = {0};uid = {1}; pwd = {2};database = {3}",
                                                        host, id, password, databaseName);

                        db = new MSSQLTest();
                    }
                    else {
                        string[] configDBURLTokens2 = configDBURLTokens[1].Split(new char[] { ';' });

                        string databaseToken = Array.Find(configDBURLTokens2, t => t.Contains("databaseName="));
                        databaseName = databaseToken.Substring(databaseToken.IndexOf("databaseName=") + "databaseName=".Length);

                        host = configDBURLTokens2[0].Replace(':', ',');

                        connectionString = string.Format("server = {0};uid = {1}; pwd = {2};database = {3}",
                                                            host, id, password, databaseName);

                        db = new MSSQLTest();
                    }
                }
                else
                {
                    return null;
                }

                db.SetConnectionString(connectionString);
            }
            catch (Exception)
            {
                // Any exception, for example an index past the end of a split, yields null rather
                // than propagating, just as an unknown scheme does.
                return null;
            }

            return db;
        }


        public static String GetCurrentUserName()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            return wi.Name;
        }

        /// <summary>
        /// Checks membership in the built-in Administrators role for the current token; under UAC,
        /// a non-elevated process reports false.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Opened when Utils is first used, relative to the current directory, and replaces any
        /// existing verification.txt; each write is flushed so the file stays current even if the
        /// process ends abruptly.
        /// </summary>
        static StreamWriter file = new StreamWriter("verification.txt");
        /// <summary>
        /// Null until SetLog is called, so until then output goes only to the console and the file.
        /// </summary>
        static ILog log = null;

        public static void WriteLine()
        {
            if (log != null)
            {
                log.WriteLine();
            }

            Console.WriteLine();
            file.WriteLine();
            file.Flush();
        }

        public static void WriteLine(string text)
        {
            if (log != null)
            {
                log.WriteLine(text);
            }
            Console.WriteLine(text);
            file.WriteLine(text);
            file.Flush();
        }

        public static void WriteLine(string text, params object[] args)
        {
            if (log != null)
            {
                log.WriteLine(text, args);
            }
            Console.WriteLine(text,args);
            file.WriteLine(text, args);
            file.Flush();
        }


        public static void SetLog(ILog l)
        {
            log = l;
        }
    }
}
