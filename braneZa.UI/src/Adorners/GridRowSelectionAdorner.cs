/*
 * Places one selection button to the left of each GridRow of a grid control and keeps the buttons
 * in step with the grid's row collection. The constructor makes a button for every row definition
 * that is a GridRow and subscribes to GridRows changes. Adds and removes update the shared button
 * map and visual children, then request a new arrange. ArrangeOverride walks the row definitions
 * top to bottom, adding up heights to place each button. A click selects the button's row; a right
 * press also selects it and opens the context menu, if one is set.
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
    internal abstract class GridRowSelectionAdorner : GridSelectionAdorner<GridRow>
    {
        #region Fields
        #endregion

        #region Constructors
        public GridRowSelectionAdorner(GridControl gridControl) : base(gridControl)
        {
            this.Cursor = Cursors.ScrollE;

            // Row definitions that are not GridRow get no button but still take up height in
            // ArrangeOverride.
            for (int i = 0; i < gridControl.RowDefinitions.Count; ++i)
            {
                GridRow row = gridControl.RowDefinitions[i] as GridRow;
                if (null != row)
                {
                    _SelectorMap.Add(row, CreateSelectionButton(row));
                }
            }

            // Rows added or removed after construction reach the map only through this handler.
            gridControl.GridRows.CollectionChanged += HandleGridControlCollectionChanged;
        }
        #endregion

        #region Properties
        #endregion

        #region Events
        #endregion

        #region Methods
        protected override void SelectionButtonClicked(GridRow item)
        {
            AdornedGridCtrl.SelectedGridRow = item;
        }

        protected override void SelectionButtonPreviewMouseRightButtonDown(GridRow item,MouseButtonEventArgs e)
        {
            AdornedGridCtrl.SelectedGridRow = item;
            // The row is selected before the menu opens, so the menu opens with that row already
            // selected.
            if (null != ContextMenu)
                ContextMenu.IsOpen = true;
            // Marking the preview event handled stops the right press from routing any further.
            e.Handled = true;
        }

        /// <summary>
        /// Only Add and Remove change the map; any other action only triggers a new arrange. Adding
        /// a row already in the map throws, as the dictionary refuses duplicate keys, and removing
        /// one that has no button throws on lookup.
        /// </summary>
        protected void HandleGridControlCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var r in e.NewItems)
                    {
                        GridRow row = r as GridRow;
                        if (null != row)
                        {
                            _SelectorMap.Add(row, CreateSelectionButton(row));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var r in e.OldItems)
                    {
                        GridRow row = r as GridRow;
                        if (null != row)
                        {
                            // The button leaves the visual children as well as the map, or it
                            // would stay drawn with no row behind it.
                            _VisualChildren.Remove(_SelectorMap[row]);
                            _SelectorMap.Remove(row);
                        }
                    }
                    break;
            }
            this.InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            GridControl gridControl = AdornedGridCtrl;
            double yTop = 0;

            for (int i = 0; i < gridControl.RowDefinitions.Count; ++i)
            {
                // Every definition advances yTop, including ones without a button, so each button
                // stays beside its own row.
                double height = gridControl.RowDefinitions[i].Height.Value;
                GridRow row = gridControl.RowDefinitions[i] as GridRow;
                if (null != row)
                {
                    Button button = _SelectorMap[row];
                    // The button spans the full row height and sits wholly left of the grid, moved
                    // a further half of the splitter hit-test thickness so it stays clear of the
                    // splitter. For example, rows 20 and 30 high put the second button at y = 20,
                    // 30 high.
                    button.Arrange(new Rect(-button.Width - Constants.GridControlSplitterMinimumHitTestableThicknessInDi / 2, yTop, button.Width, height));
                }
                yTop += height;
            }
            return finalSize;
        }
        #endregion
    }
}
