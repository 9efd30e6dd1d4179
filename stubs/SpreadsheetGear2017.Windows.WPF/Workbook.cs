// Stand-in for the SpreadsheetGear spreadsheet engine, which is not served here. It is a plain
// stand-in with no formula evaluation: a cell holds what is written to its Value or Formula, and
// Text is that held value as text (a formula's own text). Workbooks are read and saved as .xlsx
// through NPOI. The real library replaces this assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace SpreadsheetGear
{
    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(string filename, FileFormat fileFormat);
    }

    public interface IWorksheets
    {
        /// <summary>
        /// The sheet of that name, ignoring case; null when none has it.
        /// </summary>
        IWorksheet this[string name] { get; }
    }

    public interface IWorksheet
    {
        IRange Cells { get; }
        IWorksheetWindowInfo WindowInfo { get; }
    }

    public interface IWorksheetWindowInfo
    {
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
        int SplitRows { get; set; }
        int SplitColumns { get; set; }
        bool FreezePanes { get; set; }
    }

    public enum FileFormat
    {
        OpenXMLWorkbook
    }

    public static class Factory
    {
        /// <summary>
        /// Reads an .xlsx workbook: each sheet under its name, with its cells' values.
        /// </summary>
        public static IWorkbook GetWorkbook(string filename)
        {
            var workbook = new Workbook();
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var source = new XSSFWorkbook(stream);
                for (int i = 0; i < source.NumberOfSheets; i++)
                {
                    var sheet = workbook.Sheets.Add(source.GetSheetName(i));
                    foreach (IRow row in source.GetSheetAt(i))
                    {
                        foreach (var cell in row.Cells)
                        {
                            sheet.SetValue(cell.RowIndex, cell.ColumnIndex, ReadCell(cell));
                        }
                    }
                }
            }
            return workbook;
        }

        private static object ReadCell(ICell cell)
        {
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Formula:
                    return "=" + cell.CellFormula;
                case CellType.String:
                    return cell.StringCellValue;
                default:
                    return null;
            }
        }
    }

    internal class Workbook : IWorkbook
    {
        internal Worksheets Sheets { get; } = new Worksheets();

        public IWorksheets Worksheets => Sheets;

        /// <summary>
        /// Writes every sheet's name and cell values; formulas are written as their text.
        /// </summary>
        public void SaveAs(string filename, FileFormat fileFormat)
        {
            var target = new XSSFWorkbook();
            foreach (var sheet in Sheets.All)
            {
                var targetSheet = target.CreateSheet(sheet.Name);
                foreach (var entry in sheet.Values.OrderBy(e => e.Key))
                {
                    var row = targetSheet.GetRow(entry.Key.Row) ?? targetSheet.CreateRow(entry.Key.Row);
                    var cell = row.CreateCell(entry.Key.Column);
                    if (entry.Value is bool flag)
                    {
                        cell.SetCellValue(flag);
                    }
                    else if (entry.Value is string text)
                    {
                        cell.SetCellValue(text);
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture));
                    }
                }
            }
            using (var stream = new FileStream(filename, FileMode.Create))
            {
                target.Write(stream);
            }
        }
    }

    internal class Worksheets : IWorksheets
    {
        internal List<Worksheet> All { get; } = new List<Worksheet>();

        public IWorksheet this[string name] =>
            All.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        internal Worksheet Add(string name)
        {
            var sheet = new Worksheet(name);
            All.Add(sheet);
            return sheet;
        }
    }

    internal class Worksheet : IWorksheet
    {
        internal const int MaxRow = 1048575;
        internal const int MaxColumn = 16383;

        public Worksheet(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        /// <summary>
        /// The cells that hold something, by (row, column), both zero-based.
        /// </summary>
        internal Dictionary<(int Row, int Column), object> Values { get; } = new Dictionary<(int Row, int Column), object>();

        internal List<DataBarCondition> Conditions { get; } = new List<DataBarCondition>();

        public IRange Cells => new Range(this, 0, 0, MaxRow, MaxColumn);

        public IWorksheetWindowInfo WindowInfo { get; } = new WorksheetWindowInfo();

        internal object GetValue(int row, int column)
        {
            Values.TryGetValue((row, column), out var value);
            return value;
        }

        internal void SetValue(int row, int column, object value)
        {
            if (value == null)
            {
                Values.Remove((row, column));
            }
            else
            {
                Values[(row, column)] = value;
            }
        }
    }

    internal class WorksheetWindowInfo : IWorksheetWindowInfo
    {
        public int ScrollRow { get; set; }
        public int ScrollColumn { get; set; }
        public int SplitRows { get; set; }
        public int SplitColumns { get; set; }
        public bool FreezePanes { get; set; }
    }
}
