/*
 * An ordered list of a matrix's row groupings, each holding either dynamic rows or static rows. It
 * sums and scales the groupings' widths. RowGrouping's Width setter calls OnChildSizeChanged, so a
 * change to any child's width is raised here as a Reset collection change. The insert methods
 * build a RowGrouping with this list as its link, then place it at an index or at the end.
 */
using System;
using System.Collections.Specialized;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;

using TorriRa.Sdk;

namespace TorriRa.RDL
{
    public sealed class RowGroupings : ReportLinkCollection<RowGrouping>
    {
        internal RowGroupings(Report r, ReportLink p)
            : base(r, p)
        {
        }

        internal RowGroupings(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        protected override RowGrouping CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new RowGrouping(r, p, xNode);
        }

        internal RDLSize Width
        {
            get
            {
                // The total is the sum of each grouping's Width.Size; for widths of 1.5 and 2 the
                // result has Size 3.5. Reading a grouping's Width gives it a default size if it
                // had none.
                RDLSize w = new RDLSize();
                foreach (RowGrouping group in this)
                    w.Size = w.Size + group.Width.Size;
                return w;
            }

        }

        internal void OnChildSizeChanged()
        {
            // Reset tells listeners to re-read the whole collection, since no single item was
            // added or removed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }   // end of OnChildSizeChanged

        internal void ScaleWidth(double scale)
        {
            // Each grouping multiplies its own width, so a scale of 0.5 halves the total Width.
            foreach (RowGrouping group in this)
                group.ScaleWidth(scale);
        }

        public RowGrouping InsertDynamicRows(int index, string rowHeaderWidth, string groupingName, Expression groupExpression)
        {
            RowGrouping newDataRowGroupingList = new RowGrouping(OwnerReport, this, rowHeaderWidth, groupingName, groupExpression);
            Items.Insert(index, newDataRowGroupingList);
            return newDataRowGroupingList;
        }

        public RowGrouping InsertDynamicRows(string rowHeaderWidth, string groupingName, Expression groupExpression)
        {
            RowGrouping newDataRowGroupingList = new RowGrouping(OwnerReport, this, rowHeaderWidth, groupingName, groupExpression);
            Items.Add(newDataRowGroupingList);
            return newDataRowGroupingList;
        }

        public RowGrouping InsertStaticRows(int index, string rowHeaderWidth)
        {
            RowGrouping newStaticRowList = new RowGrouping(OwnerReport, this, rowHeaderWidth);
            // One StaticRow is added for each row in the parent Matrix's MatrixRows, so a matrix
            // with 3 rows gets a grouping with 3 static rows; ParentElement must be a Matrix.
            // RowGrouping's static constructor reports an error when another grouping in this list
            // already holds static rows.
            for (int rowCount = 0; rowCount < ((Matrix)ParentElement).MatrixRows.Count; rowCount++)
                ((IInternalCollection<StaticRow>)newStaticRowList.StaticRows).Add(new StaticRow(OwnerReport, newStaticRowList.StaticRows));
            Items.Insert(index, newStaticRowList);
            return newStaticRowList;
        }

        public RowGrouping InsertStaticRows(string rowHeaderWidth)
        {
            RowGrouping newStaticRowList = new RowGrouping(OwnerReport, this, rowHeaderWidth);
            for (int rowCount = 0; rowCount < ((Matrix)ParentElement).MatrixRows.Count; rowCount++)
                ((IInternalCollection<StaticRow>)newStaticRowList.StaticRows).Add(new StaticRow(OwnerReport, newStaticRowList.StaticRows));
            Items.Add(newStaticRowList);
            return newStaticRowList;
        }

        public bool FindStaticRowGrouping(out RowGrouping staticRowGrouping, out Int32 staticRowGroupingIndex)
        {
            Predicate<RowGrouping> staticRowGroupingSearch = delegate(RowGrouping rowGrouping)
            {
                return rowGrouping != null && rowGrouping.IsStaticGrouping();
            };

            // Returns the result of CollectionsUtil.SearchInList, which also sets the out values,
            // for a non-null grouping that IsStaticGrouping reports as static.
            return TorriRa.Sdk.CollectionsUtil.SearchInList<RowGrouping>(this, staticRowGroupingSearch, false, out staticRowGrouping, out staticRowGroupingIndex);
        }

        internal override object Clone(IReportLink parentLink)
        {
            // parentLink must be a ReportLink for this cast; DeepClone then copies this list's
            // items into the new list.
            RowGroupings target = new RowGroupings(Report.ReportForClone, (ReportLink)parentLink);
            return DeepClone(target);
        }
    }
}
