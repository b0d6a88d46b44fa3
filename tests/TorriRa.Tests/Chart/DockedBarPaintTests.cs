/*
 * Tests that the chart's legend, data grid and tool bar paint their own windows once the chart
 * sits on a shown form. NewChart builds a two-series chart that fills its parent. Show hosts it in
 * a 640 by 400 form and pumps messages. Draw renders one bar's window into a bitmap, and Count
 * with a colour test such as Dark reduces that bitmap to the pixel count the assertions check.
 * Show runs before Draw in every test, so each window has its laid-out size when it is drawn.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The legend, data grid and tool bar draw in windows of their own beside the plot; the chart
    /// is shown on a form (run under xvfb-run) so the frame lays those windows out for the screen.
    /// </summary>
    public class DockedBarPaintTests
    {
        /// <summary>
        /// Values are s + p + 1, so with 40 points series 0 runs 1 to 40 and series 1 runs 2 to 41,
        /// all positive.
        /// </summary>
        static DravoTec.WinForms.Chart NewChart(int points)
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart();
            chart.Data.Series = 2;
            chart.Data.Points = points;
            for (int s = 0; s < 2; s++)
                for (int p = 0; p < points; p++)
                    chart.Data.Y[s, p] = s + p + 1;
            chart.Dock = DockStyle.Fill;
            return chart;
        }

        static Form Show(DravoTec.WinForms.Chart chart)
        {
            Form form = new Form();
            form.ClientSize = new Size(640, 400);
            form.Controls.Add(chart);
            form.Show();
            // Processes pending window messages so the form and the docked windows inside it are
            // laid out before a test reads their sizes or draws them.
            Application.DoEvents();
            return form;
        }

        static Control Window(DockableBar bar)
        {
            // Reaches the control a bar paints in through the IDockableBar interface; the explicit
            // cast to Control throws if that object is not a Control.
            return (Control)((IDockableBar)bar).Control;
        }

        /// <summary>
        /// The bar's window painted into a bitmap, as it paints on screen.
        /// </summary>
        static Bitmap Draw(DockableBar bar)
        {
            Control window = Window(bar);
            // The bitmap matches the window's size, and the Bitmap constructor throws
            // ArgumentException if either side is zero.
            Bitmap bitmap = new Bitmap(window.Width, window.Height);
            window.DrawToBitmap(bitmap, new Rectangle(Point.Empty, window.Size));
            return bitmap;
        }

        /// <summary>
        /// Scans rows from area.Top up to but not including area.Bottom, and columns likewise, so
        /// the area must lie inside the bitmap or GetPixel throws; Rectangle(0, h - 8, w, 8) covers
        /// exactly the last eight rows.
        /// </summary>
        static int Count(Bitmap bitmap, Rectangle area, Func<Color, bool> match)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (match(bitmap.GetPixel(x, y)))
                        count++;
            return count;
        }

        static bool Dark(Color c)
        {
            // The channel sum must stay below 200: grey (60, 60, 60) sums to 180 and counts, (70,
            // 70, 70) sums to 210 and does not, and pure blue (0, 0, 255) sums to 255 and does
            // not.
            return c.R + c.G + c.B < 200;
        }

        [Fact]
        public void LegendAndDataGridPaintInTheirWindowsAsOnScreen()
        {
            // Forty points do not fit the grid's width, so on screen (not in print) it has a
            // scroll bar along its bottom.
            DravoTec.WinForms.Chart chart = NewChart(40);
            chart.Series[0].Text = "North";
            chart.LegendBox.Visible = true;
            chart.DataGrid.Visible = true;
            using (Form form = Show(chart))
            using (Bitmap legend = Draw(chart.LegendBox))
            using (Bitmap grid = Draw(chart.DataGrid))
            {
                Assert.NotEqual(0, Count(legend, new Rectangle(Point.Empty, legend.Size), Dark));
                // Only the grid's bottom eight rows are counted, the band where its scroll bar
                // lies.
                Assert.NotEqual(0, Count(grid, new Rectangle(0, grid.Height - 8, grid.Width, 8), Dark));
            }
        }

        [Fact]
        public void ToolBarTakesItsStripAndPaintsItOnScreenAndInAnExport()
        {
            DravoTec.WinForms.Chart chart = NewChart(4);
            chart.ToolBar.Visible = true;
            using (Form form = Show(chart))
            {
                Control window = Window(chart.ToolBar);
                // The tool bar's window must span the chart's full client width and be more than
                // 20 pixels tall.
                Assert.Equal(chart.ClientSize.Width, window.Width);
                Assert.True(window.Height > 20);

                // The button images are blank, so what shows of the buttons is their separators.
                int back = chart.ToolBar.BackColor.ToArgb();
                // Any pixel whose ARGB differs from the bar's back colour counts as drawn.
                Func<Color, bool> drawn = c => c.ToArgb() != back;
                using (Bitmap bar = Draw(chart.ToolBar))
                    Assert.NotEqual(0, Count(bar, new Rectangle(Point.Empty, bar.Size), drawn));

                MemoryStream stream = new MemoryStream();
                chart.Export(FileFormat.Bitmap, stream);
                // The stream is rewound so the Bitmap constructor reads the export from its first
                // byte.
                stream.Position = 0;
                using (Bitmap image = new Bitmap(stream))
                    Assert.NotEqual(0, Count(image, new Rectangle(0, 0, image.Width, window.Height), drawn));
            }
        }

        [Fact]
        public void ToolBarDockedAtTheSideStillShowsItsImages()
        {
            DravoTec.WinForms.Chart chart = NewChart(4);
            chart.ToolBar.Visible = true;
            using (Form form = Show(chart))
            {
                // The bar is moved to the left side after the form is shown, and DoEvents lets the
                // change take effect before ShowImages is read.
                chart.ToolBar.Dock = DockArea.Left;
                Application.DoEvents();
                Assert.True(chart.ToolBar.ShowImages);
            }
        }

        [Fact]
        public void LegendWithWordbreakAndHidePartialStaysLeftToRight()
        {
            // The first series' marker (blue) comes before its name (dark text), as without styles.
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.LegendBox.Visible = true;
            chart.LegendBox.Style = LegendBoxStyles.Wordbreak | LegendBoxStyles.HidePartial;
            using (Bitmap image = ChartSetup.Draw(chart))
            {
                // Both stay int.MaxValue if nothing in the strip matches.
                int marker = int.MaxValue, text = int.MaxValue;
                // Columns are walked from the right edge leftward down to width / 2 + 110, so each
                // later match overwrites and both variables end at the leftmost matching column. A
                // pixel counts as marker blue when B exceeds R by more than 60 and is above 150.
                for (int x = image.Width - 1; x >= image.Width / 2 + 110; x--)
                    for (int y = 0; y < image.Height; y++)
                    {
                        Color c = image.GetPixel(x, y);
                        if (c.B > c.R + 60 && c.B > 150) marker = x;
                        if (Dark(c)) text = x;
                    }
                Assert.True(marker < text, "marker at x " + marker + ", text at x " + text);
            }
        }
    }
}
