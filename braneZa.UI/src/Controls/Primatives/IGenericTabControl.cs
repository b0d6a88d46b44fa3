/*
 * Generic contract for a tab-like chooser: the items come as a non-generic IEnumerable while the
 * selection is typed as OptionItemsType, plus a settable ItemSpecificView element.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls.Primatives
{
    public interface IGenericTabControl<OptionItemsType>
    {
        event SelectionChangedEventHandler OptionItemSelectionChanged;

        FrameworkElement ViewAsFrameworkElement { get; }

        IEnumerable OptionItemsSource { get; set; }

        OptionItemsType SelectedOptionItem { get; set; }

        int SelectedOptionItemIndex { get; set; }

        /// <summary>
        /// Lets callers check whether anything is selected before reading SelectedOptionItem, whose
        /// default value could otherwise be mistaken for a real choice.
        /// </summary>
        bool HasSelectedOptionItem { get; }

        FrameworkElement ItemSpecificView { get; set; }
    }
}
