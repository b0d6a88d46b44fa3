/*
 * A WPF list view of table relations that exposes the list's items, selection, help text and
 * remove button as properties, and turns list and button actions into its own events. Selection
 * changes in the list are passed on as SelectedRelationChanged. The remove button and the Delete
 * key both raise DeleteSelectedRelation, and only when a relation is selected; the key path also
 * needs the remove button to be enabled. Clicking a cell's text selects that row's relation and
 * records which bound property the cell shows, and a row's show-all button raises
 * ShowAllFieldPairs for that row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using System.Collections;

namespace TorriRa.UI.Controls
{
	internal class TableJoinSingleTableView : TableJoinSingleTableViewBase, ITableJoinSingleTableViewControl
	{
		# region Constructor
		public TableJoinSingleTableView()
		{
			// The base constructor runs first and calls InitializeComponent, so the list and
			// button fields are already set when these handlers are attached.
			this._mainListView.SelectionChanged += new SelectionChangedEventHandler(this._mainListView_SelectionChanged);
			this._removeJoinButton.Click += new RoutedEventHandler(removeJoinButton_Click);
		}
		#endregion
		#region Properties

		#region ViewAsFrameworkElement
		public FrameworkElement ViewAsFrameworkElement
		{
			get { return this; }
		}
		#endregion

		#region IsRemoveJoinEnabled
		/// <summary>
		/// OnKeyDown also checks this value, so disabling the button turns off the Delete key
		/// shortcut as well.
		/// </summary>
		public bool IsRemoveJoinEnabled
		{
			get { return _removeJoinButton.IsEnabled; }
			set
			{
				_removeJoinButton.IsEnabled = value;
			}
		}
		#endregion

		#region HelpText
		public string HelpText
		{
			get { return this._helpTextBlock.Text; }
			set {
				this._helpTextBlock.Text = value;
			}
		}
		#endregion

		#region TableRelationsItemsSource
		public System.Collections.IEnumerable TableRelationsItemsSource
		{
			get { return _mainListView.ItemsSource; }
			set { _mainListView.ItemsSource = value; }
		}
		#endregion

		#region HasSelectedTableRelation
		public bool HasSelectedTableRelation
		{
			// A ListView reports -1 when nothing is selected, so any index of 0 or more counts as
			// a selection.
			get { return SelectedTableRelationIndex >= 0; }
		}
		#endregion

		#region SelectedTableRelation
		public TorriRa.UI.Controls.Internals.TableRelationUIWrapper SelectedTableRelation
		{
			// The hard cast expects every list item to be a TableRelationUIWrapper; with no
			// selection the getter returns null.
			get { return (TorriRa.UI.Controls.Internals.TableRelationUIWrapper)_mainListView.SelectedItem; }
			set { _mainListView.SelectedItem =	value; }
		}
		#endregion

		#region SelectedTableRelationIndex
		public int SelectedTableRelationIndex
		{
			get { return _mainListView.SelectedIndex; }
			set { _mainListView.SelectedIndex = value; }
		}
		#endregion
		#endregion

		#region Overrides
		/// <summary>
		/// Selects the clicked row's relation first, then reads the Binding on the TextBlock's Text
		/// and stores its path string, so a cell bound to property path P sets SelectedCell to "P".
		/// Text blocks whose DataContext is not a wrapper are ignored.
		/// </summary>
		protected override void HandleSelectEditCellItem(object sender, MouseButtonEventArgs e)
		{
			TextBlock textBlock = sender as TextBlock;
			TorriRa.UI.Controls.Internals.TableRelationUIWrapper wrapper = textBlock.DataContext as TorriRa.UI.Controls.Internals.TableRelationUIWrapper;
			if (wrapper != null)
			{
				this.SelectedTableRelation = wrapper;
				Binding bindingExpression = BindingOperations.GetBinding(textBlock, TextBlock.TextProperty);
				wrapper.SelectedCell = bindingExpression.Path.Path;
			}
		}

		#region OnKeyDown
		/// <summary>
		/// Delete is consumed only when removal is enabled and a row is selected; any other key, or
		/// Delete without those conditions, goes on to the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (this.IsRemoveJoinEnabled == true)
			{
				if (e.Key == Key.Delete)
				{
					if (this.SelectedTableRelationIndex >= 0)
					{
						this.FireDeleteSelectedRelationEvent();
						e.Handled = true;
						return;
					}
				}
			}
			base.OnKeyDown(e);
		}
		#endregion

		#endregion

		#region Public Events

		public event SelectionChangedEventHandler SelectedRelationChanged;
		public event EventHandler DeleteSelectedRelation;
		public event EventHandler<ItemEventArgs<TorriRa.UI.Controls.Internals.TableRelationUIWrapper>> ShowAllFieldPairs;
		#endregion

		#region Private Helpers

		#region FireDeleteSelectedRelationEvent
		/// <summary>
		/// With no subscribers nothing happens.
		/// </summary>
		private void FireDeleteSelectedRelationEvent()
		{
			if (DeleteSelectedRelation != null)
			{
				DeleteSelectedRelation(this, EventArgs.Empty);
			}
		}
		#endregion

		#region FireShowAllFieldPairsEvent
		private void FireShowAllFieldPairsEvent(TorriRa.UI.Controls.Internals.TableRelationUIWrapper wrapperToShowAllFieldPairs)
		{
			if (ShowAllFieldPairs != null)
			{
				ShowAllFieldPairs(this, new ItemEventArgs<TorriRa.UI.Controls.Internals.TableRelationUIWrapper>(wrapperToShowAllFieldPairs));
			}
		}
		#endregion

		#region HandleShowAllFieldPairsButtonClick
		/// <summary>
		/// The sender sits inside a row template, so its DataContext is that row's relation; it is
		/// passed on without changing the list's selection.
		/// </summary>
		protected override void HandleShowAllFieldPairsButtonClick(object sender, EventArgs e)
		{
			Button _button = (Button)sender;
			this.FireShowAllFieldPairsEvent((TorriRa.UI.Controls.Internals.TableRelationUIWrapper)_button.DataContext);
		}
		#endregion

		#region removeJoinButton_Click
		/// <summary>
		/// A disabled button raises no Click, so only the selection is checked here.
		/// </summary>
		private void removeJoinButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.HasSelectedTableRelation == true)
			{
				this.FireDeleteSelectedRelationEvent();
			}
		}
		#endregion

		#region _mainListView_SelectionChanged
		private void _mainListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The list's own event args are forwarded unchanged, so subscribers see the added and
			// removed items as the list reported them.
			if (this.SelectedRelationChanged != null)
				this.SelectedRelationChanged(this, e);
		}
		#endregion
		#endregion
	}
}
