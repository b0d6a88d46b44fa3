/*
 * Defines a sealed category grouping that adds nothing to BaseCategoriesSeriesGrouping beyond its
 * constructors and a Clone override. Cloning builds a bare instance, then passes it to the
 * inherited two-argument Clone to be filled.
 */
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    public sealed class DynamicCategories : BaseCategoriesSeriesGrouping
    {
        #region constructor
        internal DynamicCategories(Report r, ReportLink p) : base(r, p) { }
        internal DynamicCategories(Report r, ReportLink p, string groupingName, Expression groupExpression, string label)
            : base(r, p, groupingName, groupExpression, label)
        { }
        internal DynamicCategories(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion constructor

        internal override object Clone(IReportLink parentLink)
        {
            // The empty copy is bound to Report.ReportForClone and the new parent; the cast throws
            // InvalidCastException if parentLink is not a ReportLink.
            DynamicCategories clone = new DynamicCategories(Report.ReportForClone, (ReportLink)parentLink);
            clone = (DynamicCategories)Clone(clone, parentLink);
            return clone;
        }
    }
}
