/*
 * Exercises LorriVia's update cycle against the UpdateServer stub on port 5095, which serves build
 * 120 of a package made in a temp folder. Each test points ProgramFiles(x86), or ProgramFiles in a
 * 32-bit process, at a fresh empty temp folder and deletes the cached zip, so PrepeareUpdate,
 * ExecuteUpdate, ResumeApplication and ClearUpdate start with nothing installed and nothing
 * downloaded.
 */
using System;
using System.IO;
using LorriVia;
using LorriVia.Helpers;
using Xunit;

// Serves build 120 of a package holding a non-ASCII name, a subfolder and a NORVOTIA.exe to restart.
public class UpdateServerStub : Stub
{
    /// <summary>
    /// Passes the package folder, the served build number and the listening URL to the stub as its
    /// command line.
    /// </summary>
    public UpdateServerStub() : base("UpdateServer", 5095, "\"" + Package() + "\" 120 --urls http://127.0.0.1:5095") { }

    static string Package()
    {
        // Creates GUID/sub in one call and returns the GUID folder through Parent.
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "sub")).Parent.FullName;
        File.WriteAllText(Path.Combine(dir, "ანგარიში.txt"), "ორი");
        File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "three");
        // LorriVia's own assembly is copied in as NORVOTIA.exe so that ResumeApplication has a
        // real executable to start.
        File.Copy(typeof(ProgressDispatcher).Assembly.Location, Path.Combine(dir, "NORVOTIA.exe"));
        return dir;
    }
}

public class LorriViaTests : IClassFixture<UpdateServerStub>
{
    readonly string _programFiles = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string _download = Path.Combine(Path.GetTempPath(), "NORVOTIAUpdate", "NORVOTIA24_SETUP.zip");

    public LorriViaTests()
    {
        // A 64-bit process reads ProgramFiles(x86), so whichever variable the bitness selects is
        // redirected.
        Environment.SetEnvironmentVariable(IntPtr.Size == 8 ? "ProgramFiles(x86)" : "ProgramFiles", _programFiles);
        File.Delete(_download);
    }

    [Fact]
    public void ANewerBuildIsDownloadedExtractedRestartedAndCleared()
    {
        var folder = Directory.CreateDirectory(Path.Combine(_programFiles, "NORVOTIA")).FullName;
        // Build 100 is older than the served 120, so the zip is fetched; false here goes with a
        // fresh download.
        Assert.False(Static.PrepeareUpdate(100));
        Assert.True(File.Exists(_download));
        Assert.True(Static.ExecuteUpdate());
        Assert.Equal("ორი", File.ReadAllText(Path.Combine(folder, "ანგარიში.txt")));
        Assert.Equal("three", File.ReadAllText(Path.Combine(folder, "sub", "b.txt")));
        Static.ResumeApplication();
        Static.ClearUpdate();
        Assert.False(File.Exists(_download));
    }

    [Fact]
    public void TheDownloadIsKeptOnlyWhenItsHashMatches()
    {
        // The installed build 120 is not older than the served one, so the result is null and
        // nothing is downloaded.
        Assert.Null(Static.PrepeareUpdate(120));
        Assert.False(File.Exists(_download));
        // The first call for build 119 downloads and returns false. The second finds a zip whose
        // hash matches and returns true. A corrupted zip is replaced by the same bytes and returns
        // false again.
        Assert.False(Static.PrepeareUpdate(119));
        var downloaded = File.ReadAllBytes(_download);
        Assert.True(Static.PrepeareUpdate(119));
        File.WriteAllText(_download, "corrupt");
        Assert.False(Static.PrepeareUpdate(119));
        Assert.Equal(downloaded, File.ReadAllBytes(_download));
    }

    [Fact]
    public void WithoutTheProgramFolderNothingIsExtracted()
    {
        // No NORVOTIA folder is created, so ExecuteUpdate refuses and the redirected folder stays
        // empty.
        Assert.False(Static.PrepeareUpdate(100));
        Assert.False(Static.ExecuteUpdate());
        Assert.Empty(Directory.GetFileSystemEntries(_programFiles));
    }
}
