/*
 * Reads a registry value from a full path string whose first segment names a hive, returning an
 * empty string instead of failing.
 */
using System;

using Microsoft.Win32;

namespace InstallVerification
{
    public class RegistryCheck
    {
        private string[] COMMON_ROOT_ELEMENTS = new string[]
	        { 
	            "HKEY_CLASSES_ROOT",
	            "HKEY_CURRENT_USER",
	            "HKEY_LOCAL_MACHINE",
	            "HKEY_USERS",
	            "HKEY_CURRENT_CONFIG"
	        };

        /// <summary>
        /// Maps a hive name, case-insensitively through ToUpper, to its predefined RegistryKey; any
        /// other name, including abbreviations such as HKLM, gives null.
        /// </summary>
        public static RegistryKey GetRootElementRegistryKey(string name)
        {
            switch (name.ToUpper())
            {
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
            }
            return null;
        }

        public static string GetValue(string key, string name)
        {
            try
            {

                // Splits at the first backslash, so "HKEY_LOCAL_MACHINE\SOFTWARE\App" gives the
                // hive HKEY_LOCAL_MACHINE and the subkey SOFTWARE\App, which is opened read-only.
                int index = key.IndexOf('\\');
                if (index >= 0)
                {
                    RegistryKey baseKey = GetRootElementRegistryKey(key.Substring(0, index));

                    if (baseKey != null)
                    {
                        baseKey = baseKey.OpenSubKey(key.Substring(index + 1));
                        if (baseKey != null)
                        {
                            // A missing value makes GetValue return null, so ToString throws; the
                            // catch logs it and the method returns an empty string, the same
                            // result as a missing key or hive. The opened subkey is closed either
                            // way.
                            using (baseKey)
                            {
                                return baseKey.GetValue(name).ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLine(ex.Message);
            }

            return "";

        }
    }
}
