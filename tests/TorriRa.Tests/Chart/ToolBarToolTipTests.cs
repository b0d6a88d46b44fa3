using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// The tool bar's buttons are blank, so their tooltips name them: the bar's window takes the
    /// mouse and asks the bar for the tip (run under xvfb-run).
    /// </summary>
    public class ToolBarToolTipTests
    {
        /// <summary>
        /// The tip a ToolTip held by the window (or by a helper it holds) gives for it.
        /// </summary>
        internal static string TipOf(Control window)
        {
            const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (FieldInfo field in window.GetType().GetFields(own))
            {
                object value = field.GetValue(window);
                ToolTip tip = value as ToolTip;
                if (tip == null && value != null)
                    foreach (FieldInfo inner in value.GetType().GetFields(own))
                        tip = tip ?? inner.GetValue(value) as ToolTip;
                if (tip != null)
                    return tip.GetToolTip(window);
            }
            return null;
        }

        [Fact]
        public void HoveringAToolBarButtonTipsItsCommandText()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.New(3, 5);
            chart.ToolBar.Visible = true;
            chart.Dock = DockStyle.Fill;
            ChartSetup.Shown(chart, new Size(640, 480), () =>
            {
                Control window = (Control)((IDockableBar)chart.ToolBar).Control;
                ToolBarItem first = null;
                foreach (ToolBarItem item in chart.ToolBar)
                    first = first ?? item;

                // The mouse moves onto the first button (it starts two pixels in).
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(window, new object[] { new MouseEventArgs(MouseButtons.None, 0, 20, 12, 0) });
                Assert.Equal(first.Command.Text, TipOf(window));
            });
        }
    }
}
