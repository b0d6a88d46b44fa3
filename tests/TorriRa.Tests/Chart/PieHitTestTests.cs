using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The hit test of a pie chart, which the point tooltip and the series menu ask.
    /// </summary>
    public class PieHitTestTests
    {
        [Fact]
        public void HitTestFindsTheSliceUnderTheMouse()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.Gallery = Gallery.Pie;
            for (int p = 0; p < 5; p++)
                chart.Data.Y[0, p] = 10 * (p + 1);
            ChartSetup.Draw(chart).Dispose();
            // The first series' pie is in the top left cell (centre near 99,90); its last slice
            // (50 of 150) runs from 150 to 270 degrees, left of and above the centre.
            IUIObject hit = chart.HitTest(76, 77).Element as IUIObject;
            Assert.NotNull(hit);
            Assert.Equal<object>(0, hit.GetValue(UIValue.SeriesIndex));
            Assert.Equal<object>(4, hit.GetValue(UIValue.PointIndex));
        }
    }
}
