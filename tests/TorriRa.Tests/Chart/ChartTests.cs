/*
 * Tests of the chart control's XML and binary persistence, its axis scales (logarithmic, linear
 * and date), DataTable binding, recovery after a failed import, keyboard scrolling and printing.
 * Each test builds a fresh chart, through NewChart or ChartSetup, and reads results back through
 * public properties. It reaches internal types such as DateTimeScale and protected members such as
 * OnKeyDown by reflection. Tests that depend on layout first force a paint, either by exporting a
 * bitmap or by showing the chart on a form through ChartSetup.Shown. No chart is shared between
 * tests.
 */
using System;
using System.Drawing;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DravoTec.WinForms;
using Xunit;

namespace TorriRa.Tests.WinFormsChart
{
    /// <summary>
    /// Chart settings persistence (XML) and axis scales (logarithmic and dates).
    /// </summary>
    public class ChartPersistenceAndScaleTests
    {
        static DravoTec.WinForms.Chart NewChart()
        {
            // The designer's ChartControl sets up charts the same way: the deployment key it
            // passes is empty.
            DravoTec.WinForms.Chart.SetLicenseString(string.Empty);
            return new DravoTec.WinForms.Chart();
        }

        /// <summary>
        /// Returns a byte array rather than the stream, because Export leaves the stream's position
        /// at its end. Each caller then wraps the bytes in a new MemoryStream that reads from the
        /// start.
        /// </summary>
        static byte[] ExportXml(DravoTec.WinForms.Chart chart)
        {
            MemoryStream stream = new MemoryStream();
            chart.Export(FileFormat.Xml, stream);
            return stream.ToArray();
        }

        [Fact]
        public void XmlExportAndImportKeepTheChartSettings()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.AllSeries.Gallery = Gallery.Bar;
            source.View3D.AngleX = 25;
            source.AxisY.LogBase = 10;
            source.AxisY.LabelsFormat.Decimals = 3;
            source.PlotAreaColor = Color.FromArgb(255, 16, 32, 48);

            DravoTec.WinForms.Chart target = NewChart();
            // The settings are imported into a second chart, so every assertion reads values that
            // came through the XML and not from the source object.
            target.Import(FileFormat.Xml, new MemoryStream(ExportXml(source)));

            Assert.Equal(Gallery.Bar, target.AllSeries.Gallery);
            Assert.Equal(25, target.View3D.AngleX);
            Assert.Equal(10d, target.AxisY.LogBase);
            Assert.Equal(3, target.AxisY.LabelsFormat.Decimals);
            Assert.Equal(Color.FromArgb(255, 16, 32, 48).ToArgb(), target.PlotAreaColor.ToArgb());
        }

        [Fact]
        public void BinaryExportAndImportKeepTheSettingsAndTheData()
        {
            DravoTec.WinForms.Chart source = NewChart();
            source.AllSeries.Gallery = Gallery.Bar;
            source.View3D.Enabled = true;
            source.Data.Series = 2;
            source.Data.Points = 3;
            // Cell (1, 2) is the last cell of the 2 by 3 grid, so reading 42.5 back also checks
            // that the dimensions were restored before the data.
            source.Data[1, 2] = 42.5;
            MemoryStream stream = new MemoryStream();
            source.Export(FileFormat.Binary, stream);

            DravoTec.WinForms.Chart target = NewChart();
            target.Import(FileFormat.Binary, new MemoryStream(stream.ToArray()));

            Assert.Equal(Gallery.Bar, target.AllSeries.Gallery);
            Assert.True(target.View3D.Enabled);
            Assert.Equal(2, target.Data.Series);
            Assert.Equal(3, target.Data.Points);
            Assert.Equal(42.5, target.Data[1, 2]);
        }

        [Fact]
        public void XmlExportWritesOnlySettingsThatDifferFromTheirDefaults()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            XmlDocument plain = new XmlDocument();
            plain.Load(new MemoryStream(ExportXml(chart)));
            // The "//" XPath searches the whole document, so this asserts that an unchanged chart
            // writes no LOGBASE element anywhere.
            Assert.Null(plain.DocumentElement.SelectSingleNode("//LOGBASE"));

            chart.AxisY.LogBase = 10;
            XmlDocument changed = new XmlDocument();
            changed.Load(new MemoryStream(ExportXml(chart)));
            Assert.Equal("10", changed.DocumentElement.SelectSingleNode("//LOGBASE").InnerText);
        }

        [Fact]
        public void LogarithmicAxisSnapsToPowersAndSpacesDecadesEvenly()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            chart.Data.Series = 1;
            chart.Data.Points = 4;
            chart.Data[0, 0] = 3;
            chart.Data[0, 1] = 40;
            chart.Data[0, 2] = 120;
            chart.Data[0, 3] = 350;
            Axis axis = chart.AxisY;
            // With ForceZero cleared, the data range of 3 to 350 is expected to widen to the
            // surrounding decades, 1 and 1000, as asserted below.
            axis.Style &= ~AxisStyles.ForceZero;
            axis.LogBase = 10;

            // Painting scales the axis from the data and lays it out over the chart's size.
            chart.Size = new Size(400, 300);
            chart.Export(FileFormat.Bitmap, new MemoryStream());

            Assert.Equal(1d, axis.Min, 9);
            Assert.Equal(1000d, axis.Max, 9);
            int decade1 = Math.Abs(axis.ValueToPixel(10) - axis.ValueToPixel(1));
            int decade2 = Math.Abs(axis.ValueToPixel(100) - axis.ValueToPixel(10));
            int decade3 = Math.Abs(axis.ValueToPixel(1000) - axis.ValueToPixel(100));
            // Equal decades are only meaningful if they are not all zero, so the first decade must
            // span more than 10 pixels. The other two may differ from it by one pixel, to allow
            // for integer rounding.
            Assert.True(decade1 > 10);
            Assert.InRange(decade2 - decade1, -1, 1);
            Assert.InRange(decade3 - decade1, -1, 1);
            // A pixel round trip loses precision to whole pixels, so 100 only has to come back
            // within 90 to 110.
            Assert.InRange(axis.PixelToValue(axis.ValueToPixel(100)), 90d, 110d);
        }

        [Fact]
        public void LinearAxisRoundsItsRangeToTheFirstPowerOfTenThatFits()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            Axis axis = chart.AxisY;
            axis.Style &= ~AxisStyles.ForceZero;
            axis.Min = 3;
            axis.Max = 347;
            // AdjustScale rescales without painting. The data span is 347 - 3 = 344, which gives a
            // limit of 1.1 x 344 = 378.4. Rounding outward to tens gives 0 to 350, a span of 350,
            // which fits within that limit.
            axis.AdjustScale();
            // Hundreds would give 0..400, more than 1.1 times the data range, so tens are used.
            Assert.Equal(0d, axis.Min, 9);
            Assert.Equal(350d, axis.Max, 9);
        }

        [Fact]
        public void TheLowestDoubleAsMaximumLeavesTheAxisScalingItself()
        {
            Axis axis = NewChart().AxisY;

            // The unset marker for Max, as the axis settings page and the Max converter take it.
            axis.Max = double.MinValue;

            Assert.True(axis.AutoScale);
        }

        [Fact]
        public void BindingATableFillsTheDataAndNamesSeriesAfterItsColumns()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            DataTable table = new DataTable("Sales");
            table.Columns.Add("Month", typeof(string));
            table.Columns.Add("Sales", typeof(double));
            table.Columns.Add("Costs", typeof(int));
            table.Rows.Add("Jan", 10.5, 3);
            table.Rows.Add("Feb", 20d, 4);

            // Assigning the DataSource is the only step, with no separate refresh call. The string
            // column is expected to become the X labels and the two numeric columns the two
            // series, with the int value 4 read back as the double 4.
            chart.DataSourceSettings.DataSource = table;

            Assert.Equal(2, chart.Data.Series);
            Assert.Equal(2, chart.Data.Points);
            Assert.Equal(10.5, chart.Data[0, 0]);
            Assert.Equal(4d, chart.Data[1, 1]);
            Assert.Equal("Costs", chart.Series[1].Text);
            Assert.Equal("Feb", chart.AxisX.Labels[1]);
        }

        [Fact]
        public void BindingATableWithKeepLabelsKeepsTheAxisLabels()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            chart.AxisX.Labels[0] = "North";
            chart.AxisX.Labels[1] = "South";
            chart.DataSourceSettings.Style = DataSourceStyles.KeepLabels;
            DataTable table = new DataTable("Sales");
            table.Columns.Add("Month", typeof(string));
            table.Columns.Add("Sales", typeof(double));
            table.Rows.Add("Jan", 10.5);
            table.Rows.Add("Feb", 20d);

            // Record.Exception returns null when the assignment throws nothing. That is the first
            // expectation, before the labels are checked.
            Assert.Null(Record.Exception(() => chart.DataSourceSettings.DataSource = table));
            // The table's second row is "Feb", so "South" surviving shows that KeepLabels kept the
            // labels set before binding.
            Assert.Equal("South", chart.AxisX.Labels[1]);
        }

        [Fact]
        public void BindingATableWithKeepScaleStillReadsItsLabels()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            chart.DataSourceSettings.Style = DataSourceStyles.RewindBeforeReading | DataSourceStyles.KeepScale;
            DataTable table = new DataTable("Sales");
            table.Columns.Add("Month", typeof(string));
            table.Columns.Add("Sales", typeof(double));
            table.Rows.Add("Jan", 10.5);
            table.Rows.Add("Feb", 20d);

            chart.DataSourceSettings.DataSource = table;

            Assert.Equal("Feb", chart.AxisX.Labels[1]);
        }

        [Fact]
        public void AChartLaysOutAgainAfterAFileFailsToImport()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            MemoryStream stream = new MemoryStream();
            chart.Export(FileFormat.Binary, stream);
            // Half of the binary export is a truncated stream, which Import must reject with some
            // exception.
            byte[] half = new byte[stream.Length / 2];
            Array.Copy(stream.ToArray(), half, half.Length);
            Assert.ThrowsAny<Exception>(() => chart.Import(FileFormat.Binary, new MemoryStream(half)));

            // After the failed import, the chart is shown with its toolbar. A docked bar as wide
            // as the client area shows that layout still runs.
            chart.ToolBar.Visible = true;
            ChartSetup.Shown(chart, new Size(640, 400), () =>
            {
                // ToolBar is reached through IDockableBar to get the Control that is actually
                // docked.
                Control bar = (Control)((DravoTec.WinForms.Internal.IDockableBar)chart.ToolBar).Control;
                Assert.Equal(chart.ClientSize.Width, bar.Width);
            });
        }

        /// <summary>
        /// Builds the internal DateTimeScale through a non-public constructor taking (axis, null,
        /// 0). Passing true to GetType makes a missing type fail at once instead of as a null
        /// reference later.
        /// </summary>
        static object DateScale(Axis axis)
        {
            Type type = typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.DateTimeScale", true);
            return Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { axis, null, 0 }, null);
        }

        [Fact]
        public void DateAxisPlacesMonthlyLabelsOnMonthEnds()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            Axis axis = chart.AxisX;
            axis.LabelsFormat.Format = AxisFormat.Date;
            axis.Style |= AxisStyles.AutoFirstLabel;
            object scale = DateScale(axis);
            Type type = scale.GetType();

            // Dates travel as OLE Automation doubles. The returned offset is added to min, so
            // starting from 10 January the first monthly label must land on 31 January.
            double min = new DateTime(2020, 1, 10).ToOADate();
            double max = new DateTime(2020, 12, 31).ToOADate();
            object[] first = { min, max, 30d, false };
            double offset = (double)type.GetMethod("GetDateLabelPosition").Invoke(scale, first);
            Assert.Equal(new DateTime(2020, 1, 31), DateTime.FromOADate(min + offset));

            double label = min + offset;
            // The next step is measured from that first label. Because 2020 is a leap year, 31
            // January plus the step must give 29 February, a step of 29 days.
            object[] next = { label, max, null, null, label };
            double step = (double)type.GetMethod("GetDateTickPosition").Invoke(scale, next);
            Assert.Equal(new DateTime(2020, 2, 29), DateTime.FromOADate(label + step));
        }

        [Fact]
        public void DateAxisRoundsStepsToCalendarUnits()
        {
            DravoTec.WinForms.Chart chart = NewChart();
            Axis axis = chart.AxisX;
            axis.LabelsFormat.Format = AxisFormat.Date;
            object scale = DateScale(axis);
            MethodInfo compute = scale.GetType().GetMethod("ComputeDateTicks");

            // Reflection writes ref and out parameters back into the argument array, so the step
            // is read from index 1 and the second value from index 2 after the call. A range of
            // 500 with a step of 100 must round to 180.
            object[] days = { 500d, 100d, 0d };
            compute.Invoke(scale, days);
            Assert.Equal(180d, (double)days[1]);

            object[] years = { 5000d, 800d, 0d };
            // A range of 5000 with a step of 800 must round to three 365-day years, 1095, with 365
            // written to index 2.
            compute.Invoke(scale, years);
            Assert.Equal(365d * 3, (double)years[1]);
            Assert.Equal(365d, (double)years[2]);

            // Without a time format, steps under a day become one day.
            object[] hours = { 2d, 0.1d, 0d };
            compute.Invoke(scale, hours);
            Assert.Equal(1d, (double)hours[1]);
        }

        [Fact]
        public void EndOnAHorizontalChartScrollsItsXAxisToTheEnd()
        {
            // Thirty bars at 40 pixels each do not fit: the X axis scrolls, the Y axis does not.
            DravoTec.WinForms.Chart chart = ChartSetup.New(1, 30);
            for (int p = 0; p < 30; p++)
                chart.Data.Y[0, p] = p + 1;
            chart.AllSeries.Horizontal = true;
            chart.ExtraStyle |= ChartStyles.AllowScroll;
            chart.AxisX.AutoScroll = true;
            int end = 0;
            ChartSetup.Shown(chart, chart.Size, () =>
            {
                // ScrollSize is read inside the callback, after the form has laid the chart out.
                // Before showing, it has no layout to measure.
                end = chart.AxisX.ScrollSize;
                // OnKeyDown is protected on Control, so it is invoked by reflection to deliver the
                // End key without needing keyboard focus.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { new KeyEventArgs(Keys.End) });
            });

            // A scroll size above zero shows the 30 bars really overflow. Without it, the position
            // check below would pass trivially at zero.
            Assert.True(end > 0, "X scroll size " + end);
            Assert.Equal(end, chart.AxisX.ScrollPosition);
            Assert.Equal(0, chart.AxisY.ScrollPosition);
        }

        /// <summary>
        /// Raises a document's print events the way PrintDocument.Print does on a machine with a
        /// printer (Mono needs an installed one to print).
        /// </summary>
        class PageDocument : PrintDocument
        {
            /// <summary>
            /// Raises BeginPrint, PrintPage and EndPrint in that order on a caller-supplied
            /// Graphics. The page bounds of 850 by 1100 are in hundredths of an inch, a letter-size
            /// sheet.
            /// </summary>
            internal void PrintOnePage(Graphics graphics, Rectangle margins)
            {
                OnBeginPrint(new PrintEventArgs());
                OnPrintPage(new PrintPageEventArgs(graphics, margins, new Rectangle(0, 0, 850, 1100), new PageSettings()));
                OnEndPrint(new PrintEventArgs());
            }
        }

        [Fact]
        public void AChartPrintsOnADocumentGivenToItsPrinter()
        {
            DravoTec.WinForms.Chart chart = ChartSetup.Quarters();
            PageDocument document = new PageDocument();
            // The document is handed to the chart's printer, so the chart must draw on the page
            // when PrintOnePage raises PrintPage.
            chart.Printer.Document = document;
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                document.PrintOnePage(graphics, new Rectangle(50, 50, 750, 1000));
                int drawn = 0;
                // Samples every fourth pixel inside the 50-pixel margins: 188 columns by 250 rows,
                // 47,000 samples. More than 500 of them must be non-white.
                for (int y = 50; y < 1050; y += 4)
                    for (int x = 50; x < 800; x += 4)
                        if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                            drawn++;
                Assert.True(drawn > 500, drawn + " pixels drawn");
            }
        }
    }
}
