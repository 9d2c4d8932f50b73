/*
 * Drives OCRForm with a reader whose document comes from the folder named in VIDEOOCR_DOCUMENT.
 * The folder holds five 40x30 pictures and the chip files. The variable is set before the form is
 * built, and the constructor shows the form and pumps messages until isEnabled turns true. The
 * reader reports through window messages, so tests either click buttons and wait with Until, or
 * feed WM_VIDEOOCR messages straight into the form's private WndProc. Model reads the form's
 * private viewModel for the chip data and the personal number.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using OCR;
using Xunit;

public class OCRTests : IDisposable
{
    /// <summary>
    /// A static readonly field, so every test in the class shares one document folder.
    /// </summary>
    static readonly string Document = MakeDocument();
    readonly OCRForm _form;

    public OCRTests()
    {
        // Created ahead of time, relative to the working directory, because
        // writeDatagroupInformation writes Authentication.txt there.
        Directory.CreateDirectory("DataGroups");
        Environment.SetEnvironmentVariable("VIDEOOCR_DOCUMENT", Document);
        _form = new OCRForm();
        _form.Show();
        Until(() => _form.isEnabled);
    }

    public void Dispose() { _form.Close(); }

    // A document on the reader: its five pictures and the chip files COM, DG1, DG11, DG15 and SOD.
    static string MakeDocument()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        foreach (var name in new[] { "ir", "colour", "uv", "chip", "face" })
            using (var picture = new Bitmap(40, 30))
                picture.Save(Path.Combine(dir, name + ".png"), ImageFormat.Png);
        File.WriteAllText(Path.Combine(dir, "DG1.bin"), "P<GEOBERIDZE<<GIORGI");
        // Fields are separated by vertical tabs; the personal number is read from the last field
        // up to the underscore.
        File.WriteAllText(Path.Combine(dir, "DG11.bin"), "GIORGI\vBERIDZE\v01001011234_TBILISI");
        File.WriteAllText(Path.Combine(dir, "DG15.bin"), "KEY");
        File.WriteAllText(Path.Combine(dir, "COM.bin"), "COM");
        File.WriteAllText(Path.Combine(dir, "SOD.bin"), "SOD");
        return dir;
    }

    // Runs the window's message loop until the condition holds.
    static void Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            // Fails with "timed out" after 20 seconds instead of hanging the run.
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            // The tests run on the form's own thread, so the reader's messages are handled only
            // while DoEvents pumps them; without it the condition would never change.
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }

    T Field<T>(string name) => (T)typeof(OCRForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
    ViewModel Model => Field<ViewModel>("viewModel");

    void Message(dllMessage.decode_stage stage) => Message((int)stage);

    void Message(int code)
    {
        // The stage or reader code travels in WParam, with LParam left at zero.
        var message = System.Windows.Forms.Message.Create(_form.Handle, dllMessage.WM_VIDEOOCR, (IntPtr)code, IntPtr.Zero);
        // Calling WndProc directly handles the message synchronously, so the very next assertion
        // already sees its effect.
        typeof(OCRForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { message });
    }

    [Fact]
    public void TheConnectedReaderEnablesTheButtonsAndShowsTheUnit()
    {
        Assert.Equal("Scanner Demo - Reader Connected", _form.Text);
        Assert.True(Field<Button>("buttonStart").Enabled);
        Assert.Equal("Unit type: 1   Serial number: STANDIN-0001   Firmware: 1.0   Video: 1.0", Field<Label>("labelUnit").Text);
    }

    [Fact]
    public void AReadShowsThePicturesKeepsTheChipDataAndClearsAtReadEnd()
    {
        Field<Button>("buttonStart").PerformClick();
        Until(() => _form.processingComplete);
        // Each of the five picture boxes must show one of the document's 40x30 pictures.
        foreach (var box in new[] { _form.pictureBoxGrey, _form.pictureBoxColour, _form.pictureBoxUV, _form.pictureBoxRFID, _form.pictureFaceBox })
            Assert.Equal(new Size(40, 30), box.Image.Size);
        Assert.Equal("01001011234", Model.PersonalNumber);
        // dgInformation is zero-based: the set entries 0, 10 and 14 match DG1, DG11 and DG15,
        // while entry 1 has no file behind it and stays 0.
        Assert.Equal(1, Model.dgInformation[0]);
        Assert.Equal(1, Model.dgInformation[10]);
        Assert.Equal(1, Model.dgInformation[14]);
        Assert.Equal(0, Model.dgInformation[1]);
        Assert.Equal(1, Model.dgInformation.activeAuthentication);
        // Waiting for the grey picture to clear catches the read-end stage, which also clears the
        // face and resets processingComplete.
        Until(() => _form.pictureBoxGrey.Image == null);
        Assert.Null(_form.pictureFaceBox.Image);
        Assert.False(_form.processingComplete);

        Model.dgInformation.writeDatagroupInformation();
        var written = File.ReadAllLines(Path.Combine("DataGroups", "Authentication.txt"));
        Assert.Equal("Active authentication: 1", written[1]);
        Assert.Equal("DG11 passive authentication: 1", written[12]);
    }

    [Fact]
    public void AReinitialisedReaderStillHandsOverTheChipDataAndTheFace()
    {
        // The reader is reinitialised before the read, and the chip data and the face must still
        // arrive afterwards.
        Model.reInitialiseReader();
        Field<Button>("buttonStart").PerformClick();
        Until(() => _form.pictureFaceBox.Image != null);
        Assert.NotNull(_form.pictureBoxRFID.Image);
        Assert.Equal("01001011234", Model.PersonalNumber);
    }

    [Fact]
    public void PicturesAreTakenOnDemandAndAReadCanBeStopped()
    {
        Field<Button>("buttonIR").PerformClick();
        Until(() => _form.pictureBoxGrey.Image != null);
        Field<Button>("buttonColour").PerformClick();
        Until(() => _form.pictureBoxColour.Image != null);
        Field<Button>("buttonUV").PerformClick();
        Until(() => _form.pictureBoxUV.Image != null);
        // Taking single pictures never reads the chip, so the RFID box stays empty.
        Assert.Null(_form.pictureBoxRFID.Image);

        Field<Button>("buttonStart").PerformClick();
        // Stopping straight after starting must still clear the pictures.
        Field<Button>("buttonStop").PerformClick();
        Until(() => _form.pictureBoxGrey.Image == null);
        Assert.Null(_form.pictureFaceBox.Image);
    }

    [Fact]
    public void ReaderMessagesSwitchTheWindowsState()
    {
        // A disconnect changes the title, clears isEnabled and disables the picture buttons; a
        // reconnect enables them again.
        Message((int)dllMessage.reader_msg.SCANNER_DISCONNECTED);
        Assert.Equal("Scanner Demo - Reader Disconnected", _form.Text);
        Assert.False(_form.isEnabled);
        Assert.False(Field<Button>("buttonIR").Enabled);
        Message(dllMessage.decode_stage.PROCESSING_COMPLETE);
        Assert.True(_form.processingComplete);
        _form.textBoxMRZ.Text = "P<GEO";
        // The read-end stage empties the MRZ text box and resets processingComplete, as the set
        // text shows.
        Message(dllMessage.decode_stage.READING_END);
        Assert.Equal("", _form.textBoxMRZ.Text);
        Assert.False(_form.processingComplete);
        Message((int)dllMessage.reader_msg.SCANNER_CONNECTED);
        Assert.True(Field<Button>("buttonIR").Enabled);
    }

    [Theory]
    [InlineData("A\vB\v12345_X", "12345")]
    [InlineData("A\vB\v999", "999")]
    [InlineData("no vertical tab", "kept")]
    public void ThePersonalNumberIsTheLastFieldOfDataGroupElevenCutAtTheUnderscore(string data, string expected)
    {
        // Preset so that data with no vertical tab can be seen to leave the value unchanged.
        Model.PersonalNumber = "kept";
        var bytes = Encoding.UTF8.GetBytes(data);
        var buffer = Marshal.AllocHGlobal(bytes.Length);
        Marshal.Copy(bytes, 0, buffer, bytes.Length);
        typeof(ViewModel).GetMethod("RFIDCallback", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Model, new object[] { 0u, buffer, bytes.Length, 0x400 });
        // The buffer is freed as soon as the callback returns, so the callback has to have read it
        // by then.
        Marshal.FreeHGlobal(buffer);
        Assert.Equal(expected, Model.PersonalNumber);
    }
}
