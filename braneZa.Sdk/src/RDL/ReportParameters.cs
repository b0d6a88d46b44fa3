/*
 * A collection of a report's parameters that creates each ReportParameter from XML through
 * CreateItem, or from a name and a data type through Add.
 */
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.RDL
{
    public sealed class ReportParameters : ReportLinkCollection<ReportParameter>
    {
        internal ReportParameters(Report r, ReportLink p)
            : base(r, p)
        {

        }

        internal ReportParameters(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {

        }

        protected override ReportParameter CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new ReportParameter(r, p, xNode);
        }

        /// <summary>
        /// The new parameter gets this collection as its link and is then appended to Items; the
        /// object returned is the one stored.
        /// </summary>
        public ReportParameter Add(string name, DataType dataType)
        {
            ReportParameter rp = new ReportParameter(OwnerReport, this, name, dataType);
            Items.Add(rp);
            return rp;
        }
    }
}
