/*
 * Mirrors the category grouping for series: a sealed subclass of BaseCategoriesSeriesGrouping
 * whose constructors all forward to the base and whose Clone rebuilds itself under a new parent
 * link.
 */
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    public sealed class DynamicSeries : BaseCategoriesSeriesGrouping
    {
        #region constructor
        internal DynamicSeries(Report r, ReportLink p) : base(r, p) { }
        internal DynamicSeries(Report r, ReportLink p, string groupingName, Expression groupExpression, string label)
            : base(r, p, groupingName, groupExpression, label)
        { }
        internal DynamicSeries(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion constructor

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            // As with categories, a parentLink that is not a ReportLink makes this cast throw.
            DynamicSeries clone = new DynamicSeries(Report.ReportForClone, (ReportLink)parentLink);
            // The inherited Clone returns object, so its result is cast back to DynamicSeries.
            clone = (DynamicSeries)Clone(clone, parentLink);
            return clone;
        }
    }
}
