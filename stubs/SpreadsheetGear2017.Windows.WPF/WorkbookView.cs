// Part of the SpreadsheetGear stand-in (see Workbook.cs): the WPF workbook control. It holds a
// workbook and draws no grid, so no range is ever selected in it.
using System;
using System.Threading;
using System.Windows.Controls;

namespace SpreadsheetGear.Windows.Controls
{
    public class RangeSelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public class WorkbookView : Control
    {
        private readonly object workbookLock = new object();
        private IWorkbook activeWorkbook;

#pragma warning disable CS0067 // nothing selects a range in the stand-in
        public event RangeSelectionChangedEventHandler RangeSelectionChanged;
#pragma warning restore CS0067

        /// <summary>
        /// A new workbook with one sheet, "Sheet1", until one is set.
        /// </summary>
        public IWorkbook ActiveWorkbook
        {
            get
            {
                if (activeWorkbook == null)
                {
                    var workbook = new Workbook();
                    workbook.Sheets.Add("Sheet1");
                    activeWorkbook = workbook;
                }
                return activeWorkbook;
            }
            set => activeWorkbook = value;
        }

        /// <summary>
        /// With no sheet tabs to choose from, the first sheet is the active one.
        /// </summary>
        public IWorksheet ActiveWorksheet => ((Workbook)ActiveWorkbook).Sheets.All[0];

        public void GetLock()
        {
            Monitor.Enter(workbookLock);
        }

        public void ReleaseLock()
        {
            Monitor.Exit(workbookLock);
        }
    }
}
