/*
 * Drives the chart's modal properties dialog from a Windows Forms timer. ShowDialog starts the
 * timer and calls ShowPropertiesDialog; the timer's tick then runs inside the dialog's own message
 * loop, finds the dialog, selects pages, lets the test edit the tabs and presses OK or Cancel.
 * Exceptions from the tick or from Application.ThreadException go into one variable, which fails
 * the test once the dialog has returned. ShowDialog and Find are internal so that
 * ChartPropertiesDialogPageTests can reuse them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The chart's properties dialog (Chart.ShowPropertiesDialog), driven from a timer while it is
    /// shown modally; run under Mono with a display (xvfb-run).
    /// </summary>
    public class ChartPropertiesDialogTests
    {
        static DravoTec.WinForms.Chart NewChart()
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            return new DravoTec.WinForms.Chart();
        }

        /// <summary>
        /// Shows the dialog, then opens each page in <paramref name="pages"/>, hands the tabs to
        /// <paramref name="edit"/> and presses OK (or Cancel). Fails on any error raised while it is shown.
        /// </summary>
        internal static bool ShowDialog(DravoTec.WinForms.Chart chart, int[] pages, Action<TabControl> edit, bool ok = true)
        {
            Exception error = null;
            // Keeps only the first exception, so the failure reported is the earliest one.
            ThreadExceptionEventHandler handler = (s, e) => error = error ?? e.Exception;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Ticks that come before the dialog opens return here, so the timer keeps polling
                // every 100 ms. If several modal forms were open, the first one listed would be
                // taken.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                // The timer is stopped before any work, so the steps below run only once even if
                // they pump messages.
                timer.Stop();
                try
                {
                    TabControl tabs = dialog.Controls.OfType<TabControl>().Single();
                    // Each index is selected in turn, so the last one listed is the selected tab
                    // when edit runs.
                    foreach (int page in pages)
                        tabs.SelectedIndex = page;
                    // A ThreadException raised while a page was selected skips both the edit and
                    // the button press.
                    if (error == null)
                        edit(tabs);
                    if (error == null)
                        ((Button) (ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
                }
                catch (Exception e)
                {
                    error = error ?? e;
                }
                // Cancelling closes the dialog after a failure, so ShowPropertiesDialog returns
                // and the assertion below reports the error instead of the test waiting on an open
                // dialog.
                if (error != null)
                    dialog.DialogResult = DialogResult.Cancel;
            };
            Application.ThreadException += handler;
            try
            {
                timer.Start();
                // Opened on the series page: the pages under test are built in the timer, where
                // an error is caught instead of stopping the dialog from showing.
                bool result = chart.ShowPropertiesDialog(null, 1);
                // A failed run fails here even when ok is false and the caller checks only the
                // returned result.
                Assert.Null(error);
                return result;
            }
            finally
            {
                Application.ThreadException -= handler;
                timer.Dispose();
            }
        }

        internal static T Find<T>(TabControl tabs, string name) where T : Control
        {
            // Searches every nested control; Single throws when the name is missing or found
            // twice, so a renamed control fails the test.
            return (T) tabs.Controls.Find(name, true).Single();
        }

        [Fact]
        public void OnADefaultChartTheGeneralPageOpensAndOkAppliesTheChosenAxesStyle()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            Assert.True(ShowDialog(chart, new[] { 0 }, tabs =>
            {
                ComboBox axes = Find<ComboBox>(tabs, "cbAxes");
                // The combo's index is compared with the enum's value, so its items must follow
                // the AxesStyle order.
                Assert.Equal((int) AxesStyle.FlatFrame, axes.SelectedIndex);
                axes.SelectedIndex = (int) AxesStyle.Frame3D;
            }));
            Assert.Equal(AxesStyle.Frame3D, chart.AxesStyle);
        }

        [Fact]
        public void TheAxisPageOpensOnAPercentageAxisAndOkKeepsAnAutoMaximum()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            chart.AxisY.LabelsFormat.Format = AxisFormat.Percentage;
            // Max is read before the dialog opens; pressing OK must leave it unchanged.
            double max = chart.AxisY.Max;
            Assert.True(ShowDialog(chart, new[] { 2 }, tabs =>
                Assert.Equal((int) AxisFormat.Percentage, Find<ComboBox>(tabs, "cbFormat").SelectedIndex)));
            Assert.Equal(max, chart.AxisY.Max);
        }

        [Fact]
        public void ThePagesPlaceAndNameTheirControls()
        {
            string[] titles = null;
            ShowDialog(NewChart(), new[] { 0, 1, 2 }, tabs =>
            {
                titles = tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
                foreach (string name in new[] { "groupEffects", "groupColors", "group3D", "groupGridlines", "groupScale", "groupLabels" })
                {
                    GroupBox group = Find<GroupBox>(tabs, name);
                    Assert.NotEqual(string.Empty, group.Text);
                    Control[] controls = group.Controls.Cast<Control>().ToArray();
                    // Distinct collapses controls that share a Location, so the counts differ when
                    // any two controls in a group have the same top-left corner.
                    Assert.Equal(controls.Length, controls.Select(c => c.Location).Distinct().Count());
                    Assert.All(controls.OfType<Label>(), label => Assert.NotEqual(string.Empty, label.Text));
                }
            });
            // The result of ShowDialog is ignored here; only its error check and these titles
            // decide the test.
            Assert.Equal(new[] { "General", "Series 1", "Y Axis" }, titles);
        }
    }
}
