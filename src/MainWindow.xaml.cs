/*
 * Hosts the main window of a chromatogram editor. It loads sample files into a list, shows the
 * selected traces on one chart, and lets the user drag a retention-time window across the trace to
 * integrate and classify each selected compound. The constructor hands the list views, chart and
 * text boxes to the UIManager and DataFactory singletons. It then sets the licence flag from a
 * hardware dongle, or from a licence file checked against the machine's network address and the
 * current time. That flag gates export, the spreadsheet windows, chart mouse editing and the
 * keyboard shortcuts; without it the window runs read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Views.ViewXY;
using Arction.Wpf.Charting;
using Shimadzu.LabSolutions.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using ComponentAnalysisEditor.Properties;

using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;

namespace ComponentAnalysisEditor
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Native dongle probe. The constructor treats a result above zero as "found" and passes
        /// that same value on as the Mode argument of RY2_Open.
        /// </summary>
        [DllImport("Rockey2.dll", EntryPoint = "RY2_Find")]
        private static extern int RY2_Find();
        /// <summary>
        /// Opens the dongle; the constructor treats a return of 0 as success and fills HID by
        /// reference.
        /// </summary>
        [DllImport("Rockey2.dll", EntryPoint = "RY2_Open")]
        private static extern int RY2_Open(int Mode, int Uid, ref int HID);

        /// <summary>
        /// Holds the text form of the first active network adapter's physical address, which the
        /// licence-file check reads character by character.
        /// </summary>
        public string str { set; get; }
        /// <summary>
        /// End of the licensed period as computed from the licence file; the version dialog shows
        /// its year and month. The dongle path leaves it at its default value.
        /// </summary>
        public DateTime datetime_limit { set; get; }
        /// <summary>
        /// Master gate for every editing and export feature in this window. It starts false and
        /// becomes true only through a successful dongle open or a fully matching licence file.
        /// </summary>
        public bool lisencefile { set; get; }

        /// <summary>
        /// True between a left press and a left release on the chart; while it is set, mouse moves
        /// drag the end of the area band.
        /// </summary>
        private bool dragChartSingle = false;
        private bool dragChartMoveSingle = false;
        private AxisX axisXSingle;
        private AxisY axisYSingle;
        private Band areaBandSingle;
        private LineSeriesCursor cursorSingle0;
        private LineSeriesCursor cursorSingle1;        
        private List<PointLineSeries> lineSeriesSingle;
        /// <summary>
        /// True while the right button is held on the chart; mouse moves then pan the X axis.
        /// </summary>
        private bool isDragged;
        /// <summary>
        /// X-axis value that was under the pointer when the right button went down; panning keeps
        /// this value under the pointer.
        /// </summary>
        private double dragValue;

        /// <summary>
        /// Wires the UI singletons and the chart first, so the editor works in either licence
        /// state. Licence checking follows, and it reports problems with message boxes rather than
        /// failing.
        /// </summary>
        public MainWindow()
        {

            InitializeComponent();

            UIManager.Instance.SampleView = new WpfSampleView(this.listViewSamples);
            UIManager.Instance.CompoundView = new WpfCompoundView(this.listViewCompound);
            // Must run before the next two assignments: it creates lineSeriesSingle, and it
            // registers the readers and writers that the menu handlers rely on.
            this.InitializeChart();
            UIManager.Instance.ChartSingle = this.chartSingle;
            UIManager.Instance.LineSeriesSingle = this.lineSeriesSingle;
            lisencefile = false;
            int HID = 0, m_iR = 0;
            int vendor = -1246884231;

            // The dongle is tried first; the licence file is read only when no dongle is found.
            m_iR = RY2_Find();
            if (m_iR>0)
            {
                if (RY2_Open(m_iR, vendor, ref HID) == 0)
                {
                    lisencefile = true;
                }
                else
                {
                    MessageBox.Show("Dongle is NG!");
                }
            }
            else
            {
                // Every step of the licence-file check can throw (missing file, too few ':' or '-'
                // fields, non-numeric text, a short address string). Each of these lands in the
                // catch at the end, which leaves the flag as it was at that point.
                try
                {
                    StreamReader sr = new StreamReader("license.txt", Encoding.GetEncoding("ASCII")); //get serial
                    // The file text must have at least three ':'-separated fields. The second
                    // field supplies an 8-character serial, and the third holds a '-'-separated
                    // passcode with at least four numeric parts.
                    string[] splitStr0 = sr.ReadToEnd().ToString().Split(':');
                    string serial = splitStr0[1].Substring(0, 8);
                    string[] splitpass = splitStr0[2].Split('-');

                    long code1=0, code2=0, code3=0, code4=0, code5=0, code6=0, code7=0, code8=0, code9=0, code10=0, code11=0, code12=0;
                    string scmd1, scmd2, scmd3, scmd4, scmd5, scmd6, scmd7, scmd8, scmd9, scmd10;
                    string scmd11,scmd12;

                    // Takes the first adapter that is up and has a physical address. If none
                    // matches, str keeps whatever value it held before.
                    foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()) // MAC address finder
                    {
                        if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && networkInterface.GetPhysicalAddress() != null)
                        {
                            System.Net.NetworkInformation.PhysicalAddress pa = networkInterface.GetPhysicalAddress();
                            // PhysicalAddress.ToString gives the bytes as hex digits with no
                            // separators, so a 6-byte address yields the 12 characters indexed
                            // below.
                            str = pa.ToString();
                            break;
                        }
                    }

                    // Convert.ToInt64 on a char gives its character code, not its hex value; for
                    // example '0' becomes 48 and 'A' becomes 65.
                    code1 = Convert.ToInt64(str[0]);
                    code2 = Convert.ToInt64(str[1]);
                    code3 = Convert.ToInt64(str[2]);
                    code4 = Convert.ToInt64(str[3]);
                    code5 = Convert.ToInt64(str[4]);
                    code6 = Convert.ToInt64(str[5]);
                    code7 = Convert.ToInt64(str[6]);
                    code8 = Convert.ToInt64(str[7]);
                    code9 = Convert.ToInt64(str[8]);
                    code10 = Convert.ToInt64(str[9]);
                    code11 = Convert.ToInt64(str[10]);
                    code12 = Convert.ToInt64(str[11]);//12

                    // Each sum of two character codes plus an offset has at least two decimal
                    // digits; only the second digit is used below. Example: '0' and 'A' give 48 +
                    // 65 + 10 = 123, so this step contributes '2'.
                    scmd1 = (code1 + code12 + 10).ToString();
                    scmd2 = (code2 + code11 + 90).ToString();
                    scmd3 = (code3 + code10 + 70).ToString();
                    scmd4 = (code4 + code9 + 20).ToString();
                    scmd5 = (code5 + code8).ToString();
                    scmd6 = (code6 + code7 + 80).ToString();
                    scmd7 =  (code4 + code6).ToString();
                    scmd8 = (code4 + code9 + 50).ToString();

                    // Builds an 8-digit string from the second digit of each of the eight sums
                    // above.
                    scmd9 = scmd1[1].ToString() + scmd2[1].ToString() + scmd3[1].ToString() + scmd4[1].ToString() + scmd5[1].ToString() + scmd6[1].ToString() + scmd7[1].ToString() + scmd8[1].ToString();
                    // Splits the 8 digits into two 4-digit halves: scmd11 takes the first four,
                    // and scmd12 (copied from scmd10) takes the last four.
                    scmd10 = scmd9[4].ToString() + scmd9[5].ToString() + scmd9[6].ToString() + scmd9[7].ToString();

                    scmd11= scmd9[0].ToString() + scmd9[1].ToString() + scmd9[2].ToString() + scmd9[3].ToString();
                    scmd12=scmd10[0].ToString() + scmd10[1].ToString() + scmd10[2].ToString() + scmd10[3].ToString();
                    Int64 asdf12=Math.Abs(Int64.Parse(scmd11));
                    Int64 asdf23= Math.Abs(Int64.Parse(scmd12));


                    // Reassembles the two halves, so sum equals the 8-digit string read as a
                    // number. For example, halves 1234 and 5678 give 12345678, which must equal
                    // the serial from the file.
                    Int64 sum = Math.Abs(asdf12)*10000+asdf23;

                    bool serialMatches = Int64.Parse(serial) == sum;
                    // A wrong serial only shows a message at this point. It takes effect through
                    // serialMatches when the passcode check below assigns the flag.
                    if (!serialMatches)
                    {
                        MessageBox.Show("The serial number is wrong.");
                    }

                    // Starts from the local clock and replaces it with network time when a reply
                    // arrives within the timeout.
                    DateTime now = System.DateTime.Now;
                    try
                    {
                        // current time from the NTP server
                        IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                        // Binding to port 0 lets the operating system pick a free local port.
                        // Receive gives up after 5000 ms and throws, and the catch then falls back
                        // to the local clock.
                        UdpClient udpClient = new UdpClient(endPoint);
                        udpClient.Client.ReceiveTimeout = 5000;
                        // A 48-byte buffer is the size of an NTP packet. The server is queried on
                        // the standard NTP port 123.
                        byte[] request = new byte[48];
                        request[0] = 11;
                        udpClient.Send(request, 48, "time.windows.com", 123);
                        byte[] response = udpClient.Receive(ref endPoint);
                        // Bytes 40–43 are the big-endian whole-seconds part of the NTP transmit
                        // timestamp. Their maximum, 2^32 − 1, fits in a long.
                        long seconds = (long)(response[40] * Math.Pow(2, 24) + response[41] * Math.Pow(2, 16) + response[42] * Math.Pow(2, 8) + response[43]);
                        // NTP counts seconds from the epoch built here, in UTC; the result is
                        // converted to local time so it can be compared with the local-time bounds
                        // below.
                        now = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1900, 1, 1).AddSeconds(seconds), TimeZoneInfo.Local);
                    }
                    catch
                    {
                        now = System.DateTime.Now;
                    }

                    // Fixed start of every licence window; a current time earlier than this also
                    // fails the licence.
                    DateTime now0 = new DateTime(2021, 11, 13, 3, 0, 0);
                    // The fourth passcode part counts 10-hour steps from the start. For example,
                    // 72 gives 720 hours, so the limit is 30 days after the start.
                    datetime_limit = now0.AddHours(Int64.Parse(splitpass[3]) * 10);
                    // A 30-day grace period follows the limit; the licence fails only after that
                    // point.
                    DateTime now1 = datetime_limit.AddDays(30);

                    // Expected second and third passcode parts, derived from the two address
                    // halves and the fourth part. Example: halves 1234 and 5678 give |4444 − 1972|
                    // = 2472; with a fourth part of 72, the third part must be |2472 − 72 − 1972|
                    // = 428.
                    Int64 majorCode = Math.Abs(Math.Abs(asdf12 - asdf23) - 1972);
                    Int64 minorCode = Math.Abs(majorCode - Int64.Parse(splitpass[3]) - 1972);

                    // The first passcode part must be exactly 100. When all three parts match, the
                    // flag becomes whatever the serial comparison gave, so a good passcode with a
                    // bad serial still leaves read-only mode.
                    if (Int64.Parse(splitpass[0]) == 100 && Int64.Parse(splitpass[1]) == majorCode && Int64.Parse(splitpass[2]) == minorCode)
                    {
                        lisencefile = serialMatches;
                    }
                    else
                    {
                        MessageBox.Show("The passcode is different.");
                        lisencefile = false;
                    }

                    // Runs after the passcode decision, so an expired or not-yet-valid window
                    // overrides a matching passcode.
                    if (now > now1 || now < now0)
                    {
                        MessageBox.Show("Please renew your license.");
                        lisencefile = false;
                    }

                    sr.Close();

                }
                catch
                {
                    // The message appears only if no earlier step had already set the flag, so an
                    // exception after a successful check stays silent.
                    if (lisencefile == false)
                    {
                        MessageBox.Show("can't find the license file. Start in read-only mode");
                    }
                }

                
            }

        }


        /// <summary>
        /// Asks DataFactory to parse the chosen file; the readers are registered by extension in
        /// InitializeChart. A null result is treated as unreadable data, and the sample list is
        /// left unchanged.
        /// </summary>
        private void MenuItemOpenDataFile_Click(object sender, RoutedEventArgs e)
        {
            //  menu item clicked, item open
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            if (openFileDialog.ShowDialog() == true)
            {
                Console.WriteLine(openFileDialog.FileName);

                Sample sample = DataFactory.Instance.ReadSample(openFileDialog.FileName);

                if (sample != null)
                {

                    // The sample is added to the shared data store before the view refresh, so the
                    // refreshed list includes it.
                    DataManager.Instance.AddSample(sample);
                    UIManager.Instance.UpdateSampleList();
                }
                else
                {
                    MessageBox.Show(Properties.Resources.InvalidData, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            // menu item clicked, exit
            if (MessageBox.Show(Properties.Resources.ExitApplication, Properties.Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }

        }

        /// <summary>
        /// Reads area or parameter data from the chosen file into the samples already loaded. The
        /// list is passed by ref, so the reader may replace it. On success only the compound list
        /// parameters are refreshed.
        /// </summary>
        private void MenuItemImport_Click(object sender, RoutedEventArgs e)
        {
            // menu item clicked, item open
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            if (openFileDialog.ShowDialog() == true)
            {
                Console.WriteLine(openFileDialog.FileName);

                List<Sample> samples = DataManager.Instance.Samples;
                // Nothing happens when no samples are loaded, even after the user has picked a
                // file.
                if(samples!=null)
                {
                    if(DataFactory.Instance.ReadArea(ref samples, openFileDialog.FileName))
                    {
                        UIManager.Instance.UpdateCompoundListParam();
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.InvalidData, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                
            }
        }

        /// <summary>
        /// Writes the currently selected samples' areas through the ".xlsx" writer registered in
        /// InitializeChart. Without a licence the menu item does nothing.
        /// </summary>
        private void MenuItemExport_Click(object sender, RoutedEventArgs e)
        {
            if(lisencefile==true)
            {
                List<Sample> samples = UIManager.Instance.CurrentSelectedSamples;

                // With no selection, an empty list is passed, so the writer receives no samples
                // rather than null.
                if (samples == null)
                {
                    samples = new List<Sample>();
                }

                // menu item clicked, item open
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

                // The filter defaults to .xlsx. If the user picks "All Files" and another
                // extension, WriteArea may find no matching writer and return false, which shows
                // the save-failed message.
                saveFileDialog.Filter = "Excel File(*.xlsx)|*.xlsx|All Files(*.*)|*.*";
                saveFileDialog.FilterIndex = 1;

                if (saveFileDialog.ShowDialog() == true)
                {
                    String fileName = saveFileDialog.FileName;
                    if (!DataFactory.Instance.WriteArea(samples, fileName))
                    {
                        MessageBox.Show(Properties.Resources.SaveFailed, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
 
        }


        private void MenuItemLoad_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItemSave_Click(object sender, RoutedEventArgs e)
        {

        }


        private void MenuItemScreeningSheet_Click(object sender, RoutedEventArgs e)
        {

            
        }

        /// <summary>
        /// Opens the spreadsheet editor as a separate non-modal window, only when licensed.
        /// </summary>
        private void MenuItemEditSpreadSheet_Click(object sender, RoutedEventArgs e)
        {

            if (lisencefile == true)
            {
                Window1 editSpreadWindow = new Window1();
                editSpreadWindow.Show();
            }
        }

        /// <summary>
        /// Opens the result spreadsheet as a separate non-modal window, only when licensed.
        /// </summary>
        private void MenuItemResultSpreadSheet_Click(object sender, RoutedEventArgs e)
        {
            if (lisencefile == true)
            {
                Window4 resultSpreadWindow = new Window4();
                resultSpreadWindow.Show();
            }
        }

        private void MenuItemOption2_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Shows the assembly version plus the licence state. The licensed text uses
        /// datetime_limit, which only the licence-file path sets.
        /// </summary>
        private void MenuItemVersion_Click(object sender, RoutedEventArgs e)
        {

            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string lisence;

            if (lisencefile == true)
            {
                lisence = "lisence since : " + datetime_limit.Year + "/" + datetime_limit.Month;
            }
            else
            {
                lisence = "lisence nothing, read mode";
            }
            MessageBox.Show(Properties.Resources.VersionPrefix + ver + Environment.NewLine + lisence, Properties.Resources.Version, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shares the value and integral text boxes with UIManager, registers file handlers by
        /// extension, and configures the chart. It creates the area band and two cursors that the
        /// mouse handlers below update.
        /// </summary>
        private void InitializeChart()
        {
            //接点series初期化
            UIManager.Instance.XTextBox = this.textBoxXValue;
            UIManager.Instance.YTextBox = this.textBoxYValue;
            UIManager.Instance.IntegralTextBox = this.textBoxIntegral;
            UIManager.Instance.TextBox1 = this.TextBox1;
            UIManager.Instance.decimalPlaces = this.decimalPlaces;
            UIManager.Instance.threshold = this.threshold;
            UIManager.Instance.legend = this.legend;

            // register managed extensions
            DataFactory.Instance.RegisterDataReader(".txt", new SimpleDataReader());
            DataFactory.Instance.RegisterDataReader(".lcd", new LcdDataReader());


            DataFactory.Instance.RegisterAreaReader(".xlsx", new SimpleAreaReader());
            DataFactory.Instance.RegisterAreaWriter(".xlsx", new SimpleAreaWriter());

            ////////////////////////////////////////////////////////////////////
            // FIRST CHART
            chartSingle.ChartRenderOptions.UpdateType = ChartUpdateTypes.OnlyNewDataArrives;
            chartSingle.MouseDown += OnMouseDownSingle;
            chartSingle.MouseUp += OnMouseUpSingle;
            chartSingle.MouseMove += OnMouseMoveSingle;


            // Scrolling and panning are turned off so the left button can zoom and the right
            // button can reset zoom, while the handlers in this class do their own right-drag
            // panning of the X axis.
            AxisX axisX0 = chartSingle.ViewXY.XAxes[0];
            axisX0.AllowScrolling = false;
            //パネルの移動禁止
            chartSingle.ViewXY.ZoomPanOptions.PanDirection = Arction.Wpf.Charting.PanDirection.Disabled;

            //左クリックで拡大
            chartSingle.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = Arction.Wpf.Charting.UserInteractiveDeviceButtonAction.Zoom;
            //右クリックで拡大リセット
            chartSingle.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = Arction.Wpf.Charting.UserInteractiveDeviceButtonAction.ZoomReset;

            chartSingle.ViewXY.LegendBoxes[0].Visible = false;
            chartSingle.ViewXY.YAxes[0].AutoFormatLabels = false;
            // Y labels use a fixed scientific format, for example 12345 shows as 1.2E+04, and the
            // axis starts at zero.
            chartSingle.ViewXY.YAxes[0].LabelsNumberFormat = "0.0E+00";
            chartSingle.ViewXY.YAxes[0].Minimum = 0;


            chartSingle.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.ExtendedVertical;
            chartSingle.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.LeftBottom;

            chartSingle.ViewXY.LegendBoxes[0].Visible = true;
            chartSingle.Title.Visible = false;
            chartSingle.ViewXY.YAxes[0].LabelTicksGap = 0;
            chartSingle.ViewXY.XAxes[0].LabelTicksGap = 0;


            //グリッド表示off
            chartSingle.ViewXY.YAxes[0].MinorGrid.Visible = false;


            //Y軸の目盛りめっちゃ細かくできたわ
            chartSingle.ViewXY.YAxes[0].AutoDivSeparationPercent = 50;
            chartSingle.ViewXY.XAxes[0].AutoDivSeparationPercent = 50;


            // Margins stay fixed so they do not jump as labels change width while zooming or
            // panning.
            chartSingle.ViewXY.AxisLayout.AutoAdjustMargins = false;



            ///////////////////////////////////////////////////////////////////////////////
            // References to auto-created Axes
            axisXSingle = chartSingle.ViewXY.XAxes[0];
            axisYSingle = chartSingle.ViewXY.YAxes[0];


            axisXSingle.Title.Text = "Retention time (min)";
            axisYSingle.Title.Text = "Intensity";

            // Starts empty; the same list instance goes to UIManager in the constructor, and
            // traces are added to it there, not here.
            lineSeriesSingle = new List<PointLineSeries>();


            ///////////////////////////////////////////////////////////////////////////////
            // Create area band and show between cursors
            areaBandSingle = new Band();
            areaBandSingle.AssignXAxisIndex = 0;
            areaBandSingle.ValueBegin = 0;
            areaBandSingle.ValueEnd = 0;
            areaBandSingle.Visible = false;
            chartSingle.ViewXY.Bands.Add(areaBandSingle);
            areaBandSingle.LegendBoxIndex = 2;//becomeINVISIBLE
            UIManager.Instance.BandSingle = areaBandSingle;

            ///////////////////////////////////////////////////////////////////////////////
            // Create LineSeriesCursor for cursor
            cursorSingle0 = new LineSeriesCursor(this.chartSingle.ViewXY, axisXSingle);
            chartSingle.ViewXY.LineSeriesCursors.Add(cursorSingle0);
            cursorSingle0.LineStyle.Color = System.Windows.Media.Color.FromArgb(150, 255, 0, 0);
            cursorSingle0.SnapToPoints = false;
            cursorSingle0.TrackPoint.Color1 = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            cursorSingle0.LineStyle.Width = 10;
            cursorSingle0.Visible = true;



            // Second cursor, index 1: its line colour has alpha 0, so only the 18-pixel track
            // point shows. OnMouseMoveSingle reaches it by index 1, so the order in which the
            // cursors are added matters.
            cursorSingle1 = new LineSeriesCursor(this.chartSingle.ViewXY, axisXSingle);
            chartSingle.ViewXY.LineSeriesCursors.Add(cursorSingle1);
            cursorSingle1.LineStyle.Color = System.Windows.Media.Color.FromArgb(0, 255, 0, 0);
            cursorSingle1.SnapToPoints = false;
            cursorSingle1.TrackPoint.Color1 = System.Windows.Media.Color.FromArgb(220, 255, 255, 255);
            cursorSingle1.TrackPoint.Width = 18;
            cursorSingle1.TrackPoint.Height = 18;
            cursorSingle1.TrackPoint.BodyThickness = 4;
            cursorSingle1.TrackPoint.BorderWidth = 2;
            cursorSingle1.LineStyle.Width = 12000;
            cursorSingle1.Visible = false;
            //Y軸をmaxにする
            chartSingle.ViewXY.ZoomPanOptions.AutoYFit.Enabled = true;
        }

        /// <summary>
        /// On a right press it sets isDragged, the same flag that right-drag panning in
        /// OnMouseMoveSingle uses.
        /// </summary>
        private void AxisX_MouseDown(object sender, MouseEventArgs e)
        {
            // Only for axis X
            if (e.RightButton == MouseButtonState.Pressed)
            {
                isDragged = true;
                Point p0 = e.GetPosition(this.chartSingle);
                chartSingle.ViewXY.XAxes[0].ValueToCoord(this.dragValue, true);
            }
        }
        private void OnMouseLeftDownSingle(object sender, MouseButtonEventArgs e)
        {
            UIManager.Instance.YTextBox.Text = "miiii";
        }

        /// <summary>
        /// Left press anchors the integration band, right press starts panning, and middle press
        /// toggles the red cursor; without a licence none of these run.
        /// </summary>
        private void OnMouseDownSingle(object sender, MouseButtonEventArgs e)
        {
            if (lisencefile == true)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Needs at least one trace, because the Y value is always read from the first
                    // series.
                    if (chartSingle.ViewXY.PointLineSeries.Count > 0)
                    {
                        // left pressed, check
                        try
                        {
                            Point p0 = e.GetPosition(this.chartSingle);
                            // Get value of X based on position where mouse was pressed
                            double x;
                            // Converts the pixel X to an axis value. For example, on an axis from
                            // 0 to 10 minutes that is 500 pixels wide, pixel 250 gives 5.0.
                            this.axisXSingle.CoordToValue((int)p0.X, out x, true, true);
                            // Set to TextBox
                            UIManager.Instance.XTextBox.Text = x.ToString();

                            //　x座標でのシリーズの値を取ってくる
                            LineSeriesValueSolveResult res = chartSingle.ViewXY.PointLineSeries[0].SolveYValueAtXValue(x);
                            // YMax is the highest value of the first series at that X, which is
                            // what the Y box shows.
                            double y = res.YMax;
                            //左クリック位置の表示と、面積積分の初期化設定
                            UIManager.Instance.YTextBox.Text = y.ToString();


                            // Show area (X min max to be same as selected)
                            this.chartSingle.BeginUpdate();
                            this.areaBandSingle.Visible = true;
                            // Both ends start at the data point nearest the click, so the band has
                            // zero width until the mouse moves.
                            this.areaBandSingle.ValueBegin = res.NearestX;
                            this.areaBandSingle.ValueEnd = res.NearestX;
                            this.chartSingle.EndUpdate();
                        }
                        catch { this.areaBandSingle.Visible = false; }

                        // Set even if solving the value failed, so a following move or release
                        // still treats this as a drag.
                        this.dragChartSingle = true;
                    }
                }
                else if(e.ChangedButton == MouseButton.Right)
                {
                    isDragged = true;

                    Point p0 = e.GetPosition(this.chartSingle);
                    // Records the X value under the pointer so panning can keep that value fixed
                    // under the pointer as it moves.
                    chartSingle.ViewXY.XAxes[0].CoordToValue((int)p0.X, out this.dragValue, false, true);
                }
                else if (e.ChangedButton == MouseButton.Middle)
                {
                    // Toggles visibility. The Contains check re-adds the cursor only if it has
                    // left the collection, which keeps index 0 for it.
                    if (!cursorSingle0.Visible)
                    {
                        if (!chartSingle.ViewXY.LineSeriesCursors.Contains(cursorSingle0))
                        {
                            chartSingle.ViewXY.LineSeriesCursors.Add(cursorSingle0);
                        }
                        cursorSingle0.Visible = true;

                    }
                    else
                    {
                        cursorSingle0.Visible = false;

                    }



                }
            }
        }

        /// <summary>
        /// Left release finishes the band and recomputes every selected compound; right release
        /// ends panning; middle release copies the chart image to the clipboard.
        /// </summary>
        private void OnMouseUpSingle(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left && lisencefile == true && chartSingle.ViewXY.PointLineSeries.Count > 0)
            {
                // left release, check
                try
                {
                    Point p0 = e.GetPosition(this.chartSingle);

                    // Get value of X based on position where mouse was pressed
                    double x;
                    this.axisXSingle.CoordToValue((int)p0.X, out x, true, true);
                    // Set to TextBox
                    UIManager.Instance.XTextBox.Text = x.ToString();

                    LineSeriesValueSolveResult res = chartSingle.ViewXY.PointLineSeries[0].SolveYValueAtXValue(x);
                    double y = res.YMax;
                    UIManager.Instance.YTextBox.Text = y.ToString();

                    this.chartSingle.BeginUpdate();
                    // The width is measured before the release point is applied, so it reflects
                    // only the drag made during mouse moves. A squared width under 1e-12, meaning
                    // under 1e-6 minutes, counts as a click without a drag.
                    double a = this.areaBandSingle.ValueEnd - this.areaBandSingle.ValueBegin;
                    if (a*a < (0.000000000001))
                    {
                        // Click branch: each selected compound gets an empty 0–0 window and is
                        // reclassified, which clears its previous integration.
                        if (UIManager.Instance.CurrentSelectedCompounds != null)
                        {
                            // compound list selected
                            foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                            {
                                d.TimeFrom = 0;
                                d.TimeTo = 0;
                                d.Integral = 0;
                                d.Baseline = d.CalculateBaseline(d.TimeFrom, d.TimeTo);

                                // CalculateAll fills this array: index 0 is RT, 1 is the maximum,
                                // 2 is the integral, 3 and 5 are the peak start and end, and 7 is
                                // the peak width. Indexes 4 and 6 are not read here.
                                double[] array = new double[8]; //return variables array
                                // An empty threshold becomes "0" so it can be parsed. Non-numeric
                                // text makes double.Parse throw, and the catch below then hides
                                // the band.
                                if (this.threshold == null || this.threshold.Text == "")
                                {
                                    threshold.Text = "0";
                                }
                                d.CalculateAll(d.TimeFrom, d.TimeTo,double.Parse(threshold.Text),array);

                                d.RT_From = array[3];
                                d.RT_To = array[5];
                                d.Peak_Width = array[7];
                                d.RT = array[0];
                                d.Maxvalue = array[1];
                                d.Integral = array[2];

                                // A second pass recomputes over the peak bounds found by the first
                                // pass, so RT, maximum and integral refer to the detected peak
                                // rather than the user window.
                                d.CalculateAll( array[3], array[5], double.Parse(threshold.Text), array);

                                d.RT_From = array[3];
                                d.RT_To = array[5];
                                d.Peak_Width = array[7];
                                d.RT = array[0];
                                d.Maxvalue = array[1];
                                d.Integral = array[2];


                                // Assigns the Ja class code: "0" means no integral and no window,
                                // "4" means no integral inside a window, "1" means the peak top
                                // sits on a peak bound, "2" means a peak cut by the window or one
                                // below 5× baseline, and "3" means the compound is present.
                                if (d.Integral == 0) // y must be integral>0
                                {
                                    // In this click branch TimeTo was just set to 0, so a zero
                                    // integral here always gives "0".
                                    if (d.TimeTo > 1e-10)
                                    {
                                    d.Ja = "4";
                                    }
                                    else
                                    {
                                    d.Ja = "0";
                                    }
                                }
                                else if(d.RT_From == d.RT || d.RT_To == d.RT)//zisiku
                                {
                                    d.Ja ="1";
                                }
                                else if (d.Maxvalue > 0 && (d.RT_From == d.TimeFrom || d.RT_To == d.TimeTo))// from to check
                                {
                                    d.Ja ="2";
                                }
                                else if(d.Maxvalue <(d.Baseline*5))  // maxvalue check
                                {
                                    d.Ja ="2";
                                }
                                else //compound present
                                {
                                    d.Ja = "3";
                                }
                            }
                        }


                    }
                    else
                    {

                        this.areaBandSingle.Visible = true;
                        // The release point closes the band. The swap below keeps ValueBegin at or
                        // below ValueEnd when the drag ran right to left, for example a drag from
                        // 6.0 to 4.0 becomes the band 4.0–6.0.
                        this.areaBandSingle.ValueEnd = res.NearestX;
                        if (this.areaBandSingle.ValueEnd < this.areaBandSingle.ValueBegin)
                        {
                            double end = this.areaBandSingle.ValueEnd;
                            this.areaBandSingle.ValueEnd = this.areaBandSingle.ValueBegin;
                            this.areaBandSingle.ValueBegin = end;
                        }
                        if (UIManager.Instance.CurrentSelectedCompounds != null)
                        {
                            // compound list selected
                            foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                            {
                                // Every selected compound gets the same band, whichever trace was
                                // dragged on. The steps below repeat the click branch, so both
                                // copies need to change together.
                                d.TimeFrom = this.areaBandSingle.ValueBegin;
                                d.TimeTo = this.areaBandSingle.ValueEnd;
                                d.Integral = 0;
                                d.Baseline = d.CalculateBaseline(d.TimeFrom, d.TimeTo);

                                double[] array = new double[8];
                                if (this.threshold == null || this.threshold.Text == "")
                                {
                                    threshold.Text = "0";
                                }
                                d.CalculateAll(d.TimeFrom, d.TimeTo,double.Parse(threshold.Text),array);

                                d.RT_From = array[3];
                                d.RT_To = array[5];
                                d.Peak_Width = array[7];
                                d.RT = array[0];
                                d.Maxvalue = array[1];
                                d.Integral = array[2];

                                d.CalculateAll( array[3], array[5], double.Parse(threshold.Text), array);

                                d.RT_From = array[3];
                                d.RT_To = array[5];
                                d.Peak_Width = array[7];
                                d.RT = array[0];
                                d.Maxvalue = array[1];
                                d.Integral = array[2];

                                if (d.Integral == 0) // y must be integral>0
                                {
                                    if (d.TimeTo > 1e-10)
                                    {
                                        d.Ja = "4";
                                    }
                                    else
                                    {
                                        d.Ja = "0";
                                    }
                                }
                                else if(d.RT_From == d.RT || d.RT_To == d.RT)//zisiku
                                {
                                    d.Ja ="1";
                                }
                                else if (d.Maxvalue > 0 && (d.RT_From == d.TimeFrom || d.RT_To == d.TimeTo))// from to check
                                {
                                    d.Ja ="2";
                                }
                                else if(d.Maxvalue <(d.Baseline*5))  // maxvalue check
                                {
                                    d.Ja ="2";
                                }
                                else //compound present
                                {
                                    d.Ja = "3";
                                }


                            }
                        }
                        // Shows the integral of the compound on display. Index 0 of
                        // CurrentSelectedSamples throws when nothing is selected, and the catch
                        // then hides the band.
                        if (UIManager.Instance.CurrentDisplayedCompound != null)
                        {
                            UIManager.Instance.IntegralTextBox.Text = UIManager.Instance.CurrentDisplayedCompound.Integral.ToString();

                            UIManager.Instance.TextBox1.Text = UIManager.Instance.CurrentSelectedSamples[0].Name;
                        }
                    }

                    this.chartSingle.EndUpdate();

                    // Refreshes the list after all compounds are updated, so the whole
                    // recomputation appears at once.
                    UIManager.Instance.UpdateCompoundListParam();
                }
                catch { this.areaBandSingle.Visible = false; }

                // Reached even after an exception, so band dragging never stays switched on after
                // a left release.
                this.dragChartSingle = false;
            }
            // Unset mouse capture to make sure the axis will not get locked into "mouse tracking" mode
            if (e.ChangedButton == MouseButton.Right)
            {
                isDragged = false;
            }
            if (e.ChangedButton == MouseButton.Middle)
            {
                this.chartSingle.CopyToClipboard();
            }
        }

        private void copyclip(object sender, RoutedEventArgs e)
        {
            this.chartSingle.CopyToClipboard();
        }

        /// <summary>
        /// Adds every sample row to the selection; existing selections stay.
        /// </summary>
        private void listHeader_Click(object sender, RoutedEventArgs e)
        {
            foreach (Sample item in listViewSamples.Items)
            {
                listViewSamples.SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Sorts the compound list by the property named in the header's Tag. The first click sorts
        /// descending and later clicks toggle the direction. With one item or none, nothing is
        /// sorted.
        /// </summary>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as GridViewColumnHeader).Tag.ToString();
            if(listViewCompound.Items.Count>1)
            {
                ListSortDirection direction;
                if (listViewCompound.Items.SortDescriptions.Count == 0)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    if (listViewCompound.Items.SortDescriptions.LastOrDefault().Direction == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    // Clearing before adding keeps exactly one sort key, so clicking a different
                    // header replaces the sort instead of adding a secondary key.
                    listViewCompound.Items.SortDescriptions.Clear();
                }
                listViewCompound.Items.SortDescriptions.Add(new SortDescription(tag, direction));
            }
            
        }

        /// <summary>
        /// Keeps the X and Y boxes and the tracking cursor on the pointer, extends the band while a
        /// left drag is active, and pans the X axis during a right drag.
        /// </summary>
        private void OnMouseMoveSingle(object sender, MouseEventArgs e)
        {
            //常にX値とY値をテキストに示している
            if (this.dragChartMoveSingle == false && chartSingle.ViewXY.PointLineSeries.Count > 0)
            {
                Point p0 = e.GetPosition(this.chartSingle);
                double x;
                this.axisXSingle.CoordToValue((int)p0.X, out x, true, true);
                UIManager.Instance.XTextBox.Text = x.ToString();

                LineSeriesValueSolveResult res = chartSingle.ViewXY.PointLineSeries[0].SolveYValueAtXValue(x);
                double y = res.YMax;
                UIManager.Instance.YTextBox.Text = y.ToString();
                try
                {
                    this.chartSingle.BeginUpdate();
                    // Index 1 is cursorSingle1 because of the order in InitializeChart. Snapping
                    // moves its track point onto the nearest data point of the series.
                    LineSeriesCursor cursor = this.chartSingle.ViewXY.LineSeriesCursors[1];
                    cursor.Visible = true;
                    cursor.SnapToPoints = true;
                    cursor.ValueAtXAxis = res.NearestX;
                    this.chartSingle.EndUpdate();
                }
                catch { this.chartSingle.ViewXY.LineSeriesCursors[1].Visible = false; }

                Console.WriteLine(this.dragChartSingle);

                //左クリック部分積分の描画面積

                if (e.LeftButton == MouseButtonState.Pressed && chartSingle.ViewXY.PointLineSeries.Count > 0)
                {
                    // left pressed, check
                    try
                    {
                        this.chartSingle.BeginUpdate();

                        //左クリックおしたままだと、でる
                        if (this.dragChartSingle == true)
                        {
                            this.areaBandSingle.Visible = true;
                            this.areaBandSingle.ValueEnd = res.NearestX;
                        }
                        this.chartSingle.EndUpdate();
                    }
                    catch { }
                }
            }
            //右クリック位置の移動
            if (this.isDragged)
            {

                Point p0 = e.GetPosition(this.chartSingle);
                //X設定のためのAXIS機能見つけた
                chartSingle.ViewXY.XAxes[0].CoordToValue((int)p0.X, out double yValue, false, true);

                // Shifts the axis by the difference between the grabbed value and the value now
                // under the pointer. Example: grabbed at 5.0 with the pointer now over 4.0 gives a
                // difference of 1.0, so the range 2–8 becomes 3–9 and 5.0 is back under the
                // pointer. Because of that, dragValue never needs updating.
                double dragValueDiff = this.dragValue - yValue;

                chartSingle.ViewXY.XAxes[0].SetRange(chartSingle.ViewXY.XAxes[0].Minimum + dragValueDiff, chartSingle.ViewXY.XAxes[0].Maximum + dragValueDiff);
            }


        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enumerates ItemsSource as Sample, so every bound item must be a Sample; all are added to
        /// the selection.
        /// </summary>
        private void ChkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Sample sample in this.listViewSamples.ItemsSource)
            {
                listViewSamples.SelectedItems.Add(sample);
            }
        }

        /// <summary>
        /// Removes every bound sample from the selection; selections of other items stay.
        /// </summary>
        private void ChkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            
            foreach (Sample sample in this.listViewSamples.ItemsSource)
            {
                listViewSamples.SelectedItems.Remove(sample);
            }
        }

        /// <summary>
        /// Keyboard shortcuts on the compound list, only when licensed. A aligns retention times
        /// and Z undoes the alignment. Letter keys set the trace colour. Q, X and any other key
        /// return without refreshing.
        /// </summary>
        public void CompoundView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(lisencefile==false)
            {
                return;
            }
            string color="";
            
            switch (e.Key)
            {
                case Key.A:
                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // The reference is the RT of the first selected compound whose RT is
                        // non-zero; until one is found, first stays 0 and no compound is shifted.
                        double first = 0;
                        foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                        {
                            if (first == 0)
                            {
                                first = d.RT;
                            }
                            // Shifts the window and peak bounds by first − RT so the RT equals the
                            // reference. Example: reference 5.2 and RT 5.0 give Alignment 0.2, and
                            // a window of 4.8–5.3 becomes 5.0–5.5. Compounds already aligned are
                            // skipped, so pressing A twice does not shift twice. The reference
                            // compound gets 0 and stays alignable.
                            if (d.Alignment == 0 && first > 0 && d.RT != 0)
                            {
                                d.Alignment = first - d.RT;
                                d.TimeFrom = d.TimeFrom + d.Alignment;
                                d.TimeTo = d.TimeTo + d.Alignment;
                                d.RT_From = d.RT_From + d.Alignment;
                                d.RT_To = d.RT_To + d.Alignment;
                                d.RT = first;
                            }
                        }
                    }
                    break;



                case Key.Z:
                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        
                        foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                        {
                            // Subtracts the stored shift and resets it to 0, which restores the
                            // values from before the A key. Compounds with no shift are untouched.
                            if (d.Alignment != 0)
                            {
                                d.TimeFrom = d.TimeFrom - d.Alignment;
                                d.TimeTo = d.TimeTo - d.Alignment;
                                d.RT = d.RT - d.Alignment;
                                d.RT_From = d.RT_From - d.Alignment;
                                d.RT_To = d.RT_To - d.Alignment;
                                d.Alignment = 0;
                            }
                        }
                    }
                    break;

                case Key.B:
                    //color blue
                    color = "Blue";
                    break;
                case Key.O:
                    //color orangee
                    color = "Orange";
                    break;
                case Key.W:
                    //color white
                    color = "White";
                    break;
                case Key.P:
                    //color purple
                    color = "Purple";
                    break;
                case Key.G:
                    //color green
                    color = "Green";
                    break;
                case Key.R:
                    //color red
                    color = "Red";
                    break;
                case Key.Y:
                    //color yelllow
                    color = "Yellow";
                    break;
                case Key.Q:
                    return;
                case Key.X:
                    return;


                default:
                    return;
            }



            // A and Z arrive here with an empty colour, so they only trigger the refresh; colour
            // keys set Chromato_color on every selected compound.
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null && color!="")
                    {
                        // compound list selected
                        d.Chromato_color = color;
                    }
                }
            }

            // The chart is refreshed before the list, and both run after all compounds are
            // changed.
            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();
        }

        private void textBoxDigits_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input chunk that contains no digit. For normal single-key typing this
            // allows only 0–9.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        private void textBoxDigits_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Blocks paste so text that skipped the digit check cannot get in.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets the trace colour of every selected compound, then refreshes the chart and the list,
        /// as the colour keys do. The handlers below do the same with their own colours.
        /// </summary>
        private void Button_Click_Red(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "Red";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        private void Button_Click_White(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "White";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        private void Button_Click_Green(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "Green";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        private void Button_Click_Blue(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "Blue";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        private void Button_Click_Purple(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "Purple";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        private void Button_Click_Yellow(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    if (UIManager.Instance.CurrentSelectedCompounds != null)
                    {
                        // compound list selected
                        d.Chromato_color = "Yellow";
                    }
                }
            }

            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }

        /// <summary>
        /// Same alignment rule as the A key in CompoundView_KeyDown; keep both in step.
        /// </summary>
        private void Button_Click_Alignment(object sender, RoutedEventArgs e)
        {
            // The reference is the first non-zero RT among the selected compounds; compounds that
            // already have an Alignment are skipped.
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                double first = 0;
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {
                    if (first == 0)
                    {
                        first = d.RT;
                    }
                    if (d.Alignment == 0 && first > 0 && d.RT != 0)
                    {
                        d.Alignment = first - d.RT;
                        d.TimeFrom = d.TimeFrom + d.Alignment;
                        d.TimeTo = d.TimeTo + d.Alignment;
                        d.RT_From = d.RT_From + d.Alignment;
                        d.RT_To = d.RT_To + d.Alignment;
                        d.RT = first;
                    }
                }
            }


            // Refreshes after alignment so the chart and list show the shifted windows.
            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();
        }

        /// <summary>
        /// Same undo rule as the Z key in CompoundView_KeyDown; keep both in step.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            if (UIManager.Instance.CurrentSelectedCompounds != null)
            {
                // compound list selected
                foreach (CompoundData d in UIManager.Instance.CurrentSelectedCompounds)
                {

                    // Only shifted compounds are restored, and Alignment returns to 0 so the next
                    // alignment can shift them again.
                    if (d.Alignment != 0)
                    {
                        d.TimeFrom = d.TimeFrom - d.Alignment;
                        d.TimeTo = d.TimeTo - d.Alignment;
                        d.RT = d.RT - d.Alignment;
                        d.RT_From = d.RT_From - d.Alignment;
                        d.RT_To = d.RT_To - d.Alignment;
                        d.Alignment = 0;
                    }
                }
            }
            UIManager.Instance.UpdateChartSingle();
            UIManager.Instance.UpdateCompoundListParam();

        }
    }
}
