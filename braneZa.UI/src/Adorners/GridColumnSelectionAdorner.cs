/*
 * Places one selection button above each GridColumn of a grid control and keeps the buttons in
 * step with the grid's column collection. The constructor makes a button for every column
 * definition that is a GridColumn and subscribes to GridColumns changes. Adds and removes update
 * the shared button map and visual children, then request a new arrange. ArrangeOverride walks the
 * column definitions left to right, adding up widths to place each button. A click selects the
 * button's column; a right press also selects it and opens the context menu, if one is set.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Appearance;
#endregion

namespace TorriRa.UI.Adorners
{
    // NOTE: this class is deliberately visible only within this assembly.
    // Refer to comments in GridSelectionAdorner for the reason.
    internal abstract class GridColumnSelectionAdorner : GridSelectionAdorner<GridColumn>
    {
        #region Fields
        #endregion

        #region Constructors
        public GridColumnSelectionAdorner(GridControl gridControl) : base(gridControl)
        {
            this.Cursor = Cursors.ScrollS;

            // Column definitions that are not GridColumn get no button but still take up width in
            // ArrangeOverride.
            for (int i = 0; i < gridControl.ColumnDefinitions.Count; ++i)
            {
                GridColumn col = gridControl.ColumnDefinitions[i] as GridColumn;
                if (null != col)
                {
                    _SelectorMap.Add(col, CreateSelectionButton(col));
                }
            }

            // Columns added or removed after construction reach the map only through this handler.
            gridControl.GridColumns.CollectionChanged += HandleGridControlCollectionChanged;
        }
        #endregion

        #region Properties
        #endregion

        #region Events
        #endregion

        #region Methods
        protected override void SelectionButtonClicked(GridColumn item)
        {
            AdornedGridCtrl.SelectedGridColumn = item;
        }

        protected override void SelectionButtonPreviewMouseRightButtonDown(GridColumn item, MouseButtonEventArgs e)
        {
            AdornedGridCtrl.SelectedGridColumn = item;
            // The column is selected before the menu opens, so the menu opens with that column
            // already selected.
            if (null != ContextMenu)
                ContextMenu.IsOpen = true;
            // Marking the preview event handled stops the right press from routing any further.
            e.Handled = true;
        }

        /// <summary>
        /// Only Add and Remove change the map; any other action only triggers a new arrange. Adding
        /// a column already in the map throws, as the dictionary refuses duplicate keys, and
        /// removing one that has no button throws on lookup.
        /// </summary>
        protected void HandleGridControlCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var r in e.NewItems)
                    {
                        GridColumn column = r as GridColumn;
                        if (null != column)
                        {
                            _SelectorMap.Add(column, CreateSelectionButton(column));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var r in e.OldItems)
                    {
                        GridColumn column = r as GridColumn;
                        if (null != column)
                        {
                            // The button leaves the visual children as well as the map, or it
                            // would stay drawn with no column behind it.
                            _VisualChildren.Remove(_SelectorMap[column]);
                            _SelectorMap.Remove(column);
                        }
                    }
                    break;
            }
            this.InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            GridControl gridControl = AdornedGridCtrl;
            double xLeft = 0;

            for (int i = 0; i < gridControl.ColumnDefinitions.Count; ++i)
            {
                // Every definition advances xLeft, including ones without a button, so each button
                // stays over its own column.
                double width = gridControl.ColumnDefinitions[i].Width.Value;
                GridColumn col = gridControl.ColumnDefinitions[i] as GridColumn;
                if (null != col)
                {
                    Button button = _SelectorMap[col];
                    // The button spans the full column width and sits wholly above the grid,
                    // raised by a further half of the splitter hit-test thickness so it stays
                    // clear of the splitter. For example, columns 50 and 80 wide put the second
                    // button at x = 50, 80 wide.
                    button.Arrange(new Rect(xLeft, -button.Height - Constants.GridControlSplitterMinimumHitTestableThicknessInDi / 2, width, button.Height));

                }
                xLeft += width;
            }
            return finalSize;
        }
        #endregion
    }
}
