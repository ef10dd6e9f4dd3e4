/*
 * Static file-system probes that report whether a directory's access rules grant write, whether a
 * file can be opened exclusively, and whether a directory can be renamed. Each probe answers with
 * a bool instead of throwing for the usual failures, and IsDirectoryLocked logs its failure reason
 * through Utils.WriteLine.
 */
using System;

using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace InstallVerification
{
    public class FileCheck
    {   
        /// <summary>
        /// Scans every explicit and inherited rule, for any identity and not only the current user,
        /// and a rule counts only if it carries all bits of FileSystemRights.Write. The result is
        /// true when at least one such Allow rule exists and no such Deny rule does, so a single
        /// Write Deny for anyone gives false.
        /// </summary>
        public static bool HasWritePermissionOnDir(string path)
        {
            bool write = false;
            bool deny = false;

            DirectorySecurity ds = Directory.GetAccessControl(path);

            if (ds == null)
            {
                return false;
            }

            AuthorizationRuleCollection rules = ds.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));

            if (rules == null)
            {
                return false;
            }

            foreach (FileSystemAccessRule rule in rules)
            {
                if ((FileSystemRights.Write & rule.FileSystemRights) == FileSystemRights.Write)
                {
                    if (rule.AccessControlType == AccessControlType.Allow)
                    {
                        write = true;
                    }
                    else if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        deny = true;
                    }
                }
            }

            return write && !deny;
        }
        public static bool IsFileLocked(string fullFileName)
        {
            FileInfo file = new FileInfo(fullFileName);
            FileStream stream = null;

            try
            {
                // FileShare.None makes the open fail with an IOException while any other handle is
                // open on the file; UnauthorizedAccessException is not an IOException, so it
                // propagates to the caller.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        public static bool IsDirectoryLocked(string path)
        {
            // The tick suffix gives a sibling name that is unlikely to exist already; the
            // directory is renamed away and back, and an exception from either move counts as
            // locked. If only the move back failed, it is tried again for up to ten seconds, so
            // the directory is not left under the temporary name.
            string newPath = path + "_" + DateTime.Now.Ticks;
            DirectoryInfo dirInfo = new DirectoryInfo(path);

            try
            {
                dirInfo.MoveTo(newPath);
                Thread.Sleep(10);
                dirInfo.MoveTo(path);
            }
            catch(Exception e)
            {
                Utils.WriteLine(e.Message);
                for (int i = 0; i < 100 && Directory.Exists(newPath); i++)
                {
                    Thread.Sleep(100);
                    try
                    {
                        Directory.Move(newPath, path);
                    }
                    catch (Exception)
                    {
                    }
                }
                return true;
            }

            return false;
        }
        
    }
}
