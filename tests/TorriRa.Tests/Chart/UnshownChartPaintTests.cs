using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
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
            Exception error = null;
            ThreadExceptionEventHandler handler = (o, e) => error = e.Exception;
            Application.ThreadException += handler;
            try
            {
                DravoTec.WinForms.Chart chart = ChartSetup.New(2, 2);
                chart.LegendBox.Visible = false;
                using (Form form = new Form())
                {
                    form.ClientSize = new Size(400, 300);
                    form.Controls.Add(chart);
                    chart.Size = new Size(400, 300);
                    form.Show();
                    Application.DoEvents();
                    Thread.Sleep(300);
                    Application.DoEvents();
                    // The plot area left inside the margins is empty; the series drawn at the
                    // full size ran from the last series down.
                    chart.Size = new Size(150, 50);
                    Application.DoEvents();
                    Thread.Sleep(300);
                    Application.DoEvents();
                }
            }
            finally
            {
                Application.ThreadException -= handler;
            }
            Assert.Null(error);
        }
    }
}
