/*
 * Represents the column grouping of a matrix, and it takes its size from its ancestors instead of
 * storing one. Height comes from the parent ColumnGrouping. Width comes from the MatrixColumns of
 * the Matrix three levels up. Clone builds a fresh instance and then fills it through the base
 * Clone.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	public sealed class DynamicColumns : BaseRowsColumnsGrouping
	{
		internal DynamicColumns(Report r,IReportLink p, string groupingName, Expression groupExpression) : 
			base(r,p,groupingName,groupExpression)
		{}
		
		internal DynamicColumns(Report r, ReportLink p, XmlNode xNode) : 
			base(r,p, xNode)
		{}

		internal override RDLSize Height
		{
			get 
			{
				return ((ColumnGrouping)ParentElement).Height;
			}
		}

		internal override RDLSize Width
		{
			get 
			{ 
				ColumnGrouping owner = ((ColumnGrouping)ParentElement);
				((ColumnGroupings)owner.ParentElement).IndexOf(owner);

                // The three hops are ColumnGrouping, then ColumnGroupings, then Matrix. Any other
                // nesting makes one of the casts throw InvalidCastException.
                return ((Matrix)ParentElement.ParentElement.ParentElement).MatrixColumns.Width;
			}
		}


		internal override object Clone(IReportLink parentLink)
		{
			DynamicColumns clone = new DynamicColumns(Report.ReportForClone, parentLink, "Grouping", ExpressionFactory.CreateExpression(""));
			// The base Clone copies this grouping's state into the freshly built instance and
			// returns it.
			clone = (DynamicColumns)Clone(clone, parentLink);

			return clone;
		}


	}

}
