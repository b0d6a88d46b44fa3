/*
 * Holds a chart's category groupings, built from report XML through CreateItem or in code through
 * the Add methods. A static grouping is refused if any existing entry already has
 * StaticCategories. Clone builds an empty collection for Report.ReportForClone and lets DeepClone
 * fill it.
 */
#region directives

using System;
using System.Xml;
using System.Windows.Forms;

using TorriRa.BusinessLayer.Report;

#endregion

namespace TorriRa.RDL
{
    /// <summary>
	/// A collection of CategoryGrouping. Only 0 or 1 entries are allowed.
	/// Only used by Chart
	/// </summary>
    [Serializable]
	public sealed class CategoryGroupings: RDLReadOnlyCollection<CategoryGrouping>
	{
        public CategoryGroupings(Report r, IReportLink p)
			: base(r, p)
		{
		}
        /// <summary>
        /// Overrides the base collection's factory: wraps the node in a CategoryGrouping tied to
        /// the same report and parent.
        /// </summary>
        override protected CategoryGrouping CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new CategoryGrouping(r, p, xNode);
        }
        public CategoryGroupings(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
		{
		}

        internal CategoryGrouping AddDynamicCategoryGrouping(string groupingName, Expression groupExpression, string label)
        {
            CategoryGrouping cg = new CategoryGrouping(OwnerReport, this);
            // The categories are set up before the grouping joins Items, so the collection only
            // sees it fully configured.
            cg.CreateDynamicCategories(groupingName, groupExpression, label);
            this.Items.Add(cg);
            return cg;
        }
        internal CategoryGrouping AddStaticCategoryGrouping()
        {
            // The whole check runs before anything is added, so a rejected call leaves Items
            // unchanged.
            foreach (CategoryGrouping cg in this)
            {
                if (cg.StaticCategories != null)
                    throw new Exception("At most one StaticCategories allowed");

            }
            {
                CategoryGrouping c = new CategoryGrouping(OwnerReport, this);
                c.CreateStaticCategories();
                this.Items.Add(c);
                return c;
            }
        }

        #region ICloneable Members

        override internal object Clone(IReportLink parentLink)
        {
            // The parent link must be a ReportLink; any other IReportLink makes this cast throw
            // InvalidCastException.
            CategoryGroupings cgs = new CategoryGroupings(Report.ReportForClone, (ReportLink) parentLink);
            return DeepClone(cgs);
        }

        #endregion
    }
}
