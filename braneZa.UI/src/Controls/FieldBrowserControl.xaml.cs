/*
 * Shows a tree of report fields and parameters bound to a FieldsCollection and turns user actions
 * into events for a host. Context-menu clicks raise the add, edit or delete events only when the
 * clicked node's data context has the matching type. Dragging a selected Field or ReportParameter
 * starts a copy drag-and-drop. The mouse handlers share the drag flag: a button press arms it, and
 * a button release or a finished drag clears it.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TorriRa.RDL;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.Controls {
	/// <summary>
	/// Interaction logic for FieldBrowserControl.xaml
	/// </summary>
	public partial class FieldBrowserControl : UserControl, IFieldBrowserControl {
		private Point _dragStart;
		/// <summary>
		/// Set by a left-button press on a data field and cleared on release or after a drag has
		/// run, so one press starts at most one drag.
		/// </summary>
		private bool _inDragMode = false;

		public event EventHandler AddCalculatedFieldCommandExecuted;
		public event EventHandler AddParameterCommandExecuted;
		public event EventHandler DeleteParameterCommandExecuted;
		public event EventHandler EditParameterCommandExecuted;

		#region Constructors

		public FieldBrowserControl() {
			InitializeComponent();
		}
		#endregion

		public FieldsCollection FieldsTreeViewDataSource {
			get {
				// Returns null when the tree is unbound or bound to a source that is not a
				// FieldsCollection.
				return _fieldsTreeView.ItemsSource as FieldsCollection;
			}
			set {
				_fieldsTreeView.ItemsSource = value;
			}
		}

		public void Close() {
            // Unbinding drops the tree's reference to the collection it was showing.
            _fieldsTreeView.ItemsSource = null;
        }

		private void HandleAddNewCalculatedField(object sender, RoutedEventArgs e) {
			var item = sender as MenuItem;
			if(item != null) {
				// The menu item's data context is the tree node the menu belongs to; only a
				// DataSet node raises the event, and that data set is passed in ItemEventArgs.
				if(item.DataContext is DataSet) {
					if (AddCalculatedFieldCommandExecuted != null)
						AddCalculatedFieldCommandExecuted(this, new ItemEventArgs<DataSet>(item.DataContext as DataSet));
				}
			}
		}

		private void HandleAddNewParamterItemCommand(object sender, RoutedEventArgs e) {
			var item = sender as MenuItem;
			if (item != null) {
				// Only a ParametersCategory node raises the event, and the routed args are
				// forwarded as they are, so handlers receive no parameter.
				if (item.DataContext is ParametersCategory) {
					if (AddParameterCommandExecuted != null)
						AddParameterCommandExecuted(this, e);
				}
			}
		}

		public void HandleDeleteParameterItemCommand(object sender, RoutedEventArgs e) {
			// Acts on the tree's current selection rather than on a menu item's data context;
			// nothing happens if the selection is not a ReportParameter.
			if(_fieldsTreeView.SelectedItem is ReportParameter) {
				if(DeleteParameterCommandExecuted != null)
					DeleteParameterCommandExecuted(this, new ParameterEventArgs((ReportParameter)_fieldsTreeView.SelectedItem));
			}
		}

		public void HandleContextMenuDeleteParameterItemCommand(object sender, RoutedEventArgs e) {
			var item = sender as MenuItem;
			if (item != null) {
				if (item.DataContext is ReportParameter) {
					if (DeleteParameterCommandExecuted != null)
						DeleteParameterCommandExecuted(this, new ParameterEventArgs((ReportParameter)item.DataContext));
				}
			}
		}

		private void HandleEditParameterCommand(object sender, RoutedEventArgs e) {
			var item = sender as MenuItem;
			if (item != null) {
				if (item.DataContext is ReportParameter) {
					if (EditParameterCommandExecuted != null)
						EditParameterCommandExecuted(this, new ParameterEventArgs((ReportParameter)item.DataContext));
				}
			}
		}

		#region Dragging Logic

		private void HandleDataFieldMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			UIElement element = (UIElement)sender;
			_dragStart = e.GetPosition(element);
			_inDragMode = true;
		}

		private void HandleDataFieldMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			_inDragMode = false;
		}

		private void HandleDataFieldMouseMove(object sender, MouseEventArgs e) {
			UIElement element = (UIElement)sender;
			if (e.LeftButton == MouseButtonState.Pressed) {
				if (_inDragMode) {
					// Only fields and parameters can be dragged; for any other selection the flag
					// stays armed.
					if (_fieldsTreeView.SelectedItem is Field || _fieldsTreeView.SelectedItem is ReportParameter) {
						Point end = e.GetPosition(element);
						DataObject dataObject = new DataObject();
						// The selected item itself is stored under the shared format name, so a
						// drop target reads it back with the same name.
						dataObject.SetData(UIEngine.DataFieldDrapAndDropFormat.Name, _fieldsTreeView.SelectedItem);
						// DoDragDrop blocks until the drop completes or is cancelled; clearing the
						// flag afterwards keeps later mouse moves from starting another drag
						// before the next press.
						DragDrop.DoDragDrop(element, dataObject, DragDropEffects.Copy);
						_inDragMode = false;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Explicit implementation that exposes the control's own Visibility through
		/// IFieldBrowserControl.
		/// </summary>
		Visibility IFieldBrowserControl.Visibility {
			get {
				return this.Visibility;
			}
		}
	}
}
