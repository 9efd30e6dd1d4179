// Part of the SpreadsheetGear stand-in (see Workbook.cs): rectangular cell ranges. Rows and
// columns are zero-based and relative to the range they are taken from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SpreadsheetGear
{
    public interface IRange
    {
        IRange this[int row, int column] { get; }
        IRange this[int row1, int column1, int row2, int column2] { get; }
        /// <summary>
        /// An A1-style address such as "A2:ZZ5000", or whole columns such as "A:B".
        /// </summary>
        IRange this[string address] { get; }
        IRange Cells { get; }
        IRange Columns { get; }
        IRange EntireRow { get; }
        /// <summary>
        /// The top-left cell's value; null when it holds nothing.
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// The top-left cell's held text; writing an empty text clears the cell.
        /// </summary>
        string Formula { get; set; }
        string Text { get; }
        IFormatConditions FormatConditions { get; }
        void Clear();
        /// <summary>
        /// Deletes the range's rows; the rows below move up.
        /// </summary>
        void Delete();
        void AutoFit();
        void Sort(SortOrientation orientation, bool matchCase, params SortKey[] keys);
    }

    public enum SortOrientation
    {
        Rows
    }

    public enum SortOrder
    {
        Ascending
    }

    public enum SortDataOption
    {
        TextAsNumbers
    }

    public class SortKey
    {
        /// <param name="key">The column, counted from the sorted range's first column.</param>
        public SortKey(int key, SortOrder order, SortDataOption dataOption)
        {
            // Order and data option are dropped, so every sort here is ascending with numeric text
            // compared as numbers; SpreadsheetGear honours both arguments, including descending
            // order.
            Key = key;
        }

        public int Key { get; }
    }

    internal class Range : IRange
    {
        private readonly Worksheet sheet;
        private readonly int row1, column1, row2, column2;

        public Range(Worksheet sheet, int row1, int column1, int row2, int column2)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.column1 = column1;
            this.row2 = row2;
            this.column2 = column2;
        }

        public IRange this[int row, int column] => this[row, column, row, column];

        public IRange this[int r1, int c1, int r2, int c2] =>
            new Range(sheet, row1 + r1, column1 + c1, row1 + r2, column1 + c2);

        public IRange this[string address]
        {
            get
            {
                var match = Regex.Match(address, @"^([A-Za-z]+)(\d*)(?::([A-Za-z]+)(\d*))?$");
                if (!match.Success)
                {
                    throw new ArgumentException("Invalid address: " + address);
                }
                int c1 = ColumnIndex(match.Groups[1].Value);
                int c2 = match.Groups[3].Success ? ColumnIndex(match.Groups[3].Value) : c1;
                string first = match.Groups[2].Value;
                string last = match.Groups[3].Success ? match.Groups[4].Value : first;
                int r1 = first == "" ? 0 : int.Parse(first) - 1;
                int r2 = last == "" ? Worksheet.MaxRow : int.Parse(last) - 1;
                return this[r1, c1, r2, c2];
            }
        }

        public IRange Cells => this;

        public IRange Columns => this;

        public IRange EntireRow => new Range(sheet, row1, 0, row2, Worksheet.MaxColumn);

        /// <summary>
        /// Only the top-left cell is read or written, even for a larger range; in SpreadsheetGear a
        /// multi-cell range gives an object[,] of all its values, and a single value set on it
        /// fills every cell.
        /// </summary>
        public object Value
        {
            get => sheet.GetValue(row1, column1);
            set => sheet.SetValue(row1, column1, value);
        }

        public string Formula
        {
            get => Text;
            // The text is stored as given and never evaluated, so text starting with '=' comes
            // back from Value as that same text; SpreadsheetGear parses it as a formula and gives
            // the computed result as Value.
            set => sheet.SetValue(row1, column1, string.IsNullOrEmpty(value) ? null : value);
        }

        public string Text => Convert.ToString(Value, CultureInfo.CurrentCulture) ?? "";

        public IFormatConditions FormatConditions => new FormatConditions(sheet, this);

        private bool Holds(int row, int column) =>
            row1 <= row && row <= row2 && column1 <= column && column <= column2;

        internal bool Holds(Range other) => Holds(other.row1, other.column1) && Holds(other.row2, other.column2);

        public void Clear()
        {
            foreach (var key in sheet.Values.Keys.Where(k => Holds(k.Row, k.Column)).ToList())
            {
                sheet.Values.Remove(key);
            }
        }

        public void Delete()
        {
            // Only cell values move up; conditional formats stay where they were and are not
            // removed with the deleted rows, whereas SpreadsheetGear shifts or deletes them along
            // with the cells.
            int count = row2 - row1 + 1;
            var moved = sheet.Values.Where(e => e.Key.Row > row2).ToList();
            EntireRow.Clear();
            foreach (var entry in moved)
            {
                sheet.Values.Remove(entry.Key);
            }
            foreach (var entry in moved)
            {
                sheet.SetValue(entry.Key.Row - count, entry.Key.Column, entry.Value);
            }
        }

        /// <summary>
        /// Nothing is drawn, so there are no column widths to fit.
        /// </summary>
        public void AutoFit()
        {
        }

        /// <summary>
        /// Reorders the range's rows in ascending order of the keys, keeping the order of equal
        /// rows. Empty key cells go last, numbers come before text, and text that parses as a
        /// number compares as that number.
        /// </summary>
        public void Sort(SortOrientation orientation, bool matchCase, params SortKey[] keys)
        {
            var rows = new List<Dictionary<int, object>>();
            for (int row = row1; row <= row2; row++)
            {
                rows.Add(new Dictionary<int, object>());
            }
            foreach (var entry in sheet.Values.Where(e => Holds(e.Key.Row, e.Key.Column)))
            {
                rows[entry.Key.Row - row1][entry.Key.Column] = entry.Value;
            }
            var order = Enumerable.Range(0, rows.Count).ToList();
            order.Sort((a, b) =>
            {
                foreach (var key in keys)
                {
                    rows[a].TryGetValue(column1 + key.Key, out object x);
                    rows[b].TryGetValue(column1 + key.Key, out object y);
                    int result = Compare(x, y, matchCase);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                return a.CompareTo(b);
            });
            Clear();
            for (int i = 0; i < order.Count; i++)
            {
                foreach (var cell in rows[order[i]])
                {
                    sheet.SetValue(row1 + i, cell.Key, cell.Value);
                }
            }
        }

        private static int Compare(object x, object y, bool matchCase)
        {
            if (x == null || y == null)
            {
                return (x == null ? 1 : 0) - (y == null ? 1 : 0);
            }
            bool xIsNumber = AsNumber(x, out double xNumber);
            bool yIsNumber = AsNumber(y, out double yNumber);
            if (xIsNumber && yIsNumber)
            {
                return xNumber.CompareTo(yNumber);
            }
            if (xIsNumber || yIsNumber)
            {
                return xIsNumber ? -1 : 1;
            }
            return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), !matchCase, CultureInfo.CurrentCulture);
        }

        private static bool AsNumber(object value, out double number)
        {
            number = 0;
            if (value is string text)
            {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number);
            }
            if (value is bool)
            {
                return false;
            }
            number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return true;
        }

        private static int ColumnIndex(string letters)
        {
            int index = 0;
            foreach (char letter in letters.ToUpperInvariant())
            {
                index = index * 26 + (letter - 'A' + 1);
            }
            return index - 1;
        }

        private static string ColumnLetters(int index)
        {
            string letters = "";
            for (index++; index > 0; index = (index - 1) / 26)
            {
                letters = (char)('A' + (index - 1) % 26) + letters;
            }
            return letters;
        }

        /// <summary>
        /// The A1-style address, as written into formula text.
        /// </summary>
        public override string ToString()
        {
            string first = ColumnLetters(column1) + (row1 + 1);
            if (row1 == row2 && column1 == column2)
            {
                return first;
            }
            return first + ":" + ColumnLetters(column2) + (row2 + 1);
        }
    }
}
