/*
 * Adapts the options list and main grid inherited from the non-generic ListStyleTabControl to the
 * IGenericTabControl contract that GenericTabControlPresenter drives. The options list holds the
 * items and the selection, and its selection changes are re-raised as OptionItemSelectionChanged.
 * The presenter answers by assigning ItemSpecificView, which puts that view in the grid's second
 * column.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.Logging;

namespace TorriRa.UI.Controls.Primatives
{
    public class ListStyleTabControl<OptionItemsType> : ListStyleTabControl, IGenericTabControl<OptionItemsType>
    {
        private FrameworkElement _itemSpecificView;

        public ListStyleTabControl()
        {
            this._optionsList.SelectionChanged += optionsList_SelectionChanged;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the selection handler is attached before the
        /// item template is set.
        /// </summary>
        public ListStyleTabControl(DataTemplate optionItemDataTemplate) :
            this()
        {
            this._optionsList.ItemTemplate = optionItemDataTemplate;
        }

        public event SelectionChangedEventHandler OptionItemSelectionChanged;

        public FrameworkElement ViewAsFrameworkElement
        {
            get { return this; }
        }

        public System.Collections.IEnumerable OptionItemsSource
        {
            get
            {
                return this._optionsList.ItemsSource;
            }
            set
            {
                this._optionsList.ItemsSource = value;
            }
        }

        /// <summary>
        /// The cast follows C# rules: with nothing selected it gives null for a reference type but
        /// throws for a value type, so callers check HasSelectedOptionItem first.
        /// </summary>
        public OptionItemsType SelectedOptionItem
        {
            get
            {
                return (OptionItemsType)this._optionsList.SelectedItem;
            }
            set
            {
                this._optionsList.SelectedItem = value;
            }
        }

        public int SelectedOptionItemIndex
        {
            get
            {
                return this._optionsList.SelectedIndex;
            }
            set
            {
                this._optionsList.SelectedIndex = value;
            }
        }

        /// <summary>
        /// The list reports an index of -1 when nothing is selected.
        /// </summary>
        public bool HasSelectedOptionItem
        {
            get
            {
                return (this.SelectedOptionItemIndex >= 0);
            }
        }

        public FrameworkElement ItemSpecificView
        {
            get
            {
                return _itemSpecificView;
            }
            set
            {
                // Assigning the view already shown does nothing, so the same element is never
                // removed and added again; the old view leaves the grid before the new one is
                // placed at row 0, column 1, and null just empties that cell.
                if (value != _itemSpecificView)
                {
                    if (_itemSpecificView != null)
                    {
                        _mainGrid.Children.Remove(_itemSpecificView);
                    }

                    _itemSpecificView = value;
                    if (_itemSpecificView != null)
                    {
                        Grid.SetRow(_itemSpecificView, 0);
                        Grid.SetColumn(_itemSpecificView, 1);
                        Grid.SetColumnSpan(_itemSpecificView, 1);
                        Grid.SetRowSpan(_itemSpecificView, 1);
                        _mainGrid.Children.Add(_itemSpecificView);
                    }
                }
            }
        }
       
        private void optionsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check avoids calling a null delegate when nothing has subscribed.
            if (this.OptionItemSelectionChanged != null)
            {
                this.OptionItemSelectionChanged(this, e);
            }
        }
    }
}
