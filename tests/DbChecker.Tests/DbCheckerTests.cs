/*
 * Runs DbChecker's entry point in the test process, checking it against the dbus service and a
 * throwaway init script. Run captures what Main prints, removes the <FinaTag> markers and decodes
 * the rest from Base64 as UTF-8; its argument is the Base64 of a service name. Service runs the
 * service command for dbus and returns its exit code, which the tests use to stop dbus beforehand
 * and check its state afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class DbCheckerTests
{
    // Runs DbChecker's Main as the program starts and decodes the tagged code it prints.
    static string Run(params string[] args)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // Console.Out is put back in finally, so a Main that throws does not leave later output
        // captured.
        try { Assembly.Load("DbChecker").EntryPoint.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(console); }
        return Encoding.UTF8.GetString(Convert.FromBase64String(output.ToString().Replace("<FinaTag>", "")));
    }

    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    static int Service(string verb)
    {
        using (var process = Process.Start(new ProcessStartInfo("service", "dbus " + verb) { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    [Fact]
    public void StoppedServiceIsStartedAndReportsOne()
    {
        Service("stop");
        try
        {
            Assert.Equal("1", Run(Base64("dbus")));
            // Exit code 0 from status shows the run left dbus running; the second run expects 1
            // again with the service already up.
            Assert.Equal(0, Service("status"));
            Assert.Equal("1", Run(Base64("dbus")));
        }
        finally { Service("stop"); }
    }

    [Fact]
    public void UnknownOrNeverRunningServiceReportsZeroAndNoArgumentMinusOne()
    {
        Assert.Equal("0", Run(Base64("no-such-service")));
        Assert.Equal("-1", Run());

        // A service whose start succeeds but which never runs.
        File.WriteAllText("/etc/init.d/never-runs", "#!/bin/sh\ncase \"$1\" in start) exit 0;; *) exit 3;; esac\n");
        Process.Start("chmod", "+x /etc/init.d/never-runs").WaitForExit();
        try
        {
            // The script exits 0 on start and 3 on anything else, status included. Run goes on a
            // task with a 60-second limit, so a checker that waits forever fails the test instead
            // of hanging it.
            var run = Task.Run(() => Run(Base64("never-runs")));
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "still waiting");
            Assert.Equal("0", run.Result);
        }
        finally { File.Delete("/etc/init.d/never-runs"); }
    }
}
