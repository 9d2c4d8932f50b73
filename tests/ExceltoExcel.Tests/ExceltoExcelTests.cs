/*
 * Drives the ConvertToUnicode form through its toolbar buttons and reads or sets its private
 * fields by reflection. Real .xls and .xlsx inputs are built with NPOI, and the upper and lower
 * SpreadsheetGear grids are read back. Each test gets a fresh form that is already shown. Open and
 * Convert queue their Modal answers before clicking, because each click blocks in a modal window
 * until Modal answers it. Dispose closes the form and calls Modal.Check, so an unanswered window
 * or a leftover answer fails the test that caused it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel_to_Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Xunit;

public class ExceltoExcelTests : IDisposable
{
    readonly ConvertToUnicode _form = new ConvertToUnicode();

    public ExceltoExcelTests() { _form.Show(); }

    public void Dispose() { _form.Dispose(); Modal.Check(); }

    /// <summary>
    /// Reads a private instance field by name. A misspelt name makes GetField return null, and the
    /// call then throws a NullReferenceException.
    /// </summary>
    T Field<T>(string name) => (T)typeof(ConvertToUnicode).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);

    /// <summary>
    /// Invokes a private instance method. Anything the method throws reaches the test wrapped in a
    /// TargetInvocationException.
    /// </summary>
    object Call(string method, params object[] args) =>
        typeof(ConvertToUnicode).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, args);

    /// <summary>
    /// Row and column are zero-based. workbookView1 holds the opened file and workbookView2 holds
    /// the converted result.
    /// </summary>
    IRange Source(int row, int column) => Field<WorkbookView>("workbookView1").ActiveWorkbook.Worksheets[0].Range[row, column];
    IRange Result(int row, int column) => Field<WorkbookView>("workbookView2").ActiveWorkbook.Worksheets[0].Range[row, column];

    /// <summary>
    /// Each inner array is one sheet row. A null entry leaves its cell uncreated, and a double gets
    /// the "0.00" format. Any other entry is cast to string, so other types throw.
    /// </summary>
    static string Workbook(NPOI.SS.UserModel.IWorkbook book, string extension, params object[][] rows)
    {
        var sheet = book.CreateSheet("Sheet1");
        var money = book.CreateCellStyle();
        money.DataFormat = book.CreateDataFormat().GetFormat("0.00");
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
            {
                if (rows[r][c] == null) continue;
                // GetRow returns null until a row exists, so the first written cell of each row
                // creates it.
                var cell = (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c);
                if (rows[r][c] is double) { cell.SetCellValue((double)rows[r][c]); cell.CellStyle = money; }
                else cell.SetCellValue((string)rows[r][c]);
            }
        // A GUID name keeps files from parallel or repeated runs from colliding in the temp
        // folder.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        using (var file = File.Create(path)) book.Write(file);
        return path;
    }

    void Open(string path)
    {
        // The answer must be queued before the click, because PerformClick does not return until
        // the open dialog is closed.
        Modal.ChooseFile(path, "Open");
        Field<ToolStripButton>("strButtonOpen").PerformClick();
    }

    void Convert(int font)
    {
        // The combo's index picks the source font table.
        Field<ToolStripComboBox>("toolComboFont").SelectedIndex = font;
        Field<ToolStripButton>("strButtonConvert").PerformClick();
    }

    [Fact]
    public void OpeningAWorkbookFillsTheUpperGridAndEnablesSaveAndConvert()
    {
        Assert.False(Field<ToolStripButton>("strButtonConvert").Enabled);
        // A single row with text in column 0 and 3.5 in column 1.
        Open(Workbook(new XSSFWorkbook(), ".xlsx", new object[] { "saxeli", 3.5 }));
        Assert.Equal("saxeli", Source(0, 0).Value);
        Assert.Equal(3.5, Source(0, 1).Value);
        Assert.True(Field<ToolStripButton>("strButtonConvert").Enabled);
        Assert.True(Field<ToolStripButton>("strButtonSave").Enabled);
    }

    [Fact]
    public void ConvertingWritesTheChosenFontsTextWithItsFormatUpToTheEmptyCells()
    {
        Open(Workbook(new HSSFWorkbook(), ".xls",
            new object[] { "saxeli", "Tanxa", null, "gvari" },
            new object[] { "giorgi", 12.5 },
            new object[] { null, "Tanxa" },
            new object[] { "nino" }));
        // Index 5 converts the whole block, but the empty cells at row 0 column 2 and row 2 column
        // 0 end the scan. That is why "gvari" and "nino", which lie beyond them, stay empty.
        Convert(5);
        Assert.Equal("სახელი", Result(0, 0).Value);
        Assert.Equal("@", Result(0, 0).NumberFormat);
        // A number comes back as text ("12.5") that keeps its "0.00" format, while converted text
        // gets the "@" text format.
        Assert.Equal("12.5", Result(1, 1).Value);
        Assert.Equal("0.00", Result(1, 1).NumberFormat);
        Assert.Null(Result(3, 0).Value);
        Assert.Null(Result(0, 3).Value);
    }

    [Fact]
    public void OrisSpliterConvertsAndSplitsTheNumbersOfColumnZero()
    {
        Open(Workbook(new HSSFWorkbook(), ".xls",
            new object[] { "ÁÀÍÊÉ 12345678 54321", "ÁÀÍÊÉ" },
            new object[] { "ÃÀÃÀ 1234", "ÃÀ" }));
        // Queued after Open has returned, so the message box pressed here is the one raised by the
        // Convert(3) click.
        Modal.Press("OK");
        Convert(3);
        // With index 3, columns 0 and 1 get the two numbers split out of column 0, and the
        // converted text moves to columns 2 and 3.
        Assert.Equal("12345678", Result(0, 0).Value);
        Assert.Equal("54321", Result(0, 1).Value);
        Assert.Equal("ბანკი 12345678 54321", Result(0, 2).Value);
        Assert.Equal("ბანკი", Result(0, 3).Value);
        // Row 1 holds only the four-digit 1234, so both split columns get empty strings.
        Assert.Equal("", Result(1, 0).Value);
        Assert.Equal("", Result(1, 1).Value);
    }

    [Fact]
    public void SavingWritesTheLowerGridAsXlsAndClearingEmptiesBothGrids()
    {
        Open(Workbook(new HSSFWorkbook(), ".xls", new object[] { "Tanxa", 7.0 }));
        Convert(5);
        var saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
        Modal.ChooseFile(saved, "Save");
        Field<ToolStripButton>("strButtonSave").PerformClick();
        // Reopens the saved file with SpreadsheetGear itself, so the check is on what was actually
        // written to disk.
        var book = Factory.GetWorkbook(saved, System.Globalization.CultureInfo.CurrentCulture);
        Assert.Equal("თანხა", book.Worksheets[0].Range[0, 0].Value);
        Assert.Equal("@", book.Worksheets[0].Range[0, 0].NumberFormat);
        // The 7.0 typed into the source is written as the text "7".
        Assert.Equal("7", book.Worksheets[0].Range[0, 1].Value);

        Field<ToolStripButton>("btnClear").PerformClick();
        Assert.Null(Source(0, 0).Value);
        Assert.Null(Result(0, 0).Value);

        // A file open elsewhere: the error is shown and the result view is unlocked again.
        Modal.ChooseFile(saved, "Save");
        // The save dialog is answered first, then two message boxes are pressed OK; the last one's
        // text must mention the sharing violation.
        Modal.Press("OK");
        Modal.Press("OK");
        // FileShare.None holds the file exclusively for the duration of the click, so the save
        // fails.
        using (new FileStream(saved, FileMode.Open, FileAccess.Read, FileShare.None))
            Field<ToolStripButton>("strButtonSave").PerformClick();
        Assert.Contains("Sharing violation", Modal.Messages.Last());
        // Monitor locks are reentrant, so testing from the UI thread would succeed even while the
        // lock is held. The TryEnter therefore runs on another thread, where success shows that
        // nothing still holds the result view's lock.
        var gate = typeof(WorkbookView).GetField("_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Field<WorkbookView>("workbookView2"));
        Assert.True(System.Threading.Tasks.Task.Run(() =>
        {
            if (!System.Threading.Monitor.TryEnter(gate)) return false;
            System.Threading.Monitor.Exit(gate);
            return true;
        }).Result);
    }

    [Theory]
    [InlineData("GeomegasoftToUnicode", "фиЕъЖ!", "აბთხЖ!")]
    [InlineData("OrisToUnicode", "ÀÁäÞ1", "აბჰძ1")]
    [InlineData("SarishviliToUnicode", "ÀÁ¼½", "აბჰ½")]
    [InlineData("PontolacToUnicode", "ÀÁãÇ", "აბჯÇ")]
    [InlineData("AcadnusxToUnicode", "abZC1", "აბძჩ1")]
    [InlineData("GrigoliaToUnicode", "АБг5", "აბჯ5")]
    [InlineData("SuperFinToUnicode", "ÀÁäx", "აბჰx")]
    [InlineData("InfoBugalteriaToUnicode", "‹Œ¿a", "აბჰa")]
    public void EachFontTableMapsItsLettersAndKeepsTheRest(string table, string source, string expected)
    {
        // Each table takes the text plus two zeros. The expected values show mapped letters and
        // digits, punctuation and letters outside the table left as they were.
        Assert.Equal(expected, Call(table, source, 0, 0));
    }

    [Fact]
    public void SplitTakesTheLastLongAndTheLastMediumNumber()
    {
        // The "stale" entry must be gone afterwards, which shows that Split empties the list
        // before filling it.
        var parts = new ArrayList { "stale" };
        Call("Split", parts, "1234 12345678 123456789 9.5 54321 1234.56  x");
        // 123456789 wins over 12345678 as the long number, and 1234.56 wins over 54321 and 1234 as
        // the medium one. 9.5 and "x" are taken as neither.
        Assert.Equal(new ArrayList { "123456789", "1234.56" }, parts);
    }
}
