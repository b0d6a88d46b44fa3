/*
 * Exposes a routed ChangeExecuted event for listeners on a tab item.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
    internal interface INotifyChangeExecuted
    {
        event RoutedEventHandler ChangeExecuted;
    }
}
