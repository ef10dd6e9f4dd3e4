/*
 * Builds a fresh working folder under the temp path, optionally with a config file, seeds registry
 * values and sized files, then runs a Vertification against a JSON check list while capturing
 * every log line. Tests construct it, may call SetRegistry and MakeFile, and then call Run. Run
 * changes the process's current directory and the Utils log sink, both shared by the whole
 * process, so runs must not overlap. The assembly attribute below keeps xUnit from running test
 * classes in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallVerification.Tests
{
    /// <summary>
    /// Runs Vertification the way MainForm does, from a new folder that holds conf/config.properties
    /// unless the config text is null, and keeps what Utils.WriteLine logged during the run.
    /// </summary>
    internal class CheckRun : ILog
    {
        public const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\InstallVerificationTests";
        /// <summary>
        /// Backslashes are doubled so the key survives as a single string inside the single-quoted
        /// JSON that Suite builds.
        /// </summary>
        public static readonly string RegKeyJson = "RegKey: '" + Key.Replace(@"\", @"\\") + "'";

        /// <summary>
        /// A GUID formatted without dashes gives every instance its own folder, so runs never share
        /// files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "iv-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Log = new List<string>();
        public Vertification Result;

        public CheckRun(string config)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "conf"));
            // A null config leaves conf empty, which lets a test reach the path where
            // config.properties is absent.
            if (config != null)
            {
                File.WriteAllText(Path.Combine(Folder, "conf", "config.properties"), config);
            }
        }

        public static string Suite(string category, params string[] testCases)
        {
            // The case strings are pasted in verbatim, so each one must already be a JSON object;
            // with none given, TestCases is an empty array.
            return "[{ TestName: 'tests', TestCategory: '" + category + "', TestCases: [" + String.Join(",", testCases) + "] }]";
        }

        public static void SetRegistry(string key, string name, string value)
        {
            // Everything up to the first backslash is dropped, so the value always goes under
            // HKEY_LOCAL_MACHINE, whatever hive the key names; CreateSubKey also opens a key that
            // already exists.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key.Substring(key.IndexOf('\\') + 1)))
            {
                k.SetValue(name, value);
            }
        }

        public string MakeFile(string relativePath, int size)
        {
            string path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file holds size zero bytes, so only its length carries meaning.
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public CheckRun Run(string json)
        {
            // The directory is set first so that a relative conf/config.properties resolves inside
            // this run's folder.
            Directory.SetCurrentDirectory(Folder);
            Utils.SetLog(this);
            Result = new Vertification(json, "1.0");
            Result.Run();
            return this;
        }

        public void WriteLine()
        {
            Log.Add("");
        }

        public void WriteLine(string str)
        {
            Log.Add(str);
        }

        public void WriteLine(string text, params object[] args)
        {
            Log.Add(String.Format(text, args));
        }
    }
}
