/*
 * Opens single pages of the properties dialog through ChartPropertiesDialogTests.ShowDialog and
 * Find, changes one combo box found by its control name, and checks what reaches the chart after
 * the dialog closes.
 */
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms;
using Xunit;
using static TorriRa.Tests.WinFormsChart.ChartPropertiesDialogTests;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The Series and Axis pages of the chart's properties dialog (run under xvfb-run).
    /// </summary>
    public class ChartPropertiesDialogPageTests
    {
        [Fact]
        public void TheSeriesPageAppliesItsGalleryOnOkOnlyNotOnCancel()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.Series[0].Gallery = Gallery.Bar;
            // The Cancel run must return false and leave the gallery at Bar, so only the second
            // run, closed with OK, switches it to Scatter.
            Assert.False(ShowDialog(chart, new[] { 1 }, tabs =>
                Find<ComboBox>(tabs, "cbGallery").SelectedItem = Gallery.Scatter, false));
            Assert.Equal(Gallery.Bar, chart.Series[0].Gallery);
            Assert.True(ShowDialog(chart, new[] { 1 }, tabs =>
                Find<ComboBox>(tabs, "cbGallery").SelectedItem = Gallery.Scatter));
            Assert.Equal(Gallery.Scatter, chart.Series[0].Gallery);
        }

        [Fact]
        public void TheAxisPageAngleComboNamesTheAngleEachItemApplies()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            string[] items = null;
            Assert.True(ShowDialog(chart, new[] { 2 }, tabs =>
            {
                ComboBox angle = Find<ComboBox>(tabs, "cbLabelAngle");
                items = angle.Items.Cast<string>().ToArray();
                angle.SelectedItem = "90°";
            }));
            // The items come in the order 0°, 90°, 45°. Choosing "90°" by its text checks that the
            // text matches the angle applied, not the item's position.
            Assert.Equal(new[] { "0°", "90°", "45°" }, items);
            Assert.Equal(90, chart.AxisY.LabelAngle);
        }
    }
}
