// Stand-in for the SpreadsheetGear spreadsheet component, which no registry serves: only the members
// ExceltoExcel calls. Workbooks live in memory; reading .xls/.xlsx and writing .xls is handed to NPOI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace SpreadsheetGear
{
    public enum FileFormat
    {
        Excel8
    }

    public interface IRange
    {
        IRange this[int row, int column] { get; }
        IRange Cells { get; }
        object Value { get; set; }
        string NumberFormat { get; set; }
        void Clear();
    }

    public interface IWorksheet
    {
        IRange Range { get; }
        IRange Cells { get; }
    }

    public interface IWorksheets
    {
        IWorksheet this[int index] { get; }
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        IWorksheet ActiveWorksheet { get; }
        void SaveAs(string filename, FileFormat fileFormat);
    }

    public static class Factory
    {
        internal static IWorkbook GetWorkbook() => new Workbook(new[] { new Worksheet("Sheet1") });

        /// <summary>
        /// The culture argument is ignored here. Formula cells keep only their cached result, so a
        /// workbook read by this stub holds plain values where SpreadsheetGear would keep the
        /// formulas.
        /// </summary>
        public static IWorkbook GetWorkbook(string filename, CultureInfo culture)
        {
            using (var stream = File.OpenRead(filename))
            {
                var source = WorkbookFactory.Create(stream);
                var sheets = new List<Worksheet>();
                for (int i = 0; i < source.NumberOfSheets; i++)
                {
                    var sheet = new Worksheet(source.GetSheetName(i));
                    foreach (IRow row in source.GetSheetAt(i))
                        foreach (var cell in row.Cells)
                        {
                            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                            object value = type == CellType.String ? cell.StringCellValue
                                : type == CellType.Numeric ? cell.NumericCellValue
                                : type == CellType.Boolean ? (object)cell.BooleanCellValue : null;
                            if (value != null)
                                sheet.Cells[Tuple.Create(cell.RowIndex, cell.ColumnIndex)] = new Cell { Value = value, NumberFormat = cell.CellStyle.GetDataFormatString() };
                        }
                    sheets.Add(sheet);
                }
                return new Workbook(sheets);
            }
        }
    }

    internal class Cell
    {
        public object Value;
        public string NumberFormat = "General";
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        public readonly List<Worksheet> Sheets;

        public Workbook(IEnumerable<Worksheet> sheets) { Sheets = sheets.ToList(); }

        public IWorksheets Worksheets => this;
        /// <summary>
        /// This stub always returns the first sheet, whichever sheet the file marks as active,
        /// unlike SpreadsheetGear.
        /// </summary>
        public IWorksheet ActiveWorksheet => Sheets[0];
        public IWorksheet this[int index] => Sheets[index];

        public void SaveAs(string filename, FileFormat fileFormat)
        {
            var book = new HSSFWorkbook();
            var styles = new Dictionary<string, ICellStyle>();
            foreach (var sheet in Sheets)
            {
                var target = book.CreateSheet(sheet.Name);
                foreach (var entry in sheet.Cells)
                {
                    var row = target.GetRow(entry.Key.Item1) ?? target.CreateRow(entry.Key.Item1);
                    var cell = row.CreateCell(entry.Key.Item2);
                    var value = entry.Value.Value;
                    // Only numbers and booleans are written as such; any other value, a DateTime
                    // or decimal included, is written as its ToString text, where SpreadsheetGear
                    // would store a number.
                    if (value is double || value is int) cell.SetCellValue(Convert.ToDouble(value));
                    else if (value is bool) cell.SetCellValue((bool)value);
                    else cell.SetCellValue(value.ToString());
                    if (!styles.TryGetValue(entry.Value.NumberFormat, out var style))
                    {
                        style = styles[entry.Value.NumberFormat] = book.CreateCellStyle();
                        style.DataFormat = book.CreateDataFormat().GetFormat(entry.Value.NumberFormat);
                    }
                    cell.CellStyle = style;
                }
            }
            using (var stream = File.Create(filename))
                book.Write(stream);
        }
    }

    internal class Worksheet : IWorksheet
    {
        public readonly Dictionary<Tuple<int, int>, Cell> Cells = new Dictionary<Tuple<int, int>, Cell>();

        public Worksheet(string name) { Name = name; }

        public string Name { get; }
        public IRange Range => new Range(this, -1, -1);
        IRange IWorksheet.Cells => Range;
    }

    /// <summary>
    /// One cell, or the whole sheet when row and column are -1.
    /// </summary>
    internal class Range : IRange
    {
        private readonly Worksheet _sheet;
        private readonly Tuple<int, int> _key;

        public Range(Worksheet sheet, int row, int column)
        {
            _sheet = sheet;
            _key = Tuple.Create(row, column);
        }

        public IRange this[int row, int column] => new Range(_sheet, Math.Max(_key.Item1, 0) + row, Math.Max(_key.Item2, 0) + column);
        public IRange Cells => this;

        public object Value
        {
            get { return _sheet.Cells.TryGetValue(_key, out var cell) ? cell.Value : null; }
            set
            {
                if (value == null) { _sheet.Cells.Remove(_key); return; }
                Cell().Value = value;
            }
        }

        public string NumberFormat
        {
            get { return _sheet.Cells.TryGetValue(_key, out var cell) ? cell.NumberFormat : "General"; }
            set { Cell().NumberFormat = value; }
        }

        public void Clear()
        {
            if (_key.Item1 < 0) _sheet.Cells.Clear();
            else _sheet.Cells.Remove(_key);
        }

        private Cell Cell()
        {
            if (!_sheet.Cells.TryGetValue(_key, out var cell))
                _sheet.Cells[_key] = cell = new Cell();
            return cell;
        }
    }
}

namespace SpreadsheetGear.Windows.Forms
{
    using System.Windows.Forms;

    /// <summary>
    /// Shows the active worksheet of its workbook in a grid, refreshed when a workbook is set and
    /// when the lock is released.
    /// </summary>
    public class WorkbookView : UserControl
    {
        /// <summary>
        /// A read-only grid of raw cell values with no NumberFormat applied, unlike
        /// SpreadsheetGear's WorkbookView, which shows formatted, editable cells.
        /// </summary>
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersWidth = 60
        };
        private readonly object _lock = new object();
        private IWorkbook _workbook = Factory.GetWorkbook();

        public WorkbookView()
        {
            Controls.Add(_grid);
            ShowSheet();
        }

        public string WorkbookSetState { get; set; }

        public IWorkbook ActiveWorkbook
        {
            get { return _workbook; }
            set { _workbook = value; ShowSheet(); }
        }

        public void GetLock() => System.Threading.Monitor.Enter(_lock);

        public void ReleaseLock()
        {
            System.Threading.Monitor.Exit(_lock);
            ShowSheet();
        }

        private void ShowSheet()
        {
            var cells = ((Worksheet)_workbook.ActiveWorksheet).Cells;
            int rows = Math.Max(cells.Keys.Select(k => k.Item1 + 1).DefaultIfEmpty(0).Max(), 20);
            int columns = Math.Max(cells.Keys.Select(k => k.Item2 + 1).DefaultIfEmpty(0).Max(), 8);
            _grid.Rows.Clear();
            _grid.ColumnCount = columns;
            for (int c = 0; c < columns; c++)
                _grid.Columns[c].HeaderText = c < 26 ? ((char)('A' + c)).ToString() : "C" + (c + 1);
            _grid.RowCount = rows;
            for (int r = 0; r < rows; r++)
                _grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
            foreach (var cell in cells)
                _grid[cell.Key.Item2, cell.Key.Item1].Value = cell.Value.Value;
        }
    }
}
