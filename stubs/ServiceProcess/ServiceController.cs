// Stand-in for System.ServiceProcess.ServiceController: the Windows service manager is a host these
// machines lack, so this drives the machine's own services through Debian's `service NAME status|start`.
using System;
using System.Diagnostics;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class ServiceController
    {
        private readonly string _name;

        public ServiceController(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Exit code 0 of `service NAME status` is Running; any other code is Stopped. A name that
        /// `service` does not know throws InvalidOperationException, as the real class does.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get { return Service("status") == 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            if (Service("start") != 0)
                throw new InvalidOperationException("Cannot start service " + _name + " on computer '.'.");
        }

        /// <summary>Throws TimeoutException when the status is not reached in time.</summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            while (Status != desiredStatus)
            {
                if (clock.Elapsed > timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        private int Service(string verb)
        {
            var info = new ProcessStartInfo("service", "\"" + _name + "\" " + verb)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (error.Contains("unrecognized service"))
                    throw new InvalidOperationException("Service " + _name + " was not found on computer '.'.");
                return process.ExitCode;
            }
        }
    }
}
