/*
 * Context menu for a cell in the table details list, offering a Sorting submenu with unspecified,
 * ascending and descending entries. Each click handler finds the clicked cell by going from the
 * entry to its submenu, to this context menu, and to the ListViewItem the menu was opened on. From
 * there it goes four ParentElement levels up to the Details element. The new sorting is applied as
 * a SortingChangeCommand through the command manager, and then the list's collection view is
 * refreshed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using CheckBox = System.Windows.Controls.CheckBox;
using Button = System.Windows.Controls.Button;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
    internal class TableDetailContextMenu : ContextMenu
    {
        /// <summary>
        /// List whose collection view is refreshed after a sort change so its rows are rebuilt.
        /// </summary>
        private ListView _listview;
        /// <summary>
        /// Runs the sort commands, so sort changes go through the command manager instead of
        /// editing Details directly.
        /// </summary>
        private ICommandManager _cmdMgr;

        /// <summary>
        /// Constructor
        /// </summary>
        public TableDetailContextMenu(ListView listview, ICommandManager cmdMgr)
            :base()
        {
            _listview = listview;
            _cmdMgr = cmdMgr;
            MenuItem sortingMenu = new MenuItem();
            sortingMenu.Header = TorriRa.Common.CommonResources.GetString("Designer.Sorting");
            this.Items.Add(sortingMenu);

            MenuItem unspecifiedItem = new MenuItem();
            unspecifiedItem.Header = TorriRa.Common.CommonResources.GetString("Designer.Sorting.Unspecified");
            unspecifiedItem.IsCheckable = true;
            unspecifiedItem.Click += new RoutedEventHandler(NoSorting);
            sortingMenu.Items.Add(unspecifiedItem);

            //ascending
            MenuItem ascendingItem = new MenuItem();
            ascendingItem.Header = TorriRa.Common.CommonResources.GetString("Designer.Sorting.Ascending");
            ascendingItem.IsCheckable = true;
            ascendingItem.Click += new RoutedEventHandler(SortAscending);
            sortingMenu.Items.Add(ascendingItem);

            //descending
            MenuItem descendingItem = new MenuItem();
            descendingItem.Header = TorriRa.Common.CommonResources.GetString("Designer.Sorting.Descending");
            descendingItem.IsCheckable = true;
            descendingItem.Click += new RoutedEventHandler(SortDescending);
            sortingMenu.Items.Add(descendingItem);
        }

        private void SortAscending(object sender, RoutedEventArgs e)
        {
            SetSort(sender, DirectionSortBy.Ascending);
        }

        private void SortDescending(object sender, RoutedEventArgs e)
        {
            SetSort(sender, DirectionSortBy.Descending);
        }

        private void NoSorting(object sender, RoutedEventArgs e)
        {
            // The sender sits in the Sorting submenu, so its Parent is the submenu and the
            // submenu's Parent is this context menu; any other nesting makes the handler do
            // nothing.
            MenuItem menuItem = ((sender as MenuItem).Parent as MenuItem);
            if (menuItem != null)
            {
                ContextMenu contextMenu = menuItem.Parent as ContextMenu;
                if (contextMenu != null)
                {
                    // PlacementTarget is the element the menu was opened on; only a ListViewItem
                    // holding a TableCell is handled.
                    ListViewItem clickedItem = contextMenu.PlacementTarget as ListViewItem;
                    if (clickedItem != null)
                    {
                        TableCell tableCell = clickedItem.Content as TableCell;
                        if (tableCell != null)
                        {
                            Details detailsElement = tableCell.ParentElement.ParentElement.ParentElement.ParentElement as Details;
                            if (detailsElement != null)
                            {
                                // Passes an empty expression and no direction instead of the
                                // clicked cell's field; a null command from CreateCommand is
                                // skipped.
                                var command = TorriRa.Sdk.Commands.SortingChangeCommand.CreateCommand(detailsElement, String.Empty, null);
                                if (command != null)
                                    _cmdMgr.DoCommand(command);

                                // Nothing is refreshed when ItemsSource is not an ICollectionView.
                                var itemsView = (_listview.ItemsSource as System.ComponentModel.ICollectionView);
                                if (itemsView != null)
                                    itemsView.Refresh();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the ascending and descending entries; it walks the same menu-to-cell path as
        /// NoSorting and differs only in passing the cell's field and a direction.
        /// </summary>
        private void SetSort(object sender, DirectionSortBy direction)
        {
            MenuItem menuItem = ((sender as MenuItem).Parent as MenuItem);
            if (menuItem != null)
            {
                ContextMenu contextMenu = menuItem.Parent as ContextMenu;
                if (contextMenu != null)
                {
                    ListViewItem clickedItem = contextMenu.PlacementTarget as ListViewItem;
                    if (clickedItem != null)
                    {
                        TableCell tableCell = clickedItem.Content as TableCell;
                        if (tableCell != null)
                        {
                            Details detailsElement = tableCell.ParentElement.ParentElement.ParentElement.ParentElement as Details;
                            if (detailsElement != null)
                            {
                                // The cell's ReportItem is cast to Textbox and its value source
                                // becomes the sort expression, the same source
                                // TableCellToImageConverter compares with the first SortBy to pick
                                // the icon.
                                var command =
                                    TorriRa.Sdk.Commands.SortingChangeCommand.CreateCommand
                                    (detailsElement, ((Textbox)tableCell.ReportItem).Value.Source, direction);
                                if (command != null)
                                    _cmdMgr.DoCommand(command);

                                var itemsView = (_listview.ItemsSource as System.ComponentModel.ICollectionView);
                                if (itemsView != null)
                                    itemsView.Refresh();
                            }
                        }
                    }
                }
            }
        }
    }
}
