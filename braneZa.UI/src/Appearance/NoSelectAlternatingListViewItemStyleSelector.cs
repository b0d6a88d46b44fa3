/*
 * Gives list items two alternating styles from Styles.Instance, switching on whether a counter is
 * even or odd.
 */
using System.Windows.Controls;
using System.Windows;

namespace TorriRa.UI.Appearance {
    internal class NoSelectAlternatingListViewItemStyleSelector : StyleSelector {
        private int i;

        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container) {
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            // The counter follows call order, not item position, and restarts only when the first
            // item is styled. For example, calls for items 0, 1 and 2 give Style1, Style2 and
            // Style1.
            if (item == itemsControl.Items[0]) {
                i = 0;
            }
            string styleKey;
            if (i % 2 == 0) {
                styleKey = "NoSelectAlternatingListViewItemStyle1";
            } else {
                styleKey = "NoSelectAlternatingListViewItemStyle2";
            }

            i++;

            return (Style)(Styles.Instance[styleKey]);
        }
    }
}
