/*
 * Lets a control manage selection among its child elements: select one under a selection mode,
 * select all, clear, and query.
 */
using System.Windows;

namespace TorriRa.UI.ReportControls
{
    public interface IControlWithSelectableChildren
    {
        ISelectedItemCollection<DependencyObject> SelectedItems { get; }
        bool IsAllChildrenSelected { get; }
        void SelectAllChildren();
        void ClearSelection();
        void SelectChild(DependencyObject childItem, SelectionManager.Mode selectionMode);
    }
}
