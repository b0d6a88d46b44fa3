using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace TorriRa.UI.Controls.Primatives {
	/// <summary>
	/// Represents a <see cref="TreeView"/> where children nodes are loaded "on demand"; that is, only
	/// when the actual node is expanded.
	/// </summary>
	public sealed class TreeViewDelayLoadChildren : TreeView, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
		/// <summary>
		/// Parent is the ItemsControl that made the container: the tree itself for top-level nodes,
		/// otherwise the parent TreeViewItem.
		/// </summary>
		private sealed class TreeViewItemHierarchyInfo 
		{
			public TreeViewItemHierarchyInfo(ItemsControl parent) {
				if (parent == null) {
					throw new ArgumentNullException();
				}
					
				this.Parent = parent;
			}
			public readonly ItemsControl Parent;
			public readonly List<TreeViewItem> Children = new List<TreeViewItem>();
		}
        private readonly LoadItemChildrenCallback _loadChildrenCallback;
        private readonly GetItemInfoCallback _getItemInfoCallback;
        private bool _contentLoaded;

		// Dependency properties
		public static readonly DependencyProperty IsItemCheckedProperty = DependencyProperty.RegisterAttached("IsItemChecked",
			typeof(bool?), typeof(TreeViewDelayLoadChildren), new FrameworkPropertyMetadata(false, 
				IsItemCheckedChanged));

		// Monitors what items are selected
		private readonly EnumerableObservableCollection<DependencyObject> _selectedItems = new EnumerableObservableCollection<DependencyObject>();
		
		// Maintains information about each node in the TV
		private readonly Dictionary<TreeViewItem, TreeViewItemHierarchyInfo> _nodeInfo = new Dictionary<TreeViewItem, TreeViewItemHierarchyInfo>();

		// Maintains references to the checkbox associated with each node
		private readonly Dictionary<TreeViewItem, CheckableControl> _nodeCheckbox = new Dictionary<TreeViewItem, CheckableControl>();
		
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="loadItemChildrenCallback">
		/// Method that is called when node children need to be loaded
		/// </param>
		/// <param name="getItemInfoCallback">
		/// Method that is called when information about a particular node is needed
		/// </param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="loadItemChildrenCallback"/>
		/// is null
		/// </exception>
		public TreeViewDelayLoadChildren(LoadItemChildrenCallback loadItemChildrenCallback, 
			GetItemInfoCallback getItemInfoCallback)
		{
			if (loadItemChildrenCallback == null) {
				throw new ArgumentNullException("loadItemChildrenCallback");
			}
			if (getItemInfoCallback == null) {
				throw new ArgumentNullException("getItemInfoCallback");
			}			

			InitializeComponent();
			// The XAML has no x:Class, so its styles get their handlers here: Expanded on each
			// node, Loaded and IsCheckedChanged on each node's checkable header.
			((System.Windows.Markup.IStyleConnector)this).Connect(2, (Style)this.Resources[typeof(TreeViewItem)]);
			Style checkableStyle = (Style)this.Resources[typeof(CheckableControl)];
			checkableStyle.Setters.Add(new EventSetter(FrameworkElement.LoadedEvent, new RoutedEventHandler(ItemCheckboxLoaded)));
			checkableStyle.Setters.Add(new EventSetter(CheckableControl.IsCheckedChangedEvent, new IsCheckedChangedHandler(ItemCheckboxChecked)));
			_loadChildrenCallback = loadItemChildrenCallback;
			_getItemInfoCallback = getItemInfoCallback;
			// Only the root generator is hooked here; each node's own generator is hooked the
			// first time its container is registered.
			this.ItemContainerGenerator.StatusChanged += delegate {
				ItemContainerGenerator_StatusChanged(this);
			};
		}


		/// <summary>
		/// Gets all <see cref="DependencyObject"/>s that are have been selected
		/// </summary>
		public IObservableEnumerable<DependencyObject> SelectedItems {
			get {
				return _selectedItems;
			}
		}
		public static bool? GetIsItemChecked(DependencyObject dependencyObject) {
			if (dependencyObject == null) {
				throw new ArgumentNullException("dependencyObject");
			}

			return (bool?)dependencyObject.GetValue(IsItemCheckedProperty);
		}

		public static void SetIsItemChecked(DependencyObject dependencyObject, bool? value) {
			if (dependencyObject == null) {
				throw new ArgumentNullException("dependencyObject");
			}

			dependencyObject.SetValue(IsItemCheckedProperty, value);
		}

		internal IEnumerable<TreeViewItem> GetTreeNodes() { 
			return _nodeInfo.Keys;
		}

		internal void ResetNode(TreeViewItem nodeToReset) {
			// Only nodes already registered in _nodeInfo are reset; for an unknown node nothing
			// changes.
			if (this.DeleteChildNodes(nodeToReset)) {
				// Toggle everything off
				SetIsItemChecked(nodeToReset, false);
			}
		}
		
		// When IsItemChecked dependency property is changed somewhere, this handles it.
		private static void IsItemCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			TreeViewItem nodeChanged = sender as TreeViewItem;
			if (nodeChanged != null) {
				// Tag is set to the owning tree only once the node's checkbox has loaded, so
				// changes made before that are not passed on to the checkbox.
				TreeViewDelayLoadChildren owner = nodeChanged.Tag as TreeViewDelayLoadChildren;
				if (owner != null) {
					owner.HandleIsItemCheckedChange(nodeChanged);
				}
			}
		}

		// Resets a node and its children
		private bool DeleteChildNodes(TreeViewItem parentNode) {
			TreeViewItemHierarchyInfo node;
			if (_nodeInfo.TryGetValue(parentNode, out node)) {
				// Descendants are removed depth-first, and a removed child is also taken out of
				// the selected items so SelectedItems holds only live nodes.
				if (node.Children.Count != 0) {
					foreach (TreeViewItem child in node.Children) {
						if (this.DeleteChildNodes(child)) {
							_nodeInfo.Remove(child);
							if (_selectedItems.Contains(child)) {
								_selectedItems.Remove(child);
							}
						}
					}
					node.Children.Clear();
				}

				return true;
			}
			return false;
		}

		// Handles when the "IsItemChecked" dependency property is changed
		private void HandleIsItemCheckedChange(TreeViewItem affectedItem) {
			// Throws if the node's checkbox has not been recorded yet; the Tag check in
			// IsItemCheckedChanged keeps that from happening.
			CheckableControl cb = _nodeCheckbox[affectedItem];
			bool? isChecked = GetIsItemChecked(affectedItem);

			cb.IsChecked = isChecked;
			// An indeterminate (null) state leaves the selected items as they are; only true adds
			// a node and only false removes it.
			if (_selectedItems.Contains(affectedItem)) {
				if (isChecked == false) {
					_selectedItems.Remove(affectedItem);
				}
			} else {
				if (isChecked == true) {
					_selectedItems.Add(affectedItem);
				}
			}
		}

		// When an item is expanded, we load the children
		private void ItemExpandedHandler(object sender, RoutedEventArgs e) {
			TreeViewItem targetItem = sender as TreeViewItem;
			if (targetItem == null) {
				ToggleButton targetToggle = sender as ToggleButton;
				// Only the expander button itself counts, and only while it is still unchecked,
				// which the preview mouse-down sees before the toggle flips; that is the moment
				// the node is about to open.
				if (targetToggle != null && ReferenceEquals(targetToggle, e.Source) && (targetToggle.IsChecked.HasValue)) {
					if (!targetToggle.IsChecked.Value) { //only do if disabling the triangle
						targetItem = targetToggle.TemplatedParent as TreeViewItem;
					} 
				}
			}
			if (targetItem != null) {
				// Load children if we haven't already
				targetItem.IsExpanded = this.LoadItemChildren(targetItem);
				e.Handled = true;
			}
		}

		// Toggling checks
		private void ItemCheckboxChecked(object sender, RoutedEventArgs e) {
			CheckableControl cb = sender as CheckableControl;
			if (cb != null && ReferenceEquals(cb, e.OriginalSource)) {
				TreeViewItem nodeChanged = cb.TemplatedParent as TreeViewItem;
				if (nodeChanged != null) {
					this.Cursor = Cursors.Wait;
					try {
						bool nodeHasLoadedChildren = true;

						TreeViewItemHierarchyInfo changedNodeInfo;
						if (_nodeInfo.TryGetValue(nodeChanged, out changedNodeInfo)) {
							int currentCheckedChildren = 0;
							int currentUnknownStateChildren = 0;
							//expand when checked has been clicked. Cursor.Wait when loading
							if (cb.IsChecked == true) { 
								// Children must be loaded before the check can spread to them; if
								// loading fails the box is set back to unchecked.
								nodeHasLoadedChildren = this.LoadItemChildren(nodeChanged);
								if (nodeHasLoadedChildren) {
									SetIsItemChecked(nodeChanged, cb.IsChecked);
									// Set all child nodes to checked as well
									foreach (TreeViewItem child in changedNodeInfo.Children) {
										SetIsItemChecked(child, true);
									}

									// Set again after the children, because each child change can
									// recompute this node's state.
									SetIsItemChecked(nodeChanged, true);
								}
								else {
									cb.IsChecked = false;
								}
							}
							else if (cb.IsChecked == false) {

								SetIsItemChecked(nodeChanged, cb.IsChecked);
								// Set all child nodes to unchecked as well
								foreach (TreeViewItem child in changedNodeInfo.Children) {
									SetIsItemChecked(child, false);
								}
							}

							// Get the parent node items so we can update their state
							if (nodeChanged.Tag != null) {
								//if unchecked then set parent unchecked
								bool? newParentStatus = false;

								TreeViewItem parentNode = changedNodeInfo.Parent as TreeViewItem;

								TreeViewItemHierarchyInfo parentInfo;
								if (parentNode != null && _nodeInfo.TryGetValue(parentNode, out parentInfo)) {
									// Decide whether node should be checked, unchecked, or have its status unknown
									foreach (TreeViewItem child in parentInfo.Children) {
										bool? childChecked = GetIsItemChecked(child);
										if (childChecked == true) {
											currentCheckedChildren++;
										}
										else if (childChecked == null) {
											currentUnknownStateChildren++;
										}
									}
									if (currentCheckedChildren == 0 && currentUnknownStateChildren == 0) {
										newParentStatus = false;
									}
									else if (currentCheckedChildren == parentInfo.Children.Count) {
										newParentStatus = true;
									}
									else {
										newParentStatus = null;
									}
								}

								// If the parent is the tree itself, or is not registered, it is
								// still set, here to false.
								SetIsItemChecked(changedNodeInfo.Parent, newParentStatus);
							}
						}

						e.Handled = true;
					}
					finally {
						this.Cursor = null;
					}
				}
			}
		}

		// When a TreeViewItem HAS items added, these are automagically created to support checkboxes for each item.
		private void ItemCheckboxLoaded(object sender, RoutedEventArgs e) {
			CheckableControl cb = sender as CheckableControl;
			if (cb != null && ReferenceEquals(cb, e.OriginalSource)) {
				cb.Loaded -= ItemCheckboxChecked;
				bool isCheckable;
				_getItemInfoCallback(cb.Content, out isCheckable);
				cb.IsCheckable = isCheckable;
				TreeViewItem itemsetOwner = (TreeViewItem)cb.TemplatedParent;
				// The template selector is only assigned the first time a checkbox is recorded for
				// this node.
				if (!_nodeCheckbox.ContainsKey(itemsetOwner)) {
					cb.ContentTemplateSelector = this.ItemTemplateSelector;
				}
				_nodeCheckbox[itemsetOwner] = cb;

				TreeViewItemHierarchyInfo hierInfo;
				if (_nodeInfo.TryGetValue(itemsetOwner, out hierInfo)) {
					// A node created under a checked parent starts out checked.
					if (GetIsItemChecked(hierInfo.Parent) == true) {
						SetIsItemChecked(itemsetOwner, true);
					}
				}
				cb.IsChecked = GetIsItemChecked(itemsetOwner);
				HandleIsItemCheckedChange(itemsetOwner);
				// Set node's tag here, as an easy way to tell if a node has been "checked" or not
				itemsetOwner.Tag = this;
			}
		}

		// Register node info with each node as its added to the TW
		private void ItemContainerGenerator_StatusChanged(System.Windows.Controls.ItemsControl itemsControl) {
			if (itemsControl.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated) {
				return;
			}

			// This runs again each time the generator finishes, so nodes already known are not
			// registered twice; the Children list, however, gets the node added again.
			for (int i = 0; i < itemsControl.Items.Count; i++) {

				DependencyObject dependencyObject = itemsControl.ItemContainerGenerator.ContainerFromIndex(i);
				TreeViewItem treeViewItem = dependencyObject as TreeViewItem;
				if (treeViewItem != null) {
					
					TreeViewItemHierarchyInfo info;
					if (!_nodeInfo.TryGetValue(treeViewItem, out info)) {
						treeViewItem.ItemContainerGenerator.StatusChanged += delegate {
							ItemContainerGenerator_StatusChanged(treeViewItem);
						};

						info = new TreeViewItemHierarchyInfo(itemsControl);						
						_nodeInfo.Add(treeViewItem, info);
					}
							
					// Add this node to the parent node's 'children' if the parent is a 'TreeViewItem'
					TreeViewItem parentItem = info.Parent as TreeViewItem;
					if (parentItem != null) {
						TreeViewItemHierarchyInfo parentInfo;
						if (_nodeInfo.TryGetValue(parentItem, out parentInfo)) {
							parentInfo.Children.Add(treeViewItem);
						}
					} 
				} 
			}
		}

		// Calls the provided method to have children loaded, and sets the 'body' of this method if the method is loaded.
		internal bool LoadItemChildren(TreeViewItem item) {
			bool childrenLoaded = true;
			// The earlier cursor is put back even if the callback throws; the check handler
			// instead always resets it to null.
			var originalCursor = this.Cursor;
			this.Cursor = Cursors.Wait;
			try {
                IEnumerable itemsSource = item.ItemsSource;
				// The callback may replace the items source, and it reports through childrenLoaded
				// whether the node should open.
				this._loadChildrenCallback(item.Header, ref itemsSource, out childrenLoaded);
				item.ItemsSource = itemsSource;
			}
			finally {
				this.Cursor = originalCursor;
			}
			return childrenLoaded;
		}

		#region "Xaml generated / IntelliSense is broken if this is not present because this class does not re-generate the partial class generated from the XAML"

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			
			if (_contentLoaded) {
				return;
			}
			_contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/braneZa.UI;component/controls/primatives/treeviewdelayloadchildren.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
		}

		/// <summary>
		/// Connect
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
			// Marks the component as loaded; no named parts are wired up here.
			_contentLoaded = true;
		}
		
		/// <summary>
		/// Connect
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
		    switch (connectionId)
			{
			case 1:
			    ((System.Windows.Controls.Primitives.ToggleButton)(target)).PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ItemExpandedHandler);
				break;
			case 2:
				System.Windows.EventSetter handler1;
				handler1 = new System.Windows.EventSetter();
				handler1.Event = TreeViewItem.ExpandedEvent;
				handler1.Handler = new System.Windows.RoutedEventHandler(this.ItemExpandedHandler);
				((System.Windows.Style)(target)).Setters.Add(handler1);
				break;
			}
		}

        #endregion

    }
}
