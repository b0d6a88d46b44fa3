/*
 * Keeps the ordered group expressions of a Grouping. The collection starts with one expression or
 * is read from GroupExpression elements, and an attempt to remove its last item is reported.
 */
using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;
using System.Xml;

namespace TorriRa.RDL
{
    [Serializable]
    public sealed class GroupExpressions : ReportLinkCollection<Expression>
	{
        internal GroupExpressions(Report r, IReportLink p, Expression groupExpression)
			: base(r, p)
		{
			Add(groupExpression);
		}

        internal GroupExpressions(Report r, ReportLink p, XmlNode xNode)
			: base(r, p, xNode, "GroupExpression")
		{			
		}

		/// <summary>
		/// Add Expression to ordered collection
		/// </summary>
		/// <param name="item">Expression to add to collection</param>
		public override void Add(Expression item)
		{
			item.OwnerReport = OwnerReport;
			item.ParentElement = this;
			base.Add (item);
			item.Validate();
		}

		protected override Expression CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			Expression e = null;
			if (xNode.Name == "GroupExpression")
			{
				e = new Expression(r, p, xNode.InnerText, ExpressionType.Variant);
			}			
			else
			{
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xNode.Name, this.GetType().Name));
			}
			return e;
		}

		protected override void RemoveItem(int index)
		{
			// The report is made while one item is still left, before the base removal runs.
			if (Count == 1)
				RDLExceptionHelper.WriteAtLeastOneItemRequiredLoggingException(this.GetType().Name);
			base.RemoveItem (index);
		}

        internal void ReplaceWith(ICollection<string> expressionSOurces)
		{
			// New expressions are added before the old ones are removed from the front, so the
			// count stays above one while old items go. For example, two old and three new give
			// five, and two removals at index 0 leave the three new ones. With no new sources and
			// one old item, the last-item check fires.
			int oldCount = this.Count;
            foreach (string source in expressionSOurces)
			{
				Add(ExpressionFactory.CreateExpression(source));
			}
			
			for(int i = 0; i < oldCount; i++)
			{
				RemoveAt(0);
			}
		}

        internal override object Clone(IReportLink parentLink)
        {
            GroupExpressions g = new GroupExpressions(Report.ReportForClone,
                (ReportLink)parentLink,
                ExpressionFactory.CreateExpression("", ExpressionType.Variant));
            return DeepClone(g);
        }

    }
}
