using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace ChartExample
{
    /// <summary>
    /// Shows a chart of a small CSV file the way the designer's ChartControl sets one up: the
    /// (empty) deployment licence first, then a new Chart.
    ///
    ///     ChartExample.exe data.csv [Gallery] [image.png]
    ///
    /// The first line of the file names the series (its first cell is the name of the label
    /// column); every other line is a point: its label, then one value per series. The gallery
    /// is a name of <see cref="Gallery"/> other than None (Bar when left out). With an image
    /// path the chart is saved there as PNG instead of being shown.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ChartExample.exe data.csv [Gallery] [image.png]");
                return 2;
            }

            // Only names are taken: Enum.TryParse also reads numbers, and None draws nothing.
            string[] galleries = Array.FindAll(Enum.GetNames(typeof(Gallery)), g => g != "None");
            Gallery gallery = Gallery.Bar;
            if (args.Length > 1)
            {
                string name = Array.Find(galleries, g => string.Equals(g, args[1], StringComparison.OrdinalIgnoreCase));
                if (name == null)
                {
                    Console.Error.WriteLine("unknown gallery '{0}'; one of: {1}", args[1], string.Join(", ", galleries));
                    return 2;
                }
                gallery = (Gallery)Enum.Parse(typeof(Gallery), name);
            }

            Table table;
            try
            {
                table = Table.Read(args[0]);
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("cannot read {0}: {1}", args[0], e.Message);
                return 1;
            }

            // Set before the first Chart is created, as ChartControl's static constructor does.
            Chart.SetLicenseString(TorriRa.Sdk.Constants.ChartDeploymentLicenseKey);
            Chart chart = new Chart();
            chart.Dock = DockStyle.Fill;
            Fill(chart, table);
            chart.Gallery = gallery;
            chart.Titles.Add(new TitleDockable(Path.GetFileNameWithoutExtension(args[0])));
            chart.LegendBox.Visible = true;

            if (args.Length > 2)
            {
                chart.Size = new Size(640, 400);
                using (FileStream stream = File.Create(args[2]))
                    chart.Export(FileFormat.Bitmap, stream);
                return 0;
            }

            Application.EnableVisualStyles();
            using (Form form = new Form())
            {
                form.Text = "ChartExample - " + Path.GetFileName(args[0]) + " (" + gallery + ")";
                form.ClientSize = new Size(640, 400);
                form.Controls.Add(chart);
                Application.Run(form);
            }
            return 0;
        }

        /// <summary>
        /// Series in columns, points in rows: the point labels go on the X axis, the column
        /// names become the series names shown in the legend.
        /// </summary>
        private static void Fill(Chart chart, Table table)
        {
            chart.Data.Series = table.SeriesNames.Length;
            chart.Data.Points = table.Labels.Length;
            for (int s = 0; s < table.SeriesNames.Length; s++)
            {
                chart.Series[s].Text = table.SeriesNames[s];
                for (int p = 0; p < table.Labels.Length; p++)
                    chart.Data.Y[s, p] = table.Values[p, s];
            }
            for (int p = 0; p < table.Labels.Length; p++)
                chart.AxisX.Labels[p] = table.Labels[p];
        }

        /// <summary>
        /// The CSV file: comma separated, values in the invariant culture (a dot for decimals),
        /// an empty cell for a missing value.
        /// </summary>
        private sealed class Table
        {
            public string[] SeriesNames;
            public string[] Labels;
            public double[,] Values;

            public static Table Read(string path)
            {
                string[] lines = Array.FindAll(File.ReadAllLines(path), l => l.Trim().Length != 0);
                if (lines.Length < 2)
                    throw new FormatException("a header line and at least one point are needed");
                string[] header = lines[0].Split(',');
                if (header.Length < 2)
                    throw new FormatException("the header needs a label column and at least one series");

                Table table = new Table();
                table.SeriesNames = new string[header.Length - 1];
                for (int s = 0; s < table.SeriesNames.Length; s++)
                    table.SeriesNames[s] = header[s + 1].Trim();
                table.Labels = new string[lines.Length - 1];
                table.Values = new double[lines.Length - 1, table.SeriesNames.Length];
                for (int p = 0; p < table.Labels.Length; p++)
                {
                    string[] cells = lines[p + 1].Split(',');
                    table.Labels[p] = cells[0].Trim();
                    for (int s = 0; s < table.SeriesNames.Length; s++)
                    {
                        string cell = s + 1 < cells.Length ? cells[s + 1].Trim() : string.Empty;
                        table.Values[p, s] = cell.Length == 0
                            ? Chart.Hidden
                            : double.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                }
                return table;
            }
        }
    }
}
