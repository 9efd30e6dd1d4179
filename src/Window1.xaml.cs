/*
 * Code-behind for the main WPF window. The constructor builds the XAML-declared controls, then
 * reads the running assembly's version and the year and month of datetime_limit, and composes a
 * "since year/month" text when lisencefile is set.
 */
using System;
using System.Windows;

using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.LineStyles;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using SpreadsheetGear;
using System.Reflection;

namespace ComponentAnalysisEditor
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        public DateTime datetime_limit
        {
            get;
            set;
        }

        public bool lisencefile
        {
            get;
            set;
        }

        public Window1()
        {
            // InitializeComponent must run first, because it creates the controls declared in the
            // XAML.
            InitializeComponent();

            var currentAssembly = Assembly.GetExecutingAssembly();
            var currentAssemblyName = currentAssembly.GetName();
            var version = currentAssemblyName.Version;
            // Year and month come from datetime_limit's current value; an unassigned DateTime is
            // 0001-01-01, which gives year 1 and month 1.
            var datanum = datetime_limit.Year;
            var datanum2 = datetime_limit.Month;
            if (lisencefile)
            {
                string datetime_numso = ("lisence since : " + datanum.ToString() +"/" + datanum2.ToString());
            }
           

        }


        private void WorkbookView_RangeSelectionChanged(object sender, SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e)
        {

        }

        private void WorkbookView_RangeSelectionChanged_1(object sender, SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e)
        {

        }
    }
}
