/*
 * Draws the same one-series chart twice, before and after interlacing the Y grid, and counts the
 * pixels that differ; more than 1000 must change.
 */
using System.Drawing;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Interlaced bands of the default palette differ from the plot area they are drawn on.
    /// </summary>
    public class InterlacedBandsTests
    {
        [Fact]
        public void InterlacedYGridDrawsBands()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 3);
            int changed = 0;
            using (Bitmap plain = ChartSetup.Draw(chart))
            {
                // Only this setting differs between the two drawings, so every changed pixel comes
                // from the bands.
                chart.AxisY.Grids.Interlaced = true;
                using (Bitmap banded = ChartSetup.Draw(chart))
                    for (int y = 0; y < plain.Height; y++)
                        for (int x = 0; x < plain.Width; x++)
                            if (plain.GetPixel(x, y) != banded.GetPixel(x, y))
                                changed++;
            }
            Assert.True(changed > 1000, "pixels changed by the interlaced bands: " + changed);
        }
    }
}
