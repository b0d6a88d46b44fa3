using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// The literal default values of a report parameter, each a Variant expression read from a
    /// Value child element.
    /// </summary>
    public sealed class Values : ReportLinkCollection<Expression>
    {
        internal Values(Report r, IReportLink p)
            : base(r, p)
        {
        }

        internal Values(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode, "Value")
        {
        }

        protected override Expression CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new Expression(r, p, xNode.InnerText, ExpressionType.Variant);
        }

        internal override object Clone(IReportLink parentLink)
        {
            Values values = new Values(Report.ReportForClone, parentLink);
            return DeepClone(values);
        }
    }
}
