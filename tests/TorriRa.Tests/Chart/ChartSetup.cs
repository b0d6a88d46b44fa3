using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Charts set up the way the designer's ChartControl does (the deployment key it passes is
    /// empty), and drawn through the chart's own bitmap export.
    /// </summary>
    static class ChartSetup
    {
        internal static DravoTec.WinForms.Chart New(int series, int points)
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart();
            chart.Size = new Size(400, 300);
            chart.Data.Series = series;
            chart.Data.Points = points;
            return chart;
        }

        /// <summary>
        /// A chart of three series by five points: Alpha rises, Beta falls,
        /// Gamma zigzags.
        /// </summary>
        internal static DravoTec.WinForms.Chart Quarters()
        {
            DravoTec.WinForms.Chart chart = New(3, 5);
            double[][] v = { new double[] { 10, 20, 30, 40, 50 }, new double[] { 40, 35, 30, 25, 20 }, new double[] { 25, 5, 45, 15, 35 } };
            for (int s = 0; s < 3; s++)
                for (int p = 0; p < 5; p++)
                    chart.Data[s, p] = v[s][p];
            return chart;
        }

        /// <summary>The control the chart draws its plot on.</summary>
        internal static Control Surface(DravoTec.WinForms.Chart chart)
        {
            foreach (Control c in chart.Controls)
                if (c.GetType().Name == "ChartSurface")
                    return c;
            return null;
        }

        internal static Bitmap Draw(DravoTec.WinForms.Chart chart)
        {
            MemoryStream stream = new MemoryStream();
            chart.Export(FileFormat.Bitmap, stream);
            stream.Position = 0;
            return new Bitmap(stream);
        }

        /// <summary>
        /// Shows the chart on a form of the given client size (run under xvfb-run), lets it paint,
        /// runs the test and lets the form handle what the test caused: no exception may reach the
        /// message loop.
        /// </summary>
        internal static void Shown(DravoTec.WinForms.Chart chart, Size clientSize, Action test)
        {
            Exception error = null;
            ThreadExceptionEventHandler handler = (o, e) => error = error ?? e.Exception;
            Application.ThreadException += handler;
            try
            {
                using (Form form = new Form())
                {
                    form.ClientSize = clientSize;
                    form.Controls.Add(chart);
                    form.Show();
                    Settle();
                    test();
                    Settle();
                }
            }
            finally
            {
                Application.ThreadException -= handler;
            }
            Assert.Null(error);
        }

        internal static void Settle()
        {
            Application.DoEvents();
            Thread.Sleep(300);
            Application.DoEvents();
        }
    }
}
