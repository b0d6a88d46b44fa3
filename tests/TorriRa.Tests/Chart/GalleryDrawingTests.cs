/*
 * Tests how the chart galleries draw by rendering charts through ChartSetup.Draw and counting
 * pixels of one exact colour. NewChart gives the two series the fixed opaque colours First and
 * Second, so Count and MeanX can find each series by ARGB equality. Tests compare two drawings of
 * the same size, take ratios of such counts, or read pixels around positions taken from the axes'
 * ValueToPixel. Pixels blended from a series colour and its background do not match exactly and
 * are not counted, so the assertions use loose thresholds.
 */
using System;
using System.Drawing;
using System.IO;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The galleries draw the chart's data into a bitmap (Export(FileFormat.Bitmap)); run under
    /// Mono with a display (xvfb-run), since a Chart is a Windows Forms control.
    /// </summary>
    public class GalleryDrawingTests
    {
        /// <summary>
        /// Both colours are opaque and have a single non-zero channel, so an exact ARGB match picks
        /// out solid fills of one series.
        /// </summary>
        static readonly Color First = Color.FromArgb(255, 200, 0, 0);
        static readonly Color Second = Color.FromArgb(255, 0, 0, 200);

        /// <summary>
        /// Two series of four points, 2 3 4 5 and 4 6 8 10, each in its own solid colour.
        /// </summary>
        static DravoTec.WinForms.Chart NewChart(Gallery gallery)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(2, 4);
            for (int s = 0; s < 2; s++)
                for (int p = 0; p < 4; p++)
                    chart.Data.Y[s, p] = (s + 1) * (p + 2);
            chart.Series[0].Color = First;
            chart.Series[1].Color = Second;
            chart.Gallery = gallery;
            return chart;
        }

        /// <summary>
        /// Counts pixels over the whole bitmap whose ARGB equals the colour's exactly.
        /// </summary>
        static int Count(Bitmap bitmap, Color color)
        {
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        count++;
            return count;
        }

        [Fact]
        public void BarAndLineGalleriesDrawTheSameDataDifferently()
        {
            using (Bitmap bars = ChartSetup.Draw(NewChart(Gallery.Bar)))
            using (Bitmap lines = ChartSetup.Draw(NewChart(Gallery.Lines)))
            {
                // The pixel-by-pixel comparison below needs equal sizes, or GetPixel on the lines
                // bitmap could go out of range.
                Assert.Equal(bars.Size, lines.Size);
                int different = 0;
                for (int y = 0; y < bars.Height; y++)
                    for (int x = 0; x < bars.Width; x++)
                        if (bars.GetPixel(x, y).ToArgb() != lines.GetPixel(x, y).ToArgb())
                            different++;
                Assert.True(different > 2000, "only " + different + " pixels differ");

                // Bars fill the area under the values; lines only trace them.
                int barPixels = Count(bars, Second);
                int linePixels = Count(lines, Second);
                Assert.True(barPixels > 3000, "bars of the second series: " + barPixels);
                // The line must show at least one pixel and fewer than a quarter of the bars'
                // count.
                Assert.True(linePixels > 0 && linePixels < barPixels / 4, "line of the second series: " + linePixels);
            }
        }

        [Fact]
        public void TallerValuesDrawTallerBars()
        {
            // The second series is twice the first, so its bars cover about twice the pixels.
            using (Bitmap bars = ChartSetup.Draw(NewChart(Gallery.Bar)))
            {
                // The series sum to 28 and 14, a ratio of 2, and the check accepts 1.7 to 2.3
                // around that.
                double ratio = (double) Count(bars, Second) / Count(bars, First);
                Assert.InRange(ratio, 1.7, 2.3);
            }
        }

        [Fact]
        public void PieGivesEveryPointItsOwnSlice()
        {
            DravoTec.WinForms.Chart chart = NewChart(Gallery.Pie);
            // Cutting to one series and clearing its colour to Color.Empty means the pie's slices
            // cannot be drawn in Second.
            chart.Data.Series = 1;
            chart.Series[0].Color = Color.Empty;
            using (Bitmap pie = ChartSetup.Draw(chart))
            using (Bitmap bars = ChartSetup.Draw(NewChart(Gallery.Bar)))
            {
                // A 4-point pie shows four colours of the palette, each over a sizeable slice.
                var colours = new System.Collections.Generic.Dictionary<int, int>();
                for (int y = 0; y < pie.Height; y++)
                    for (int x = 0; x < pie.Width; x++)
                    {
                        int argb = pie.GetPixel(x, y).ToArgb();
                        int n;
                        // For a colour not yet seen, TryGetValue leaves n at 0, so the first pixel
                        // stores 1.
                        colours.TryGetValue(argb, out n);
                        colours[argb] = n + 1;
                    }
                int slices = 0;
                foreach (var pair in colours)
                {
                    Color c = Color.FromArgb(pair.Key);
                    // A colour counts as grey when neighbouring channels differ by less than 12,
                    // e.g. (200, 205, 210), so white, black and grey lines are skipped; only a
                    // non-grey colour covering more than 500 pixels counts as a slice.
                    bool grey = Math.Abs(c.R - c.G) < 12 && Math.Abs(c.G - c.B) < 12;
                    if (!grey && pair.Value > 500)
                        slices++;
                }
                Assert.True(slices >= 4, "slices: " + slices);
                Assert.Equal(0, Count(pie, Second));
                // The bar chart from the same NewChart does show Second, so the zero in the pie
                // comes from the removed series.
                Assert.True(Count(bars, Second) > 0);
            }
        }

        [Fact]
        public void RadarLinksThePointsOfEverySeries()
        {
            // Lines join the points by default, for each series whatever order the painter walks them in.
            DravoTec.WinForms.Chart chart = NewChart(Gallery.Radar);
            // With the legend hidden, its key swatches add nothing to the counts.
            chart.LegendBox.Visible = false;
            using (Bitmap radar = ChartSetup.Draw(chart))
            {
                Assert.True(Count(radar, First) > 100, "first series: " + Count(radar, First));
                Assert.True(Count(radar, Second) > 100, "second series: " + Count(radar, Second));
            }
        }

        [Fact]
        public void HiddenValuesAreNotDrawn()
        {
            DravoTec.WinForms.Chart chart = NewChart(Gallery.Bar);
            for (int p = 0; p < 4; p++)
                chart.Data.Y[0, p] = DravoTec.WinForms.Chart.Hidden;
            // The legend would still show the series' colour in its key.
            chart.LegendBox.Visible = false;
            using (Bitmap bars = ChartSetup.Draw(chart))
            {
                Assert.Equal(0, Count(bars, First));
                Assert.True(Count(bars, Second) > 3000);
            }
        }

        [Fact]
        public void InvertedXAxisMirrorsTheBars()
        {
            DravoTec.WinForms.Chart inverted = NewChart(Gallery.Bar);
            inverted.AxisX.Inverted = true;
            using (Bitmap normal = ChartSetup.Draw(NewChart(Gallery.Bar)))
            using (Bitmap mirrored = ChartSetup.Draw(inverted))
            {
                // The same bars stay on the scale, the first point now on the right, so the
                // rising series weighs to the left.
                double ratio = (double) Count(mirrored, Second) / Count(normal, Second);
                // The mirrored bars must cover the same area within 10 percent, and their mean
                // column must lie more than 20 pixels further left.
                Assert.InRange(ratio, 0.9, 1.1);
                Assert.True(MeanX(mirrored, Second) < MeanX(normal, Second) - 20);
            }
        }

        /// <summary>
        /// Averages the x of exact colour matches; when none match, 0.0 / 0 gives NaN, and any
        /// comparison with NaN is false.
        /// </summary>
        static double MeanX(Bitmap bitmap, Color color)
        {
            double sum = 0;
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        sum += x;
                        count++;
                    }
            return sum / count;
        }

        [Fact]
        public void AnAreaOfOnePointIsDrawn()
        {
            // One series with a single point of value 30, drawn as an area.
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 1);
            chart.Data.Y[0, 0] = 30;
            chart.Series[0].Color = First;
            chart.Gallery = Gallery.Area;
            chart.LegendBox.Visible = false;
            // The one-pixel-wide box shows in its border, a darker red than the fill.
            int red = 0;
            using (Bitmap area = ChartSetup.Draw(chart))
                for (int y = 0; y < area.Height; y++)
                    for (int x = 0; x < area.Width; x++)
                    {
                        Color c = area.GetPixel(x, y);
                        // A loose red test stands in for an exact First match, so it accepts the
                        // fill (200, 0, 0) and a darker border such as (120, 0, 0).
                        if (c.R > 100 && c.G < 50 && c.B < 50)
                            red++;
                    }
            Assert.True(red > 100);
        }

        [Fact]
        public void ALineComingDownFromAboveTheAxisIsClippedAtThePlotTop()
        {
            DravoTec.WinForms.Chart chart = NewChart(Gallery.Lines);
            for (int p = 0; p < 4; p++)
                chart.Data.Y[1, p] = 10 - 2 * p;
            chart.AxisY.Min = 0;
            chart.AxisY.Max = 6;
            using (Bitmap image = ChartSetup.Draw(chart))
            {
                // top is the pixel row of value 6. Rows from 0 to top - 9 must hold no Second
                // pixel, and the eight rows just above top are left unchecked.
                int top = chart.AxisY.ValueToPixel(6), above = 0;
                for (int y = 0; y < top - 8; y++)
                    for (int x = 0; x < image.Width; x++)
                        if (image.GetPixel(x, y).ToArgb() == Second.ToArgb())
                            above++;
                Assert.True(above == 0, above + " pixels of the second series above the plot top at y " + top);
            }
        }

        [Fact]
        public void ALineGoingUpOutOfTheAxisIsDrawnUpToThePlotTop()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            // Series 2 gets Second so its pixels can be found by exact match.
            chart.Series[2].Color = Second;
            chart.Gallery = Gallery.Lines;
            chart.AxisY.Min = 0;
            chart.AxisY.Max = 30;
            using (Bitmap image = ChartSetup.Draw(chart))
            {
                // Gamma rises from 5 at point 2 to 45 at point 3 and crosses 30 at about x 2.6.
                int top = chart.AxisY.ValueToPixel(30), near = 0;
                // A ten-row band starting at the plot top is searched, in the columns strictly
                // between the pixels of axis values 2 and 3.
                for (int y = top; y < top + 10; y++)
                    for (int x = chart.AxisX.ValueToPixel(2) + 1; x < chart.AxisX.ValueToPixel(3); x++)
                        if (image.GetPixel(x, y).ToArgb() == Second.ToArgb())
                            near++;
                Assert.True(near > 0, "no pixels of Gamma just below the plot top at y " + top + " between points 2 and 3");
            }
        }

        [Fact]
        public void AHandledMarkerLeavesOnlyItsMarkerOutOfTheLine()
        {
            // The handler takes over the marker of the third point and draws nothing; the line
            // through it must look as if that point had no marker, and the second point keeps its.
            DravoTec.WinForms.Chart handled = NewChart(Gallery.Lines);
            handled.Data.Series = 1;
            // Only the point with index 2, the third one, is marked Handled.
            handled.PrePaintMarker += (sender, e) => e.Handled = e.Point == 2;
            DravoTec.WinForms.Chart plain = NewChart(Gallery.Lines);
            plain.Data.Series = 1;
            // The reference chart draws the same line with no markers at all.
            plain.AllSeries.MarkerShape = MarkerShape.None;
            using (Bitmap withHandler = ChartSetup.Draw(handled))
            using (Bitmap noMarkers = ChartSetup.Draw(plain))
            {
                Func<int, int> differences = point =>
                {
                    // Point index p sits at axis value p + 1. With series 0 at 2, 3, 4 and 5,
                    // point 2 is centred on x value 3 and y value 4, and a 17 by 17 pixel box
                    // around that centre is compared.
                    int cx = handled.AxisX.ValueToPixel(point + 1), cy = handled.AxisY.ValueToPixel(handled.Data.Y[0, point]), n = 0;
                    for (int y = cy - 8; y <= cy + 8; y++)
                        for (int x = cx - 8; x <= cx + 8; x++)
                            if (withHandler.GetPixel(x, y).ToArgb() != noMarkers.GetPixel(x, y).ToArgb())
                                n++;
                    return n;
                };
                Assert.True(differences(2) == 0, differences(2) + " pixels around the handled point differ from the line without markers");
                Assert.True(differences(1) > 20, "the second point's marker: " + differences(1) + " pixels");
            }
        }
    }
}
