using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Point labels on a bar chart, drawn into a bitmap under Xvfb, and the real-time buffer.
    /// </summary>
    public class PointLabelsAndRealTimeTests
    {
        /// <summary>
        /// One series of five bars, 7 14 21 28 35.
        /// </summary>
        static DravoTec.WinForms.Chart NewBarChart(bool view3D)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 5);
            for (int p = 0; p < 5; p++)
                chart.Data.Y[0, p] = (p + 1) * 7;
            chart.Gallery = Gallery.Bar;
            chart.View3D.Enabled = view3D;
            return chart;
        }

        [Fact]
        public void BarChartWithPointLabelsDraws()
        {
            // The legend lays the chart out without a graphics; the labels' font is measured then.
            DravoTec.WinForms.Chart chart = NewBarChart(false);
            chart.AllSeries.PointLabels.Visible = true;
            Assert.Null(Record.Exception(() => ChartSetup.Draw(chart).Dispose()));
        }

        [Fact]
        public void PointLabelsShowInTheChartsTextColour()
        {
            DravoTec.WinForms.Chart labelled = NewBarChart(true);
            labelled.AllSeries.PointLabels.Visible = true;
            using (Bitmap plain = ChartSetup.Draw(NewBarChart(true)))
            using (Bitmap labels = ChartSetup.Draw(labelled))
            {
                // The text is black (ForeColor) and smoothed: count the dark pixels it adds.
                int text = 0;
                for (int y = 0; y < plain.Height; y++)
                    for (int x = 0; x < plain.Width; x++)
                        if (plain.GetPixel(x, y) != labels.GetPixel(x, y) && labels.GetPixel(x, y).GetBrightness() < 0.3f)
                            text++;
                Assert.True(text > 50, "dark label pixels: " + text);
            }
        }

        [Fact]
        public void LabelsOfASeriesWithoutABorderDrawAfterOnesWithABorder()
        {
            // Bars draw their series last to first: the last series gives its labels a red border
            // and a back, the others neither, so their labels get no pen and must not draw with
            // the one freed after the last series.
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.Gallery = Gallery.Bar;
            chart.AllSeries.PointLabels.Visible = true;
            chart.Series[2].PointLabels.BackColor = Color.Yellow;
            chart.Series[2].PointLabels.BorderColor = Color.Red;
            Assert.Null(Record.Exception(() => ChartSetup.Draw(chart).Dispose()));
        }

        /// <summary>
        /// A series of <paramref name="points"/> points with a buffer of six, then ten points
        /// added one at a time with the values 0 1 4 ... 81; between BeginAddData and EndAddData
        /// point 0 is the one being added.
        /// </summary>
        static DravoTec.WinForms.Chart AddSquares(int points, RealTimeAction action = RealTimeAction.AddAndRemove)
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart();
            chart.Data.Series = 1;
            chart.Data.Points = points;
            chart.RealTime.BufferSize = 6;
            for (int i = 0; i < 10; i++)
            {
                chart.RealTime.BeginAddData(1, action);
                chart.Data.Y[0, 0] = i * i;
                chart.RealTime.EndAddData(false, false);
            }
            return chart;
        }

        static double[] Values(DravoTec.WinForms.Chart chart)
        {
            return Enumerable.Range(0, chart.Data.Points).Select(p => chart.Data.Y[0, p]).ToArray();
        }

        [Fact]
        public void FullBufferKeepsTheLastValuesInOrder()
        {
            Assert.Equal(new double[] { 16, 25, 36, 49, 64, 81 }, Values(AddSquares(6)));
        }

        [Fact]
        public void BufferFilledFromEmptyKeepsItsOrderAfterCommit()
        {
            // The point counts that grew while the buffer filled are taken in by the writes, so
            // committing later does not start the ring over.
            DravoTec.WinForms.Chart chart = AddSquares(0);
            chart.Data.CommitChanges();
            Assert.Equal(new double[] { 16, 25, 36, 49, 64, 81 }, Values(chart));
        }

        [Fact]
        public void PointsAddedWithoutRemovalGoFirst()
        {
            // The points already there move back to make room, then the buffer drops the last.
            Assert.Equal(new double[] { 81, 64, 49, 36, 25, 16 }, Values(AddSquares(0, RealTimeAction.AddWithoutRemove)));
        }

        [Fact]
        public void PointsAddedWithoutABufferFollowTheOldOnes()
        {
            // Without a buffer the added points go after the three already there; 0 is the newest.
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 3);
            for (int p = 0; p < 3; p++)
                chart.Data.Y[0, p] = p + 1;
            chart.RealTime.BeginAddData(2, RealTimeAction.AddAndRemove);
            chart.Data.Y[0, 0] = 9;
            chart.Data.Y[0, 1] = 8;
            chart.RealTime.EndAddData(false, false);
            Assert.Equal(new double[] { 1, 2, 3, 8, 9 }, Values(chart));
        }
    }
}
