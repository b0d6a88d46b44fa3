using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TorriRa.UI.Controls.Primatives;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// A browser for any item type, displayed with a template the caller supplies. Unlike
    /// ObjectBrowserControl, it has no data provider, so the caller assigns the items through
    /// BrowserItemsSource.
    /// </summary>
    public class ObjectBrowserControlBase<T> : ObjectBrowserControlBase, IGenericBrowserControl<T>
    {
        /// <summary>
        /// Initializes a generic ObjectBrowserControlBase of [T]
        /// </summary>
        /// <param name="itemTemplate">ItemTemplate that will be used to display the item</param>
        /// <param name="mainGroupBoxHeader">Header of the controls main GroupBox</param>
        public ObjectBrowserControlBase(DataTemplate itemTemplate, object mainGroupBoxHeader)
            : base()
        {
            ResultListView.ItemTemplate = itemTemplate;
            ResultListView.SelectionChanged += new SelectionChangedEventHandler(ResultListView_SelectionChanged);

            // A null header leaves the group box header unchanged.
            if (mainGroupBoxHeader != null)
                MainGroupBoxHeader = mainGroupBoxHeader;
        }

        #region IGenericBrowserControl<T> Members

        /// <summary>
        /// Gets the view as framework element.
        /// </summary>
        /// <value>The view as framework element.</value>
        public FrameworkElement ViewAsFrameworkElement
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the BrowserItemsSource[IEnumerable(T)]
        /// </summary>
        /// <value>The browser items.</value>
        public IEnumerable<T> BrowserItemsSource
        {
            // Returns null when nothing is assigned. If ItemsSource was set elsewhere to a value
            // that is not an IEnumerable<T>, the cast throws.
            get { return (IEnumerable<T>)ResultListView.ItemsSource; }
            set { ResultListView.ItemsSource = value; }
        }

        /// <summary>
        /// Gets or sets the selected browser item.
        /// </summary>
        /// <value>The selected browser item.</value>
        public T SelectedBrowserItem
        {
            // For a value type T, the cast throws when nothing is selected because SelectedItem is
            // then null.
            get { return (T)ResultListView.SelectedItem; }
            set { ResultListView.SelectedItem = value; }
        }

        /// <summary>
        /// Gets or sets the index of the selected browser item.
        /// </summary>
        /// <value>The index of the selected browser item.</value>
        public int SelectedBrowserItemIndex
        {
            // -1 means no item is selected.
            get { return ResultListView.SelectedIndex; }
            set { ResultListView.SelectedIndex = value; }
        }
        
        /// <summary>
        /// Occurs when ResultListView.SelectionChange occurs.
        /// </summary>
        public event SelectionChangedEventHandler BrowserItemSelectionChanged;
        #endregion

        private void ResultListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raised again with this control, not the inner list view, as sender.
            if (BrowserItemSelectionChanged != null)
                BrowserItemSelectionChanged(this, e);
        }
    }
}
