/*
 * Field-pair list for one table join. It exposes the base class's _mainListView through
 * ITableJoinFieldPairsControl so callers can set the pairs, read or change the selection, and
 * reach the control as a FrameworkElement. Pressing Delete with a pair selected raises
 * DeleteFieldPair; the control does not remove the pair itself and leaves that to the event's
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.UI.Controls.Internals;



namespace TorriRa.UI.Controls
{
    #region TableJoinFieldPairsControl class
    /// <summary>
    /// User control to configure fields in a table JOIN like
    /// id = scheduleId and dayCode = id
    /// </summary>
    internal class TableJoinFieldPairsControl : TableJoinFieldPairsControlBase, ITableJoinFieldPairsControl
    {
        public event EventHandler<ItemEventArgs<TableRelationUIWrapper.FieldPair>> DeleteFieldPair;


        public TableJoinFieldPairsControl()
        {
            // The base constructor runs first and must already have created _mainListView for this
            // subscription to work.
            _mainListView.KeyDown += mainListView_KeyDown;
        }

        #region ITableJoinFieldPairsControl members
        public IEnumerable FieldPairItemsSource
        {
            get { return _mainListView.ItemsSource; }
            set { _mainListView.ItemsSource = value; }
        }

        public TableRelationUIWrapper.FieldPair SelectedFieldPair
        {
            get { return (TableRelationUIWrapper.FieldPair)_mainListView.SelectedItem; }
            set { _mainListView.SelectedItem = value; }
        }

        public int SelectedFieldPairIndex
        {
            get { return _mainListView.SelectedIndex; }
            set { _mainListView.SelectedIndex = value; }
        }

        public bool HasSelectedFieldPair
        {
            get { return (null != _mainListView.SelectedItem); }
        }

        /// <summary>
        /// Lets callers that hold only the interface place this control in a WPF layout.
        /// </summary>
        public FrameworkElement AsFrameworkElement
        {
            get { return this; }
        }
        #endregion


        #region Private methods
        private void FireDeleteFieldPairEvent(TableRelationUIWrapper.FieldPair fieldPairToDelete)
        {
            // With no subscribers the Delete key has no effect.
            if (DeleteFieldPair != null)
                DeleteFieldPair(this, new ItemEventArgs<TableRelationUIWrapper.FieldPair>(fieldPairToDelete));
        }
        #endregion


        #region UI event handlers
        void mainListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete with no selection does nothing; other keys are ignored.
            if (e.Key == Key.Delete && HasSelectedFieldPair)
                FireDeleteFieldPairEvent(SelectedFieldPair);
        }
        #endregion
    }
    #endregion
}
