/*
 * Shows a report's item collection in the selection control's tree by making it the tree's
 * ItemsSource, using the control passed to the constructor.
 */
using System.Windows.Controls;
using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
    public class SelectionAndVisibilityControlPresenter
    {
        private ISelectionAndVisibilityControl _selectionControl;

        public SelectionAndVisibilityControlPresenter(ISelectionAndVisibilityControl selectionControl)
        {
            _selectionControl = selectionControl;
        }

        public void DisplayTree(ReportItems collection)
        {
            _selectionControl.TreeContent.ItemsSource = collection;
        }
    }
}
