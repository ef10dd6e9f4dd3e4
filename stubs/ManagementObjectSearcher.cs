/*
 * Stand-in for the System.Management (WMI) classes MainForm calls, compiled in place of the
 * framework's when the program is built off Windows, where Mono's WMI throws. It answers
 * Win32_Processor with the processor's name from /proc/cpuinfo, Win32_PhysicalMemory with the
 * memory from /proc/meminfo in bytes, and any other class with nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class ManagementObject
    {
        public Dictionary<string, PropertyData> Properties = new Dictionary<string, PropertyData>();

        public ManagementObject(string name, object value)
        {
            Properties[name] = new PropertyData { Value = value };
        }

        public object this[string name]
        {
            get { return Properties[name].Value; }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private string className;

        public ManagementObjectSearcher(string query)
        {
            className = query.Substring(query.LastIndexOf(' ') + 1);
        }

        public ManagementObject[] Get()
        {
            switch (className)
            {
                case "Win32_Processor":
                    string model = Field("/proc/cpuinfo", "model name");
                    return new[] { new ManagementObject("Name", model ?? RuntimeInformation.OSArchitecture + " processor") };
                case "Win32_PhysicalMemory":
                    ulong kb = ulong.Parse(Field("/proc/meminfo", "MemTotal").Split(' ')[0]);
                    return new[] { new ManagementObject("Capacity", kb * 1024) };
            }
            return new ManagementObject[0];
        }

        /// <summary>
        /// The value after the colon on the first "name : value" line with that name, or null.
        /// </summary>
        private static string Field(string file, string name)
        {
            return File.ReadAllLines(file).Where(l => l.Split(':')[0].Trim() == name)
                       .Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault();
        }

        public void Dispose()
        {
        }
    }
}
