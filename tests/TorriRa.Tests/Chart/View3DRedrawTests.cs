/*
 * Checks that a chart already shown in a window redraws its plot when the 3D view is turned on, or
 * when clustering is turned on with 3D already enabled. PlotPixelsChanged copies the chart from
 * the screen before and after the change and counts the differing pixels in the left two thirds of
 * the image, away from the legend. Each test requires more than 1000 changed pixels. Because the
 * pixels are read from the screen, the chart must be visible and uncovered while it is copied.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The 3D view and clustering switched on a chart in a window (run under xvfb-run) are drawn
    /// on screen.
    /// </summary>
    public class View3DRedrawTests
    {
        /// <summary>
        /// Settling first lets pending paints land, so the copy shows the chart as last changed
        /// rather than an earlier frame.
        /// </summary>
        static Bitmap Screen(Control control)
        {
            ChartSetup.Settle();
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
            return bitmap;
        }

        /// <summary>Pixels of the plot, left of the legend, that the change redraws.</summary>
        static int PlotPixelsChanged(bool view3D, Action<DravoTec.WinForms.Chart> change)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.View3D.Enabled = view3D;
            int changed = 0;
            // The comparison runs inside Shown's callback while the window is up; the count
            // escapes through the captured variable.
            ChartSetup.Shown(chart, new Size(400, 300), () =>
            {
                using (Bitmap before = Screen(chart))
                {
                    change(chart);
                    using (Bitmap after = Screen(chart))
                        for (int y = 0; y < before.Height; y++)
                            for (int x = 0; x < before.Width * 2 / 3; x++)
                                if (before.GetPixel(x, y) != after.GetPixel(x, y))
                                    changed++;
                }
            });
            return changed;
        }

        [Fact]
        public void View3DSwitchedOnRedrawsThePlot()
        {
            int changed = PlotPixelsChanged(false, chart => chart.View3D.Enabled = true);
            Assert.True(changed > 1000, "plot pixels changed by the 3D view: " + changed);
        }

        [Fact]
        public void ClusterSwitchedOnRedrawsThePlot()
        {
            int changed = PlotPixelsChanged(true, chart => chart.View3D.Cluster = true);
            Assert.True(changed > 1000, "plot pixels changed by clustering: " + changed);
        }
    }
}
