/*
 * Shows the join relations of one SQL table in a view and turns edits there into relation events.
 * The table's FromRelations and ToRelations are each wrapped and listed, followed by one empty
 * wrapper that acts as the insertion row. Wrapper property changes update the help text, append a
 * new empty row once the trailing one is complete, and raise TableRelationChanged as Add or
 * Change. Removals from the list raise Delete. InvalidateRelationsUI only sets a flag; the list is
 * rebuilt on the next RefreshRelationsUIFromSqlBuilder call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using TorriRa.UI.Controls.Internals;
using TorriRa.UI.Templates;

using TorriRa.Common;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.UI.Controls
{
	internal class TableJoinSingleTableViewPresenter : IControlPresenter, IDisposable
	{
		public event EventHandler<TableRelationUIWrapperEventArgs> TableRelationChanged;

		/// <summary>
		/// Set once in the constructor; the View getter still tolerates null.
		/// </summary>
		private ITableJoinSingleTableViewControl _view;

        private TorriRa.BusinessLayer.DataAccess.Sql.Table _ownerSqlTable;

		private TableRelationUIWrappers _sqlRelationsForOwnerTable;
		/// <summary>
		/// The trailing empty wrapper that the user fills in to add a relation; it is replaced each
		/// time a new empty row is created.
		/// </summary>
		private TableRelationUIWrapper _lastWrapper;

		private UIEngine _ownerUIEngine;

		/// <summary>
		/// Set by InvalidateRelationsUI and cleared after RefreshRelationsUIFromSqlBuilder rebuilds
		/// the list, so repeated refreshes without an invalidation do nothing.
		/// </summary>
		private bool _isInvalidated;
		private bool _isDisposed;

		#region Constructors

        /// <summary>
        /// Uses a new TableJoinSingleTableView as the view.
        /// </summary>
        public TableJoinSingleTableViewPresenter(TorriRa.BusinessLayer.DataAccess.Sql.Table sqlTable, UIEngine ownerUIEngine)
            : this(new TableJoinSingleTableView(), sqlTable, ownerUIEngine)
		{
		}

        public TableJoinSingleTableViewPresenter(ITableJoinSingleTableViewControl view, TorriRa.BusinessLayer.DataAccess.Sql.Table sqlTable, UIEngine ownerUIEngine)
		{
			_ownerUIEngine = ownerUIEngine;

            _ownerSqlTable = sqlTable;

			_view = view;

			_sqlRelationsForOwnerTable = new TableRelationUIWrappers();
			// Subscribed before the first fill, so later removals from the list are reported as
			// Delete events.
			_sqlRelationsForOwnerTable.CollectionChanged += new NotifyCollectionChangedEventHandler(sqlRelationsForOwnerTable_CollectionChanged);
			
			// Fills the list before it becomes the view's items source, so the view binds to an
			// already populated collection.
			RetrieveAllRelationsForSqlTable(this.OwnerSqlTable, _sqlRelationsForOwnerTable);

			_view.TableRelationsItemsSource = _sqlRelationsForOwnerTable;

			ShowDefaultHelpText();

			_view.DeleteSelectedRelation += new EventHandler(view_DeleteSelectedRelation);
			_view.SelectedRelationChanged += new SelectionChangedEventHandler(view_SelectedRelationChanged);
			_view.ShowAllFieldPairs += new EventHandler<ItemEventArgs<TableRelationUIWrapper>>(view_ShowAllFieldPairs);

			_isInvalidated = false;
		}

		#endregion

		#region IControlPresenter Members

		public System.Windows.FrameworkElement View
		{
			get 
			{ 
				if (_view == null)
				{
					return null;
				}

				return _view.ViewAsFrameworkElement;
			}
		}

		#endregion

		public Table OwnerSqlTable
		{
            get { return _ownerSqlTable; }
		}

        private SqlBuilder OwnerSqlBuilder
		{
            get { return _ownerSqlTable.Tables.SqlBuilder; }
		}

		public void InvalidateRelationsUI()
		{
			_isInvalidated = true;
		}

		public void RefreshRelationsUIFromSqlBuilder()
		{
			if (_isInvalidated)
			{
				RetrieveAllRelationsForSqlTable(this.OwnerSqlTable, _sqlRelationsForOwnerTable);

				_isInvalidated = false;
			}
		}

		/// <summary>
		/// Commits every wrapper in list order, including the trailing empty row. With
		/// skipIncompleteRelations false, the first failure is shown in an error message box and
		/// false is returned, and wrappers already committed stay committed. With true, every
		/// failure is ignored and the loop goes on. Returns true if the list is null.
		/// </summary>
		public bool CommitAllRelations(bool skipIncompleteRelations)
		{
			if (_sqlRelationsForOwnerTable != null)
			{
				foreach (TableRelationUIWrapper current in _sqlRelationsForOwnerTable)
				{
					try
					{
						current.CommitRelation();
					}
					catch (Exception ex)
					{
						if (!skipIncompleteRelations)
						{
							MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);

							return false;
						}
					}
				}
			}

			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Rebuilds the collection in place, so the view's items source stays the same object:
		/// outgoing relations first, then incoming ones, then one empty wrapper. For a table with 2
		/// FromRelations and 1 ToRelation the list holds 4 items, the last being empty.
		/// </summary>
		private void RetrieveAllRelationsForSqlTable(TorriRa.BusinessLayer.DataAccess.Sql.Table ownerTable,
																						TableRelationUIWrappers destinationCollection)
		{
            destinationCollection.Clear();

			TableRelationUIWrapper newWrapper;

            foreach (TableRelation sqlRelation in ownerTable.FromRelations)
			{
				newWrapper = new TableRelationUIWrapper(destinationCollection, sqlRelation, ownerTable);
				newWrapper.PropertyChanged += new PropertyChangedEventHandler(wrapper_PropertyChanged);

				destinationCollection.Add(newWrapper);
			}

            foreach (TableRelation sqlRelation in ownerTable.ToRelations)
			{
				newWrapper = new TableRelationUIWrapper(destinationCollection, sqlRelation, ownerTable);
				newWrapper.PropertyChanged += new PropertyChangedEventHandler(wrapper_PropertyChanged);

				destinationCollection.Add(newWrapper);
			}

            destinationCollection.Add(CreateLastEmptyWrapperForInsertion(ownerTable, destinationCollection));
		}

        /// <summary>
        /// Also stores the new wrapper in _lastWrapper, so the property handler and the delete
        /// handler can recognise the insertion row.
        /// </summary>
        private TableRelationUIWrapper CreateLastEmptyWrapperForInsertion(TorriRa.BusinessLayer.DataAccess.Sql.Table ownerTable, TableRelationUIWrappers parenthandlingCollection)
		{
            _lastWrapper = new TableRelationUIWrapper(parenthandlingCollection, ownerTable);
			_lastWrapper.PropertyChanged +=new PropertyChangedEventHandler(wrapper_PropertyChanged);

			return _lastWrapper;
		}

		/// <summary>
		/// Handles changes from every wrapper in the list, the trailing empty one included.
		/// </summary>
		private void wrapper_PropertyChanged(object s, PropertyChangedEventArgs e)
		{
			TableRelationUIWrapper changedWrapper = (TableRelationUIWrapper)s;
			// A join-type change on the selected wrapper only updates the help text. Because this
			// is an else-if, such a change never appends a new row.
			if (_view.HasSelectedTableRelation
                && object.ReferenceEquals(changedWrapper, _view.SelectedTableRelation)
				&& e.PropertyName.Equals("SelectedJoinType"))
			{
				if (changedWrapper.HasSelectedJoinType)
				{
					this.UpdateHelpText((JoinType)changedWrapper.SelectedJoinType);
				}
				else
				{
					this.ShowDefaultHelpText();
				}
			}
			else if (object.ReferenceEquals(changedWrapper, _lastWrapper)
				&& _lastWrapper.IsRelationComplete
				&& e.PropertyName.Equals("IsRelationComplete"))
			{
				this._sqlRelationsForOwnerTable.Add(this.CreateLastEmptyWrapperForInsertion(this.OwnerSqlTable, this._sqlRelationsForOwnerTable));
			}

			if (TableRelationChanged != null)
			{
				TableRelationUIWrapperEventArgs eventArgs = null;

				switch (e.PropertyName)
				{
					// Setting the other table on a wrapper that had none counts as an Add.
					// Replacing an existing table counts as a Change and carries the previous
					// table. The cast requires the wrapper to raise this event with
					// PropertyChangedEventArgs<Table>.
					case "SelectedOtherTable":
						var pEventArgs = (PropertyChangedEventArgs<Table>)e;
						if (pEventArgs.OldValue == null)
						{
							eventArgs = TableRelationUIWrapperEventArgs.CreateAddEvent(changedWrapper);
						}
						else
						{
							eventArgs = TableRelationUIWrapperEventArgs.CreateChangeEvent(changedWrapper, pEventArgs.OldValue);
						}

						break;

					// These changes are reported as Change with no old table. Any other property
					// name raises no event.
					case "SelectedJoinType":
					case "FieldPairs":
						eventArgs = TableRelationUIWrapperEventArgs.CreateChangeEvent(changedWrapper, null);

						break;
				}

				if (eventArgs != null)
				{
					this.FireTableRelationChangedEvent(eventArgs);
				}
			}
		}

		private void ShowDefaultHelpText()
		{
			_view.HelpText = string.Empty;
		}

		/// <summary>
		/// Join types without a case here leave the current help text unchanged.
		/// </summary>
		private void UpdateHelpText(JoinType joinType)
		{
			switch (joinType)
			{
				case JoinType.CrossJoin:
					_view.HelpText = CommonResources.GetString("UIControls.TableJoin.CrossJoinHelpText");
					break;

				case JoinType.InnerJoin:
					_view.HelpText = CommonResources.GetString("UIControls.TableJoin.InnerJoinHelpText");
					break;

				case JoinType.LeftOuter:
					_view.HelpText = CommonResources.GetString("UIControls.TableJoin.LeftOuterJoinHelpText");
					break;

				case JoinType.RightOuter:
					_view.HelpText = CommonResources.GetString("UIControls.TableJoin.RightOuterJoinHelpText");
					break;

				case JoinType.FullOuter:
					_view.HelpText = CommonResources.GetString("UIControls.TableJoin.FullOuterJoinHelpText");
					break;
			}
		}

		private void DisposeManagedResources()
		{
			// Clears the list but leaves the handlers attached to the wrappers and the view.
			if (_sqlRelationsForOwnerTable != null)
			{
				_sqlRelationsForOwnerTable.Clear();
			}
		}

		/// <summary>
		/// Guarded by _isDisposed, so a second call does nothing.
		/// </summary>
		private void Dispose(bool disposeManagedResources)
		{
			if (!_isDisposed)
			{
				if (disposeManagedResources)
				{
					//	dispose of managed resources here
					DisposeManagedResources();
				}

				_isDisposed = true;
			}
		}


		#region Events Handling

		private void view_DeleteSelectedRelation(object sender, EventArgs e)
		{
			if (_view == null || !_view.HasSelectedTableRelation)
			{
				return;
			}

			// Wrappers whose IsDeleteRelationEnabled is false are left untouched.
			TableRelationUIWrapper relationToDelete = this._view.SelectedTableRelation;
			if (!relationToDelete.IsDeleteRelationEnabled)
			{
				return;
			}

			// The index is read before the removal so a neighbouring item can be selected
			// afterwards.
			var currSelectedIndex = _view.SelectedTableRelationIndex;
			// Removing first makes the collection handler raise the Delete event before
			// DeleteRelation runs on the wrapper.
			this._sqlRelationsForOwnerTable.Remove(relationToDelete);
			relationToDelete.DeleteRelation();

			// Deleting the insertion row itself leaves no empty row, so a new one is appended.
			if (ReferenceEquals(relationToDelete, this._lastWrapper))
			{
				this._sqlRelationsForOwnerTable.Add(this.CreateLastEmptyWrapperForInsertion(this.OwnerSqlTable, this._sqlRelationsForOwnerTable));
			}

			//	find new index
			int newSelectedIndex = CommonTools.GetNewSelectedIndexOnListViewItemRemove(1,
																							currSelectedIndex,
																							this._sqlRelationsForOwnerTable.Count);
			this._view.SelectedTableRelationIndex = newSelectedIndex;
		}

		private void view_SelectedRelationChanged(object sender, SelectionChangedEventArgs e)
		{
			// Removal is enabled only while some relation is selected.
			this._view.IsRemoveJoinEnabled = this._view.HasSelectedTableRelation;

			if (this._view.HasSelectedTableRelation)
			{
				TableRelationUIWrapper selectedWrapper = this._view.SelectedTableRelation;
				// Shows the help for the selected wrapper's join type, or the default empty text
				// when it has none.
				if (selectedWrapper.HasSelectedJoinType)
				{
					UpdateHelpText((JoinType)selectedWrapper.SelectedJoinType);
				}
				else
				{
					ShowDefaultHelpText();
				}
			}
			else
			{
				ShowDefaultHelpText();
			}
		}

		/// <summary>
		/// Opens a modal field-pairs dialog for the wrapper given in the event and blocks until it
		/// closes.
		/// </summary>
		private void view_ShowAllFieldPairs(object sender, ItemEventArgs<TableRelationUIWrapper> e)
		{
			Window presenter;
			presenter = TableJoinFieldPairsPresenter.CreateDialog(e.Item, _ownerUIEngine);

			presenter.ShowDialog();
		}

		/// <summary>
		/// Only Remove actions are handled. Removed wrappers that never had an other table selected
		/// raise no Delete event.
		/// </summary>
		private void sqlRelationsForOwnerTable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				TableRelationUIWrapper oldItem;
				foreach (object obj in e.OldItems)
				{
					oldItem = (TableRelationUIWrapper)obj;
					if (oldItem.HasSelectedOtherTable)
					{
						FireTableRelationChangedEvent(TableRelationUIWrapperEventArgs.CreateDeleteEvent(oldItem));
					}
				}
			}
		}

		/// <summary>
		/// A no-op when nothing is subscribed.
		/// </summary>
		private void FireTableRelationChangedEvent(TableRelationUIWrapperEventArgs eventArgs)
		{
			if (this.TableRelationChanged != null)
			{
				this.TableRelationChanged(this, eventArgs);
			}
		}

		#endregion

		#region SubClasses

		/// <summary>
		/// Event data for TableRelationChanged. Instances are created only through the Add, Change
		/// and Delete factory methods.
		/// </summary>
		public class TableRelationUIWrapperEventArgs : EventArgs
		{
			public enum ActionType
			{
				Add,
				Change,
				Delete
			}

			public static TableRelationUIWrapperEventArgs CreateAddEvent(TableRelationUIWrapper eventSender)
			{
				return new TableRelationUIWrapperEventArgs(eventSender, ActionType.Add, null);
			}

			public static TableRelationUIWrapperEventArgs CreateChangeEvent(TableRelationUIWrapper eventSender, Table oldOtherTable)
			{
				return new TableRelationUIWrapperEventArgs(eventSender, ActionType.Change, oldOtherTable);
			}

			public static TableRelationUIWrapperEventArgs CreateDeleteEvent(TableRelationUIWrapper eventSender)
			{
				return new TableRelationUIWrapperEventArgs(eventSender, ActionType.Delete, null);
			}

			private TableRelationUIWrapper _eventSender;
			private ActionType _action;
			private Table _oldOtherTable;

			protected TableRelationUIWrapperEventArgs(TableRelationUIWrapper eventSender, ActionType action, Table oldOtherTable)
			{
				_eventSender = eventSender;
				_action = action;

				_oldOtherTable = oldOtherTable;
			}

			public Table MainUITableInRelation
			{
				get { return _eventSender.MainTableInUI; }
			}

			/// <summary>
			/// Read from the wrapper when the property is accessed, so it reflects the wrapper's
			/// current state rather than its state when the event was raised. Returns null when no
			/// other table is selected.
			/// </summary>
			public Table OtherTableInRelation
			{
				get 
				{ 
					if (!_eventSender.HasSelectedOtherTable)
					{
						return null;
					}

					return _eventSender.SelectedOtherTable;
				}
			}

			/// <summary>
			/// Non-null only for Change events raised by replacing an existing other table; null
			/// for Add, Delete and join-type or field-pair changes.
			/// </summary>
			public Table OldOtherTableInRelation
			{
				get { return _oldOtherTable; }
			}

			public ActionType Action
			{
				get { return _action; }
			}
		}

		#endregion
	}
}
