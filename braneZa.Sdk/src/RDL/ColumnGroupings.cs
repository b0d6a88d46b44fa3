/*
 * Holds the ordered column header levels of a matrix. Insert methods build a static or dynamic
 * ColumnGrouping bound to this collection and then append it to or insert it into Items. Sizes are
 * combined from the children, scaling is handed down to each level, and a child height change is
 * turned into a Reset collection change so listeners re-read the whole collection.
 */
using System;
using System.Xml;
using System.Collections.Specialized;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    public sealed class ColumnGroupings : ReportLinkCollection<ColumnGrouping>
    {
        internal ColumnGroupings(Report r, ReportLink p) : base(r, p) { }

        internal ColumnGroupings(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode) { }

        protected override ColumnGrouping CreateItem(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode)
        {
            return new ColumnGrouping(r, p, xNode);
        }

        /// <summary>
        /// Adds up the children's heights, for example 10 pt and 15 pt give 25 pt; an empty
        /// collection gives a freshly created default size.
        /// </summary>
        internal RDLSize Height
        {
            get
            {
                RDLSize size = new RDLSize();
                foreach (ColumnGrouping cg in this)
                    size.Size = size.Size + cg.Height.Size;
                return size;
            }
        }

        /// <summary>
        /// Reset is raised because a height change adds or removes no item, so listeners must
        /// re-read every grouping.
        /// </summary>
        internal void OnChildSizeChanged()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Keeps the largest child minimum rather than a sum; each child's MinHeight is called
        /// again when it is larger than the current result.
        /// </summary>
        internal RDLSize MinHeight()
        {
            RDLSize size = new RDLSize();
            foreach (ColumnGrouping cgLoop in this)
            {
                if (size < cgLoop.MinHeight())
                    size.Import(cgLoop.MinHeight());
            }

            return size;
        }

        internal void ScaleHeight(double scale)
        {
            foreach (ColumnGrouping cgLoop in this)
                cgLoop.ScaleHeight(scale);
        }

        /// <summary>
        /// Only dynamic levels receive the width factor; static levels are skipped.
        /// </summary>
        internal void ScaleWidth(double scale)
        {
            foreach (ColumnGrouping cgLoop in this)
            {
                if (cgLoop.DynamicColumns != null)
                    cgLoop.DynamicColumns.ScaleWidth(scale);
            }
        }

        /// <summary>
        /// The grouping is built before it is added so its static-only check sees the existing
        /// levels; one StaticColumn is then added per matrix column, so three MatrixColumns give
        /// three, and the parent must be a Matrix for the cast.
        /// </summary>
        public ColumnGrouping InsertStaticColumn(string columnHeaderHeight)
        {
            // Create a column grouping and return it.
            ColumnGrouping cg = new ColumnGrouping(this.OwnerReport, this, columnHeaderHeight);

            // For each matrix column add a static column to our StaticColumns collection in teh CG
            for (int i = 0; i < ((Matrix)this.ParentElement).MatrixColumns.Count; i++)
            {
                ((IInternalCollection<StaticColumn>)cg.StaticColumns).Add(
                    new StaticColumn(this.OwnerReport, cg.StaticColumns));
            }

            this.Items.Add(cg);
            return cg;
        }

        /// <summary>
        /// Same as the appending form, except the new level goes in at the given index, which
        /// Items.Insert checks.
        /// </summary>
        public ColumnGrouping InsertStaticColumn(int index, string columnHeaderHeight)
        {
            // Create a column grouping and return it.
            ColumnGrouping cg = new ColumnGrouping(this.OwnerReport, this, columnHeaderHeight);

            // For each matrix column add a static column to our StaticColumns collection in teh CG
            for (int i = 0; i < ((Matrix)this.ParentElement).MatrixColumns.Count; i++)
            {
                ((IInternalCollection<StaticColumn>)cg.StaticColumns).Add(
                    new StaticColumn(this.OwnerReport, cg.StaticColumns));
            }

            this.Items.Insert(index, cg);
            return cg;
        }

        /// <summary>
        /// A dynamic level needs no static-only check, so it is built and appended directly.
        /// </summary>
        public ColumnGrouping InsertDynamicColumn(string columnHeaderHeight, string groupingName, Expression groupExpression)
        {
            // Create a column grouping and return it.
            ColumnGrouping cg = new ColumnGrouping(this.OwnerReport, this, columnHeaderHeight, groupingName, groupExpression);

            this.Items.Add(cg);
            return cg;
        }

        public ColumnGrouping InsertDynamicColumn(int index, string columnHeaderHeight, string groupingName, Expression groupExpression)
        {
            // Create a column grouping and return it.
            ColumnGrouping cg = new ColumnGrouping(this.OwnerReport, this, columnHeaderHeight, groupingName, groupExpression);

            this.Items.Insert(index, cg);
            return cg;
        }

        /// <summary>
        /// The predicate skips null entries; the search helper's result is returned, with the
        /// matching grouping and its index passed back through the out parameters.
        /// </summary>
        public bool FindStaticColumnGrouping(out ColumnGrouping staticColumnGrouping, 
            out int staticColumnGroupingIndex)
        {
            Predicate<ColumnGrouping> checkForStatic = delegate(ColumnGrouping columnGrouping)
            {
                return (columnGrouping != null && columnGrouping.IsStaticGrouping());
            };

            return Sdk.CollectionsUtil.SearchInList<ColumnGrouping>(this, 
                checkForStatic, false, out staticColumnGrouping, out staticColumnGroupingIndex);
        }

        /// <summary>
        /// An empty collection bound to the clone report is created first, and DeepClone then fills
        /// it from this collection.
        /// </summary>
        internal override object Clone(BusinessLayer.Report.IReportLink parentLink)
        {
            ColumnGroupings cgc = new ColumnGroupings(Report.ReportForClone, (ReportLink)parentLink);
            return base.DeepClone(cgc);
        }
    }
}
