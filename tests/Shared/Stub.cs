using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Starts a stand-in server built under stubs/ for a test class, waits for its port and stops it
/// when the class is done.
/// </summary>
public class Stub : IDisposable
{
    public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
    readonly Process _process;

    public Stub(string name, int port, string args)
    {
        var config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
        var dll = Path.Combine(Root, "stubs", name, "bin", config, "net10.0", name + ".dll");
        _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {args}") { UseShellExecute = false });
        for (var deadline = DateTime.Now.AddSeconds(60); ; Thread.Sleep(200))
        {
            try { using (new TcpClient("127.0.0.1", port)) return; }
            catch (SocketException) when (DateTime.Now < deadline && !_process.HasExited) { }
        }
    }

    static string FindRoot(string dir) =>
        File.Exists(Path.Combine(dir, "Enterprise.sln")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill();
    }
}
