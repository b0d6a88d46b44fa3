/*
 * Holds the value expressions of a Filter, read from FilterValue elements or added one at a time,
 * each as a Variant expression.
 */
using log4net;
using TorriRa.BusinessLayer.Report;
using System.Xml;

namespace TorriRa.RDL
{
    public sealed class FilterValues : ReportLinkCollection<Expression>
    {
        internal FilterValues(Report r, IReportLink p)
			: base(r, p)
		{			
		}

        internal FilterValues(Report r, IReportLink p, XmlNode xNode)
			: base(r, p, xNode, "FilterValue")
		{			
		}

        protected override Expression CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
            Expression e = null;
			// Any child tag other than FilterValue is logged as a warning and yields null.
			if (xNode.Name == "FilterValue")
			{
				e = new Expression(r, p, xNode.InnerText, ExpressionType.Variant);
			}
			else
			{
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xNode.Name, this.GetType().Name));
			}
			return e;
		}

		/// <summary>
		/// Construct and add a FilterValues to the FilterValues collection
		/// </summary>
		/// <param name="filterValueExpression">FilterValue expression</param>
		/// <returns>Expression just created</returns>
		public Expression Add(string filterValueExpression)
		{
			// This overload adds straight to Items with this collection as parent, skipping the
			// owner reset and validation that Add(Expression) performs.
			Expression fv = new Expression(OwnerReport, this,
				filterValueExpression, ExpressionType.Variant);
			this.Items.Add(fv);

			return fv;
		}

		public override void Add(Expression item)
		{
            // Owner and parent are reset before adding so that an expression built elsewhere
            // belongs to this collection; validation runs only once the item is in place.
            item.OwnerReport = OwnerReport;
            item.ParentElement = this;
			base.Add (item);
            item.Validate();
		}

        internal override object Clone(IReportLink parentLink)
        {
            FilterValues fvs = new FilterValues(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(fvs);
        }
	}
}
