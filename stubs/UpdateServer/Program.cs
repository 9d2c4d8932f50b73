// Stand-in for the NORVOTIA update server, which can't be had here. From a folder and a build number
// given at its start it builds the update package with DotNetZip (password = build number, non-ASCII
// letters of names written as #Uxxxx) and serves GetUpdateInfo ({build, url, hash}) and the package.
// Start: dotnet stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll FOLDER BUILD --urls http://127.0.0.1:5094
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Ionic.Zip;

var folder = Path.GetFullPath(args[0]);
var build = int.Parse(args[1]);
var package = new MemoryStream();
using (var zip = new ZipFile { Password = build.ToString() })
{
    // In ordinal order of the entries' names, so NORVOTIA.exe comes before NORVOTIA.exe.config.
    var entries = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).ToDictionary(file =>
        Regex.Replace(Path.GetRelativePath(folder, file).Replace('\\', '/'), @"[^\u0000-\u007F]", m => "#U" + ((int)m.Value[0]).ToString("X4")));
    foreach (var entry in entries.OrderBy(entry => entry.Key, StringComparer.Ordinal))
        zip.AddEntry(entry.Key, File.ReadAllBytes(entry.Value));
    zip.Save(package);
}
var hash = Convert.ToHexString(SHA256.HashData(package.ToArray())).ToLowerInvariant();

var app = WebApplication.Create(args.Skip(2).ToArray());
app.MapGet("/Program/GetUpdateInfo", (HttpRequest request) =>
    Results.Json(new { build, url = $"http://{request.Host}/NORVOTIA24_SETUP.zip", hash }));
app.MapGet("/NORVOTIA24_SETUP.zip", () => Results.Bytes(package.ToArray(), "application/zip"));
app.Run();
