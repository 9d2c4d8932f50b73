using System;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;

namespace DbChecker
{
	internal static class Program
	{
		[STAThread]
		private static void Main(params string[] args)
		{
			if (null == args || args.Length == 0)
			{
				TraceInfo(-1);
				return;
			}

			// Base64 decode happens outside the try, so a malformed name throws before any result
			// code is printed.
			ServiceController sc = new ServiceController(Encoding.UTF8.GetString(Convert.FromBase64String(args[0])));
			try
			{
				// Non-short-circuit | reads Status twice; StopPending is included so a stopping
				// service is restarted rather than left down.
				if (sc.Status.Equals(ServiceControllerStatus.Stopped) | sc.Status.Equals(ServiceControllerStatus.StopPending))
				{
					// A stopping service is first waited for, as Start fails on it. Each wait ends
					// after 30 seconds with an exception, so a service that never gets there reports 0.
					sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
					sc.Start();
					sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
				}

				TraceInfo(1);
			}
			catch
			{
				TraceInfo(0);
			}
		}

		private static void TraceInfo(int par)
		{
			// Code is Base64 of its decimal text inside tags: 1 success, 0 failure, -1 no
			// argument.
			Console.Out.Write("<FinaTag>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(par.ToString())) + "<FinaTag>");
		}

		private static bool HasAdminRight()
		{
			var id = WindowsIdentity.GetCurrent();
			var prp = new WindowsPrincipal(id);
			return prp.IsInRole(WindowsBuiltInRole.Administrator);
		}
	}
}
