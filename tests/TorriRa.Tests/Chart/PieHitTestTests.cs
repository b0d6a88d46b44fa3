using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The hit test of a pie or pyramid chart, which the point tooltip and the series menu ask.
    /// </summary>
    public class PieHitTestTests
    {
        [Theory]
        [InlineData(Gallery.Pie)]
        [InlineData(Gallery.Pyramid)]
        public void HitTestFindsTheSliceUnderTheMouse(Gallery gallery)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.Gallery = gallery;
            for (int p = 0; p < 5; p++)
                chart.Data.Y[0, p] = 10 * (p + 1);
            ChartSetup.Draw(chart).Dispose();
            // The first series is in the top left cell (centre near 99,90); its last point (50 of
            // 150) is the pie's slice from 150 to 270 degrees, left of and above the centre, and
            // the top third of the pyramid (apex near 99,36).
            IUIObject hit = chart.HitTest(95, 60).Element as IUIObject;
            Assert.NotNull(hit);
            Assert.Equal<object>(0, hit.GetValue(UIValue.SeriesIndex));
            Assert.Equal<object>(4, hit.GetValue(UIValue.PointIndex));
        }
    }
}
