/*
 * Callback shapes for item-based primitives: out and ref parameters let a handler report whether
 * an item is checkable, supply its children and say whether a state change goes on.
 */
using System.Collections;
using System.Windows;

namespace TorriRa.UI.Controls.Primatives
{
    public delegate void GetItemInfoCallback(object item, out bool isItemCheckable);

    public delegate void IsCheckedChangedHandler(object sender, RoutedEventArgs args);

    public delegate void LoadItemChildrenCallback(object item, ref IEnumerable itemChildrenSource, out bool continueStateChange);
}
