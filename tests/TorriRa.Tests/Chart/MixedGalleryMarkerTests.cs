using System.Drawing;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A Scatter or Lines series among Bar series draws a marker at each of its points.
    /// </summary>
    public class MixedGalleryMarkerTests
    {
        /// <summary>Bars of the data, the first series in the given gallery; no legend.</summary>
        static Bitmap DrawBarsWithFirst(Gallery gallery, MarkerShape shape)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            double[][] v = { new double[] { 10, 20, 30, 40, 50 }, new double[] { 40, 35, 30, 25, 20 }, new double[] { 25, 5, 45, 15, 35 } };
            for (int s = 0; s < 3; s++)
                for (int p = 0; p < 5; p++)
                    chart.Data[s, p] = v[s][p];
            chart.Gallery = Gallery.Bar;
            chart.Series[0].Gallery = gallery;
            chart.AllSeries.MarkerShape = shape;
            chart.LegendBox.Visible = false;
            return ChartSetup.Draw(chart);
        }

        [Theory]
        [InlineData(Gallery.Scatter)]
        [InlineData(Gallery.Lines)]
        public void EveryPointOfTheFirstSeriesHasItsMarker(Gallery gallery)
        {
            using (Bitmap with = DrawBarsWithFirst(gallery, MarkerShape.Marble))
            using (Bitmap without = DrawBarsWithFirst(gallery, MarkerShape.None))
            {
                // The markers are where the two drawings differ: one run of columns per point.
                int groups = 0;
                bool inGroup = false;
                for (int x = 0; x < with.Width; x++)
                {
                    bool differs = false;
                    for (int y = 0; y < with.Height && !differs; y++)
                        differs = with.GetPixel(x, y).ToArgb() != without.GetPixel(x, y).ToArgb();
                    if (differs && !inGroup)
                        groups++;
                    inGroup = differs;
                }
                Assert.Equal(5, groups);
            }
        }
    }
}
