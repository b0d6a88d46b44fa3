/*
 * Internal contract for a view that lists field pairs: callers bind the items, track the selection
 * by object or by index, and handle requests to delete a pair.
 */
using System;
using System.Collections;
using System.Windows;
using TorriRa.UI.Controls.Internals;

namespace TorriRa.UI.Controls
{
    internal interface ITableJoinFieldPairsControl
    {
        event EventHandler<ItemEventArgs<TableRelationUIWrapper.FieldPair>> DeleteFieldPair;

        IEnumerable FieldPairItemsSource { get; set; }

        TableRelationUIWrapper.FieldPair SelectedFieldPair { get; set; }

        int SelectedFieldPairIndex { get; set; }

        bool HasSelectedFieldPair { get; }

        /// <summary>
        /// Returns the view as a WPF element, so it can be placed in a layout without knowing the
        /// concrete control type.
        /// </summary>
        FrameworkElement AsFrameworkElement { get; }
    }
}
