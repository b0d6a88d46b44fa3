using System;
using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A financial gallery on a series count it cannot group (Candlestick takes four series a
    /// point) draws the chart without its series, and its series once the count fits. The
    /// window test runs under xvfb-run.
    /// </summary>
    public class InvalidGalleryGroupTests
    {
        static int SeriesPixels(DravoTec.WinForms.Chart chart)
        {
            int count = 0;
            using (Bitmap bitmap = ChartSetup.Draw(chart))
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        if (Math.Abs(c.R - c.G) >= 12 || Math.Abs(c.G - c.B) >= 12)
                            count++;
                    }
            return count;
        }

        static DravoTec.WinForms.Chart Candlestick(int series)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(series, 5);
            for (int s = 0; s < series; s++)
                for (int p = 0; p < 5; p++)
                    chart.Data.Y[s, p] = 10 + 10 * s + p;
            chart.Gallery = Gallery.Candlestick;
            chart.LegendBox.Visible = false;
            return chart;
        }

        [Fact]
        public void CandlestickOnThreeSeriesDrawsWithoutItsSeries()
        {
            Assert.Equal(0, SeriesPixels(Candlestick(3)));
        }

        [Fact]
        public void CandlestickDrawsItsSeriesOnceAFourthIsAdded()
        {
            DravoTec.WinForms.Chart chart = Candlestick(3);
            SeriesPixels(chart);
            chart.Data.Series = 4;
            for (int p = 0; p < 5; p++)
                chart.Data.Y[3, p] = 40 + p;
            int pixels = SeriesPixels(chart);
            Assert.True(pixels > 100, "candle pixels: " + pixels);
        }

        [Fact]
        public void CandlestickSwitchedOnAShownChartOfThreeSeriesPaintsWithoutError()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            // The draw order of the lines, last series first, is not the candles'.
            ChartSetup.Shown(chart, new Size(400, 300), () => chart.Gallery = Gallery.Candlestick);
        }
    }
}
