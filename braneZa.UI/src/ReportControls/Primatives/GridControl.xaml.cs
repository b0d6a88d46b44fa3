using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorriRa.UI.Adorners;

namespace TorriRa.UI.ReportControls.Primatives
{
    /// <summary>
    /// Interaction logic for GridControl.xaml
    /// </summary>
    public abstract partial class GridControl :
        Grid, 
        IControlWithSelectableChildren
    {
        protected GridControl(SelectionManager selectionMgr)
        {
            InitializeComponent();

            _GridRows    = new GridRowCollection(this);
            _GridColumns = new GridColumnCollection(this);
            this.Background = Brushes.Transparent;
            _SelectedItems = new SelectedItemCollection(this);
            // Grid-specific drop handling is done in the preview phase, so it runs before handlers
            // on the child cells.
            this.PreviewDrop += DragAndDropUtils.Instance.HandlePreviewDropFromReportCtrlForGridCtrl;
        }

        #region ISelectableControl Members
        public bool SelectionState
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                // Deselecting the grid also deselects every child. Through
                // SelectedItemCollection.ClearItems this resets the SelectionState of each child.
                if (false == value)
                    SelectedItems.Clear();
            }
        }

        public ISelectedItemCollection<DependencyObject> SelectedItems
        {
            get { return this._SelectedItems; }
        }

        private bool _isSelected;
        #endregion

        internal abstract GridRow SelectedGridRow { get; set; }
        internal abstract GridColumn SelectedGridColumn {set;}

        /// <summary>
        /// a grid control contains a collection of grid rows. each GridRow can in turn contain a collection of 
        /// child elements (via the GridCellCollection class). This data structure is used to get access to
        /// those collection-of-child-element datatypes. The current use-case for this data structure is to
        /// improve performance over the SelectedItems enumerator when using GetSelectionStateAdorner(), because
        /// it has direct access to to those collections and doesn't have to traverse the full visual tree.
        /// </summary>
        internal IObservableList<GridRow> GridRows
        {
            get { return this._GridRows; }
        }

        internal IObservableList<GridColumn> GridColumns
        {
            get { return this._GridColumns; }
        }

        // fwd-declaring "slots"
        private readonly SelectedItemCollection _SelectedItems;
        private readonly GridRowCollection _GridRows;
        private readonly GridColumnCollection _GridColumns;

        // when this is true, all children of the grid are also selected. this is
        // to optimize things so that we don't have to enumerate all the children and
        // select them all each time we have a multi-select
        public abstract bool IsAllChildrenSelected { get; }

        /// <summary>
        /// Gets the selection-state adorner for the grid control and its selected child items
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<AdornerBase> GetSelectionStateAdorner();

        /// <summary>
        /// Selects all the children of the GridControl
        /// </summary>
        public abstract void SelectAllChildren();

        /// <summary>
		///  Selects a child item and adds it to the SelectedItems collection, or replaces all the items in the selected items collection
        /// </summary>
        /// <param name="childItem"></param>
        public abstract void SelectChild(DependencyObject childItem, SelectionManager.Mode selectionMode);

        /// <summary>
        /// Clears all items from selection
        /// </summary>
        public abstract void ClearSelection();

        /// <summary>
        /// Creates an undoable command that can be used to resize the specified GridColumn by a delta specified in device independent units
        /// </summary>
        /// <param name="resizingColumn">The GridColumn to resize</param>
        /// <param name="widthDeltaInDi">The size delta that the column should be resized by</param>
        /// <param name="absorbDeltaInNextColumn">Flag indicating if the size delta should be absorbed by the next column or whether it should be distributed across all columns</param>
        /// <returns></returns>
        internal abstract TorriRa.BusinessLayer.IUndoableCommand CreateResizeColumnByDeltaCommand(GridColumn resizingColumn, double widthDeltaInDi, bool absorbDeltaInNextColumn);

        /// <summary>
        /// Creates an undoable command that can be used to resize the specified GridRow by a delta specified in device independent units
        /// </summary>
        /// <param name="resizingRow">The GridRow to resize</param>
        /// <param name="heightDeltaInDi">The size delta that the row should be resized by</param>
        /// <param name="absorbDeltaInNextrow">Flag indicating if the size delta should be absorbed by the next row or whether it should be distributed across all rows</param>
        /// <returns></returns>
        internal abstract TorriRa.BusinessLayer.IUndoableCommand CreateResizeRowByDeltaCommand(GridRow resizingRow, double heightDeltaInDi, bool absorbDeltaInNextrow);

        /// <summary>
        /// Creates an undoable command that can be used to create a border on all the selected report items in the GridControl
        /// </summary>
        /// <returns></returns>
        internal abstract TorriRa.BusinessLayer.IUndoableCommand CreateChangeBorderOnSelectedGridRegionCommand(TorriRa.BusinessLayer.Report.Border border, TorriRa.BusinessLayer.Report.BorderType borderType, string borderColor, string borderWidth);

        /// <summary>
        /// Gets the minimum row height of a GridRow.
        /// This function is intended to determine the minimum height of a GridRow so that all the contents of the 
        /// Row fit within the height of a GridRow.
        /// </summary>
        /// <returns></returns>
        internal abstract double GetMinRowHeight(GridRow uiRow);

        /// <summary>
        /// Special comparer used for sorting <see cref="UIElement"/> children by Grid.Row so that
        /// the internal grid hit-testing code does not produce AV.
        /// </summary>
        internal class GridCellElementComparer : IComparer<UIElement>
        {
            /// <summary>
            /// Orders by row, then by column. GridCellCollection.Insert uses it to keep
            /// InternalChildren sorted, so every insert must keep this order. Worked example: (row
            /// 1, column 0) sorts before (row 1, column 2) and after (row 0, column 5).
            /// </summary>
            public static readonly IComparer<UIElement> Instance = new GridCellElementComparer();

            public int Compare(UIElement x, UIElement y)
            {
                int cmp = GetRow(x) - GetRow(y);
                if (cmp != 0) return cmp;
                return GetColumn(x) - GetColumn(y);
            }
        }
        /// <summary>
        /// A live view of one row's cells. Nothing is cached: each call looks up the row index
        /// again and scans InternalChildren. Indexer lookups therefore cost O(children), and a cell
        /// is found by its start row and column only.
        /// </summary>
        internal sealed class GridCellCollection : IGridCellCollection, IList<UIElement>
        {
            private readonly GridControl _Parent;
            private readonly GridRow _ParentRow;

            public GridCellCollection(GridControl parent, GridRow parentRow)
            {
                _Parent = parent;
                _ParentRow = parentRow;
            }

            private static int NormalizeSpan(int span)
            {
                // Spans below 1 become 1. Worked example: 0 or -3 become 1, and 4 stays 4.
                if (1 >= span || span >= int.MaxValue)
                    span = Math.Max(1, span);
                return span;
            }

            // all of these insert operations need to be updated to keep the element list sorted by Grid.Row, this is because there are rendering bugs with
            // the Grid otherwise
            public void Insert(GridColumn column, UIElement item)
            {
                Insert(column, item, 1, 1);
            }
            public void Insert(GridColumn column, UIElement item, int rowSpan, int colSpan)
            {
                // If the row or column is not in this grid, IndexOf returns -1, and the item is
                // given row or column -1.
                int thisRow = _Parent.RowDefinitions.IndexOf(_ParentRow);
                int thisColumn = _Parent.ColumnDefinitions.IndexOf(column);

                rowSpan = NormalizeSpan(rowSpan);
                colSpan = NormalizeSpan(colSpan);

                SetRow(item, thisRow);
                Grid.SetRowSpan(item, rowSpan);
                SetColumn(item, thisColumn);
                SetColumnSpan(item, colSpan);

                // find the position in the Children list to insert the item
                // we can avoid extra allocations by doing the search ourselves
                int insertPos;
                // Inserts before the first child that sorts equal or greater, so a new cell goes
                // ahead of any existing cell at the same position.
                for (insertPos = 0; insertPos < _Parent.InternalChildren.Count; insertPos++)
                {
                    if (GridCellElementComparer.Instance.Compare(_Parent.InternalChildren[insertPos], item) >= 0)
                    {
                        break;
                    }
                }
                _Parent.InternalChildren.Insert(insertPos, item);
            }

            public void Insert(int index, UIElement item, int rowSpan, int colSpan)
            {
                // The index counts GridColumns, not existing cells, so the slot is column number
                // index even when earlier columns have no cell.
                Insert(_Parent.GridColumns[index], item, rowSpan, colSpan);
            }

            public void SetRowSpan(int index, int rowSpan)
            {
                rowSpan = NormalizeSpan(rowSpan);
                UIElement ui = this[index];
                Grid.SetRowSpan(ui, rowSpan);
            }

            public void SetColSpan(int index, int colSpan)
            {
                colSpan = NormalizeSpan(colSpan);
                UIElement ui = this[index];
                SetColumnSpan(ui, colSpan);
            }

            #region IList<UIElement> Members

            public int IndexOf(UIElement item)
            {
                throw new NotSupportedException();
            }

            public void Insert(int index, UIElement item)
            {
                Insert(index, item, 1, 1);
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public UIElement this[int index]
            {
                get
                {
                    int thisRow = _Parent.RowDefinitions.IndexOf(_ParentRow);
                    // The index is a column number. The result is null when that column has no
                    // cell starting in this row.
                    int col = _Parent.ColumnDefinitions.IndexOf(_Parent.GridColumns[index]);

                    foreach (UIElement ctrl in _Parent.InternalChildren)
                    {
                        if (thisRow == GetRow(ctrl) && col == GetColumn(ctrl))
                        {
                            return ctrl;
                        }
                    }

                    return null;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }
            public UIElement this[GridColumn column]
            {
                get
                {
                    int thisRow = _Parent.RowDefinitions.IndexOf(_ParentRow);
                    int col = _Parent.ColumnDefinitions.IndexOf(column);

                    foreach (UIElement ctrl in _Parent.InternalChildren)
                    {
                        if (thisRow == GetRow(ctrl) && col == GetColumn(ctrl))
                        {
                            return ctrl;
                        }
                    }

                    return null;
                }
            }
            #endregion

            #region ICollection<UIElement> Implementation
            public void Add(UIElement item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(UIElement item)
            {
                // Membership is decided by the row the cell starts in. A cell that spans into this
                // row from above does not count.
                if (!_Parent.InternalChildren.Contains(item) || GetRow(item) != _Parent.RowDefinitions.IndexOf(_ParentRow))
                    return false;

				return true;
            }

            public void CopyTo(UIElement[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public int Count
            {
                get 
                {
                    int numItems = 0;

                    // Counts the cells whose start row is this row. This can be smaller than the
                    // number of columns, while the indexer accepts any column index.
                    int thisRow = _Parent.RowDefinitions.IndexOf(_ParentRow);
                    foreach (UIElement ctrl in _Parent.InternalChildren)
                    {
                        if (thisRow == GetRow(ctrl))
                            numItems++;
                    }

                    return numItems; 
                }
            }

            public bool IsReadOnly
            {
                get { throw new NotSupportedException(); }
            }

            public bool Remove(UIElement item)
            {
                if (!Contains(item))
                    return false;

                _Parent.InternalChildren.Remove(item);
                return true;
            }
            #endregion

            #region IEnumerable<UIElement> Members

            public IEnumerator<UIElement> GetEnumerator()
            {
                return GetCellEnumerator();
            }

            private IEnumerator<UIElement> GetCellEnumerator()
            {
                // Yields the cells whose start row is this row, in column order.
                int thisRow = _Parent.RowDefinitions.IndexOf(_ParentRow);
                return _Parent.InternalChildren.Cast<UIElement>().Where(ctrl => thisRow == GetRow(ctrl)).ToList().GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetCellEnumerator();
            }

            #endregion
        }
        /// <summary>
        /// Adds and removes ColumnDefinitions and shifts each child's Grid.Column to match, so
        /// cells stay with their columns.
        /// </summary>
        private class GridColumnCollection : IObservableList<GridColumn>, ICollection<GridColumn>
        {
            private readonly GridControl _Parent;
            private static readonly TorriRa.Logging.ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(GridColumnCollection));

            public GridColumnCollection(GridControl parent)
            {
                _Parent = parent;
            }

            #region ICollection<GridColumn> Members

            public void Add(GridColumn item)
            {
                Insert(this.Count, item);
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(GridColumn item)
            {
                return _Parent.ColumnDefinitions.Contains(item);
            }

            public void CopyTo(GridColumn[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public int Count
            {
                get { return _Parent.ColumnDefinitions.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public bool Remove(GridColumn item)
            {
                int index = _Parent.ColumnDefinitions.IndexOf(item);
                if (index < 0)
                    return false;

                // Cells in the removed column are collected first and removed after the loop,
                // because removing from InternalChildren while enumerating it is not allowed.
                // Cells to the right move one column left. Spans are not changed.
                List<UIElement> itemsToRemove = new List<UIElement>(_Parent.InternalChildren.Count);
                foreach (UIElement uiChild in _Parent.InternalChildren)
                {
                    int columnIndex = GetColumn(uiChild);
                    if (columnIndex == index)
                        itemsToRemove.Add(uiChild);
                    else if(columnIndex > index)
                        SetColumn(uiChild, Math.Max(0, columnIndex - 1));
                }

                foreach (UIElement uiChild in itemsToRemove)
                {
                    _Parent.InternalChildren.Remove(uiChild);
                }

                // The definition is removed only after the children are renumbered, so no child
                // points past the end in between.
                _Parent.ColumnDefinitions.RemoveAt(index);
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item);
                return true;
            }

            #endregion

            #region IEnumerable<GridColumn> Members

            public IEnumerator<GridColumn> GetEnumerator()
            {
                return new ListIndexEnumerator<GridColumn>(this);
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new ListIndexEnumerator<GridColumn>(this);
            }

            #endregion

            #region IList<GridColumn> Members

            public int IndexOf(GridColumn item)
            {
                return _Parent.ColumnDefinitions.IndexOf(item);
            }

            public void Insert(int index, GridColumn item)
            {
                // Children at or after the insert point move right first, which opens an empty
                // column at index. Worked example: inserting at 1 moves columns 1 and 2 to 2 and
                // 3, and column 0 stays. The row-and-column order of the children is kept.
                foreach (UIElement uiChild in _Parent.InternalChildren)
                {
                    int columnIdx = GetColumn(uiChild);
                    if (columnIdx >= index)
                    {
                        SetColumn(uiChild, columnIdx + 1);
                    }
                }

                _Parent.ColumnDefinitions.Insert(index, item);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public GridColumn this[int index]
            {
                get
                {
                    return _Parent.ColumnDefinitions[index] as GridColumn;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            #endregion

            #region INotifyCollectionChanged Implementation
            /// <summary>
            /// Event definition for collection changing event that notifies
            /// when the underlying collection changes.
            /// </summary>
            public event NotifyCollectionChangedEventHandler CollectionChanged;

            #region Private methods

            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="action"></param>
            private void OnCollectionChanged(NotifyCollectionChangedAction action)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(action));
            }
            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="action"></param>
            /// <param name="item"></param>
            private void OnCollectionChanged(NotifyCollectionChangedAction action, object item)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item));
            }
            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="args"></param>
            private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
            {
                if (CollectionChanged != null)
                    CollectionChanged(this, args);
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Selection for descendants of the grid. Adding sets an item's SelectionState to true, and
        /// removing or clearing sets it back to false, with the adorners refreshed each time.
        /// </summary>
        private class SelectedItemCollection : System.Collections.ObjectModel.ObservableCollection<DependencyObject>, ISelectedItemCollection<DependencyObject>
        {
            private readonly GridControl _Parent;
            private static readonly TorriRa.Logging.ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(SelectedItemCollection));

            public SelectedItemCollection(GridControl grid)
            {
                _Parent = grid;
            }

            public void SetTo(DependencyObject item)
            {
                this.Clear();
                this.Add(item);
            }

            protected override void InsertItem(int index, DependencyObject item)
            {
                // Rows and columns are logged and still added to the list, but they are not
                // checked for ancestry and not marked selected.
                if (item is GridColumn || item is GridRow)
                {
                    Logger.Error("InsertItem() inserting GridColumn or GridRow directly is not supported...");
                }
                else
                {
                    // Only true descendants may be selected. The grid itself, or an element from
                    // outside the grid, throws before anything changes.
                    if (object.ReferenceEquals(_Parent, item) || !_Parent.IsAncestorOf(item))
                    {
                        throw new ArgumentException(Common.CommonResources.GetString("Designer.Error.InvalidSelectionOfNonDescendantObject"));
                    }

                    ISelectableControl selCtrl = item as ISelectableControl;
                    if (null != selCtrl)
                    {
                        selCtrl.SelectionState = true;
                        SelectionManager.UpdateAdorners(item as FrameworkElement);
                    }
                }

                base.InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                // Every item is deselected before the list is emptied, while the items can still
                // be enumerated.
                foreach (DependencyObject item in this)
                {
                    RemoveInternal(item);
                }

                base.ClearItems();
            }

            protected override void RemoveItem(int index)
            {
                RemoveInternal(this[index]);

                base.RemoveItem(index);
            }

            private void RemoveInternal(DependencyObject item)
            {
                // A visual that has already left the grid, for example one removed with its row,
                // is skipped so it is not touched.
                if (item is Visual && !_Parent.IsAncestorOf(item))
                    return;

                ISelectableControl selCtrl = item as ISelectableControl;
                // The grid is never deselected from here. Clearing this list runs when the grid's
                // SelectionState becomes false, and setting it again would recurse.
                if (null != selCtrl && item != _Parent)
                {
                    selCtrl.SelectionState = false;
                    SelectionManager.UpdateAdorners(item as FrameworkElement);
                }
            }

        }

        /// <summary>
        /// The row counterpart of GridColumnCollection. Children's Grid.Row values are shifted so
        /// they stay with their rows.
        /// </summary>
        private class GridRowCollection : IObservableList<GridRow>, ICollection<GridRow>
        {
            private readonly GridControl _Parent;
            private static readonly TorriRa.Logging.ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(GridRowCollection));

            public GridRowCollection(GridControl parent)
            {
                _Parent = parent;
            }

            #region ICollection<GridRow> Members

            public void Add(GridRow item)
            {
                Insert(this.Count, item);
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(GridRow item)
            {
                return _Parent.RowDefinitions.Contains(item);
            }

            public void CopyTo(GridRow[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public int Count
            {
                get { return _Parent.RowDefinitions.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public bool Remove(GridRow item)
            {
                int index = _Parent.RowDefinitions.IndexOf(item);
                if (index < 0)
                    return false;

                // Cells on the removed row are collected first and removed after the loop. Rows
                // below move up by one. Spans are not changed.
                List<UIElement> itemsToRemove = new List<UIElement>(_Parent.InternalChildren.Count);
                foreach (UIElement uiChild in _Parent.InternalChildren)
                {
                    int rowIndex = GetRow(uiChild);
                    if (rowIndex == index)
                    {
                        itemsToRemove.Add(uiChild);
                    }
                    else if (rowIndex > index)
                    {
                        SetRow(uiChild, Math.Max(0, rowIndex - 1));
                    }
                }

                foreach (UIElement uiChild in itemsToRemove)
                {
                    _Parent.InternalChildren.Remove(uiChild);
                }

                _Parent.RowDefinitions.RemoveAt(index);
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item);
                return true;
            }

            #endregion

            #region IEnumerable<GridRow> Members

            public IEnumerator<GridRow> GetEnumerator()
            {
                return new ListIndexEnumerator<GridRow>(this);
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new ListIndexEnumerator<GridRow>(this);
            }

            #endregion

            #region IList<GridRow> Members

            public int IndexOf(GridRow item)
            {
                return _Parent.RowDefinitions.IndexOf(item);
            }

            public void Insert(int index, GridRow item)
            {
                // Cells at or below index move down one row, which opens an empty row at index
                // while keeping the children's row order.
                foreach (UIElement uiChild in _Parent.InternalChildren)
                {
                    int rowIdx = GetRow(uiChild);
                    if (rowIdx >= index)
                    {
                        SetRow(uiChild, rowIdx + 1);
                    }
                }

                _Parent.RowDefinitions.Insert(index, item);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
            }

            public void RemoveAt(int index)
            {
                // Unlike GridColumnCollection, RemoveAt is supported here and does the same as
                // Remove for that row.
                this.Remove(this[index]);
            }

            public GridRow this[int index]
            {
                get
                {
                    return _Parent.RowDefinitions[index] as GridRow;
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            #endregion
            #region INotifyCollectionChanged Implementation
            /// <summary>
            /// Event definition for collection changing event that notifies
            /// when the underlying collection changes.
            /// </summary>
            public event NotifyCollectionChangedEventHandler CollectionChanged;

            #region Private methods

            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="action"></param>
            private void OnCollectionChanged(NotifyCollectionChangedAction action)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(action));
            }
            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="action"></param>
            /// <param name="item"></param>
            private void OnCollectionChanged(NotifyCollectionChangedAction action, object item)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item));
            }
            /// <summary>
            /// Called whenever an observable list is changed.
            /// Used internally to keep the ObservableList in sync.
            /// </summary>
            /// <param name="args"></param>
            private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
            {
                if (CollectionChanged != null)
                    CollectionChanged(this, args);
            }

            #endregion

            #endregion
        }
    }
}
