/*
 * Reads Simple.rdl, which is copied beside the test binaries, or inline RDL strings into the
 * report object model. The tests write reports back through WriteRdl, parse the output again, and
 * edit reports through CommandManager with undo, redo and the clean mark. Other tests build items
 * through ReportItemFactory, clone them, and check the names, parents and owner reports that
 * adding an item to a collection sets. Some tests edit the file text with string Replace before
 * parsing, so they depend on the exact markup in Simple.rdl.
 */
using System;
using System.IO;
using System.Xml;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using Xunit;

namespace TorriRa.Tests.Core
{
    /// <summary>
    /// The RDL object model as the designer uses it: a report read from a file, written back as
    /// RDL, and edited through undoable commands.
    /// </summary>
    public class ReportModelTests
    {
        /// <summary>
        /// The path is resolved against the AppDomain base directory, so Simple.rdl must sit in a
        /// data folder next to the test assembly.
        /// </summary>
        private static readonly string SimpleRdl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Simple.rdl");

        private static string WriteRdl(Report report)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            report.WriteRdl(writer);
            // The writer is flushed before ToString so that any buffered output is in the returned
            // text.
            writer.Flush();
            return text.ToString();
        }

        [Fact]
        public void LoadedReportIsWrittenBackWithItsItemsAndDataSets()
        {
            // This is a round trip: the report is loaded from the file, written, and parsed again,
            // and the assertions run on the reread copy, so they check what the writer kept.
            Report loaded = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            string rdl = WriteRdl(loaded);
            Report reread = SDK.CreateReport(rdl, "Simple");

            Assert.Equal(new[] { "Title", "Frame" }, new[] { reread.Body.ReportItems[0].Name, reread.Body.ReportItems[1].Name });
            // The Frame rectangle's first child is a textbox that holds a field expression and a
            // visibility toggle pointing at Title.
            Textbox total = (Textbox)((Rectangle)reread.Body.ReportItems[1]).ReportItems[0];
            Assert.Equal("=Fields!Amount.Value", total.Value.Source);
            Assert.Equal("Title", total.Visibility.ToggleItem);
            // Even an item nested in a rectangle has the reread report as its owner, so parsing
            // sets owners all the way down.
            Assert.Same(reread, total.OwnerReport);
            Assert.Equal("Orders", reread.DataSets[0].Name);
            Assert.Equal(2, reread.DataSets[0].Fields.Count);
            Assert.Equal(2, reread.ReportParameters[0].ValidValues.ParameterValues.Count);
            // Elements of a declared foreign namespace survive; empty optional elements are not written.
            Assert.Contains("rd:TypeName", rdl);
            Assert.DoesNotContain("<Visibility />", rdl);
        }

        [Fact]
        public void InsertedTextboxIsUndoneAndRedone()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            CommandManager commands = new CommandManager();

            // The body of Simple.rdl holds two items, Title and Frame, so the new textbox is
            // appended at index 2.
            commands.DoCommand(ReportItemCommandFactory.Instance.CreateAddTextboxCommand(report.Body, "hello", 1, 1, 0.25, 2));
            Textbox added = (Textbox)report.Body.ReportItems[2];
            Assert.Equal("hello", added.Value.Source);
            // ParentElement is the ReportItems collection itself, not the Body.
            Assert.Same(report.Body.ReportItems, added.ParentElement);

            // Undo removes that same instance; Redo then puts a textbox back, and its text reaches
            // the written RDL.
            commands.Undo();
            Assert.Equal(2, report.Body.ReportItems.Count);
            Assert.DoesNotContain(added, report.Body.ReportItems);

            commands.Redo();
            Assert.Equal(3, report.Body.ReportItems.Count);
            Assert.Contains("hello", WriteRdl(report));
        }

        [Fact]
        public void NewTableHoldsOneEmptyCellARowAndIsInsertedByCommand()
        {
            // The table wizard's start: a new table, one row in each section, one empty textbox to fill.
            Table table = (Table)ReportItemFactory.CreateReportItem(TorriRa.BusinessLayer.Report.ReportItemType.Table);
            // Each section gets one row at index 0 that is 0.25in high; the new table has one
            // column, so each row has one cell, and that cell's textbox has an empty source.
            table.Header.TableRows.Add(0, "0.25in");
            table.Details.TableRows.Add(0, "0.25in");
            Assert.Equal(1, table.TableColumns.Count);
            Assert.Equal(string.Empty, ((Textbox)table.Details.TableRows[0].TableCells[0].ReportItem).Value.Source);

            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            CommandManager commands = new CommandManager();
            // Unlike the textbox command, the table command takes the ReportItems collection
            // rather than the Body.
            commands.DoCommand(ReportItemCommandFactory.Instance.CreateAddTableCommand(report.Body.ReportItems, 1, 1, 0.75, 3));
            Assert.IsType<Table>(report.Body.ReportItems[2]);
            commands.Undo();
            Assert.Equal(2, report.Body.ReportItems.Count);
        }

        [Fact]
        public void NewCommandAfterUndoingPastTheSaveLeavesTheReportDirty()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            CommandManager commands = new CommandManager();
            commands.DoCommand(ReportItemCommandFactory.Instance.CreateAddTextboxCommand(report.Body, "saved", 1, 1, 0.25, 2));
            // SetClean marks the state after the first command as the saved one.
            commands.SetClean();

            // The undo steps back past the saved state, and the new command that follows drops the
            // undone one, so the saved state can no longer be reached and IsDirty must stay true.
            commands.Undo();
            commands.DoCommand(ReportItemCommandFactory.Instance.CreateAddTextboxCommand(report.Body, "other", 1, 1, 0.25, 2));

            Assert.True(commands.IsDirty);
        }

        [Fact]
        public void ImageInsertedUnderACommaDecimalCultureKeepsItsPosition()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes a comma as the decimal separator. The old culture is restored in the
            // finally block so that later tests on this thread keep their culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The bitmap is disposed once the command has run on a throwaway manager; the
                // asserts show that 0.5 becomes Top and 1.25 becomes Left.
                using (System.Drawing.Bitmap logo = new System.Drawing.Bitmap(144, 48))
                    new CommandManager().DoCommand(ReportItemCommandFactory.Instance.CreateAddEmbeddedImageCommand(report.Body, logo, "Logo", 0.5, 1.25));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Image image = (Image)report.Body.ReportItems[2];
            // The size must be written with a point, "0.5in", whatever the current culture.
            Assert.Equal("0.5in", image.Top.ToString());
            Assert.Equal("1.25in", image.Left.ToString());
        }

        [Fact]
        public void ItemInsertedUnderATakenNameIsRenamedAndAdopted()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            Textbox textbox = (Textbox)ReportItemFactory.CreateReportItem(BusinessLayer.Report.ReportItemType.TextBox);
            textbox.Name = "Title";

            // Simple.rdl already holds an item named Title, so adding the textbox renames it to
            // Title1 and also sets its owner report and parent.
            report.Body.ReportItems.Add(textbox);

            Assert.Equal("Title1", textbox.Name);
            Assert.Same(report, textbox.OwnerReport);
            Assert.Same(report.Body.ReportItems, textbox.ParentElement);
        }

        [Fact]
        public void DataSourceAndDataSetAddedWithoutDisplayNameShowTheirNames()
        {
            Report report = SDK.CreateReport();
            CommandManager commands = new CommandManager();

            // The data source is added through a command without a display name; the data set then
            // refers to it by source.Name, with an empty first argument.
            commands.DoCommand(new AddDataSourceCommand(report, "Connection1", BusinessLayer.Report.DataProviderType.SQL, "Data Source=localhost;Initial Catalog=master", true, null));
            DataSource source = report.DataSources[0];
            TorriRa.RDL.DataSet orders = ReportItemFactory.CreateDataSet(string.Empty, "Orders", source.Name, "SELECT 1 AS Id", System.Data.CommandType.Text);
            orders.Fields.Add("Id", "Id", null);
            commands.DoCommand(new AddDataSetCommand(report, orders));

            // Both display names fall back to the plain names.
            Assert.Equal("Connection1", source.DisplayName);
            Assert.Equal("Orders", report.DataSets[0].DisplayName);
            Assert.Equal("Connection1", orders.Query.DataSourceName);
        }

        [Fact]
        public void DataSetAddedWithoutADataSourceIsSavedAndReadBack()
        {
            Report report = SDK.CreateReport();
            // The data set names an empty data source, yet it is still written and reads back with
            // its name.
            report.DataSets.Add(ReportItemFactory.CreateDataSet(string.Empty, "Orders", string.Empty, "SELECT 1 AS Id", System.Data.CommandType.Text));

            Report reread = SDK.CreateReport(WriteRdl(report), "Orders");

            Assert.Equal("Orders", reread.DataSets[0].Name);
        }

        [Fact]
        public void DataSourceGivenAnotherProviderUsesThatProvider()
        {
            Report report = SDK.CreateReport();
            CommandManager commands = new CommandManager();
            commands.DoCommand(new AddDataSourceCommand(report, "Connection1", BusinessLayer.Report.DataProviderType.SQL, "Data Source=localhost;Initial Catalog=master", true, null));
            DataSource source = report.DataSources[0];
            Assert.Equal(BusinessLayer.Report.DataProviderType.SQL, source.DbDataProvider.ProviderName);
            Assert.NotNull(source.ConnectionProperties.ConnectionStringHelper);

            // After the switch from SQL to ODBC, the connection properties share the new
            // provider's ConnectionStringHelper instance.
            commands.DoCommand(new DataSourceDataProviderChangeCommand(source, BusinessLayer.Report.DataProviderType.ODBC));

            Assert.Equal(BusinessLayer.Report.DataProviderType.ODBC, source.DbDataProvider.ProviderName);
            Assert.Same(source.DbDataProvider.ConnectionStringHelper, source.ConnectionProperties.ConnectionStringHelper);
        }

        [Fact]
        public void ValueGivenToAFieldReplacesItsDataField()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            Field amount = report.DataSets[0].Fields[1];

            // Field 1 of the Orders data set is Amount. Giving it the value expression "=1" clears
            // its DataField, so the written RDL no longer holds a DataField element for Amount.
            amount.Value.SetSourceAndValidate("=1");

            Assert.Null(amount.DataField);
            Assert.DoesNotContain("<DataField>Amount</DataField>", WriteRdl(report));
        }

        [Fact]
        public void MetaDataReadWithTheReportIsWrittenBack()
        {
            // A second namespace with the prefix nds puts a MetaData element on a data source, a
            // parameter, an embedded image and the report itself; the image data is only carried
            // through.
            string rdl = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\" xmlns:nds=\"http://schemas.reportvendor.example/rdl/reportdefinition\">" +
                "<DataSources><DataSource Name=\"Db\"><ConnectionProperties><DataProvider>SQL</DataProvider>" +
                "<ConnectString>Data Source=localhost</ConnectString></ConnectionProperties><nds:MetaData>source</nds:MetaData></DataSource></DataSources>" +
                "<ReportParameters><ReportParameter Name=\"Region\"><DataType>String</DataType><Prompt>Region</Prompt>" +
                "<nds:MetaData>parameter</nds:MetaData></ReportParameter></ReportParameters>" +
                "<EmbeddedImages><EmbeddedImage Name=\"Logo\"><MIMEType>image/png</MIMEType>" +
                "<ImageData>iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==</ImageData>" +
                "<nds:MetaData>image</nds:MetaData></EmbeddedImage></EmbeddedImages>" +
                "<Body><Height>1in</Height></Body><Width>6in</Width><nds:MetaData>report</nds:MetaData></Report>";

            // Each MetaData element must be written back with its prefix and its text.
            string written = WriteRdl(SDK.CreateReport(rdl, "Meta"));

            Assert.Contains("<nds:MetaData>source</nds:MetaData>", written);
            Assert.Contains("<nds:MetaData>parameter</nds:MetaData>", written);
            Assert.Contains("<nds:MetaData>image</nds:MetaData>", written);
            Assert.Contains("<nds:MetaData>report</nds:MetaData>", written);
        }

        [Fact]
        public void ValidValuesHoldEitherADataSetOrLiteralValues()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            ReportParameter region = report.ReportParameters[0];

            // Simple.rdl gives Region two literal valid values, as the round-trip test shows;
            // pointing the parameter at a data set clears that list.
            region.AddValidValuesDataSetReference("Orders", "OrderId", null);

            Assert.Null(region.ValidValues.ParameterValues);
            Assert.Equal("Orders", region.ValidValues.DataSetReference.DataSetName);
        }

        private static Report SimpleReportWithBefore(string frameSibling)
        {
            // The given markup is placed just before the Frame rectangle, so it is read as body
            // item 1, between Title and Frame. If the tag text did not match exactly, Replace
            // would leave the file unchanged.
            string text = File.ReadAllText(SimpleRdl).Replace("<Rectangle Name=\"Frame\">", frameSibling + "\n      <Rectangle Name=\"Frame\">");
            return SDK.CreateReport(text, "Simple");
        }

        [Fact]
        public void ForeignElementAmongReportItemsIsWrittenBackWithItsTag()
        {
            // The rd prefix is the one Simple.rdl declares, the same prefix the round-trip test
            // finds on rd:TypeName.
            Report loaded = SimpleReportWithBefore("<rd:Note>kept</rd:Note>");

            string rdl = WriteRdl(loaded);

            Assert.Contains(">kept</rd:Note>", rdl);
        }

        [Fact]
        public void CopiedCustomReportItemGetsItsOwnCustomData()
        {
            Report report = SimpleReportWithBefore(
                "<CustomReportItem Name=\"Gauge\"><Type>Gauge</Type><CustomData><DataSetName>Orders</DataSetName></CustomData></CustomReportItem>");
            CustomReportItem gauge = (CustomReportItem)report.Body.ReportItems[1];

            // The clone must get its own CustomData, with the copy as its parent and the data set
            // name carried over.
            CustomReportItem copy = (CustomReportItem)gauge.Clone();

            Assert.NotSame(gauge.CustomData, copy.CustomData);
            Assert.Same(copy, copy.CustomData.ParentElement);
            Assert.Equal("Orders", copy.CustomData.DataSetName);
        }

        [Fact]
        public void RowIsAddedToAMatrixWhoseRowsWereAllRemoved()
        {
            Matrix matrix = (Matrix)ReportItemFactory.CreateReportItem(BusinessLayer.Report.ReportItemType.Matrix);
            // The only row of a new matrix is removed. AddRow must then create the row at index 0,
            // with one cell for each column.
            matrix.RemoveRow(0);

            MatrixRow row = matrix.AddRow("0.25in");

            Assert.Same(row, matrix.MatrixRows[0]);
            Assert.Equal(matrix.MatrixColumns.Count, row.MatrixCells.Count);
        }

        [Fact]
        public void DynamicGroupingAskedForAfterAColumnOrRowIsInsertedAfterIt()
        {
            Report report = SDK.CreateReport();
            Matrix matrix = (Matrix)ReportItemFactory.CreateReportItem(BusinessLayer.Report.ReportItemType.Matrix);
            // The matrix joins a report before any commands run on it.
            report.Body.ReportItems.Add(matrix);
            ColumnGrouping firstColumn = matrix.ColumnGroupings[0];
            RowGrouping firstRow = matrix.RowGroupings[0];
            Expression group = ExpressionFactory.CreateExpression(string.Empty, BusinessLayer.Report.ExpressionType.Variant);
            CommandManager commands = new CommandManager();

            // Inserting After index 0 keeps the existing grouping at index 0 and puts the new one
            // at index 1; the same expression instance serves both groupings.
            commands.DoCommand(new InsertDynamicColumnGroupingCommand(matrix, group, "0.25in", 0, Sdk.Constants.InsertPosition.After));
            commands.DoCommand(new InsertDynamicRowGroupingCommand(matrix, group, "1in", 0, Sdk.Constants.InsertPosition.After));

            Assert.Equal(2, matrix.ColumnGroupings.Count);
            Assert.Same(firstColumn, matrix.ColumnGroupings[0]);
            Assert.Equal(2, matrix.RowGroupings.Count);
            Assert.Same(firstRow, matrix.RowGroupings[0]);
        }

        [Fact]
        public void ParentGroupIsNotChangedWhileTheGroupingHasSeveralExpressions()
        {
            Report report = SDK.CreateReportFromFilename(SimpleRdl, "Simple");
            Grouping grouping = new Grouping(report, report.Body, "Group1", new Expression(report, null, "Amount"));
            grouping.GroupExpressions.Add(new Expression(report, null, "OrderId"));
            string before = grouping.Parent.Source;

            // The grouping now has two group expressions, Amount and OrderId, so setting Parent is
            // ignored and its source stays as it was.
            grouping.Parent.SetSourceAndValidate("Amount");

            Assert.Equal(before, grouping.Parent.Source);
        }

        [Fact]
        public void SizeInPicasIsWrittenInPicas()
        {
            // RDLSize keeps the pica unit when converted to a string rather than converting it to
            // another unit.
            Assert.Equal("1pc", new RDLSize(null, "1pc").ToString());
        }

        [Fact]
        public void SecondParseReturnsTheFirstReport()
        {
            RDLParser parser = new RDLParser(File.ReadAllText(SimpleRdl));

            Report first = parser.Parse();

            Assert.NotNull(first);
            // A second Parse returns the same Report instance as the first.
            Assert.Same(first, parser.Parse());
        }

        [Fact]
        public void RowsAreFetchedAgainWhenParametersReturnToAnEarlierValueAfterAnInvalidation()
        {
            // The static query becomes an expression that joins in the Region parameter, so the
            // fetched data depends on the parameter's value.
            Report report = SDK.CreateReport(File.ReadAllText(SimpleRdl).Replace(
                "<CommandText>SELECT OrderId, Amount FROM Orders</CommandText>",
                "<CommandText>=\"SELECT OrderId, Amount FROM Orders WHERE Region = '\" &amp; Parameters!Region.Value &amp; \"'\"</CommandText>"), "Simple");
            TorriRa.RDL.DataSet orders = report.DataSets[0];
            ReportParameter region = report.ReportParameters[0];
            // The handler returns an empty DataSet named after the chosen region, so DataSetName
            // shows which value a fetch used.
            orders.SetCustomGettingDataHandler(ds => new System.Data.DataSet((string)region.ChosenValue[0]));

            region.ChosenValue = new System.Collections.Generic.List<object> { "North" };
            orders.GetData();
            orders.GetData();
            // North is fetched twice. Setting HasLatestData to false marks the data stale, and
            // South is fetched next; when Region goes back to North, the last GetData must return
            // North's rows, not South's.
            orders.HasLatestData = false;
            region.ChosenValue = new System.Collections.Generic.List<object> { "South" };
            orders.GetData();
            region.ChosenValue = new System.Collections.Generic.List<object> { "North" };

            Assert.Equal("North", orders.GetData().DataSetName);
        }

        [Fact]
        public void FileThatIsNoReportIsRefused()
        {
            // A temporary file of plain text must make CreateReportFromFilename throw
            // RDLException, and the file is deleted in the finally block even if the assertion
            // fails.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "no report");
            try
            {
                Assert.Throws<RDLException>(() => SDK.CreateReportFromFilename(path, "Broken"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
