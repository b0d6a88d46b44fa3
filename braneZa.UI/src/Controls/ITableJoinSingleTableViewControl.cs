/*
 * Internal contract for a view of one table's relations: it lists TableRelationUIWrapper items,
 * exposes the selection as an item and an index, and raises events when the selection changes,
 * when removal is requested, or when all field pairs of a relation are wanted.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TorriRa.UI.Controls.Internals;

namespace TorriRa.UI.Controls
{
    internal interface ITableJoinSingleTableViewControl
    {
        event SelectionChangedEventHandler SelectedRelationChanged;
        event EventHandler DeleteSelectedRelation;
        /// <summary>
        /// Carries the relation in ItemEventArgs, unlike DeleteSelectedRelation, which passes
        /// nothing and leaves the handler to read SelectedTableRelation.
        /// </summary>
        event EventHandler<ItemEventArgs<TableRelationUIWrapper>> ShowAllFieldPairs;

        FrameworkElement ViewAsFrameworkElement { get; }

        bool IsRemoveJoinEnabled { get; set; }

        string HelpText { get; set; }

        IEnumerable TableRelationsItemsSource { get; set; }

        bool HasSelectedTableRelation { get; }

        TableRelationUIWrapper SelectedTableRelation { get; set; }

        int SelectedTableRelationIndex { get; set; }
    }
}
