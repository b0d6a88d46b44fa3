/*
 * Parses one small chart report from an inline RDL string, then runs designer commands on it
 * through a new CommandManager and checks the chart model after Do, Undo and Redo. Each test
 * parses its own copy, so an edit in one test never reaches another. The last test writes the
 * report back as RDL to check that an element that was only read still gets written.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// The designer's chart commands run through the command manager on a loaded report's chart.
    /// </summary>
    public class ChartCommandTests
    {
        /// <summary>
        /// The chart starts with the caption "Sales", a category axis, a legend, one static series
        /// and one data value; it has no Style and no ValueAxis element, which the last two tests
        /// rely on.
        /// </summary>
        private const string ChartReport =
            "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">" +
            "<Body><ReportItems><Chart Name=\"Chart1\"><Type>Column</Type>" +
            "<Title><Caption>Sales</Caption></Title>" +
            "<CategoryAxis><Axis><Visible>true</Visible></Axis></CategoryAxis>" +
            "<Legend><Visible>true</Visible></Legend>" +
            "<SeriesGroupings><SeriesGrouping><StaticSeries><StaticMember><Label>S1</Label></StaticMember>" +
            "</StaticSeries></SeriesGrouping></SeriesGroupings>" +
            "<ChartData><ChartSeries><DataPoints><DataPoint><DataValues><DataValue><Value>1</Value></DataValue>" +
            "</DataValues></DataPoint></DataPoints></ChartSeries></ChartData>" +
            "</Chart></ReportItems><Height>2in</Height></Body><Width>6in</Width></Report>";

        [Fact]
        public void TitleCaptionChangeIsUndoneAndRedone()
        {
            Report report = SDK.CreateReport(ChartReport, "Charts");
            Chart chart = (Chart)report.Body.ReportItems[0];
            CommandManager commands = new CommandManager();

            // The command takes the title when it is made and the new caption through its
            // initialiser; DoCommand applies it at once, so the source goes from "Sales" to
            // "Costs".
            commands.DoCommand(new TitleCaptionChangeCommand(chart.Title) { NewCaption = "Costs" });
            Assert.Equal("Costs", chart.Title.Caption.Source);

            // Undo restores "Sales", and Redo then applies "Costs" again from the same command
            // instance held by the manager.
            commands.Undo();
            Assert.Equal("Sales", chart.Title.Caption.Source);

            commands.Redo();
            Assert.Equal("Costs", chart.Title.Caption.Source);
        }

        [Fact]
        public void CommandMadeBeforeADirectChangeRecordsThatChange()
        {
            Report report = SDK.CreateReport(ChartReport, "Charts");
            Axis axis = ((Chart)report.Body.ReportItems[0]).CategoryAxis.Axis;
            CommandManager commands = new CommandManager();

            // As the axis options page does: the command is made, the axis changed, then the
            // command handed to the manager.
            AxisMajorTickMarksChangeCommand command = new AxisMajorTickMarksChangeCommand(axis);
            // The command is made while the axis still has its first value and the axis is changed
            // before DoCommand; undo must still return to None, so the command keeps the value it
            // read when it was made.
            axis.MajorTickMarks = BusinessLayer.Report.TickMarks.Cross;
            commands.DoCommand(command);

            commands.Undo();
            Assert.Equal(BusinessLayer.Report.TickMarks.None, axis.MajorTickMarks);
        }

        [Fact]
        public void OutlineColourGivenToABorderlessChartShowsItsBorderUntilUndone()
        {
            Report report = SDK.CreateReport(ChartReport, "Charts");
            Style style = ((Chart)report.Body.ReportItems[0]).Style;
            CommandManager commands = new CommandManager();

            // The factory's command sets the colour and, as the expected "Solid" shows, also a
            // visible border style on a chart whose RDL has none.
            commands.DoCommand(BorderChangeWithVisibleBorderStyleCommand.CreateBorderColorChangeWithVisibleBorderStyleCommand(style, "Red"));
            Assert.Equal("Red", style.BorderColor.Default.Source);
            Assert.Equal("Solid", style.BorderStyle.Default.Source);

            // One undo reverts the colour and the style together, leaving the style at None as the
            // borderless chart had it.
            commands.Undo();
            Assert.Equal("None", style.BorderStyle.Default.Source);
        }

        [Fact]
        public void ChartWhoseValueAxisWasOnlyReadIsSaved()
        {
            // Reading ValueAxis on a chart whose RDL has none still yields an object, and the
            // written RDL must then contain that element.
            Report report = SDK.CreateReport(ChartReport, "Charts");
            Assert.NotNull(((Chart)report.Body.ReportItems[0]).ValueAxis);

            System.IO.StringWriter text = new System.IO.StringWriter();
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(text);
            report.WriteRdl(writer);
            // XmlTextWriter may hold output back, so it is flushed before the StringWriter's text
            // is read.
            writer.Flush();

            Assert.Contains("<ValueAxis>", text.ToString());
        }
    }
}
