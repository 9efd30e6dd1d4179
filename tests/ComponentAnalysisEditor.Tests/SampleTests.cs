/*
 * Checks two rules: a compound is found by id only after UpdateMap, and the baseline averages the
 * points outside the window, leaving out the trace's last point.
 */
using System.Collections.Generic;
using Arction.Wpf.Charting;
using Xunit;

namespace ComponentAnalysisEditor.Tests
{
    public class SampleTests
    {
        /// <summary>
        /// Turns x, y pairs into points, so Trace(0, 1, 10, 2, 100) gives (1, 10) and (2, 100).
        /// </summary>
        private static CompoundData Trace(int id, params double[] xy)
        {
            var points = new SeriesPoint[xy.Length / 2];
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X = xy[2 * i];
                points[i].Y = xy[2 * i + 1];
            }
            return new CompoundData(new Compound("C" + id, id)) { SeriesPoints = points };
        }

        [Fact]
        public void UnknownCompoundIdGivesNull()
        {
            var sample = new Sample("s", new List<CompoundData> { Trace(3, 0, 0) });
            // The trace is already in Data, yet the lookup fails until UpdateMap runs.
            Assert.Null(sample.GetCompoundData(3));

            sample.UpdateMap();
            Assert.Same(sample.Data[0], sample.GetCompoundData(3));
            Assert.Null(sample.GetCompoundData(4));
        }

        [Fact]
        public void BaselineIsMeanOutsideWindowWithoutLastPoint()
        {
            // Window [2, 3] leaves (1, 10) and (4, 30) once the last point (5, 1000) is dropped, a
            // mean of 20. Window [0, 4] leaves nothing and gives 0.
            var data = Trace(0, 1, 10, 2, 100, 3, 200, 4, 30, 5, 1000);

            Assert.Equal(20, data.CalculateBaseline(2, 3));
            Assert.Equal(0, data.CalculateBaseline(0, 4));
        }
    }
}
