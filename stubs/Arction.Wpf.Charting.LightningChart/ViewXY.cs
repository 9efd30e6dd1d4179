// Part of the LightningChart stand-in (see LightningChart.cs): the XY view, holding one X axis,
// one Y axis, one legend box and the lists of series, bands and cursors.
using System.Collections.Generic;
using System.Linq;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;

namespace Arction.Wpf.Charting.Views.ViewXY
{
    public class ViewXY
    {
        public ViewXY(LightningChart chart)
        {
            XAxes = new List<AxisX> { new AxisX(chart) };
        }

        public List<AxisX> XAxes { get; }
        public List<AxisY> YAxes { get; } = new List<AxisY> { new AxisY() };
        public List<LegendBoxXY> LegendBoxes { get; } = new List<LegendBoxXY> { new LegendBoxXY() };
        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
        public List<Band> Bands { get; } = new List<Band>();
        public List<LineSeriesCursor> LineSeriesCursors { get; } = new List<LineSeriesCursor>();
        public ZoomPanOptions ZoomPanOptions { get; } = new ZoomPanOptions();
        public AxisLayout AxisLayout { get; } = new AxisLayout();

        /// <summary>
        /// Sets the X and Y axes to the extent of all series' points; without points the ranges stay.
        /// </summary>
        public void ZoomToFit()
        {
            var points = PointLineSeries.SelectMany(s => s.Points).ToList();
            if (points.Count == 0)
            {
                return;
            }
            XAxes[0].SetRange(points.Min(p => p.X), points.Max(p => p.X));
            YAxes[0].SetRange(points.Min(p => p.Y), points.Max(p => p.Y));
        }
    }

    public class LegendBoxXY
    {
        public bool Visible { get; set; } = true;
        public LegendBoxLayout Layout { get; set; }
        public LegendBoxPositionXY Position { get; set; }
    }

    public class ZoomPanOptions
    {
        public PanDirection PanDirection { get; set; }
        public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction { get; set; }
        public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction { get; set; }
        public AutoYFit AutoYFit { get; } = new AutoYFit();
    }

    public class AutoYFit
    {
        public bool Enabled { get; set; }
    }

    public class AxisLayout
    {
        public bool AutoAdjustMargins { get; set; } = true;
    }
}
