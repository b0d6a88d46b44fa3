/*
 * Tests of hover highlighting and the series menu on a chart of three series by five points whose
 * data grid and context menus are on; Run fills it and hands the chart and its drawing surface to
 * each test while ChartSetup.Shown has it on screen. Mouse input goes through the protected
 * OnMouseDown and OnMouseUp by reflection. The menu item is built with the internal BuildMenu and
 * found through the private mCmd field. Visual checks capture the surface or legend with
 * DrawToBitmap and compare pixels; repaint checks listen to Invalidated. The menu test swaps the
 * static CommandCollection.CmdUI for a recording MenuUI and puts the old one back in a finally
 * block.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The data grid's hover highlighting and the series context menu, on a chart with its data
    /// grid in a shown form (run under xvfb-run).
    /// </summary>
    public class GridHoverAndSeriesMenuTests
    {
        /// <summary>
        /// Instance members that are not public, for the protected handlers and the private mCmd
        /// field reached by reflection.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// A menu closed at once without a choice; as under Mono, no WM_EXITMENULOOP follows.
        /// </summary>
        sealed class MenuUI : ICommandUI
        {
            /// <summary>
            /// Stays -1 until ShowMenu runs, so the assert tells a menu never shown from any lock
            /// count.
            /// </summary>
            internal int lockCountWhileShown = -1;
            /// <summary>
            /// Set by the test before the right click; ShowMenu reads its lock count through it.
            /// </summary>
            internal HighlightAttributes highlight;

            public bool IsClient { get { return true; } }
            public Size MenuCheckSize { get { return SystemInformation.MenuCheckSize; } }
            public Font MenuFont { get { return SystemInformation.MenuFont; } }

            /// <summary>
            /// Shows nothing and returns at once; Lock(0) is used to read the highlight lock count
            /// while the menu counts as shown, which the test expects to be 1 here and 0
            /// afterwards.
            /// </summary>
            public void ShowMenu(object owner, Point location, ICommandCollection collection, ICommand command, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler extraHandler, IUIObject uiObject)
            {
                lockCountWhileShown = ((IHighlightManager)highlight).Lock(0);
            }
        }

        /// <summary>
        /// Builds the command's menu into a new ContextMenu with the internal static BuildMenu,
        /// then returns the item whose private command has the given text; it throws when no item
        /// matches.
        /// </summary>
        static MenuItem Item(ICommandCollection commands, ICommand command, IUIObject target, string text)
        {
            ContextMenu menu = new ContextMenu();
            typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.CommandMenuItem")
                .GetMethod("BuildMenu", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { commands, command, menu, null, true, null, target });
            foreach (MenuItem item in menu.MenuItems)
                if (((ICommand)item.GetType().GetField("mCmd", Members).GetValue(item)).Text == text)
                    return item;
            throw new InvalidOperationException("no menu item " + text);
        }

        /// <summary>
        /// Each value is 10 * (p + 1) + 15 * s, e.g. series 2, point 4 is 50 + 30 = 80, so the
        /// series sit at different heights.
        /// </summary>
        static void Run(Action<DravoTec.WinForms.Chart, Control> test)
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.ContextMenus = true;
            chart.DataGrid.Visible = true;
            for (int s = 0; s < 3; s++)
                for (int p = 0; p < 5; p++)
                    chart.Data.Y[s, p] = 10 * (p + 1) + 15 * s;
            ChartSetup.Shown(chart, new Size(400, 300), () =>
            {
                Control surface = ChartSetup.Surface(chart);
                test(chart, surface);
            });
        }

        /// <summary>
        /// Scans every second row and column and returns the first pixel whose hit test finds a
        /// point of a series; it throws if there is none.
        /// </summary>
        static Point SeriesPoint(DravoTec.WinForms.Chart chart, Control surface)
        {
            for (int y = 0; y < surface.Height; y += 2)
                for (int x = 0; x < surface.Width; x += 2)
                    if (chart.HitTest(x, y).Element.GetType().Name == "PointTrackObject")
                        return new Point(x, y);
            throw new InvalidOperationException("no series found");
        }

        /// <summary>
        /// The same right-button event is passed to press and release, so the surface gets a whole
        /// click.
        /// </summary>
        static void RightClick(Control surface, Point p)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0);
            typeof(Control).GetMethod("OnMouseDown", Members).Invoke(surface, new object[] { e });
            typeof(Control).GetMethod("OnMouseUp", Members).Invoke(surface, new object[] { e });
        }

        /// <summary>
        /// What the surface shows: its cached image unless a repaint was asked for.
        /// </summary>
        static Bitmap Shown(Control surface)
        {
            Bitmap bitmap = new Bitmap(surface.Width, surface.Height);
            surface.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap;
        }

        /// <summary>
        /// Walks the first bitmap's size and stops at the first pixel that differs.
        /// </summary>
        static bool Same(Bitmap a, Bitmap b)
        {
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        static void WithMenuUI(DravoTec.WinForms.Chart chart, MenuUI ui, Action action)
        {
            // The chart's commands set up the shared menu UI that is put back afterwards.
            Assert.NotNull(chart.Commands);
            // CmdUI is static, so the replacement is restored in finally even if the action
            // throws, and later tests get the old UI.
            ICommandUI old = CommandCollection.CmdUI;
            CommandCollection.CmdUI = ui;
            try
            {
                action();
            }
            finally
            {
                CommandCollection.CmdUI = old;
            }
        }

        [Fact]
        public void HoveringTheDataGridDoesNotThrow()
        {
            // The real cursor is moved below, so its place is saved and put back whatever happens.
            Point home = Cursor.Position;
            try
            {
                Run((chart, surface) =>
                {
                    // A hover comes while the mouse rests on the grid.
                    Control grid = (Control)((IDockableBar)chart.DataGrid).Control;
                    // The cursor is put on the grid's centre in screen coordinates before the
                    // hover is raised directly.
                    Cursor.Position = grid.PointToScreen(new Point(grid.Width / 2, grid.Height / 2));
                    ((IDockableBarMouse)chart.DataGrid).OnMouseHover();
                });
            }
            finally
            {
                Cursor.Position = home;
            }
        }

        [Fact]
        public void ClearingTheChartsHighlightRepaintsTheDataGrid()
        {
            Run((chart, surface) =>
            {
                chart.Highlight.HighlightItem(chart.Series[1]);
                // The listener is added after highlighting, so only the invalidation caused by
                // clearing sets the flag.
                bool repainted = false;
                ((Control)((IDockableBar)chart.DataGrid).Control).Invalidated += (o, e) => repainted = true;
                chart.Highlight.ClearHighlight(null);
                Assert.True(repainted);
            });
        }

        [Fact]
        public void AHighlightedSeriesRepaintsTheWholeDataGridWhileTheOthersAreDimmed()
        {
            Run((chart, surface) =>
            {
                // Dimmed is on by default, so every cell changes, not only the series' row.
                Control grid = (Control)((IDockableBar)chart.DataGrid).Control;
                bool whole = false;
                // Set only when some invalidated rectangle covers the grid's whole client area;
                // the or keeps it true once set.
                grid.Invalidated += (o, e) => whole |= e.InvalidRect.Contains(grid.ClientRectangle);
                chart.Highlight.HighlightItem(chart.Series[1]);
                Assert.True(whole);
            });
        }

        [Fact]
        public void AHighlightedSeriesChangesHowThePlotIsDrawn()
        {
            Run((chart, surface) =>
            {
                // The capture before highlighting; DoEvents then lets the pending repaint run
                // before the second capture.
                Bitmap before = Shown(surface);
                chart.Highlight.HighlightItem(chart.Series[0]);
                Application.DoEvents();
                Assert.False(Same(before, Shown(surface)));
            });
        }

        [Fact]
        public void AHighlightedSeriesDimsTheTextOfTheOthersInTheLegend()
        {
            Run((chart, surface) =>
            {
                Control legend = (Control)((IDockableBar)chart.LegendBox).Control;
                // Counts pixels with brightness below 0.25, the dark text of the legend.
                Func<int> darkPixels = () =>
                {
                    Bitmap bitmap = Shown(legend);
                    int dark = 0;
                    for (int y = 0; y < bitmap.Height; y++)
                        for (int x = 0; x < bitmap.Width; x++)
                            if (bitmap.GetPixel(x, y).GetBrightness() < 0.25f)
                                dark++;
                    return dark;
                };
                int before = darkPixels();
                chart.Highlight.HighlightItem(chart.Series[0]);
                // After highlighting, the dark count must fall below half, e.g. from 300 to under
                // 150.
                Application.DoEvents();
                // Only the text of the highlighted series stays dark.
                Assert.True(2 * darkPixels() < before);
            });
        }

        [Fact]
        public void AHighlightedXValueChangesHowThePlotIsDrawn()
        {
            Run((chart, surface) =>
            {
                Bitmap before = Shown(surface);
                // The resolver hovering the X label of the second point gives.
                HighlightEventArgs e = new HighlightEventArgs();
                // The cast reaches the HighlightItem that takes a sender and event arguments with
                // a resolver.
                e.Resolver = new SeriesPointResolver(chart, -1, 1, false, true, true);
                ((IHighlightManager)chart.Highlight).HighlightItem(chart, e);
                Application.DoEvents();
                Assert.False(Same(before, Shown(surface)));
            });
        }

        [Fact]
        public void TheLegendKeyOfAHighlightedSeriesIsDrawnWithoutTheHighlightAttributes()
        {
            Run((chart, surface) =>
            {
                Control legend = (Control)((IDockableBar)chart.LegendBox).Control;
                Bitmap before = Shown(legend);
                // A red highlight colour makes any use of the highlight attributes in the legend
                // key visible as changed pixels.
                chart.Highlight.PointAttributes.Color = Color.Red;
                chart.Highlight.HighlightItem(chart.Series[0]);
                Application.DoEvents();
                Bitmap after = Shown(legend);
                // The first series' row, around its text: the first dark pixels from the top.
                int top = 0;
                // Rows are walked from the top until one has a dark pixel: the first series' text.
                while (!Enumerable.Range(0, before.Width).Any(x => before.GetPixel(x, top).GetBrightness() < 0.25f))
                    top++;
                // Compares 19 rows, from 5 above that first dark row to 13 below it, pixel by
                // pixel before and after.
                for (int y = top - 5; y < top + 14; y++)
                    for (int x = 0; x < before.Width; x++)
                        Assert.Equal(before.GetPixel(x, y), after.GetPixel(x, y));
            });
        }

        [Fact]
        public void ClearingAHighlightWorksWhileHoverHighlightingIsOff()
        {
            // Drawn off-screen, without Run; with highlighting off, highlighting and then clearing
            // must leave the drawing unchanged.
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.Highlight.Enabled = false;
            Bitmap before = ChartSetup.Draw(chart);
            chart.Highlight.HighlightItem(chart.Series[0]);
            chart.Highlight.ClearHighlight(null);
            Assert.True(Same(before, ChartSetup.Draw(chart)));
        }

        [Fact]
        public void APaneTitleIsDrawnAfterAHighlightIsCleared()
        {
            Run((chart, surface) =>
            {
                chart.Panes[0].Title.Text = "Pane";
                chart.Highlight.HighlightItem(chart.Series[1]);
                chart.Highlight.ClearHighlight(null);
                // The test passes if the draw after the clear throws nothing.
                ChartSetup.Draw(chart).Dispose();
            });
        }

        [Fact]
        public void PointLabelsFromTheSeriesMenuRepaintsTheChart()
        {
            Run((chart, surface) =>
            {
                Point p = SeriesPoint(chart, surface);
                // The element hit on the series is taken as an IUIObject, whose menu command index
                // gives the series menu.
                IUIObject series = (IUIObject)chart.HitTest(p.X, p.Y).Element;
                ICommandCollection commands = chart.Commands;
                MenuItem labels = Item(commands, commands.GetCommandFromIndex(series.GetCommandMenu()), series, "Point Labels");
                Bitmap before = Shown(surface);
                // Clicking the item runs its command; the assert then expects a changed surface
                // once DoEvents has let it repaint.
                labels.PerformClick();
                Application.DoEvents();
                Assert.False(Same(before, Shown(surface)));
            });
        }

        [Fact]
        public void ClosingTheSeriesMenuClearsTheHighlightItHeld()
        {
            Run((chart, surface) =>
            {
                // Once something was highlighted, the menus are shown through the relay and
                // highlight what they were opened on.
                chart.Highlight.HighlightItem(chart.Series[1]);
                chart.Highlight.ClearHighlight(null);
                MenuUI ui = new MenuUI { highlight = chart.Highlight };
                WithMenuUI(chart, ui, () => RightClick(surface, SeriesPoint(chart, surface)));
                IHighlightManager manager = chart.Highlight;
                // The lock held while the menu was shown must be released afterwards, with no
                // resolver left, even though MenuUI never sends the menu's exit.
                Assert.Equal(1, ui.lockCountWhileShown);
                Assert.Equal(0, manager.Lock(0));
                Assert.Null(manager.Resolver);
            });
        }
    }
}
