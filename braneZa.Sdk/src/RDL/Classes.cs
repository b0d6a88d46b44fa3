using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Classes element of a report: the classes instantiated for use in expressions.
    /// </summary>
    public sealed class Classes : ReportLinkCollection<ReportClass>
    {
        internal Classes(Report r, XmlNode xNode)
            : base(r, null, xNode, RDLTags.Class)
        {
        }

        protected override ReportClass CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new ReportClass(r, p, xNode);
        }
    }
}
