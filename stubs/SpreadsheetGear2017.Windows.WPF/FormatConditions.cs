// Part of the SpreadsheetGear stand-in (see Workbook.cs): conditional formats, of which only data
// bars are made. They keep their settings on the sheet; nothing is drawn.
using System.Collections.Generic;
using SpreadsheetGear.Themes;

namespace SpreadsheetGear
{
    public interface IFormatConditions
    {
        /// <summary>
        /// Removes the sheet's conditional formats that lie inside this range.
        /// </summary>
        void Delete();
        IFormatCondition AddDatabar();
    }

    public interface IFormatCondition
    {
        IDatabar Databar { get; }
    }

    public interface IDatabar
    {
        IDataBarBorder BarBorder { get; }
        IConditionValue MinPoint { get; }
        IConditionValue MaxPoint { get; }
    }

    public interface IDataBarBorder
    {
        DataBarBorderType Type { get; set; }
        IColorFormat Color { get; }
    }

    public interface IColorFormat
    {
        ColorSchemeIndex ThemeColor { get; set; }
    }

    public interface IConditionValue
    {
        void Modify(ConditionValueTypes type, object value);
    }

    public enum DataBarBorderType
    {
        Solid
    }

    public enum ConditionValueTypes
    {
        Number
    }

    internal class FormatConditions : IFormatConditions
    {
        private readonly Worksheet sheet;
        private readonly Range range;

        public FormatConditions(Worksheet sheet, Range range)
        {
            this.sheet = sheet;
            this.range = range;
        }

        public void Delete()
        {
            // Only conditions whose whole range lies inside this range are removed, and one that
            // merely overlaps it stays as it was; in SpreadsheetGear, as in Excel, the rules are
            // taken off every cell of the range, overlapping ones included.
            sheet.Conditions.RemoveAll(c => range.Holds(c.Range));
        }

        public IFormatCondition AddDatabar()
        {
            var condition = new DataBarCondition(range);
            sheet.Conditions.Add(condition);
            return condition;
        }
    }

    internal class DataBarCondition : IFormatCondition, IDatabar, IDataBarBorder, IColorFormat
    {
        public DataBarCondition(Range range)
        {
            Range = range;
        }

        internal Range Range { get; }

        public IDatabar Databar => this;
        public IDataBarBorder BarBorder => this;
        public IConditionValue MinPoint { get; } = new ConditionValue();
        public IConditionValue MaxPoint { get; } = new ConditionValue();
        public DataBarBorderType Type { get; set; }
        public IColorFormat Color => this;
        public ColorSchemeIndex ThemeColor { get; set; }
    }

    internal class ConditionValue : IConditionValue
    {
        internal ConditionValueTypes Type { get; private set; }
        internal object Value { get; private set; }

        public void Modify(ConditionValueTypes type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}

namespace SpreadsheetGear.Themes
{
    public enum ColorSchemeIndex
    {
        Accent1
    }
}
