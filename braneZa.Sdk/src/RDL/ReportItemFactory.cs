/*
 * Builds report items, embedded images, data sources, data sets and report parameters, either
 * empty from a kind or from their RDL XML. The public methods create their elements under
 * Report.ReportForFactory with no parent. The internal CreateReportItem takes the report and
 * parent explicitly. It is also the tag-to-class dispatch that ReportItems uses when reading, and
 * it returns null for a tag that is not a report item so the caller can treat that tag as unknown.
 */
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Creates report items and the other insertable elements. Elements made here belong to
    /// Report.ReportForFactory until a collection or container of a real report takes them in,
    /// which gives them their owner and unique names.
    /// </summary>
    public static class ReportItemFactory
    {
        /// <summary>
        /// A new, empty report item of the given kind.
        /// </summary>
        public static ReportItem CreateReportItem(ReportItemType reportItemType)
        {
            // Items start in the factory report with a null parent. ReportLink.ResolveNames
            // returns names unchanged for this report, so nothing is registered until the item is
            // placed in a real report.
            Report r = Report.ReportForFactory;
            switch (reportItemType)
            {
                case ReportItemType.Rectangle:
                    return new Rectangle(r, null);
                case ReportItemType.Line:
                    return new Line(r, null);
                case ReportItemType.TextBox:
                    return new Textbox(r, null);
                // An expression textbox is a plain Textbox whose SubType is set to Calculation.
                case ReportItemType.ExpressionTextBox:
                    Textbox textbox = new Textbox(r, null);
                    textbox.SubType = ExpressionSubType.Calculation;
                    return textbox;
                // The three image kinds differ only in Source; each is built with an empty string
                // as its third constructor argument.
                case ReportItemType.DatabaseImage:
                    Image databaseImage = new Image(r, null, string.Empty);
                    databaseImage.Source = ImageSource.Database;
                    return databaseImage;
                case ReportItemType.EmbeddedImage:
                    Image embeddedImage = new Image(r, null, string.Empty);
                    embeddedImage.Source = ImageSource.Embedded;
                    return embeddedImage;
                case ReportItemType.ExternalImage:
                    Image externalImage = new Image(r, null, string.Empty);
                    externalImage.Source = ImageSource.External;
                    return externalImage;
                case ReportItemType.SubReport:
                    return new Subreport(r, null, string.Empty);
                case ReportItemType.Chart:
                    return new Chart(r, null);
                case ReportItemType.Table:
                    // Table is the only kind here that also takes an RDLArgs, passed in new.
                    return new Table(r, null, new RDLArgs());
                case ReportItemType.List:
                    return new List(r, null);
                case ReportItemType.Matrix:
                    return new Matrix(r, null);
                // Any other kind, including a value outside the named cases, yields a
                // CustomReportItem.
                default:
                    return new CustomReportItem(r, null, string.Empty);
            }
        }

        /// <summary>
        /// An image item showing the given picture; an embedded picture is stored as an embedded
        /// image named after name.
        /// </summary>
        public static Image CreateReportItem(System.Drawing.Image image, ImageSource imageSource, string name)
        {
            // The picture, its source and the name go to the Image constructor unchanged; the item
            // starts detached in the factory report.
            return new Image(Report.ReportForFactory, null, image, imageSource, name);
        }

        /// <summary>
        /// A report item read from its RDL element, e.g. &lt;Textbox Name="..."&gt;.
        /// </summary>
        public static ReportItem CreateReportItem(XmlNode xNode)
        {
            // Reads under the factory report with no parent. Like the internal overload, it
            // returns null when the element name is not a report item tag.
            return CreateReportItem(Report.ReportForFactory, null, xNode);
        }

        /// <summary>
        /// Reads a report item of report r under parent p; null when the element is no report item.
        /// </summary>
        internal static ReportItem CreateReportItem(Report r, IReportLink p, XmlNode xNode)
        {
            // Matching uses xNode.Name, which includes any prefix, so a prefixed element such as
            // x:Textbox matches no case and yields null.
            switch (xNode.Name)
            {
                case RDLTags.Line:
                    return new Line(r, p, xNode);
                case RDLTags.Rectangle:
                    return new Rectangle(r, p, xNode);
                case RDLTags.Textbox:
                    return new Textbox(r, p, xNode);
                case RDLTags.Image:
                    return new Image(r, p, xNode);
                case RDLTags.Subreport:
                    return new Subreport(r, p, xNode);
                case RDLTags.CustomReportItem:
                    return new CustomReportItem(r, p, xNode);
                case RDLTags.List:
                    return new List(r, p, xNode);
                case RDLTags.Matrix:
                    return new Matrix(r, p, xNode);
                case RDLTags.Table:
                    return new Table(r, p, xNode);
                case RDLTags.Chart:
                    return new Chart(r, p, xNode);
                default:
                    // Null rather than an exception, so ReportItems can hand the node to
                    // ProcessUnknownElement instead.
                    return null;
            }
        }

        /// <summary>
        /// An embedded image from its name and its image data string, detached in the factory
        /// report like the other elements.
        /// </summary>
        public static EmbeddedImage CreateEmbeddedImage(string name, string imageData)
        {
            return new EmbeddedImage(Report.ReportForFactory, null, name, imageData);
        }

        public static EmbeddedImage CreateEmbeddedImage(XmlNode xNode)
        {
            return new EmbeddedImage(Report.ReportForFactory, null, xNode);
        }

        public static DataSource CreateDataSource(string displayName, string name, DataProviderType dataProvider, string connectionString)
        {
            return new DataSource(Report.ReportForFactory, null, displayName, name, dataProvider, connectionString);
        }

        public static DataSource CreateDataSource(XmlNode xNode)
        {
            return new DataSource(Report.ReportForFactory, null, xNode);
        }

        /// <summary>
        /// commandType is System.Data.CommandType, such as Text or StoredProcedure, and is handed
        /// to the DataSet constructor as given.
        /// </summary>
        public static DataSet CreateDataSet(string displayName, string name, string dataSourceName, string commandText, System.Data.CommandType commandType)
        {
            return new DataSet(Report.ReportForFactory, null, displayName, name, dataSourceName, commandText, commandType);
        }

        public static DataSet CreateDataSet(XmlNode xNode)
        {
            return new DataSet(Report.ReportForFactory, null, xNode);
        }

        /// <summary>
        /// Report parameters are created only from XML; the parameter is read under the factory
        /// report with no parent.
        /// </summary>
        public static ReportParameter CreateReportParameter(XmlNode xNode)
        {
            return new ReportParameter(Report.ReportForFactory, null, xNode);
        }
    }
}
