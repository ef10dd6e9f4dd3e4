/*
 * Stand-in for System.ServiceProcess.ServiceController, compiled in place of the framework's
 * when the program is built off Windows, where Mono has no Windows services. A "service" is
 * Running while a process of that name runs on this machine, else Stopped.
 */
using System.Diagnostics;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        private string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public void Dispose()
        {
        }

        public ServiceControllerStatus Status
        {
            get
            {
                return Process.GetProcessesByName(name).Length > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }
    }
}
