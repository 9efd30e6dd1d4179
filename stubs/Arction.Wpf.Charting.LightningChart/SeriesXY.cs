// Part of the LightningChart stand-in (see LightningChart.cs): series, band and cursor objects
// that hold what the program sets and draw nothing.
using System;
using System.Windows.Media;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.LineStyles;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting.SeriesXY
{
    public class PointLineSeries
    {
        /// <summary>
        /// The view and axes are ignored here, so the series keeps no link to them; in
        /// LightningChart the constructor binds the series to that view and to the given X and Y
        /// axes.
        /// </summary>
        public PointLineSeries(ViewXY view, AxisX axisX, AxisY axisY)
        {
        }

        public LineStyle LineStyle { get; } = new LineStyle();
        public Title Title { get; } = new Title();
        public SeriesPoint[] Points { get; set; } = new SeriesPoint[0];

        /// <summary>
        /// Answers the point nearest to x along X: its X as NearestX and its Y as YMax.
        /// </summary>
        public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            var result = new LineSeriesValueSolveResult();
            double best = double.MaxValue;
            foreach (var point in Points)
            {
                double distance = Math.Abs(point.X - x);
                if (distance < best)
                {
                    best = distance;
                    result.NearestX = point.X;
                    result.YMax = point.Y;
                }
            }
            return result;
        }
    }

    public struct LineSeriesValueSolveResult
    {
        public double NearestX;
        public double YMax;
    }

    public class Band
    {
        public int AssignXAxisIndex { get; set; }
        public double ValueBegin { get; set; }
        public double ValueEnd { get; set; }
        public bool Visible { get; set; } = true;
        public int LegendBoxIndex { get; set; }
    }

    public class LineSeriesCursor
    {
        public LineSeriesCursor(ViewXY view, AxisX axisX)
        {
        }

        public LineStyle LineStyle { get; } = new LineStyle();
        public TrackPoint TrackPoint { get; } = new TrackPoint();
        public bool SnapToPoints { get; set; }
        public bool Visible { get; set; } = true;
        public double ValueAtXAxis { get; set; }
    }

    public class TrackPoint
    {
        public Color Color1 { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double BodyThickness { get; set; }
        public double BorderWidth { get; set; }
    }
}
