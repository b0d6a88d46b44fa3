/*
 * Relays clicks and context-menu openings from the control's item templates to outside listeners.
 * Two events are forwarded as received, while CreatingItemAlias first walks up from the clicked
 * element to its TreeViewItem and raises with that item as sender. The checked state of filtering
 * menu items comes from a callback that SetUpdateItemIsCheckedCallback sets once; until then the
 * filtering handlers return at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace TorriRa.UI.Controls {
	public sealed partial class DatasourceContentSelector : UserControl {
		public event RoutedEventHandler EditParameterQueryClick;
		private UpdateItemIsCheckedCallback _UpdateItemIsCheckedCallback;
		public event RoutedEventHandler ParameterQueryTypeItemContextMenuOpen;
		public event EventHandler CreatingItemAlias;
		public DatasourceContentSelector() {
			this.InitializeComponent();
		}
		internal void SetUpdateItemIsCheckedCallback(UpdateItemIsCheckedCallback callback) {
			// A second assignment throws, but a null callback passes this check, so the slot can
			// still be set later.
			if (_UpdateItemIsCheckedCallback != null) {
				throw new InvalidOperationException();
			}
			_UpdateItemIsCheckedCallback = callback;
		}
		private void HandleEditParameterQueryClickHandler(Object sender, RoutedEventArgs args) {
			if (EditParameterQueryClick != null) {
				EditParameterQueryClick(sender, args);
			}
		}
		private void HandleFilteringClickHandler(Object sender, RoutedEventArgs args) {
			if (_UpdateItemIsCheckedCallback == null) { return; }
			MenuItem contextMenuItem = (MenuItem) sender;
			ContentPresenter contentPresenter = (ContentPresenter) contextMenuItem.TemplatedParent;
			Object selectedItem = contentPresenter.Content;
			// The item's current IsChecked is passed to the callback; a null result disables the
			// entry and unchecks it, and true or false enables it with that checked state.
			Boolean? status = _UpdateItemIsCheckedCallback.Invoke(selectedItem, contextMenuItem.IsChecked);
			contextMenuItem.IsEnabled = status.HasValue;
			contextMenuItem.IsChecked = status.HasValue && status.Value;
		}
		private void HandleContextMenuOpen(Object sender, RoutedEventArgs args) {
			if (_UpdateItemIsCheckedCallback == null) { return; }
			FrameworkElement contextMenuParent = (FrameworkElement) sender;
			ContextMenu contextMenu = contextMenuParent.ContextMenu;
			// Only the first menu item is handled here, so the menu must hold at least one item or
			// indexing throws.
			MenuItem contextMenuItem = (MenuItem) contextMenu.Items[0];
			ContentPresenter contentPresenter = (ContentPresenter) contextMenuItem.TemplatedParent;
			Object selectedItem = contentPresenter.Content;
			// The item is made checkable on the first opening only, starting unchecked.
			if (! contextMenuItem.IsCheckable) {
				WPFUtils.SetContextMenuItemCheckable(contextMenuItem);
				contextMenuItem.IsChecked = default(Boolean);
			}
			// Passing null instead of a checked state; on a null result the entry is disabled and
			// its IsChecked is left unchanged.
			Boolean? currentStatus = _UpdateItemIsCheckedCallback.Invoke(selectedItem, null);
			contextMenuItem.IsEnabled = currentStatus.HasValue;
			if (currentStatus.HasValue) {
				contextMenuItem.IsChecked = currentStatus.Value;
			}
		}
		private void HandleParameterQueryTypeItemContextMenuOpen(Object sender, RoutedEventArgs args) {
			if (ParameterQueryTypeItemContextMenuOpen != null) {
				ParameterQueryTypeItemContextMenuOpen(sender, args);
			}
		}
		private void HandleMakeItemAlias(Object sender, RoutedEventArgs args) {
			// Climbs four TemplatedParent and Parent steps to reach the TreeViewItem; any other
			// template nesting makes a cast throw.
			FrameworkElement headerItemSource = (FrameworkElement) sender;
			ContentPresenter contentPresenter = (ContentPresenter) headerItemSource.TemplatedParent;
			FrameworkElement contentPresenter2 = (FrameworkElement) contentPresenter.Parent;
			FrameworkElement contentPresenter3 = (FrameworkElement) contentPresenter2.TemplatedParent;
			TreeViewItem selectedItem = (TreeViewItem) contentPresenter3.TemplatedParent;
			if (CreatingItemAlias != null) {
				CreatingItemAlias(selectedItem, EventArgs.Empty);
			}
		}
	}
}
