/*
 * Drives the chart's command table directly, without showing the chart on a form. Each test builds
 * a chart with NewChart, then pushes a command by table index, builds a menu with the chart's
 * non-public BuildMenu and clicks an item found by its command text, or reads the toolbar, and
 * then checks the chart property that should have changed. Menu, Item, SeriesAt and the highlight
 * test reach non-public members by reflection, or by type name through HitTest: BuildMenu, the
 * mCmd field, OnDrawItem and PointTrackObject. Renaming any of these makes the tests fail when
 * they run, not when they are built.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The chart's command table (Tools.Commands): the toolbar, its drop-downs and the context
    /// menus, built and clicked the way the chart's menus do it (CommandMenuItem.BuildMenu, as
    /// ChartSurface.ShowContextMenu and the toolbar's drop-downs use it). Run under xvfb-run.
    /// </summary>
    public class ChartCommandTableTests
    {
        static DravoTec.WinForms.Chart NewChart()
        {
            // Each value is (s + 1) * (p + 2), so series 0 holds 2, 3, 4, 5 and series 1 holds 4,
            // 6, 8, 10; none is zero.
            DravoTec.WinForms.Chart chart = ChartSetup.New(2, 4);
            for (int s = 0; s < 2; s++)
                for (int p = 0; p < 4; p++)
                    chart.Data.Y[s, p] = (s + 1) * (p + 2);
            chart.Gallery = Gallery.Bar;
            // Draws the chart once into a bitmap that is thrown away. SeriesAt hit-tests this
            // chart without ever showing it, so this export is the only drawing it gets before
            // that.
            chart.Export(FileFormat.Bitmap, new MemoryStream());
            return chart;
        }

        static ICommandCollection Commands(DravoTec.WinForms.Chart chart)
        {
            return chart.Commands;
        }

        /// <summary>
        /// The menu the chart shows for the command at table index <paramref name="index"/>.
        /// </summary>
        static ContextMenu Menu(DravoTec.WinForms.Chart chart, int index, IUIObject target)
        {
            ContextMenu menu = new ContextMenu();
            // Calls the non-public static CommandMenuItem.BuildMenu by reflection to fill the
            // given ContextMenu. It passes the command at the table index, and passes the target
            // both as itself and as the flag target != null.
            typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.CommandMenuItem")
                .GetMethod("BuildMenu", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { Commands(chart), Commands(chart).GetCommandFromIndex(index), menu, null, target != null, null, target });
            return menu;
        }

        /// <summary>
        /// The object a right-click on a bar of the chart finds.
        /// </summary>
        static IUIObject SeriesAt(DravoTec.WinForms.Chart chart)
        {
            // Scans the 400 by 300 area that ChartSetup.New gives the chart on a 4-pixel grid, row
            // by row from the top. It returns the first element whose runtime type is named
            // PointTrackObject and calls HitTest a second time at that spot to return it.
            for (int y = 0; y < 300; y += 4)
                for (int x = 0; x < 400; x += 4)
                    if (chart.HitTest(x, y).Element.GetType().Name == "PointTrackObject")
                        return (IUIObject)chart.HitTest(x, y).Element;
            throw new InvalidOperationException("no bar found");
        }

        static MenuItem Item(Menu menu, string text)
        {
            foreach (MenuItem item in menu.MenuItems)
            {
                // Matches on the command read from the private field mCmd, not on the MenuItem's
                // own Text. Items whose mCmd is null are skipped, and the first match wins.
                ICommand command = (ICommand)item.GetType().GetField("mCmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                if (command != null && command.Text == text)
                    return item;
            }
            throw new InvalidOperationException("no menu item " + text);
        }

        [Fact]
        public void ToolBarButtonsShowTheNamesOfTheirCommandsAndOneOpensTheProperties()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            bool properties = false;
            foreach (ToolBarItem item in ((IToolBar)chart.ToolBar).Items)
            {
                if (item.Separator)
                    continue;
                // The pattern matches an empty text or a placeholder such as "Command 12", so each
                // button's command must carry a real name.
                Assert.DoesNotMatch(@"^(Command \d+)?$", item.Command.Text);
                // Set if any button's command is Options, wherever the toolbar lists it.
                properties |= item.CommandId == (int)CommandId.Options;
            }
            Assert.True(properties);
        }

        [Fact]
        public void ChoosingAreaInTheGalleryDropDownMakesTheChartArea()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            // No target object is passed, unlike the context-menu tests below; the Gallery id less
            // 29440 is used as the table index.
            ContextMenu menu = Menu(chart, (int)CommandId.Gallery - 29440, null);
            // Mono lays the owner-drawn items out by their Text.
            Assert.Equal("Area", menu.MenuItems[2].Text);
            // The click goes through the item found by its command text and must switch the whole
            // chart, not one series, to Area.
            Item(menu, "Area").PerformClick();
            Assert.Equal(Gallery.Area, chart.Gallery);
        }

        [Fact]
        public void PushingAGalleryTypeWithoutOpeningItsMenuChangesTheGallery()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            ICommandCollection commands = Commands(chart);
            // Takes the Area command's id to be Line + 2, and looks up its table index instead of
            // fixing it.
            int area = commands.GetCommandIndexFromID((int)CommandId.Line + 2);
            commands.PushCommand(null, area, commands.GetCommandFromIndex(area), true, null);
            Assert.Equal(Gallery.Area, chart.Gallery);
        }

        [Fact]
        public void SeriesAndAxisContextMenusHaveTheirItemsAndTheAxisGridItemWorks()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            IUIObject series = SeriesAt(chart);
            Assert.NotEmpty(Menu(chart, series.GetCommandMenu(), series).MenuItems);

            IUIObject axis = (IUIObject)chart.AxisY;
            // The state before the click is read first, so the test holds whatever the default is
            // and checks only that Grid toggles it.
            bool grid = chart.AxisY.Grids.Major.Visible;
            Item(Menu(chart, axis.GetCommandMenu(), axis), "Grid").PerformClick();
            Assert.Equal(!grid, chart.AxisY.Grids.Major.Visible);
        }

        [Fact]
        public void ChoosingBottomInTheLegendMenuDocksTheLegendAtTheBottom()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            IUIObject legend = (IUIObject)chart.LegendBox;
            Item(Menu(chart, legend.GetCommandMenu(), legend), "Bottom").PerformClick();
            Assert.Equal(DockArea.Bottom, chart.LegendBox.Dock);
        }

        [Fact]
        public void TheGradientFillCommandFillsWithGradients()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            ICommandCollection commands = Commands(chart);
            // 71 is a fixed table index, so inserting or moving commands ahead of it breaks this
            // test.
            commands.PushCommand(null, 71, commands.GetCommandFromIndex(71), false, null);
            Assert.Equal(FillMode.Gradient, chart.AllSeries.FillMode);
        }

        [Fact]
        public void TheSeriesMenuLetsTheGalleryOfTheSeriesBeChangedByDefault()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            IUIObject series = SeriesAt(chart);
            Assert.True(Item(Menu(chart, series.GetCommandMenu(), series), "Gallery").Enabled);
        }

        [Fact]
        public void TheMenuItemUnderTheMouseIsDrawnHighlighted()
        {
            // Windows Forms hands a menu item its DrawItemState, which the chart reads as a DrawItemCmdState.
            DravoTec.WinForms.Chart chart = NewChart();
            // Draws the first item of the Gallery menu off screen by calling its non-public
            // OnDrawItem directly.
            MenuItem item = Menu(chart, (int)CommandId.Gallery - 29440, null).MenuItems[0];
            MethodInfo draw = item.GetType().GetMethod("OnDrawItem", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<DrawItemState, Bitmap> drawn = state =>
            {
                Bitmap bitmap = new Bitmap(120, 24);
                using (Graphics g = Graphics.FromImage(bitmap))
                    draw.Invoke(item, new object[] { new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 120, 24), 0, state) });
                return bitmap;
            };
            int changed = 0;
            using (Bitmap plain = drawn(DrawItemState.None))
            using (Bitmap selected = drawn(DrawItemState.Selected))
                for (int y = 0; y < 24; y++)
                    for (int x = 0; x < 120; x++)
                        changed += plain.GetPixel(x, y) == selected.GetPixel(x, y) ? 0 : 1;
            // Passes when the Selected drawing differs from the plain one in at least one pixel of
            // the 120 by 24 area.
            Assert.NotEqual(0, changed);
        }
    }
}
