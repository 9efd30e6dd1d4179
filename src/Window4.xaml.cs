/*
 * Fills a SpreadsheetGear workbook, loaded from a template, with per-sample peak results and lets
 * the user post-process it through button handlers. The constructor writes one column per sample
 * into the Area, RT, height and Peak_Width sheets and one row per sample into Garuda. The sort
 * handler reorders the compound rows on those four sheets. The Lipid Index handler reads those
 * sheets back into Summary and Calibration: it applies the detection limit, merges suffixed
 * compound rows, divides by internal standards and writes LINEST calibration formulas. Every
 * workbook access sits between GetLock and ReleaseLock in try/finally, so the lock is released
 * even when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using SpreadsheetGear;


namespace ComponentAnalysisEditor
{
    public partial class Window4 : Window
    {
        /// <summary>
        /// Returns the largest argument by CompareTo, or default(T) (0 for double) when no
        /// arguments are given. On a tie the later element replaces the current one. The _quanmax
        /// merge calls it with exactly two doubles.
        /// </summary>
        public T Max<T>(params T[] nums) where T : IComparable
        {
            //empty array
            if (nums.Length == 0)
            {
                return default(T);
            }
            T max = nums[0];
            for (int i = 1; i < nums.Length; i++)
            {
                max = (max.CompareTo(nums[i]) > 0) ? max : nums[i];
            }
            return max;
        }

        /// <summary>
        /// Mirror of Max: keeps the smaller value by CompareTo and returns default(T) for an empty
        /// array. The _quanmin merge uses it, so Min(120, 80) gives 80.
        /// </summary>
        public T Min<T>(params T[] nums) where T : IComparable
        {
            //empty array
            if (nums.Length == 0)
            {
                return default(T);
            }
            T min = nums[0];
            for (int i = 1; i < nums.Length; i++)
            {
                min = (min.CompareTo(nums[i]) < 0) ? min : nums[i];
            }
            return min;
        }

        /// <summary>
        /// Builds the result workbook from the current samples as soon as the window opens, so the
        /// sheets are already filled when it first shows.
        /// </summary>
        public Window4()
        {
            InitializeComponent();
            // The template is read from the program folder. It must already contain every sheet
            // used below (Area, RT, height, Peak_Width, Garuda, Height, Summary, Calibration),
            // because the code looks sheets up by name and never creates them.
            this.workbookView.ActiveWorkbook = Factory.GetWorkbook(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResultTemplate.xlsx"));

            // TextBox_update serves as a read-only status line that the handlers below overwrite
            // with messages.
            TextBox_update.IsEnabled = false;
            TextBox_update.Text = "Result " + DateTime.Now.ToString();

            IWorkbook workbook = this.workbookView.ActiveWorkbook;
            // Samples are sorted by name, so sample columns appear alphabetically. The Lipid Index
            // handler later discovers samples by walking this Area header row.
            var samples = from a in DataManager.Instance.Samples orderby a.Name select a;

            this.workbookView.GetLock();
            try
            {
                IWorksheet workSheet_area = workbook.Worksheets["Area"];
                IRange rangeArea = workSheet_area.Cells;
                IWorksheetWindowInfo windowArea = workSheet_area.WindowInfo;

                IWorksheet workSheet_RT = workbook.Worksheets["RT"];
                IRange rangeRT = workSheet_RT.Cells;
                IWorksheetWindowInfo windowRT = workSheet_RT.WindowInfo;

                IWorksheet workSheet_Height = workbook.Worksheets["height"];
                IRange rangeHeight = workSheet_Height.Cells;
                IWorksheetWindowInfo windowHeight = workSheet_Height.WindowInfo;

                IWorksheet workSheet_Peak_Width = workbook.Worksheets["Peak_Width"];
                IRange range_Peak_Width = workSheet_Peak_Width.Cells;
                IWorksheetWindowInfo window_Peak_Width = workSheet_Peak_Width.WindowInfo;

                IWorksheet workSheet_Garuda = workbook.Worksheets["Garuda"];
                IRange rangeGaruda = workSheet_Garuda.Cells;
                IWorksheetWindowInfo windowGaruda = workSheet_Garuda.WindowInfo;

                // Garuda is transposed relative to the other sheets: samples run down the rows and
                // compounds run across the columns from column 2.
                rangeGaruda[0, 0].Value = "Sample Name";
                rangeGaruda[0, 1].Value = "Data Name";
                string[] a;
                // x is the 1-based sample counter. With x = 1, the first sample lands in column 2
                // of Area, RT and height, in column 5 of Peak_Width (three extra label columns),
                // and in row 1 of Garuda.
                int x = 1;

                //Area RT Height
                foreach (Sample sample in samples)
                {
                    rangeArea[0, 0].Value = "Compound name";
                    rangeRT[0, 0].Value = "Compound name";
                    rangeHeight[0, 0].Value = "Compound name";
                    range_Peak_Width[0, 0].Value = "Compound name";

                    rangeArea[0, 1].Value = "Comment";
                    rangeRT[0, 1].Value = "Comment";
                    rangeHeight[0, 1].Value = "Comment";
                    range_Peak_Width[0, 1].Value = "Comment";

                    range_Peak_Width[0, 2].Value = "ISTD name";
                    range_Peak_Width[0, 3].Value = "MRM tansition";
                    range_Peak_Width[0, 4].Value = "Comment2";


                    // The sample name heads its column on each sheet. Peak_Width is offset by 3
                    // more columns so the ISTD, MRM and Comment2 columns fit.
                    rangeArea[0, x + 1].Value = sample.Name;
                    rangeRT[0, x + 1].Value = sample.Name;
                    rangeHeight[0, x + 1].Value = sample.Name;
                    range_Peak_Width[0, x + 4].Value = sample.Name;

                    rangeGaruda[x, 1].Value = sample.Name;
                    // Garuda column 0 gets the text before the first underscore, e.g. "Plasma_01"
                    // gives "Plasma". A name without '_' is copied whole.
                    a = sample.Name.Split('_');

                    rangeGaruda[x, 0].Formula = a[0];

                    for (int i = 0; i < sample.Data.Count; i++)
                    {
                        // A zero integral is shown as "ND" on Area, but Garuda gets a numeric 0 so
                        // its rows stay purely numeric.
                        if (sample.Data[i].Integral == 0)
                        {
                            rangeArea[i + 1, x + 1].Value = "ND";
                            rangeGaruda[x, i + 2].Value = 0;
                        }
                        else
                        {
                            rangeArea[i + 1, x + 1].Value = sample.Data[i].Integral;
                            rangeGaruda[x, i + 2].Value = sample.Data[i].Integral;
                        }

                        // The reported RT is RT minus Alignment. For example, 5.2 - 0.1 = 5.1; any
                        // result of 0 or less is shown as "ND".
                        if (sample.Data[i].RT - sample.Data[i].Alignment <= 0)
                        {
                            rangeRT[i + 1, x + 1].Value = "ND";
                        }
                        else
                        {
                            rangeRT[i + 1, x + 1].Value = sample.Data[i].RT - sample.Data[i].Alignment;
                        }

                        if (sample.Data[i].Maxvalue == 0)
                        {
                            rangeHeight[i + 1, x + 1].Value = "ND";
                        }
                        else
                        {
                            rangeHeight[i + 1, x + 1].Value = sample.Data[i].Maxvalue;
                        }

                        if (sample.Data[i].Peak_Width == 0)
                        {
                            range_Peak_Width[i + 1, x + 4].Value = "ND";
                        }
                        else
                        {
                            range_Peak_Width[i + 1, x + 4].Value = sample.Data[i].Peak_Width;
                        }

                        // Row labels are rewritten for every sample, so the labels from the last
                        // sample remain. Rows line up only when every sample lists its compounds
                        // in the same order.
                        rangeArea[i + 1, 0].Formula = sample.Data[i].Compound.Name;
                        rangeArea[i + 1, 1].Formula = sample.Data[i].Comment;

                        rangeRT[i + 1, 0].Formula = sample.Data[i].Compound.Name;
                        rangeRT[i + 1, 1].Formula = sample.Data[i].Comment;

                        rangeHeight[i + 1, 0].Formula = sample.Data[i].Compound.Name;
                        rangeHeight[i + 1, 1].Formula = sample.Data[i].Comment;

                        range_Peak_Width[i + 1, 0].Formula = sample.Data[i].Compound.Name;
                        range_Peak_Width[i + 1, 1].Formula = sample.Data[i].Comment;
                        range_Peak_Width[i + 1, 2].Formula = sample.Data[i].ISTD;
                        // The MRM text joins Q1 and Q3 with '>', e.g. Q1 = 100 and Q3 = 50 give
                        // "100>50".
                        range_Peak_Width[i + 1, 3].Formula = sample.Data[i].Q1 + ">" + sample.Data[i].Q3;
                        range_Peak_Width[i + 1, 4].Formula = sample.Data[i].Comment2;

                        // Garuda's header row takes the compound comment, one column per compound
                        // starting at column 2, matching the data columns filled above.
                        rangeGaruda[0, i + 2].Formula = sample.Data[i].Comment;
                    }

                    // Freezing the first row and the first two columns keeps the header and the
                    // compound name and comment visible while scrolling. Peak_Width freezes five
                    // columns to cover its extra labels.
                    windowArea.ScrollRow = 0;
                    windowArea.ScrollColumn = 0;
                    windowArea.SplitRows = 1;
                    windowArea.SplitColumns = 2;
                    windowArea.FreezePanes = true;


                    windowRT.ScrollRow = 0;
                    windowRT.ScrollColumn = 0;
                    windowRT.SplitRows = 1;
                    windowRT.SplitColumns = 2;
                    windowRT.FreezePanes = true;


                    windowHeight.ScrollRow = 0;
                    windowHeight.ScrollColumn = 0;
                    windowHeight.SplitRows = 1;
                    windowHeight.SplitColumns = 2;
                    windowHeight.FreezePanes = true;


                    window_Peak_Width.ScrollRow = 0;
                    window_Peak_Width.ScrollColumn = 0;
                    window_Peak_Width.SplitRows = 1;
                    window_Peak_Width.SplitColumns = 5;
                    window_Peak_Width.FreezePanes = true;


                    // Autofit applies only to the label columns; the value columns keep the
                    // template widths.
                    workSheet_area.Cells["A:B"].Columns.AutoFit();
                    workSheet_RT.Cells["A:B"].Columns.AutoFit();
                    workSheet_Height.Cells["A:B"].Columns.AutoFit();
                    workSheet_Peak_Width.Cells["A:E"].Columns.AutoFit();
                    x++;
                }

            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Asks for a target path and saves the whole workbook there. If the dialog is cancelled,
        /// nothing is written.
        /// </summary>
        private void Button_save_Click(object sender, RoutedEventArgs e)
        {
            IWorkbook workbook = this.workbookView.ActiveWorkbook;

            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.FileName = "新しいファイル.xlsx";
            dialog.InitialDirectory = Environment.CurrentDirectory;
            dialog.Filter = "Excelファイル(*.xlsx)|*.xlsx|すべてのファイル(*.*)|*.*";
            // FilterIndex is 1-based, so 2 selects the "all files" filter rather than the .xlsx
            // one.
            dialog.FilterIndex = 2;
            dialog.Title = "保存先のファイルを選択してください";
            dialog.RestoreDirectory = true;
            dialog.OverwritePrompt = true;
            dialog.CheckPathExists = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TextBox_update.Text = "Save file " + dialog.FileName;

                this.workbookView.GetLock();
                try
                {
                    // The file is written as an OpenXML workbook whatever extension the user
                    // typed.
                    workbook.SaveAs(dialog.FileName, FileFormat.OpenXMLWorkbook);
                }
                finally
                {
                    this.workbookView.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Reorders the compound rows of the four result sheets by comment, then by compound name.
        /// Numeric-looking text is compared as numbers.
        /// </summary>
        private void Button_sort_Click(object sender, RoutedEventArgs e)
        {

            IWorkbook workbook = this.workbookView.ActiveWorkbook;
            this.workbookView.GetLock();
            try
            {

                IWorksheet workSheet_Area = workbook.Worksheets["Area"];
                IWorksheet workSheet_RT = workbook.Worksheets["RT"];
                IWorksheet workSheet_Height = workbook.Worksheets["height"];
                IWorksheet workSheet_Peak_Width = workbook.Worksheets["Peak_Width"];

                // The range starts at row 2 so the header row stays in place. Data beyond row 5000
                // or column ZZ is not moved.
                IRange rangeSortArea = workSheet_Area.Cells["A2:ZZ5000"];
                IRange rangeSortRT = workSheet_RT.Cells["A2:ZZ5000"];
                IRange rangeSortHeight = workSheet_Height.Cells["A2:ZZ5000"];
                IRange rangeSort_Peak_Width = workSheet_Peak_Width.Cells["A2:ZZ5000"];

                // Key column indexes are relative to the range: 1 is the comment column (B) and 0
                // is the compound name (A). The first key listed is the primary one.
                SortKey keyItem = new SortKey(1, SortOrder.Ascending, SortDataOption.TextAsNumbers);
                SortKey keyItem2 = new SortKey(0, SortOrder.Ascending, SortDataOption.TextAsNumbers);

                rangeSortArea.Sort(SortOrientation.Rows, false, keyItem, keyItem2);
                rangeSortRT.Sort(SortOrientation.Rows, false, keyItem, keyItem2);
                rangeSortHeight.Sort(SortOrientation.Rows, false, keyItem, keyItem2);
                rangeSort_Peak_Width.Sort(SortOrientation.Rows, false, keyItem, keyItem2);

            }

            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Rebuilds the Summary sheet and fills Calibration from the current Area, Height, RT and
        /// Peak_Width sheets, using the detection limit typed into TextBox_update3. A value that
        /// does not parse stops the handler before anything is changed.
        /// </summary>
        private void Button_Lipid_Index_Click(object sender, RoutedEventArgs e)
        {

            string s1 = TextBox_update3.Text;
            double detection = 0;
            double d1 = 0;
            if (double.TryParse(s1, out d1))
            {
                detection = d1;
            }
            else
            {
                TextBox_update.Text = "Detection Limit value Error " + DateTime.Now.ToString();
                return;
            }

            this.workbookView.GetLock();
            try
            {
                IWorkbook oWorkbook = this.workbookView.ActiveWorkbook;

                // This is DataManager's list in stored order, not sorted by name as in the
                // constructor.
                List<Sample> samples = DataManager.Instance.Samples;
                IRange oCells_area = oWorkbook.Worksheets["Area"].Cells;
                IWorksheet workSheet_RT = oWorkbook.Worksheets["RT"];
                IRange oCells_RT = workSheet_RT.Cells;
                IRange oCells_Height = oWorkbook.Worksheets["Height"].Cells;
                IRange range_Peak_Width = oWorkbook.Worksheets["Peak_Width"].Cells;
                IWorksheet oSheet_summary = oWorkbook.Worksheets["Summary"];
                IRange oCells_summary = oSheet_summary.Cells;
                IWorksheet oSheet_cali = oWorkbook.Worksheets["Calibration"];
                IRange oCells_cali = oSheet_cali.Cells;

                // Summary is cleared first, so each run starts from an empty sheet. Calibration is
                // not cleared.
                oSheet_summary.Cells.Clear();

                // Only the first sample is visited, because of the break below. Its Data count
                // sets how many Peak_Width label rows are copied into Summary columns 2 (ISTD
                // name), 5 (MRM) and 6 (Comment2).
                foreach (Sample sample in samples)
                {
                    for (int y = 0; y < sample.Data.Count; y++)
                    {
                        oCells_summary[y + 1, 5].Formula = range_Peak_Width[y + 1, 3].Text;
                        oCells_summary[y + 1, 2].Formula = range_Peak_Width[y + 1, 2].Text;
                        oCells_summary[y + 1, 6].Formula = range_Peak_Width[y + 1, 4].Text;

                    }
                    break;
                }

                // nRow and nCol walk the Area sheet. Sample columns start at 2 and compound rows
                // at 1.
                int nRow = 1, nCol = 2;

                // Each Area sample header is copied 7 columns to the right in Summary. Afterwards
                // nCol is the first empty header column: with 3 samples in columns 2–4, nCol = 5
                // and the Summary headers sit in columns 9–11.
                while (oCells_area[0, nCol].Value != null)
                {
                    oCells_summary[0, nCol + 7].Formula = oCells_area[0, nCol].Text;

                    nCol++;
                }

                // This loop runs over every compound row until the Area name column is empty.
                // Afterwards nRow is the first empty row, which the later loops use as their
                // bound.
                while (oCells_area[nRow, 0].Value != null)
                {

                    IRange rangeRTRow = oCells_RT.Cells[nRow, 2, nRow, nCol - 1];
                    // The mean and population SD of the row's RT values go into the RT sheet,
                    // leaving column nCol empty as a gap. Their displayed text is then read back.
                    oCells_RT[nRow, nCol + 1].Value = "=FIXED(Average(" + rangeRTRow + "))";
                    oCells_RT[nRow, nCol + 2].Value = "=FIXED(Stdev.p(" + rangeRTRow + "))";


                    // If the average shows a #DIV error (e.g. every RT in the row is "ND"), the
                    // Summary RT cell stays empty instead of holding an error string.
                    if (oCells_RT[nRow, nCol + 1].Text.Contains("#DIV") == false)
                    {
                        oCells_summary[nRow, 4].Value = oCells_RT[nRow, nCol + 1].Text + "±" + oCells_RT[nRow, nCol + 2].Text;
                    }

                    oCells_summary[nRow, 0].Value = oCells_area[nRow, 0].Text;
                    oCells_summary[nRow, 1].Value = oCells_area[nRow, 1].Text;

                    int dCol = 2;
                    while (oCells_area[nRow, dCol].Value != null)
                    {

                        string oVal = oCells_area[nRow, dCol].Text;
                        // "ND" is treated as 0, so the double.Parse calls below receive numeric
                        // text.
                        if (oVal == "ND") { oVal = "0"; }

                        string hVal = oCells_Height[nRow, dCol].Text;
                        if (hVal == "ND") { hVal = "0"; }

                        double oRealVal;
                        double hRealVal;

                        // With listbox_quan index 0 the area value is reported, and index 1
                        // reports the height. Both choices use the height for the detection test,
                        // and any other selection yields 0.
                        if (listbox_quan.SelectedIndex == 0)
                        {
                            oRealVal = double.Parse(oVal);
                            hRealVal = double.Parse(hVal);
                        }
                        else if (listbox_quan.SelectedIndex == 1)
                        {
                            oRealVal = double.Parse(hVal);
                            hRealVal = double.Parse(hVal);
                        }
                        else
                        {
                            oRealVal = 0;
                            hRealVal = 0;
                        }

                        // Values whose height is at or below the limit become 0. With limit 1000,
                        // height 800 and area 5000, Summary gets 0.
                        if (hRealVal <= detection)
                        {
                            oRealVal = 0;
                        }

                        oCells_summary[nRow, dCol + 7].Value = oRealVal;
                        dCol++;
                    }
                    nRow++;
                }


                // Merges rows whose comment carries a suffix into the row directly above, then
                // deletes the suffixed row. After a deletion n is decremented, so the row that
                // moved up is examined next. A run of suffixed rows therefore folds into the same
                // base row.
                for (int n = 1; n <= nRow; n++)
                {
                    string cmpName = oCells_summary[n, 1].Text;
                    // The order of the checks matters: "_quanplus", "_quanmin" and "_quanmax" all
                    // contain "_quan", so the plain "_quan" test must come last.
                    if (cmpName.Contains("_qual") == true)
                    {
                        // A "_qual" row is dropped without changing any other row.
                        oCells_summary[n, 1].EntireRow.Delete();
                        n--;
                    }
                    else if (cmpName.Contains("_quanplus") == true)
                    {
                        int dCol = 2;
                        while (oCells_summary[n, dCol + 7].Value != null)
                        {
                            // "_quanplus" adds each sample value into the row above, e.g. 100 + 50
                            // gives 150.
                            oCells_summary[n - 1, dCol + 7].Value = double.Parse(oCells_summary[n - 1, dCol + 7].Text) + double.Parse(oCells_summary[n, dCol + 7].Text);
                            dCol++;
                        }

                        // The MRM texts are joined with " , " so the merged row lists every
                        // transition it absorbed.
                        oCells_summary[n - 1, 5].Formula = oCells_summary[n - 1, 5].Text + " , " + oCells_summary[n, 5].Text;
                        oCells_summary[n, 1].EntireRow.Delete();
                        n--;
                    }
                    else if (cmpName.Contains("_quanmin") == true)
                    {
                        int dCol = 2;
                        while (oCells_summary[n, dCol + 7].Value != null)
                        {
                            // "_quanmin" keeps the smaller value for each sample, e.g. Min(120,
                            // 80) gives 80.
                            oCells_summary[n - 1, dCol + 7].Value = Min(double.Parse(oCells_summary[n - 1, dCol + 7].Text), double.Parse(oCells_summary[n, dCol + 7].Text));
                            dCol++;
                        }

                        oCells_summary[n - 1, 5].Formula = oCells_summary[n - 1, 5].Text + " , " + oCells_summary[n, 5].Text;
                        oCells_summary[n, 1].EntireRow.Delete();
                        n--;
                    }
                    else if (cmpName.Contains("_quanmax") == true)
                    {
                        int dCol = 2;
                        while (oCells_summary[n, dCol + 7].Value != null)
                        {
                            // "_quanmax" keeps the larger value for each sample.
                            oCells_summary[n - 1, dCol + 7].Value = Max(double.Parse(oCells_summary[n - 1, dCol + 7].Text), double.Parse(oCells_summary[n, dCol + 7].Text));
                            dCol++;
                        }

                        oCells_summary[n - 1, 5].Formula = oCells_summary[n - 1, 5].Text + " , " + oCells_summary[n, 5].Text;
                        oCells_summary[n, 1].EntireRow.Delete();
                        n--;
                    }
                    else if (cmpName.Contains("_quan") == true)
                    {
                        int dCol = 2;
                        while (oCells_summary[n, dCol + 7].Value != null)
                        {
                            double vall1 = double.Parse(oCells_summary[n - 1, dCol + 7].Text);
                            double vall2 = double.Parse(oCells_summary[n, dCol + 7].Text);

                            // For "_quan", a zero on either side makes the merged value 0 (e.g. 0
                            // and 40 give 0). Otherwise the two values are added.
                            if (vall1 * vall2 == 0)
                            {
                                oCells_summary[n - 1, dCol + 7].Value = 0;
                            }
                            else
                            {
                                oCells_summary[n - 1, dCol + 7].Value = (vall1 + vall2);
                            }
                            dCol++;
                        }

                        oCells_summary[n - 1, 5].Formula = oCells_summary[n - 1, 5].Text + " , " + oCells_summary[n, 5].Text;
                        oCells_summary[n, 1].EntireRow.Delete();
                        n--;
                    }
                }

                // Remaining zeros are written back as the text "ND". Later steps therefore check
                // for "ND", or for text that does not parse, to spot missing values.
                for (int y = 1; y <= nRow; y++)
                {
                    int dCol = 2;
                    while (oCells_summary[y, dCol + 7].Value != null)
                    {

                        if (double.Parse(oCells_summary[y, dCol + 7].Text) == 0)
                        {
                            oCells_summary[y, dCol + 7].Formula = "ND";
                        }
                        dCol++;
                    }
                }

                // These arrays are indexed directly by Summary row number starting at 1, so they
                // hold up to 9999 rows. Index 0 stays unused.
                string[] stISTD = new string[10000];
                int[] cISTD = new int[10000];
                string[] cmpNameIstdSearch = new string[10000];
                string[] cmpComment = new string[10000];

                nRow = 1;
                while (oCells_summary[nRow, 0].Value != null)
                {
                    // This snapshot of name, comment and ISTD per row is taken after merging. The
                    // ISTD matching and ratio steps below compare against it.
                    cmpNameIstdSearch[nRow] = oCells_summary[nRow, 0].Text.Trim();

                    // Calibration rows are one lower than Summary rows because Calibration row 1
                    // holds the concentrations.
                    oCells_cali[nRow + 1, 0].Formula = oCells_summary[nRow, 0].Text;
                    oCells_cali[nRow + 1, 1].Formula = oCells_summary[nRow, 1].Text;

                    cmpComment[nRow] = oCells_summary[nRow, 1].Text.Trim();
                    stISTD[nRow] = oCells_summary[nRow, 2].Text.Trim();

                    nRow++;
                }

                int nRow2 = 1;
                string[] sIstdSpl = { "##" };
                // Finds the Summary row of each ISTD. For every stored ISTD name, any row whose
                // compound name or comment equals it sets cISTD. The last matching row wins, and 0
                // means no match.
                while (oCells_summary[nRow2, 0].Value != null)
                {

                    for (int ii = 0; ii < nRow + 1; ii++)
                    {
                        if (stISTD[ii] != null && stISTD[ii] != "")
                        {
                            string stIstdFragNam;
                            if (stISTD[ii].Contains("##"))
                            {
                                // Text after "##" is a factor, not part of the name. "IS1##2" is
                                // matched as "IS1".
                                stIstdFragNam = stISTD[ii].Split(sIstdSpl, StringSplitOptions.None)[0];
                            }
                            else
                            {
                                stIstdFragNam = stISTD[ii];
                            }

                            if (stIstdFragNam.Trim() == oCells_summary[nRow2, 0].Text.Trim() || stIstdFragNam.Trim() == oCells_summary[nRow2, 1].Text.Trim())
                            {
                                // The stored row number is 1-based as shown in the spreadsheet;
                                // the lookups below subtract 1 to get the cell index.
                                cISTD[ii] = nRow2 + 1;
                            }
                        }
                    }

                    nRow2++;
                }

                oCells_summary[0, 0].Value = "Compound name";
                oCells_summary[0, 1].Value = "comment";
                oCells_summary[0, 2].Value = "ISTD name";
                oCells_summary[0, 3].Value = "ISTD row";
                oCells_summary[0, 4].Value = "RT";
                oCells_summary[0, 5].Value = "MRM";

                oCells_cali[0, 0].Value = "Compound name";
                oCells_cali[0, 1].Value = "comment";
                // "Conc." labels Calibration row 1, which holds each sample's concentration.
                oCells_cali[1, 2].Value = "Conc.";

                // x2 equals the 7-column offset of the raw-value block, so a ratio lands nCol
                // columns to the right of its raw value.
                int x2 = 7;

                // The loop starts at Summary column 8, which has no header and is skipped. Sample
                // x then maps to Summary column 7 + x, ratio column 7 + nCol + x and Calibration
                // column 4 + x.
                for (int x = 1; x < nCol; x++)
                {
                    if (oCells_summary[0, 7 + x].Text != "")
                    {

                        oCells_summary[0, 7 + nCol + x].Value = oCells_summary[0, 7 + x].Value + "_ISTD";

                        //calib
                        oCells_cali[0, 4 + x].Value = oCells_summary[0, 7 + x].Value;

                        // A sample named like "Std##10" carries its concentration after "##", so
                        // 10 is written into Calibration row 1. Text that does not convert leaves
                        // the cell empty.
                        if (oCells_summary[0, 7 + x].Text.Contains("##"))
                        {
                            double testRealVal;
                            string[] nameRes = oCells_summary[0, 7 + x].Text.Split(sIstdSpl, StringSplitOptions.None);

                            try
                            {
                                testRealVal = Convert.ToDouble(nameRes[1]);
                                oCells_cali[1, 4 + x].Formula = testRealVal.ToString();
                            }
                            catch
                            {
                                testRealVal = 0;
                            }
                        }

                    }
                }

                // The four statistic columns follow the sample block. With nCol = 5 they are
                // columns 11–14.
                oCells_cali[0, nCol + 6].Value = "Slope (Intercept=0)";
                oCells_cali[0, nCol + 7].Value = "Slope";
                oCells_cali[0, nCol + 8].Value = "Intercept";
                oCells_cali[0, nCol + 9].Value = "R^2";

                nRow2 = 1;
                while (oCells_summary[nRow2, 0].Text != "")
                {
                    // conc is the concentration row, and conc2 is the same column span of this
                    // compound's responses. Both span columns 6 to 3 + nCol.
                    IRange conc = oCells_cali.Cells[1, 6, 1, 3 + nCol];
                    IRange conc2 = oCells_cali.Cells[nRow2 + 1, 6, nRow2 + 1, 3 + nCol];

                    // In LINEST, concentration is the y and response the x. The false argument
                    // forces the intercept to 0. INDEX 1 gives the slope and INDEX 2 the
                    // intercept.
                    oCells_cali[nRow2 + 1, nCol + 6].Value = "=INDEX(LINEST(" + conc + "," + conc2 + ",false), 1)";
                    oCells_cali[nRow2 + 1, nCol + 7].Value = "=INDEX(LINEST(" + conc + "," + conc2 + "), 1)";
                    oCells_cali[nRow2 + 1, nCol + 8].Value = "=INDEX(LINEST(" + conc + "," + conc2 + "), 2)";
                    // With stats enabled, row 3, column 1 of the LINEST output is R².
                    oCells_cali[nRow2 + 1, nCol + 9].Value = "=INDEX(LINEST(" + conc + "," + conc2 + ",true,true), 3,1)";

                    for (int i = 1; i < nRow; i++)
                    {
                        for (int j = 1; j < nCol; j++)
                        {
                            // Raw values are copied into Calibration, with "ND" written as "0" so
                            // LINEST gets numbers.
                            if (oCells_summary[nRow2, j + 7].Formula == "ND")
                            {
                                oCells_cali[nRow2 + 1, j + 4].Value = "0";
                            }
                            else
                            {
                                oCells_cali[nRow2 + 1, j + 4].Value = oCells_summary[nRow2, j + 7].Value;
                            }
                        }

                        // This row matches the snapshot entry i when both the name and the comment
                        // are equal.
                        if (oCells_summary[nRow2, 0].Text.Trim() == cmpNameIstdSearch[i] && oCells_summary[nRow2, 1].Text.Trim() == cmpComment[i])
                        {
                            if (stISTD[i] != "")
                            {
                                // Column 3 shows the 1-based row of the ISTD found for this
                                // compound, or 0 if none was found.
                                oCells_summary[nRow2, 3].Value = cISTD[i];

                                for (int j = 1; j < nCol; j++)
                                {
                                    if (oCells_summary[nRow2, 7 + j].Value != null && cISTD[i] != 0)
                                    {
                                        double t1, t2;
                                        // A ratio is written only when both the analyte and the
                                        // ISTD values parse and neither is 0.
                                        if (double.TryParse(oCells_summary[nRow2, 7 + j].Text, out t1) && double.TryParse(oCells_summary[cISTD[i] - 1, 7 + j].Text, out t2))
                                        {
                                            if (t2 != 0 && t1 != 0)
                                            {
                                                double istdContr = 1;
                                                // A "##" suffix on the ISTD name scales the analyte
                                                // value. If the suffix does not convert, the factor
                                                // stays 1.
                                                if (stISTD[i].Contains("##"))
                                                {
                                                    string[] nameRes = stISTD[i].Split(sIstdSpl, StringSplitOptions.None);

                                                    try
                                                    {
                                                        istdContr = Convert.ToDouble(nameRes[1]);
                                                    }
                                                    catch
                                                    {
                                                        istdContr = 1;
                                                    }
                                                }

                                                // A factor of 0 or less is ignored, and the value is
                                                // left unscaled.
                                                if(istdContr > 0)
                                                {
                                                    t1 = t1 * istdContr;
                                                }
                                                

                                                // Example: analyte 2000, factor 2 and ISTD 500 give
                                                // a ratio of 8.
                                                oCells_summary[nRow2, x2 + nCol + j].Value = t1 / t2;

                                            }
                                        }
                                        // The analyte value parses but the ISTD value does not
                                        // (e.g. it is "ND"), so the ratio cell reads "ISTD er".
                                        if (double.TryParse(oCells_summary[nRow2, 7 + j].Text, out t1))
                                        {
                                            if (!double.TryParse(oCells_summary[cISTD[i] - 1, 7 + j].Text, out t2))
                                            {
                                                oCells_summary[nRow2, x2 + nCol + j].Value = "ISTD er";
                                            }
                                        }

                                        // The analyte is "ND" while the ISTD parses, so the ratio
                                        // is "ND". If both are "ND", the cell stays empty.
                                        if (!double.TryParse(oCells_summary[nRow2, 7 + j].Text, out t1))
                                        {
                                            if (double.TryParse(oCells_summary[cISTD[i] - 1, 7 + j].Text, out t2))
                                            {
                                                oCells_summary[nRow2, x2 + nCol + j].Value = "ND";
                                            }
                                        }

                                    }
                                }

                            }
                        }
                    }
                    nRow2++;
                }

                // Autofit runs across the whole used Summary width, up to column ZZ.
                oSheet_summary.Cells["A:ZZ"].Columns.AutoFit();
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }
        }

        /// <summary>
        /// Replaces every conditional format on the active sheet with a single data bar spanning
        /// the whole sheet. Its scale runs from the Min to the Max value typed by the user.
        /// </summary>
        private void Button_Data_Bar_Click(object sender, RoutedEventArgs e)
        {

            string s1 = TextBox_update2.Text;
            string s2 = TextBox_update4.Text;

            double MinVal = 0;
            double MaxVal = 0;
            double d1 = 0;

            // Both limits must parse before the workbook is touched. The first failure reports an
            // error and leaves the sheet as it was.
            if (double.TryParse(s1, out d1))
            {
                MinVal = d1;
            }
            else
            {
                TextBox_update.Text = "Data bar Min value Error " + DateTime.Now.ToString();
                return;
            }

            if (double.TryParse(s2, out d1))
            {
                MaxVal = d1;
            }
            else
            {
                TextBox_update.Text = "Data bar Max value Error " + DateTime.Now.ToString();
                return;
            }

            this.workbookView.GetLock();

            try
            {
                IFormatConditions oFormats;
                IFormatCondition oFormat;
                IDataBarBorder oDataBarBorder;
                IDatabar oDatabar;

                // Deleting first means repeated clicks never stack several data bars.
                oFormats = this.workbookView.ActiveWorksheet.Cells.FormatConditions;
                oFormats.Delete();
                oFormat = oFormats.AddDatabar();
                oDatabar = oFormat.Databar;
                oDataBarBorder = oDatabar.BarBorder;
                oDataBarBorder.Type = DataBarBorderType.Solid;
                oDataBarBorder.Color.ThemeColor = SpreadsheetGear.Themes.ColorSchemeIndex.Accent1;

                // Both ends are fixed numbers, not taken from the data. Values below Min or above
                // Max are drawn at the end of the scale.
                oDatabar.MinPoint.Modify(ConditionValueTypes.Number, MinVal);
                oDatabar.MaxPoint.Modify(ConditionValueTypes.Number, MaxVal);
            }
            finally
            {
                this.workbookView.ReleaseLock();
            }

        }

    }
}
