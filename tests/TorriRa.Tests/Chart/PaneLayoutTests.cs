/*
 * Draws two bar series in their own colours, the second moved into a second pane, then scans the
 * bitmap for the lowest Alpha pixel row and the highest Beta pixel row; the first must be above
 * the second.
 */
using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Panes share the plot area's height, stacked one above the other.
    /// </summary>
    public class PaneLayoutTests
    {
        static readonly Color Alpha = Color.FromArgb(255, 200, 0, 0);
        static readonly Color Beta = Color.FromArgb(255, 0, 0, 200);

        [Fact]
        public void ASecondPaneStandsBelowTheFirst()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(2, 3);
            for (int p = 0; p < 3; p++)
            {
                // Alpha gets 10, 20, 30 and Beta 40, 35, 30.
                chart.Data[0, p] = 10 * (p + 1);
                chart.Data[1, p] = 40 - 5 * p;
            }
            chart.Gallery = Gallery.Bar;
            chart.Series[0].Color = Alpha;
            chart.Series[1].Color = Beta;
            chart.Panes.Add(new Pane());
            chart.Series[1].Pane = chart.Panes[1];
            using (Bitmap bitmap = ChartSetup.Draw(chart))
            {
                // -1 marks no Alpha pixel found; Beta's top starts past the last row and can only
                // move up.
                int alphaBottom = -1, betaTop = bitmap.Height;
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        int argb = bitmap.GetPixel(x, y).ToArgb();
                        // Rows run from the top, so alphaBottom ends at the lowest row holding an
                        // Alpha pixel.
                        if (argb == Alpha.ToArgb())
                            alphaBottom = y;
                        else if (argb == Beta.ToArgb() && y < betaTop)
                            betaTop = y;
                    }
                // Alpha's bars in the top pane, all of them above Beta's in the pane below.
                Assert.True(alphaBottom >= 0 && alphaBottom < betaTop, "Alpha to " + alphaBottom + ", Beta from " + betaTop);
            }
        }
    }
}
