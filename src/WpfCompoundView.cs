/*
 * Shows compounds as rows in a WPF ListView through ObservableCollection binding and turns row
 * selections into chart input. UIManager fills the rows with AddRangeCompoundToList, then pushes
 * rounded measurement values into them with UpdateCompoundListParam. When the user selects rows,
 * UpdateViews gathers the matching CompoundData from every selected sample into
 * UIManager.CurrentSelectedCompounds and asks UIManager to redraw the chart. The nested
 * CompoundViewData is the row type; it holds the Compound and the displayed values.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System;

namespace ComponentAnalysisEditor
{
    /// <summary>
    /// ICompoundView implementation backed by a ListView whose DataContext is the Data collection.
    /// </summary>
    class WpfCompoundView : ICompoundView
    {
        #region Properties

        ListView ListView
        {
            get;
            set;
        }

        /// <summary>
        /// Row collection bound to the ListView; adding or clearing items updates the list, but
        /// edits to a row's properties need Items.Refresh.
        /// </summary>
        public ObservableCollection<CompoundViewData> Data
        {
            get;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize runs before Data exists; it only hooks the selection event and sets TextBox1,
        /// so nothing reads Data that early.
        /// </summary>
        public WpfCompoundView(ListView listView)
        {
            this.ListView = listView;

            this.Initialize();

            this.Data = new ObservableCollection<CompoundViewData>();

            this.ListView.DataContext = this.Data;
        }

        /// <summary>
        /// Also shows the first selected sample's name in TextBox1 when a sample selection already
        /// exists.
        /// </summary>
        void Initialize()
        {
            ListView.SelectionChanged += ListView_SelectionChanged;

            if (UIManager.Instance.CurrentSelectedSamples != null)
            {
                UIManager.Instance.TextBox1.Text = UIManager.Instance.CurrentSelectedSamples[0].Name;
            }
        }

        public void AddCompoundToList(Compound compound)
        {
            this.Data.Add(new CompoundViewData(compound));
        }

        public void AddRangeCompoundToList(Compound[] compounds)
        {
            foreach (var compound in compounds)
            {
                this.Data.Add(new CompoundViewData(compound));
            }
        }

        public void RemoveCompoundFromList(int index)
        {
            this.Data.RemoveAt(index);
        }

        public void ClearCompoundList()
        {
            this.Data.Clear();
        }


        void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateViews();
        }
        #region

        /// <summary>
        /// Copies each CompoundData into the row at the same index; data must hold at least as many
        /// entries as there are rows.
        /// </summary>
        public void UpdateCompoundListParam(System.Collections.Generic.List<CompoundData> data)
        {
            var value = 0;
            // Decimal places come from the text box and are clamped to 0..9: "12" gives 9, while
            // "-3" or non-numeric text gives 0.
            int.TryParse(UIManager.Instance.decimalPlaces.Text, out value);
            if (value > 9)
            {
                value = 9;
            }
            if (value < 0)
            {
                value = 0;
            }
            for (var i = 0; i < this.Data.Count; i++)
            {
                // Times are rounded with midpoints away from zero, so 0.125 at 2 places gives
                // 0.13.
                this.Data[i].From = Math.Round(data[i].TimeFrom,value,MidpointRounding.AwayFromZero);
                this.Data[i].To = Math.Round(data[i].TimeTo, value, MidpointRounding.AwayFromZero);
                // Integral, Height and Baseline drop all decimals, and this overload rounds
                // midpoints to even: 2.5 gives 2 and 3.5 gives 4.
                this.Data[i].Integral = Math.Round(data[i].Integral);
                this.Data[i].RT = Math.Round(data[i].RT, value, MidpointRounding.AwayFromZero);
                this.Data[i].Height = Math.Round(data[i].Maxvalue);
                this.Data[i].Peak_Start = Math.Round(data[i].RT_From, value, MidpointRounding.AwayFromZero);
                this.Data[i].Peak_End = Math.Round(data[i].RT_To, value, MidpointRounding.AwayFromZero);
                this.Data[i].Peak_Width = Math.Round(data[i].Peak_Width, value, MidpointRounding.AwayFromZero);
                this.Data[i].Baseline = Math.Round(data[i].Baseline);
                this.Data[i].Alignment = Math.Round(data[i].Alignment, value, MidpointRounding.AwayFromZero);
                this.Data[i].Comment = data[i].Comment;
                this.Data[i].Comment2 = data[i].Comment2;
                this.Data[i].Ja = data[i].Ja;
                this.Data[i].Q1 = data[i].Q1;
                this.Data[i].Q2 = data[i].Q2;
                this.Data[i].Q3 = data[i].Q3;
                this.Data[i].Chromato_color = data[i].Chromato_color;
                this.Data[i].Chromato_line = data[i].Chromato_line;
                this.Data[i].Smoothing = data[i].Smoothing;
                this.Data[i].ISTD=data[i].ISTD;
                this.Data[i].Samplename=data[i].Samplename;
            }
            // CompoundViewData raises no change notifications, so the ListView is refreshed to
            // show the new values.
            ListView.Items.Refresh();
        }
        #endregion

        /// <summary>
        /// Rebuilds UIManager's compound selection from the selected rows across all selected
        /// samples, then redraws the chart.
        /// </summary>
        void UpdateViews()
        {
            UIManager.Instance.CurrentDisplayedCompound = null;

            if (UIManager.Instance.CurrentSelectedSamples != null)
            {
                if (this.ListView.SelectedItems.Count > 0)
                {
                    // One list gathers entries sample by sample: with 2 samples and 3 selected
                    // rows it can hold 6, the first 3 from the first sample.
                    var list = new System.Collections.Generic.List<CompoundData>();

                    for (var j = 0; j < UIManager.Instance.CurrentSelectedSamples.Count; j++)
                    {
                        var sample = UIManager.Instance.CurrentSelectedSamples[j];

                        for (var i = 0; i < ListView.SelectedItems.Count; i++)
                        {
                            try
                            {
                                // A row's Index, taken from Compound.Id, is used as the position
                                // in the sample's Data; a failed lookup skips that row for this
                                // sample only.
                                list.Add(sample.Data[((WpfCompoundView.CompoundViewData)(ListView.SelectedItems[i])).Index ]);
                            }
                            catch
                            {
                                continue;
                            }
                        }

                        UIManager.Instance.CurrentSelectedCompounds = list;
                    }

                     // If every lookup failed the list is empty and nothing is charted.
                     if (list.Count > 0)
                     {
                         // The first entry found, which comes from the first sample that matched,
                         // sets the band range in the chart.
                         UIManager.Instance.CurrentDisplayedCompound = list[0];
                     }
                     else
                     {
                         UIManager.Instance.CurrentSelectedCompounds = null;
                     }

                }
                else
                {
                    UIManager.Instance.CurrentSelectedCompounds = null;
                }
            }
            else
            {
                UIManager.Instance.CurrentSelectedCompounds = null;
            }

            UIManager.Instance.UpdateChartSingle();
            if (UIManager.Instance.CurrentSelectedSamples != null)
            {
                // TextBox1 is reset to the first selected sample's name after the redraw.
                UIManager.Instance.TextBox1.Text = UIManager.Instance.CurrentSelectedSamples[0].Name;
            }
        }

        #endregion

        /// <summary>
        /// Row shown in the compound list: its identity comes from its Compound, and
        /// UpdateCompoundListParam fills the measurement fields.
        /// </summary>
        public class CompoundViewData
        {
            public int Index
            {
                get;
                set;
            }

            public string Id
            {
                get;
                set;
            }

            public double From
            {
                get;
                set;
            }

            public double To
            {
                get;
                set;
            }

            public double Integral
            {
                get;
                set;
            }

            public double RT
            {
                get;
                set;
            }
            public double Height
            {
                get;
                set;
            }

            public double Peak_Start
            {
                get;
                set;
            }

            public double Peak_End
            {
                get;
                set;
            }

            public double Peak_Width
            {
                get;
                set;
            }
            public double Baseline
            {
                get;
                set;
            }
            public double Alignment
            {
                get;
                set;
            }
            public string Comment
            {
                get;
                set;
            }
           
            public string Comment2
            {
                get;
                set;
            }
            public string Ja
            {
                get;
                set;
            }
            public string Q1
            {
                get;
                set;
            }
            public string Q2
            {
                get;
                set;
            }
            public string Q3
            {
                get;
                set;
            }
            public string Chromato_color
            {
                get;
                set;
            }
            public int Chromato_line
            {
                get;
                set;
            }
            public int Smoothing
            {
                get;
                set;
            }
            public string ISTD
            {
                get;
                set;
            }
            public string Samplename
            {
                get;
                set;
            }
        
            public Compound Compound
            {
                get;
                private set;
            }

            /// <summary>
            /// Index is set from compound.Id and Id from compound.Name; the other fields keep their
            /// defaults until UpdateCompoundListParam runs.
            /// </summary>
            public CompoundViewData(Compound compound)
            {
                this.Compound = compound;

                this.Index = compound.Id;
                this.Id = compound.Name;

            }
        }
    }
}
