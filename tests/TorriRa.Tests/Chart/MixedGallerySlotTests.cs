using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Series that set their own gallery are laid out by the painter from the chart's multi mask.
    /// </summary>
    public class MixedGallerySlotTests
    {
        static readonly Color Beta = Color.FromArgb(255, 200, 0, 0);
        static readonly Color Gamma = Color.FromArgb(255, 0, 0, 200);

        [Fact]
        public void TwoBarSeriesInALinesChartStandSideBySide()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.Gallery = Gallery.Lines;
            chart.Series[1].Gallery = Gallery.Bar;
            chart.Series[2].Gallery = Gallery.Bar;
            chart.Series[1].Color = Beta;
            chart.Series[2].Color = Gamma;
            using (Bitmap bitmap = ChartSetup.Draw(chart))
            {
                int beta = 0, gamma = 0;
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        int argb = bitmap.GetPixel(x, y).ToArgb();
                        beta += argb == Beta.ToArgb() ? 1 : 0;
                        gamma += argb == Gamma.ToArgb() ? 1 : 0;
                    }
                // Gamma's bars (125 in all) beside Beta's (150), not only its tops above Beta's (30).
                Assert.True(gamma > beta / 2, "Beta " + beta + ", Gamma " + gamma);
            }
        }
    }
}
