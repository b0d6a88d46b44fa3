using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A chart already shown with its data grid: a series added, the grid hidden (run under xvfb-run).
    /// </summary>
    public class SeriesCountRefreshTests
    {
        [Fact]
        public void TheDataGridGrowsARowForASeriesAddedToAShownChart()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            // The grid takes at most a quarter of the chart's height: room for four rows.
            chart.Size = new Size(400, 400);
            chart.DataGrid.Visible = true;
            for (int s = 0; s < 3; s++)
                for (int p = 0; p < 5; p++)
                    chart.Data.Y[s, p] = 10 * (p + 1) + 15 * s;
            ChartSetup.Shown(chart, new Size(400, 400), () =>
            {
                chart.Data.Series = 4;
                for (int p = 0; p < 5; p++)
                    chart.Data.Y[3, p] = 5 + 10 * p;
                chart.Data.CommitChanges();
                ChartSetup.Settle();
                object rows = chart.DataGrid.GetType().GetField("rowAxis", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart.DataGrid);
                Assert.Equal(4, rows.GetType().GetField("visibleCount").GetValue(rows));
            });
        }

        [Fact]
        public void ThePlotTakesTheRoomOfADataGridHiddenOnAShownChart()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.DataGrid.Visible = true;
            ChartSetup.Shown(chart, new Size(400, 300), () =>
            {
                chart.DataGrid.Visible = false;
                ChartSetup.Settle();
                Assert.Equal(chart.ClientSize.Height, ChartSetup.Surface(chart).Bottom);
            });
        }
    }
}
