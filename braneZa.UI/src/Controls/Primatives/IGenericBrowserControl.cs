/*
 * Generic contract for a selectable list of T items, with the selection readable by item or by
 * index, a change event, and the WPF element to host.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls.Primatives
{
    public interface IGenericBrowserControl<T>
    {
        event SelectionChangedEventHandler BrowserItemSelectionChanged;

        FrameworkElement ViewAsFrameworkElement { get; }

        IEnumerable<T> BrowserItemsSource { get; set; }

        T SelectedBrowserItem { get; set; }

        int SelectedBrowserItemIndex { get; set; }
    }
}
