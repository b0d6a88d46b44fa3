/*
 * Represents a row grouping whose Height and Width are both read from the parent, which must be a
 * RowGrouping or the cast throws. Clone builds a new instance with a Variant expression and lets
 * the base Clone copy the state into it.
 */
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	public sealed class DynamicRows : BaseRowsColumnsGrouping
	{
		internal DynamicRows(Report r,IReportLink p, string groupingName, Expression groupExpression) : 
			base(r,p,groupingName,groupExpression)
		{}
		
		internal DynamicRows(Report r, ReportLink p, XmlNode xNode) : 
			base(r,p, xNode)
		{}

		internal override RDLSize Height
		{
			get 
			{
				return ((RowGrouping)ParentElement).Height;
			}
		}

		internal override RDLSize Width
		{
			get 
			{ 
				return ((RowGrouping)ParentElement).Width;
			}
		}

		internal override  object Clone(IReportLink parentLink)
		{
			DynamicRows clone = new DynamicRows(Report.ReportForClone, parentLink, "Grouping", ExpressionFactory.CreateExpression("", ExpressionType.Variant));
			clone = (DynamicRows)Clone(clone, parentLink);

			return clone;
		}
	}
}
