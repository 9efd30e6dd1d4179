/*
 * Shows loaded samples in a WPF ListView and feeds user actions back to the shared data. Selecting
 * rows stores them as UIManager.CurrentSelectedSamples and rebuilds the compound list and chart.
 * Dropping files reads each one into a new sample for DataManager, and the context menu's Delete
 * item removes the selected samples. After a drop or a delete, UIManager.UpdateSampleList refills
 * this view from DataManager.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ComponentAnalysisEditor
{
    class WpfSampleView : ISampleView
    {
        #region Properties

        ListView ListView
        {
            get;
            set;
        }

        public System.Collections.ObjectModel.ObservableCollection<Sample> Data
        {
            get;
        }

        #endregion

        #region Public Methods

        public WpfSampleView(ListView listView)
        {
            this.ListView = listView;

            this.Initialize();

            this.Data = new System.Collections.ObjectModel.ObservableCollection<Sample>();

            this.ListView.DataContext = this.Data;
        }

        public void AddSampleToList(Sample sample)
        {
            this.Data.Add(sample);
        }

        public void RemoveSampleFromList(int index)
        {
            this.Data.RemoveAt(index);
        }

        public void ClearSampleList()
        {
            this.Data.Clear();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hooks selection, drag-and-drop and a one-item context menu onto the ListView;
        /// contextMenu has a field initializer, so it exists before the constructor body calls
        /// this.
        /// </summary>
        void Initialize()
        {
            ListView.SelectionChanged += ListView_SelectionChanged;
            ListView.DragEnter += DragEnter;
            ListView.Drop += DragDrop;

            //Context Menu
            var menuItem = new MenuItem() { Header = ComponentAnalysisEditor.Properties.Resources.Delete };
            menuItem.Click += ToolStripMenuItemDelete_Click;
            this.contextMenu.Items.Add(menuItem);
            ListView.ContextMenu = this.contextMenu;
        }

        System.Windows.Controls.ContextMenu contextMenu = new ContextMenu();

        void ToolStripMenuItemDelete_Click(object sender, System.EventArgs e)
        {
            // Selected samples are collected first, then each is removed from DataManager, and the
            // list is rebuilt from the samples that remain.
            var sampleList = new List<Sample>();

            for (var i = 0; i < ListView.SelectedItems.Count; i++)
            {
                sampleList.Add((Sample)ListView.SelectedItems[i]);
            }

            foreach (var sample in sampleList)
            {
                DataManager.Instance.RemoveSample(sample);
            }

            UIManager.Instance.UpdateSampleList();
        }


        void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateViews();
        }

        /// <summary>
        /// Stores the selection, or null when it is empty, and clears the compound selection, then
        /// refreshes in order: compound rows, their values by position, and the chart, which is
        /// left empty.
        /// </summary>
        void UpdateViews()
        {
            if (ListView.SelectedItems.Count > 0)
            {
                var list = new List<Sample>();

                for (var i = 0; i < ListView.SelectedItems.Count; i++)
                {
                    list.Add((Sample)ListView.SelectedItems[i]);
                }

                UIManager.Instance.CurrentSelectedSamples = list;
            }
            else
            {
                UIManager.Instance.CurrentSelectedSamples = null;
            }
            UIManager.Instance.CurrentSelectedCompounds = null;
            UIManager.Instance.CurrentDisplayedCompound = null;

            UIManager.Instance.UpdateCompoundList();
            UIManager.Instance.UpdateCompoundListParam();
            UIManager.Instance.UpdateChartSingle();
        }

        /// <summary>
        /// Accepts only file drops; any other drag shows the no-drop effect.
        /// </summary>
        void DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.All;
            else
                e.Effects = DragDropEffects.None;
        }

        void DragDrop(object sender, System.Windows.DragEventArgs e)
        {
            System.Console.WriteLine("DragDrop");

            string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            foreach (string filePath in filePaths)
            {
                System.Console.WriteLine(filePath);
                // A file that cannot be read as a sample yields null and an error box, while the
                // other files are still added.
                Sample sample = DataFactory.Instance.ReadSample(filePath);

                if (sample != null)
                {
                    DataManager.Instance.AddSample(sample);
                }
                else
                {
                    MessageBox.Show(ComponentAnalysisEditor.Properties.Resources.InvalidData
                        , ComponentAnalysisEditor.Properties.Resources.Error
                        , MessageBoxButton.OK
                        , MessageBoxImage.Error);
                }

                // The list is refreshed after each file, which also clears the sample selection
                // and empties the compound list.
                UIManager.Instance.UpdateSampleList();
            }
        }

        #endregion
    }
}
