/*
 * Runs the program's entry point in-process against a local API stub that the class fixture starts
 * once before these tests. Each call passes a base64-encoded UTF-8 JSON command as the only
 * argument and decodes the base64 JSON printed to standard output back into a ResultInfo.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using SpaceManager;
using Xunit;

/// <summary>
/// The port and the --urls value must match, because Stub waits until it can open a TCP connection
/// on that port.
/// </summary>
public class SpaceApiStub : Stub
{
    public SpaceApiStub() : base("SpaceApi", 5091, "--urls http://127.0.0.1:5091") { }
}

public class SpaceManagerTests : IClassFixture<SpaceApiStub>
{
    // Runs SpaceManager's Main as the program starts and decodes the ResultInfo it prints.
    static ResultInfo Run(params string[] args)
    {
        var output = new StringWriter();
        // Console.Out is swapped for a StringWriter so the printed result can be read back. The
        // finally block restores it even if Main throws, so later output does not go to a
        // discarded writer.
        var console = Console.Out;
        Console.SetOut(output);
        try { typeof(ResultInfo).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(console); }
        // The tag marker is removed before decoding, since any other text in the output would make
        // FromBase64String throw.
        var json = Encoding.UTF8.GetString(Convert.FromBase64String(output.ToString().Replace("<NorvotiaTag>", "")));
        return new JavaScriptSerializer().Deserialize<ResultInfo>(json);
    }

    /// <summary>
    /// Encodes a command the same way Run decodes results: UTF-8 bytes, then base64.
    /// </summary>
    static string Command(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json));

    [Fact]
    public void CheckCompanyAnswersTheBanksRecordOrItsRefusal()
    {
        var found = Run(Command("{\"Command\":\"CheckCompany\",\"TaxNumber\":\"204567890\",\"SenderUser\":\"nino\",\"Token\":\"t\"}"));
        Assert.True(found.Status);
        Assert.Contains("Norvotia Test LLC", found.SpaceJson);

        var missing = Run(Command("{\"Command\":0,\"TaxNumber\":\"111\",\"SenderUser\":\"nino\",\"Token\":\"t\"}"));
        Assert.False(missing.Status);
        Assert.Equal("Not Found", missing.StatusMessage);
    }

    [Fact]
    public void AccountingDataUploadsEachFileAsAPartWithTheFields()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        File.WriteAllText(Path.Combine(dir, "balance.xml"), "<b/>");
        File.WriteAllText(Path.Combine(dir, "report.pdf"), "%PDF-1");
        var result = Run(Command("{\"Command\":\"AccountingData\",\"TaxNumber\":\"204567890\",\"SenderUser\":\"nino\",\"Token\":\"t\",\"Files\":[\""
            + Path.Combine(dir, "balance.xml") + "\",\"" + Path.Combine(dir, "report.pdf") + "\"]}"));
        Assert.True(result.Status);
        Assert.Contains("\"Secret\":\"t\",\"Source\":\"Norvotia\"", result.SpaceJson);
        // The expected lengths are the byte counts of the written files: "<b/>" is 4 and "%PDF-1"
        // is 6. The name is the file name without its extension.
        Assert.Contains("{\"name\":\"balance\",\"fileName\":\"balance.xml\",\"length\":4}", result.SpaceJson);
        Assert.Contains("{\"name\":\"report\",\"fileName\":\"report.pdf\",\"length\":6}", result.SpaceJson);

        // The token is empty here, and the stub is expected to answer Bad Request.
        var refused = Run(Command("{\"Command\":1,\"TaxNumber\":\"204567890\",\"SenderUser\":\"nino\",\"Token\":\"\",\"Files\":[]}"));
        Assert.Equal("Bad Request", refused.StatusMessage);
    }

    [Fact]
    public void FailuresComeBackAsAFailedResultWithTheirMessage()
    {
        Assert.Equal("პარამეტრების სია ცარიელია", Run().StatusMessage);
        Assert.Equal("პარამეტრები გადმოცემულია არასწორ ფორმატში", Run("").StatusMessage);
        var noFiles = Run(Command("{\"Command\":1,\"TaxNumber\":\"1\",\"SenderUser\":\"u\",\"Token\":\"t\"}"));
        Assert.False(noFiles.Status);
        Assert.NotNull(noFiles.StatusMessage);
        // Input that is not valid base64 must come back as a failed result, not as an exception
        // escaping Main.
        Assert.False(Run("not base64!").Status);
    }
}
