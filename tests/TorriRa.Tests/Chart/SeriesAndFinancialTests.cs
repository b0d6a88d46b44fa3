using System;
using System.Drawing;
using System.IO;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Charts of more than the three series a new chart starts with, and the financial
    /// galleries, whose four series per point are low, open, close and high in that order.
    /// </summary>
    public class SeriesAndFinancialTests
    {
        static bool IsGrey(Color c)
        {
            return Math.Abs(c.R - c.G) < 12 && Math.Abs(c.G - c.B) < 12;
        }

        [Fact]
        public void SeriesBeyondTheThirdAreThereRightAfterDataSeriesIsSet()
        {
            // As ChartExample and the designer's ChartControl do, before anything is drawn.
            DravoTec.WinForms.Chart chart = ChartSetup.New(5, 2);
            chart.Series[4].Text = "Fifth";
            Assert.Equal(5, chart.Series.Count);
        }

        [Fact]
        public void LegendListsSeriesBeyondTheThird()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(4, 2);
            Color fourth = Color.FromArgb(255, 200, 0, 200);
            chart.Series[3].Color = fourth;
            // The fourth series has no values, so its colour shows only in its legend key.
            for (int p = 0; p < 2; p++)
                chart.Data.Y[3, p] = DravoTec.WinForms.Chart.Hidden;
            int keyPixels = 0;
            using (Bitmap bitmap = ChartSetup.Draw(chart))
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (bitmap.GetPixel(x, y).ToArgb() == fourth.ToArgb())
                            keyPixels++;
            Assert.True(keyPixels > 20, "legend key of the fourth series: " + keyPixels);
        }

        [Fact]
        public void OpenHighLowCloseMarksOpenAndCloseBesideTheHighLowLine()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(4, 1);
            double[] lowOpenCloseHigh = { 8.5, 10.3, 12.7, 15.2 };
            for (int s = 0; s < 4; s++)
                chart.Data.Y[s, 0] = lowOpenCloseHigh[s];
            chart.Gallery = Gallery.OpenHighLowClose;
            chart.LegendBox.Visible = false;
            using (Bitmap bitmap = ChartSetup.Draw(chart))
            {
                // The top of the low-high line (at the high) gives its columns; the open and
                // close ticks stick out of them, to the left and to the right.
                int top = -1, left = bitmap.Width, right = -1;
                for (int y = 0; y < bitmap.Height && top == -1; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (!IsGrey(bitmap.GetPixel(x, y)))
                        {
                            top = y;
                            left = Math.Min(left, x);
                            right = Math.Max(right, x);
                        }
                int leftTick = 0, rightTick = 0;
                for (int y = top; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (!IsGrey(bitmap.GetPixel(x, y)))
                        {
                            if (x < left - 1)
                                leftTick++;
                            else if (x > right + 1)
                                rightTick++;
                        }
                Assert.True(leftTick > 5 && rightTick > 5, "open tick " + leftTick + ", close tick " + rightTick + " pixels");
            }
        }
    }
}
