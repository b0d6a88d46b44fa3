/*
 * An ordered list of SortBy keys for an RDL sorting element, filled from XML through CreateItem or
 * in code through Add. The public constructor adds one key at once, so a list built in code starts
 * with one entry.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class Sorting : ReportLinkCollection<SortBy>
    {
        public Sorting(Report r, IReportLink p, Expression sortExpression)
            : base(r, p)
        {
            this.Add(sortExpression);
        }

        internal Sorting(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {

        }

        protected override SortBy CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new SortBy(r, p, xNode);
        }

        public SortBy Add(Expression sortExpression)
        {
            SortBy newEntry = new SortBy(OwnerReport, this, sortExpression);
            Items.Add(newEntry);
            return (newEntry);
        }   // End of Add

        internal override object Clone(IReportLink parentLink)
        {
            // The constructor requires an expression, so an empty one is passed before DeepClone
            // copies this list's items into the target.
            Sorting target = new Sorting(Report.ReportForClone, (ReportLink)parentLink, ExpressionFactory.CreateExpression(string.Empty));
            return DeepClone(target);
        }   // End of Clone Function
    }
}
