/*
 * Tests what a chart keeps when it is exported in its Xml or Binary format and imported into a new
 * chart, and also covers value formatting, a designer converter and printing one page. RoundTrip
 * writes the export to a MemoryStream and imports a copy of those bytes into a fresh chart, so the
 * target takes nothing from the source but the bytes. The printing tests call the Printer's
 * non-public CBeginPrint, CPrintPage and CEndPrint handlers by reflection, in that order, and draw
 * onto a bitmap. Two tests build non-public types of the chart assembly directly.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// What an export and import in the chart's own formats give back, and printing a page.
    /// </summary>
    public class PersistenceRoundTripTests
    {
        static DravoTec.WinForms.Chart NewChart()
        {
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            return new DravoTec.WinForms.Chart();
        }

        static DravoTec.WinForms.Chart RoundTrip(DravoTec.WinForms.Chart source, FileFormat format)
        {
            MemoryStream stream = new MemoryStream();
            source.Export(format, stream);
            DravoTec.WinForms.Chart target = NewChart();
            // ToArray copies the written bytes into a new stream positioned at 0, so the import
            // needs no rewind.
            target.Import(format, new MemoryStream(stream.ToArray()));
            return target;
        }

        [Theory]
        [InlineData(FileFormat.Xml)]
        [InlineData(FileFormat.Binary)]
        public void AxisLabelsComeBack(FileFormat format)
        {
            // With real data; sample data brings its own point labels when it is made again.
            DravoTec.WinForms.Chart source = NewChart();
            // One series of two points, so X label index 1 and Y label index 0 exist.
            source.Data.Series = 1;
            source.Data.Points = 2;
            source.AxisX.Labels[1] = "Feb";
            source.AxisY.Labels[0] = "Low";

            DravoTec.WinForms.Chart target = RoundTrip(source, format);

            Assert.Equal("Feb", target.AxisX.Labels[1]);
            Assert.Equal("Low", target.AxisY.Labels[0]);
        }

        [Fact]
        public void XmlKeepsThe3DView()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.View3D.Enabled = true;

            Assert.True(RoundTrip(source, FileFormat.Xml).View3D.Enabled);
        }

        [Fact]
        public void XmlKeepsASeriesOwnGallery()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.Data.Series = 3;
            source.Gallery = Gallery.Bar;
            // Series 0 takes its gallery from the chart, and series 1 sets its own; the target
            // must show both.
            source.Series[1].Gallery = Gallery.Lines;

            DravoTec.WinForms.Chart target = RoundTrip(source, FileFormat.Xml);

            Assert.Equal(Gallery.Bar, target.Series[0].Gallery);
            Assert.Equal(Gallery.Lines, target.Series[1].Gallery);
        }

        [Fact]
        public void ImportWithoutCustomFormatDropsTheOldOne()
        {
            DravoTec.WinForms.Chart source = NewChart();
            // The source sets only the decimals and leaves the custom format unset.
            source.AxisY.LabelsFormat.Decimals = 2;
            MemoryStream stream = new MemoryStream();
            source.Export(FileFormat.Xml, stream);
            DravoTec.WinForms.Chart target = NewChart();
            // The target has a custom format before the import. It must be reset to "" and then
            // format numbers exactly as the source does.
            target.AxisY.LabelsFormat.CustomFormat = "0.0000";

            target.Import(FileFormat.Xml, new MemoryStream(stream.ToArray()));

            Assert.Equal("", target.AxisY.LabelsFormat.CustomFormat);
            Assert.Equal(source.AxisY.LabelsFormat.FormatNumber(12.345), target.AxisY.LabelsFormat.FormatNumber(12.345));
        }

        [Fact]
        public void ClearedCustomFormatGoesBackToTheDecimals()
        {
            ValueFormat format = NewChart().AxisY.LabelsFormat;
            format.Decimals = 2;
            format.CustomFormat = "0.0";

            format.CustomFormat = "";

            // With the custom format cleared, the result must equal fixed-point "f2" formatting in
            // the format's own culture.
            Assert.Equal(12.345.ToString("f2", format.Culture), format.FormatNumber(12.345));
        }

        [Fact]
        public void BinaryKeepsWhatFollowsAnEmptyFieldEntry()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.Label));
            // A null entry lies between the two maps. Because the last field is read at
            // fields.Count - 1, the test passes whether the null entry comes back or not.
            source.DataSourceSettings.Fields.Add(null);
            source.DataSourceSettings.Fields.Add(new FieldMap("Sales", FieldUsage.Value));

            DravoTec.WinForms.Chart target = RoundTrip(source, FileFormat.Binary);

            FieldMapCollection fields = target.DataSourceSettings.Fields;
            Assert.Equal("Month", fields[0].Name);
            Assert.Equal("Sales", fields[fields.Count - 1].Name);
            Assert.Equal(FieldUsage.Value, fields[fields.Count - 1].Usage);
        }

        [Fact]
        public void AReaderWithoutAnOwnerReadsAnElementNamingItsTypeAndAssembly()
        {
            string xml = "<CHART><TITLE type=\"DravoTec.WinForms.TitleDockable\" assembly=\"DravoTec.WinForms\"><TEXT>Sales</TEXT></TITLE></CHART>";
            // The reader type is found by name in the chart's assembly and built with the XML
            // stream, a null owner and the invariant culture.
            Type readerType = typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.XmlPersistReader");
            DravoTec.WinForms.Internal.IPersistBase reader = (DravoTec.WinForms.Internal.IPersistBase)Activator.CreateInstance(readerType, new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, CultureInfo.InvariantCulture);

            // Reading the root "Title" element with no owner must build a Title from the element's
            // type and assembly attributes.
            Title title = (Title)reader.Serialize("Title", null, null, DravoTec.WinForms.Internal.ObjFlags.None);

            Assert.Equal("Sales", title.Text);
        }

        [Fact]
        public void TheDesignerDescriptionOfAColorArrayMakesItsColors()
        {
            // The second colour is half transparent, so the alpha channel must also come back.
            Color[] colors = { Color.Red, Color.FromArgb(128, 0, 0, 255) };
            DravoTec.WinForms.Internal.ColorArrayConverter converter = new DravoTec.WinForms.Internal.ColorArrayConverter(typeof(Color[]));

            // The converter is called with a null context and culture. Invoking the descriptor
            // runs the construction it describes, and the new array must equal the input element
            // by element.
            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(null, null, colors, typeof(InstanceDescriptor));

            Assert.Equal(colors, (Color[])descriptor.Invoke());
        }

        static void Handle(Printer printer, string handler, object args)
        {
            // Looks up the non-public instance handler by name and calls it with the Printer's
            // Document as sender; an unknown name makes GetMethod return null, and the Invoke call
            // then throws.
            typeof(Printer).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(printer, new object[] { printer.Document, args });
        }

        /// <summary>
        /// Prints the first page through the document's handlers onto a bitmap (Mono needs an
        /// installed printer to print a document); counts the pixels drawn left of the last 70
        /// pixels within the margins, and in them.
        /// </summary>
        static int[] PrintFirstPage()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            chart.Size = new Size(400, 300);
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                // Margins of 50 on each side of an 850 by 1100 page leave a 750 by 1000 area,
                // whose right edge is at x 800.
                Rectangle margins = new Rectangle(50, 50, 750, 1000);
                Handle(chart.Printer, "CBeginPrint", new PrintEventArgs());
                Handle(chart.Printer, "CPrintPage", new PrintPageEventArgs(graphics, margins, new Rectangle(0, 0, 850, 1100), new PageSettings()));
                Handle(chart.Printer, "CEndPrint", new PrintEventArgs());
                int[] drawn = new int[2];
                // Every second row and column is sampled, so the counts reach about a quarter of
                // the drawn pixels. Columns left of x 730 go to slot 0 and the last 70 to slot 1.
                for (int y = margins.Top; y < margins.Bottom; y += 2)
                    for (int x = margins.Left; x < margins.Right; x += 2)
                        if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                            drawn[x < margins.Right - 70 ? 0 : 1]++;
                return drawn;
            }
        }

        [Fact]
        public void PrintedPageShowsTheChart()
        {
            Assert.True(PrintFirstPage()[0] > 1000);
        }

        [Fact]
        public void PrintedPageShowsTheLegend()
        {
            // The legend is docked at the right, beyond the plot area.
            Assert.True(PrintFirstPage()[1] > 50);
        }

        [Fact]
        public void APageStillPrintsAfterASeriesBeforeTheWidestLegendEntryIsRemoved()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            chart.Series[0].Text = "A";
            chart.Series[1].Text = "B";
            chart.Series[2].Text = "The widest legend entry";
            // Drawing once lays out the legend before series 0 is removed, and the page must still
            // print after the removal.
            ChartSetup.Draw(chart).Dispose();
            chart.Data.RemoveSeries(0);

            PrintOnePage(chart);
        }

        [Fact]
        public void APageStillPrintsAfterTheWidestLegendEntryIsInsertedBeforeTheOthers()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            SeriesAttributesCollection series = chart.Series;
            series[0].Text = "A";
            series[1].Text = "B";
            series[2].Text = "C";
            ChartSetup.Draw(chart).Dispose();
            // The widest entry goes in at index 0, and removing index 3 drops "C", so three series
            // remain.
            series.Insert(0, new SeriesAttributes { Text = "The widest legend entry" });
            series.RemoveAt(3);

            PrintOnePage(chart);
        }

        /// <summary>
        /// Runs the same handler sequence without counting pixels; the calling test passes when no
        /// handler throws.
        /// </summary>
        static void PrintOnePage(DravoTec.WinForms.Chart chart)
        {
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                Handle(chart.Printer, "CBeginPrint", new PrintEventArgs());
                Handle(chart.Printer, "CPrintPage", new PrintPageEventArgs(graphics, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings()));
                Handle(chart.Printer, "CEndPrint", new PrintEventArgs());
            }
        }

        [Fact]
        public void PrinterMarginsKeepEachSide()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            // Margins takes left, right, top and bottom in that order; giving each side a
            // different value makes any swap fail.
            chart.Printer.Margins = new Margins(10, 20, 30, 40);

            Margins margins = chart.Printer.Margins;
            Assert.Equal(10, margins.Left);
            Assert.Equal(20, margins.Right);
            Assert.Equal(30, margins.Top);
            Assert.Equal(40, margins.Bottom);
        }
    }
}
