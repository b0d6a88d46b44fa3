/*
 * Tests that a bar chart with tooltips on names the bar under a point by its series, axis label
 * and value. They also check that the shown tip follows the mouse from bar to bar and is hidden
 * once the mouse leaves the bars. Run builds and shows a three-series, five-point bar chart. It
 * then hands each test the chart's drawing surface and a locator that scans the surface with the
 * chart's own hit test to find a pixel inside a given bar. Tests that move the real cursor save
 * its position first and put it back in finally.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// A bar chart with tooltips on tips the point under the mouse: its series, label and value
    /// (run under xvfb-run).
    /// </summary>
    public class PointToolTipTests
    {
        /// <summary>
        /// The locator throws when no pixel belongs to the requested bar, so a test fails at once
        /// instead of hovering over an arbitrary point.
        /// </summary>
        static void Run(Action<Control, Func<int, int, Point>> test)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.Gallery = Gallery.Bar;
            chart.ToolTips = true;
            string[] names = { "Alpha", "Beta", "Gamma" };
            for (int s = 0; s < 3; s++)
            {
                chart.Series[s].Text = names[s];
                // Each value is 10 * (p + 1) + 15 * s. Series 2, point 2 gives 30 + 30 = 60, and
                // series 0, point 3 gives 40, which are the values the tests expect.
                for (int p = 0; p < 5; p++)
                    chart.Data[s, p] = 10 * (p + 1) + 15 * s;
            }
            // Labels run Q1 to Q5, so point index 2 carries Q3 and index 3 carries Q4.
            for (int p = 0; p < 5; p++)
                chart.AxisX.Labels[p] = "Q" + (p + 1);
            ChartSetup.Shown(chart, new Size(400, 300), () =>
            {
                Control surface = ChartSetup.Surface(chart);
                // Where the bar of a series and point is, found by the chart's hit test.
                test(surface, (series, point) =>
                {
                    // The scan steps two pixels each way, a quarter of the hit tests of a full
                    // scan, and returns the first matching pixel row by row from the top left.
                    for (int y = 0; y < surface.Height; y += 2)
                        for (int x = 0; x < surface.Width; x += 2)
                        {
                            IUIObject hit = chart.HitTest(x, y).Element as IUIObject;
                            // Equals(object, object) compares the boxed results, so GetValue must
                            // hand back values equal to the int indexes passed in.
                            if (hit != null && Equals(hit.GetValue(UIValue.SeriesIndex), series) && Equals(hit.GetValue(UIValue.PointIndex), point))
                                return new Point(x, y);
                        }
                    throw new InvalidOperationException("no bar found");
                });
            });
        }

        [Fact]
        public void ABarTipsItsSeriesLabelAndValue()
        {
            // The expected tip joins series name, point label and value with newlines: Gamma, Q3,
            // 60.
            Run((surface, bar) =>
                Assert.Equal("Gamma\nQ3\n60", ((IToolTipSource)surface).GetToolTipText(bar(2, 2))));
        }

        [Fact]
        public void TheTipFollowsTheMouseFromBarToBar()
        {
            Point home = Cursor.Position;
            try
            {
                Run((surface, bar) =>
                {
                    // The mouse settles on one bar before moving to another, so the assertion
                    // checks that the tip changed rather than merely appeared.
                    Cursor.Position = surface.PointToScreen(bar(2, 2));
                    ChartSetup.Settle();
                    Cursor.Position = surface.PointToScreen(bar(0, 3));
                    ChartSetup.Settle();
                    Assert.Equal("Alpha\nQ4\n40", ToolBarToolTipTests.TipOf(surface));
                });
            }
            finally
            {
                // The mouse goes back off the forms the other tests show.
                Cursor.Position = home;
            }
        }

        [Fact]
        public void NoTipStaysUpWhereNoPointIs()
        {
            Point home = Cursor.Position;
            try
            {
                Run((surface, bar) =>
                {
                    Cursor.Position = surface.PointToScreen(bar(2, 2));
                    // Ten settles give the tip time to come up over the bar before the mouse
                    // leaves it.
                    for (int i = 0; i < 10; i++)
                        ChartSetup.Settle();
                    // The point keeps the bar's column but sits two pixels below the surface's top
                    // edge, where the test expects no bar to reach.
                    Cursor.Position = surface.PointToScreen(new Point(bar(2, 2).X, 2));
                    ChartSetup.Settle();
                    // Mono's ToolTip shows its tips in a window of its own.
                    const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;
                    // The surface's private toolTips field is read first, then that object's
                    // toolTip, then the ToolTip's private tooltip_window. Renaming any of these
                    // fields makes GetField return null and the test throw.
                    object controller = surface.GetType().GetField("toolTips", Members).GetValue(surface);
                    object tip = controller.GetType().GetField("toolTip", Members).GetValue(controller);
                    Control window = (Control)typeof(ToolTip).GetField("tooltip_window", Members).GetValue(tip);
                    Assert.False(window.Visible);
                });
            }
            finally
            {
                Cursor.Position = home;
            }
        }
    }
}
