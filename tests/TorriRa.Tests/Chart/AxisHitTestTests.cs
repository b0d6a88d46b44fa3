using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Hit tests on a chart shown on a form (run under xvfb-run), as a right-click does before
    /// it picks the context menu.
    /// </summary>
    public class AxisHitTestTests
    {
        [Fact]
        public void HitTestOnTheAxisLabelsReturnsTheAxis()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.Dock = DockStyle.Fill;
            for (int p = 0; p < 5; p++)
                chart.Data.Y[0, p] = 10 * (p + 1);
            ChartSetup.Shown(chart, new Size(640, 480), () =>
            {
                // The Y label "30" left of the plot, and the X label under the second point.
                Assert.Same(chart.AxisY, chart.HitTest(20, chart.AxisY.ValueToPixel(30)).Element);
                Assert.Same(chart.AxisX, chart.HitTest(chart.AxisX.ValueToPixel(2), chart.AxisY.ValueToPixel(0) + 15).Element);
            });
        }

        [Fact]
        public void DistanceToASegmentPastItsEndIsTheDistanceToThatEnd()
        {
            MethodInfo distance = typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.GeometryUtils")
                .GetMethod("DistanceToSegment", BindingFlags.Static | BindingFlags.Public);
            // (20, 0) lies on the line through (0, 0) and (10, 0), but 10 past the segment's end.
            Assert.Equal(10.0, (double)distance.Invoke(null, new object[] { new Point(20, 0), new Point(0, 0), new Point(10, 0) }));
            Assert.Equal(5.0, (double)distance.Invoke(null, new object[] { new Point(-3, 4), new Point(0, 0), new Point(10, 0) }));
        }
    }
}
