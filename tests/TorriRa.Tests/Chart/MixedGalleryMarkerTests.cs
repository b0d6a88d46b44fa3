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
        /// <summary>Bars of the Quarters data, the first series in the given gallery; no legend.</summary>
        static Bitmap DrawBarsWithFirst(Gallery gallery, MarkerShape shape)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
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
