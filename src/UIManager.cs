/*
 * Holds the program-wide UI state in one lazily created instance: the sample and compound views,
 * the current sample and compound selections, and the chart with its text boxes. The WPF views
 * write the selections here and then call its update methods, which read samples from DataManager
 * and push them into the views and chart. UpdateSampleList resets the sample selection and empties
 * the compound list. UpdateCompoundList builds rows from the first selected sample, and
 * UpdateCompoundListParam must follow it because it fills those rows by position.
 * UpdateChartSingle redraws the chart from CurrentSelectedCompounds and bands
 * CurrentDisplayedCompound's time range.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Linq;

namespace ComponentAnalysisEditor
{
    class UIManager
    {
        #region Instance

        /// <summary>
        /// Backing field for Instance; it is null until the first read of Instance creates the
        /// single UIManager.
        /// </summary>
        static UIManager instance;
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIManager();
                }

                return instance;
            }
        }

        #endregion

        #region Views

        /// <summary>
        /// Sample list view; it must be assigned before UpdateSampleList is called, because that
        /// method clears and refills it.
        /// </summary>
        public ISampleView SampleView
        {
            get;
            set;
        }

        /// <summary>
        /// Compound list view that UpdateCompoundList and UpdateCompoundListParam write into; it
        /// must be assigned before either runs.
        /// </summary>
        public ICompoundView CompoundView
        {
            get;
            set;
        }

        #endregion

        #region Data

        /// <summary>
        /// Samples chosen in the sample list, or null when none is chosen; only the first one feeds
        /// the compound list.
        /// </summary>
        public List<Sample> CurrentSelectedSamples
        {
            get;
            set;
        }

        /// <summary>
        /// Compound records drawn by UpdateChartSingle, one trace each; null leaves the chart
        /// empty.
        /// </summary>
        public List<CompoundData> CurrentSelectedCompounds
        {
            get;
            set;
        }

        /// <summary>
        /// Compound whose TimeFrom and TimeTo place the highlight band; UpdateChartSingle reads it
        /// whenever CurrentSelectedCompounds is not null.
        /// </summary>
        public CompoundData CurrentDisplayedCompound
        {
            get;
            set;
        }

        #endregion

        #region Chart

        public LightningChart ChartSingle
        {
            get;
            set;
        }

        public List<PointLineSeries> LineSeriesSingle
        {
            get;
            set;
        }

        /// <summary>
        /// Highlight band on the chart, shown over CurrentDisplayedCompound's time range.
        /// </summary>
        public Band BandSingle
        {
            get;
            set;
        }

        /// <summary>
        /// Cleared by each UpdateChartSingle call, together with YTextBox and IntegralTextBox.
        /// </summary>
        public TextBox XTextBox
        {
            get;
            set;
        }
        public TextBox YTextBox
        {
            get;
            set;
        }
        public TextBox IntegralTextBox
        {
            get;
            set;
        }
        public TextBox TextBox1
        {
            get;
            set;
        }

        /// <summary>
        /// Its text sets the number of decimal places that WpfCompoundView.UpdateCompoundListParam
        /// uses for the compound table.
        /// </summary>
        public TextBox decimalPlaces
        {
            get;
            set;
        }
        
        public TextBox threshold
        {
            get;
            set;
        }
        public TextBox shift_chromato
        {
            get;
            set;
        }


        public double edit_switch
        {
            get;
            set;
        }
        /// <summary>
        /// Its text is the largest compound count for which the chart legend stays visible; an
        /// empty box counts as 0.
        /// </summary>
        public TextBox legend
        {
            get;
            set;
        }


        /// <summary>
        /// Rebuilds the sample list from DataManager sorted by Name, then clears the sample
        /// selection and, through UpdateCompoundList, empties the compound list.
        /// </summary>
        public void UpdateSampleList()
        {
            SampleView.ClearSampleList();
            {

                for (int i = 0; i < DataManager.Instance.Samples.Count; i++)
                {

                    SampleView.AddSampleToList(DataManager.Instance.Samples[i]);
                }
            }
            
                // The view is cleared again here, so the rows left when this method ends are the
                // ones added in Name order below.
                SampleView.ClearSampleList();
                var list = DataManager.Instance.Samples.OrderBy(f => f.Name);
                foreach (Sample i in list) 
                {
                    SampleView.AddSampleToList(i);
                }
             


                    // No sample is selected after a rebuild, so UpdateCompoundList finds
                    // CurrentSelectedSamples null and leaves the compound list empty.
                    CurrentSelectedSamples = null;
            UpdateCompoundList();
        }

        /// <summary>
        /// Replaces the compound rows with the compounds of the first selected sample, in the order
        /// of its Data list; with no selection the list stays empty.
        /// </summary>
        public void UpdateCompoundList()
        {
            CompoundView.ClearCompoundList();

            if (CurrentSelectedSamples != null)
            {
                if (CurrentSelectedSamples.Count > 0)
                {
                    // Only the first selected sample defines the rows, even when several samples
                    // are selected.
                    var sample = CurrentSelectedSamples[0];

                    Compound[] compounds = new Compound[sample.Data.Count];
                    for (var i = 0; i < sample.Data.Count; i++)
                    {
                        compounds[i] = sample.Data[i].Compound;
                    }

                    CompoundView.AddRangeCompoundToList(compounds);
                }
            }
        }

        /// <summary>
        /// Copies the measured values of the first selected sample's Data into the rows already in
        /// the compound view, matched by position, so it should run after UpdateCompoundList.
        /// </summary>
        public void UpdateCompoundListParam()
        {
            if (CurrentSelectedSamples != null)
            {
                if (CurrentSelectedSamples.Count > 0)
                {
                    var sample = CurrentSelectedSamples[0];

                    CompoundView.UpdateCompoundListParam(sample.Data);
                }
            }
        }
        /// <summary>
        /// Rebuilds every chart series from CurrentSelectedCompounds inside a BeginUpdate/EndUpdate
        /// pair, so the chart redraws once, then zooms to fit.
        /// </summary>
        public void UpdateChartSingle()
        {
            XTextBox.Text = "";
            YTextBox.Text = "";
            IntegralTextBox.Text = "";

            ChartSingle.BeginUpdate();
            var a = 0;
            // Old series are removed even when nothing is selected, so a null selection leaves an
            // empty chart.
            ChartSingle.ViewXY.PointLineSeries.Clear();
            if (CurrentSelectedCompounds != null)
            {
                var count = CurrentSelectedCompounds.Count;
                #region series

              

                var axisX = ChartSingle.ViewXY.XAxes[0];
                var axisY = ChartSingle.ViewXY.YAxes[0];
                
                foreach (var compound in CurrentSelectedCompounds)
                {
                   a += 1;
                    // The counter a is raised before this test, so only the first 1999 compounds
                    // get series and the 2000th and later ones are skipped.
                    if (a < 2000)
                    {

                        // Seven series are built for each compound, one per color; only the one
                        // matching Chromato_color is added to the chart below.
                        PointLineSeries series = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s2 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s3 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s4 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s5 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s6 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        PointLineSeries s7 = new PointLineSeries(ChartSingle.ViewXY, axisX, axisY);
                        series.LineStyle.Color = Color.FromArgb(200, 255, 0, 0);       //Red
                        s2.LineStyle.Color = Color.FromArgb(200, 255, 255, 255);       //White
                        s3.LineStyle.Color = Color.FromArgb(200, 99, 255, 255);          //Blue
                        s4.LineStyle.Color = Color.FromArgb(200, 33, 255, 33);  //Green
                        s5.LineStyle.Color = Color.FromArgb(200, 228, 0, 127);      //Purple
                        s6.LineStyle.Color = Color.FromArgb(200, 255, 127, 000); //Orange
                        s7.LineStyle.Color = Color.FromArgb(200, 255, 255, 000);    //Yellow
                        // An empty legend box is set to 0 so that TryParse below reads a number.
                        if (legend == null || legend.Text == "")
                        {
                            legend.Text = "0";
                        }
                        // Line width falls as the selection grows: 3 compounds give width 3, 40
                        // give 2 and 600 give 1. The width is also stored on the compound, and
                        // each branch shows the legend before the check below may hide it.
                        if (count < 5)
                        {
                            compound.Chromato_line = 3;

                            Instance.ChartSingle.ViewXY.LegendBoxes[0].Visible = true;
                        }
                        else if (count < 500)
                        {
                            compound.Chromato_line = 2;
                            Instance.ChartSingle.ViewXY.LegendBoxes[0].Visible = true;
                        }
                        else
                        {
                            compound.Chromato_line = 1;
                            Instance.ChartSingle.ViewXY.LegendBoxes[0].Visible = true;

                        }
                        // The legend shows only when the count does not exceed the number typed in
                        // the legend box; a non-numeric entry counts as 0, like an empty one.
                        int.TryParse(legend.Text, out var legendMax);
                        if (legendMax < count)
                        {
                            Instance.ChartSingle.ViewXY.LegendBoxes[0].Visible = false;
                        }



                        
                        // Every color variant carries the same title, the compound's Id followed
                        // by its Comment; Id 7 with Comment "peak" gives "Id:7 peak".
                        series.Title.Text = "Id:"+compound.Compound.Id.ToString()+" "+ compound.Comment;
                        s2.Title.Text = "Id:"+compound.Compound.Id.ToString()+" " + compound.Comment;
                        s3.Title.Text = "Id:"+compound.Compound.Id.ToString() + " " + compound.Comment;
                        s4.Title.Text = "Id:"+compound.Compound.Id.ToString() + " " + compound.Comment;
                        s5.Title.Text = "Id:"+compound.Compound.Id.ToString() + " " + compound.Comment;
                        s6.Title.Text = "Id:"+compound.Compound.Id.ToString() + " " + compound.Comment;
                        s7.Title.Text = "Id:"+compound.Compound.Id.ToString() + " " + compound.Comment;
                        series.LineStyle.Width = compound.Chromato_line;
                        s2.LineStyle.Width = compound.Chromato_line;
                        s3.LineStyle.Width = compound.Chromato_line;
                        s4.LineStyle.Width = compound.Chromato_line;
                        s5.LineStyle.Width = compound.Chromato_line;
                        s6.LineStyle.Width = compound.Chromato_line;
                        s7.LineStyle.Width = compound.Chromato_line;


                        // Points are shifted in place. AlignmentUndo holds minus the shift applied
                        // last time, so adding Alignment + AlignmentUndo moves the trace by the
                        // change alone. Example: Alignment 0.2 then 0.5 moves by 0.2, then by 0.5
                        // - 0.2 = 0.3.
                        Parallel.For(0, compound.SeriesPoints.Length, i =>
                        {
                            compound.SeriesPoints[i].X += compound.Alignment + compound.AlignmentUndo;
                        });
                        compound.AlignmentUndo = -(compound.Alignment);

                        // The color name picks which prepared series gets the shifted points; any
                        // name not listed, including null, falls back to the yellow series.
                        switch (compound.Chromato_color)
                        {
                            case "Yellow":
                                s7.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s7);
                                break;
                            case "Red":
                                series.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(series);
                                break;
                            case "White":
                                s2.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s2);
                                break;
                            case "Blue":
                                s3.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s3);
                                break;
                            case "Green":
                                s4.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s4);
                                break;
                            case "Purple":
                                s5.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s5);
                                break;
                            case "Orange":
                                s6.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s6);
                                break;
                            default:
                                s7.Points = compound.SeriesPoints;
                                ChartSingle.ViewXY.PointLineSeries.Add(s7);
                                break;
                        }



                    }
                }


                // The band covers TimeFrom to TimeTo only when that span is positive; a zero or
                // reversed range hides it.
                if (CurrentDisplayedCompound.TimeTo - CurrentDisplayedCompound.TimeFrom > 0)
                {
                    BandSingle.Visible = true;
                    BandSingle.ValueBegin = CurrentDisplayedCompound.TimeFrom;
                    BandSingle.ValueEnd = CurrentDisplayedCompound.TimeTo;
                }
                else
                {
                    BandSingle.Visible = false;
                }

                #endregion
            }


            // EndUpdate lets the chart redraw once with all new series, and ZoomToFit then
            // rescales the axes to them.
            ChartSingle.EndUpdate();
            ChartSingle.ViewXY.ZoomToFit();
        }
        #endregion
    }
}
