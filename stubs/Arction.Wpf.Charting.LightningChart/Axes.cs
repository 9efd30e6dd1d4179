// Part of the LightningChart stand-in (see LightningChart.cs): axes that hold their range and
// settings and draw nothing.
using System;
using Arction.Wpf.Charting.Titles;

namespace Arction.Wpf.Charting.Axes
{
    public class AxisBase
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 10;
        public bool AutoFormatLabels { get; set; } = true;
        public string LabelsNumberFormat { get; set; } = "";
        public int LabelTicksGap { get; set; }
        public double AutoDivSeparationPercent { get; set; }
        public GridOptions MinorGrid { get; } = new GridOptions();
        public Title Title { get; } = new Title();

        public void SetRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }

    public class GridOptions
    {
        public bool Visible { get; set; } = true;
    }

    public class AxisY : AxisBase
    {
    }

    /// <summary>
    /// Maps linearly between the range Minimum..Maximum and the coordinates 0..width of the chart.
    /// </summary>
    public class AxisX : AxisBase
    {
        private readonly LightningChart chart;

        public AxisX(LightningChart chart)
        {
            this.chart = chart;
        }

        public bool AllowScrolling { get; set; } = true;

        /// <summary>
        /// The two flags are accepted as the program passes them and change nothing here.
        /// </summary>
        public bool CoordToValue(int coord, out double value, bool flag1, bool flag2)
        {
            double width = chart.ActualWidth;
            if (width <= 0)
            {
                value = Minimum;
                return false;
            }
            value = Minimum + (Maximum - Minimum) * coord / width;
            return true;
        }

        public double ValueToCoord(double value, bool flag)
        {
            if (Maximum == Minimum)
            {
                return 0;
            }
            return (value - Minimum) / (Maximum - Minimum) * chart.ActualWidth;
        }
    }
}
