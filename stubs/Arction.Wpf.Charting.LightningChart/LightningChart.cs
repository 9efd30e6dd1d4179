// Stand-in for the LightningChart WPF charting control, which is not served here. It is a plain
// stand-in, not a renderer: it holds the values the program sets and reads, maps axis coordinates
// linearly over the control's width, and draws only a plain white background, so that it is
// hit-tested and raises its mouse events. The real library replaces this assembly.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting
{
    public class LightningChart : Control
    {
        public LightningChart()
        {
            ViewXY = new ViewXY(this);
        }

        /// <summary>
        /// The stand-in needs no key; the call is accepted as the program makes it.
        /// </summary>
        public static void SetDeploymentKey(string key)
        {
        }

        public ChartRenderOptions ChartRenderOptions { get; } = new ChartRenderOptions();

        public Title Title { get; } = new Title();

        public ViewXY ViewXY { get; }

        /// <summary>
        /// No chart is drawn, so there is no redraw to hold back between BeginUpdate and EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        /// <summary>
        /// Fills the control with one plain background and draws nothing else; an element that
        /// renders nothing is not hit-tested, and the program's chart jobs start from mouse events.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
        }

        /// <summary>
        /// Puts the control's own rendering on the clipboard as an image.
        /// </summary>
        public void CopyToClipboard()
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            Clipboard.SetImage(bitmap);
        }
    }

    public class ChartRenderOptions
    {
        public ChartUpdateTypes UpdateType { get; set; }
    }

    public enum ChartUpdateTypes
    {
        OnlyNewDataArrives
    }

    public enum PanDirection
    {
        Disabled
    }

    public enum UserInteractiveDeviceButtonAction
    {
        Zoom,
        ZoomReset
    }

    public enum LegendBoxLayout
    {
        ExtendedVertical
    }

    public enum LegendBoxPositionXY
    {
        LeftBottom
    }

    /// <summary>
    /// One data point; a struct, so that points in an array are written in place.
    /// </summary>
    public struct SeriesPoint
    {
        public double X;
        public double Y;
    }
}

namespace Arction.Wpf.Charting.Titles
{
    public class Title
    {
        public string Text { get; set; } = "";
        public bool Visible { get; set; } = true;
    }
}

namespace Arction.Wpf.Charting.LineStyles
{
    public class LineStyle
    {
        public Color Color { get; set; }
        public double Width { get; set; } = 1;
    }
}
