using System.Drawing;
using System.IO;
using DravoTec.WinForms;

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

        internal static Bitmap Draw(DravoTec.WinForms.Chart chart)
        {
            MemoryStream stream = new MemoryStream();
            chart.Export(FileFormat.Bitmap, stream);
            stream.Position = 0;
            return new Bitmap(stream);
        }
    }
}
