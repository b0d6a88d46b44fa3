using System.Drawing;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A chart window too small for its plot area (run under xvfb-run) still paints.
    /// </summary>
    public class UnshownChartPaintTests
    {
        [Fact]
        public void ChartShrunkBelowItsMarginsPaintsWithoutError()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(2, 2);
            chart.LegendBox.Visible = false;
            // The plot area left inside the margins is empty; the series drawn at the full size
            // ran from the last series down.
            ChartSetup.Shown(chart, new Size(400, 300), () => chart.Size = new Size(150, 50));
        }
    }
}
