using System.Xml;
using BL = TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// The collection of filters of a grouping or data set. Items are read from XML through
    /// CreateItem.
    /// </summary>
    public sealed class Filters : ReportLinkCollection<Filter>
	{
        internal Filters(Report r, ReportLink p) : base(r, p)
		{
			
		}

        internal Filters(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
		{
			
		}

        protected override Filter CreateItem(Report r, BL.IReportLink p, XmlNode xNode)
        {
            return new Filter(r, p, xNode);
        }

        /// <summary>
        /// Constructs a filter and adds it to this Filters collection
        /// </summary>
        /// <param name="filterExpression">Filter expression</param>
        /// <param name="filterOperator"> filter operator</param>
        /// <returns>Filter that was added</returns>
        public Filter Add(string filterExpression, BL.FilterOperator filterOperator)
		{
            // The filter's parent link is this collection, which is what lets Filter.CacheChanged
            // reach the owning element through ParentElement.ParentElement.
            Filter f = new Filter(OwnerReport, this, filterExpression, filterOperator);
                        
			this.Items.Add(f);
			return f;
		}

        internal override object Clone(BL.IReportLink parentLink)
        {
            // The copy starts on the shared clone report, and DeepClone fills it with copies of
            // the items.
            Filters f = new Filters(Report.ReportForClone, (ReportLink) parentLink);
            return DeepClone(f);
        }
	}
}
