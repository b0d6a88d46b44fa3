/*
 * Inserts a column grouping into a matrix's column-groupings collection at a target index, using
 * the generic insert command for placement, redo and undo. The base class reinserts an existing
 * grouping object. The dynamic subclass creates a new grouping from a name and group expression
 * and fills its header textbox. The static subclass creates a static column of a given size.
 * Subclasses reach the stored size and matrix through protected properties.
 */
using System;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
    public class InsertColumnGroupingCommand : InsertItemCommand<ColumnGrouping>
    {
        private readonly ColumnGroupings _ColumnGroupings;
        /// <summary>
        /// Stays null when the protected constructor is used; those subclasses override CreateItem,
        /// so it is never read for them.
        /// </summary>
        private readonly ColumnGrouping _ExistingItem;
        private readonly string _Size;
        private readonly Matrix _Matrix;

        /// <summary>
        /// Used by subclasses that create a new grouping; it stores a size and leaves _ExistingItem
        /// null.
        /// </summary>
        protected InsertColumnGroupingCommand(Matrix matrix, string size, int relativeIndex, Constants.InsertPosition position)
            : base(relativeIndex, position)
        {
            _Matrix = matrix;
            _ColumnGroupings = matrix.ColumnGroupings;
            _Size = size;
        }

        /// <summary>
        /// Reinserts an existing grouping; _Size stays null on this path.
        /// </summary>
        public InsertColumnGroupingCommand(Matrix matrix, ColumnGrouping existingColumnGrouping, int relativeIndex, Constants.InsertPosition position)
            : base(relativeIndex, position)
        {
            _Matrix = matrix;
            _ColumnGroupings = matrix.ColumnGroupings;
            _ExistingItem = existingColumnGrouping;
        }

        protected override ReportLinkCollection<ColumnGrouping> ItemList
        {
            get { return _ColumnGroupings; }
        }

        protected override ColumnGrouping CreateItem()
        {
            // The base Execute then finds where this grouping currently sits and moves it, or
            // inserts it, at TargetIndex.
            return _ExistingItem;
        }

        protected string Size
        {
            get { return _Size; }
        }

        protected Matrix Matrix
        {
            get { return _Matrix; }
        }
    }

    public class InsertDynamicColumnGroupingCommand : InsertColumnGroupingCommand
    {
        private readonly string _GroupingName;
        private readonly TorriRa.RDL.Expression _GroupExpression;

        /// <summary>
        /// The matrix name is used as the base grouping name.
        /// </summary>
        public InsertDynamicColumnGroupingCommand(Matrix matrix, TorriRa.RDL.Expression groupExpression, string size, int relativeIndex, Constants.InsertPosition position)
            : this(matrix, matrix.Name, groupExpression, size, relativeIndex, position)
        {
        }

        public InsertDynamicColumnGroupingCommand(Matrix matrix, string groupingName, TorriRa.RDL.Expression groupExpression, string size, int relativeIndex, Constants.InsertPosition position)
            : base(matrix, size, relativeIndex, position)
        {
            // The name comes from the report's DefaultGroupingName, given the base name, the
            // column grouping type and the Name key type; it is computed once here, so every run
            // reuses the same name.
            _GroupingName =  matrix.OwnerReport.DefaultGroupingName(
                IdentifiableKeyType.Name,
                GroupingElementType.ColumnGrouping, 
                groupingName);
                
            _GroupExpression = groupExpression;
        }

        protected override ColumnGrouping CreateItem()
        {
            // The index is passed here, so the new grouping normally already sits at TargetIndex
            // and the base Execute's IndexOf check leaves it in place.
            ColumnGrouping theColumnGrouping = Matrix.ColumnGroupings.InsertDynamicColumn(TargetIndex, Size, _GroupingName, _GroupExpression);
            // The cast expects the dynamic column's report item to be a Textbox; any other type
            // throws InvalidCastException.
            Textbox groupingTextbox = (Textbox)theColumnGrouping.DynamicColumns.ReportItem;
            // The grouping textbox shows the group expression's text as a string-typed expression.
            groupingTextbox.Value.SetSourceAndValidate(ExpressionFactory.CreateExpression(_GroupExpression.ToString(), BusinessLayer.Report.ExpressionType.String).Source);
            return theColumnGrouping;
        }
    }

    public class InsertStaticColumnGroupingCommand : InsertColumnGroupingCommand
    {
        /// <summary>
        /// The height argument is stored as the base Size.
        /// </summary>
        public InsertStaticColumnGroupingCommand(Matrix matrix, string height, int relativeIndex, Constants.InsertPosition position)
            : base(matrix, height, relativeIndex, position)
        { 
        }

        protected override ColumnGrouping CreateItem()
        {
            // No index is given here; the base Execute moves the new grouping to TargetIndex if it
            // landed elsewhere.
            return Matrix.ColumnGroupings.InsertStaticColumn(Size);
        }
    }
}
