/*
 * Inserts a row grouping into a matrix's row-groupings collection at a target index, relying on
 * the generic insert command for placement, redo and undo. The base class reinserts an existing
 * grouping object. The dynamic subclass creates a new grouping with a derived name and group
 * expression and sets its header textbox. The static subclass creates static rows of a given size.
 * Size and Matrix are shared with subclasses through protected properties.
 */
using System;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
    public class InsertRowGroupingCommand : InsertItemCommand<RowGrouping>
    {
        private readonly RowGroupings _RowGroupings;
        /// <summary>
        /// Null when the protected constructor is used; subclasses override CreateItem, so it is
        /// not read then.
        /// </summary>
        private readonly RowGrouping _ExistingRowGrouping;
        private readonly Matrix _Matrix;
        private string _Size;

        /// <summary>
        /// Used by subclasses that build a new grouping; it stores a size and leaves the
        /// existing-grouping field null.
        /// </summary>
        protected InsertRowGroupingCommand(Matrix matrix, string size, int relativeIndex, Constants.InsertPosition pos)
            : base(relativeIndex, pos)
        {
            _RowGroupings = matrix.RowGroupings;
            _Size = size;
            _Matrix = matrix;
        }
        /// <summary>
        /// Reinserts an existing grouping; _Size stays null on this path.
        /// </summary>
        public InsertRowGroupingCommand(Matrix matrix, RowGrouping existingRowGrouping, int relativeIndex, Constants.InsertPosition pos)
            : base(relativeIndex, pos)
        {
            _RowGroupings = matrix.RowGroupings;
            _ExistingRowGrouping = existingRowGrouping;
            _Matrix = matrix;
        }
        protected override ReportLinkCollection<RowGrouping> ItemList
        {
            get { return _RowGroupings; }
        }

        protected override RowGrouping CreateItem()
        {
            // The base Execute moves this grouping to TargetIndex, or inserts it there if it is
            // not in the list.
            return _ExistingRowGrouping;
        }

        protected string Size
        {
            get { return _Size; }
            // Unlike the column counterpart, the size can be changed after construction, before
            // CreateItem reads it.
            set { _Size = value; }
        }

        protected Matrix Matrix
        {
            get { return _Matrix; }
        }
        
    }
    
    public class InsertDynamicRowGroupingCommand : InsertRowGroupingCommand
    {
        private readonly string _GroupingName;
        private readonly TorriRa.RDL.Expression _GroupExpr;
        /// <summary>
        /// Holds the same matrix as the base Matrix property.
        /// </summary>
        private Matrix _Matrix;

        /// <summary>
        /// The matrix name is the base grouping name.
        /// </summary>
        public InsertDynamicRowGroupingCommand(Matrix matrix, TorriRa.RDL.Expression groupExpression, string size, int relativeIndex, Constants.InsertPosition pos)
            : this(matrix, matrix.Name, groupExpression, size, relativeIndex, pos)
        {
        }

        public InsertDynamicRowGroupingCommand(Matrix matrix, string groupingName, TorriRa.RDL.Expression groupExpression, string size, int relativeIndex, Constants.InsertPosition pos)
            : base(matrix, size, relativeIndex, pos)
        {
            // Computed once from the report's DefaultGroupingName with the base name and the row
            // grouping type, so redo keeps the same name.
            _GroupingName = matrix.OwnerReport.DefaultGroupingName(
                IdentifiableKeyType.Name,
                GroupingElementType.RowGrouping, 
                groupingName);
            _GroupExpr = groupExpression;
            _Matrix = matrix;
        }

        protected override RowGrouping CreateItem()
        {
            // Inserted at TargetIndex here, so the base Execute normally finds it already in
            // place.
            RowGrouping theRowGrouping = _Matrix.RowGroupings.InsertDynamicRows(TargetIndex, Size, _GroupingName, _GroupExpr);
            // The cast expects a Textbox; the header then shows the group expression's text as a
            // string-typed expression.
            Textbox groupingTextbox = (Textbox)theRowGrouping.DynamicRows.ReportItem;
            groupingTextbox.Value.SetSourceAndValidate(ExpressionFactory.CreateExpression(_GroupExpr.ToString(), TorriRa.BusinessLayer.Report.ExpressionType.String).Source);
            return theRowGrouping;
        }
    }

    public class InsertStaticRowGroupingCommand : InsertRowGroupingCommand
    {
        /// <summary>
        /// The width argument is stored as the base Size.
        /// </summary>
        public InsertStaticRowGroupingCommand(Matrix matrix, string width, int relativeIndex, Constants.InsertPosition position)
            : base(matrix,width, relativeIndex, position)
        { 
        }

        protected override RowGrouping CreateItem()
        {
            // No index is passed; the base Execute moves the new rows to TargetIndex afterward.
            return Matrix.RowGroupings.InsertStaticRows(Size);
        }
    }
}
