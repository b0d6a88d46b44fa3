/*
 * Shows a chart-type picker dialog with two lists: the main chart types and their subtypes, where
 * each group of subtypes sits under a header row. The constructor builds and binds both lists and
 * preselects the subtype matching the presenter's current SelectedChartType. The two selection
 * handlers then keep the lists in step by looking each selection up in the other list with
 * IndexOf. Each row's enabled state is applied once its ListViewItem containers have been
 * generated. OK writes the chosen subtype element back to the presenter, and Cancel or Escape
 * closes with DialogResult false; the two selector classes choose header or normal templates and
 * styles per element.
 */
namespace TorriRa.UI.ReportPropertyDialogs
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Controls;

    using TorriRa.UI.Controls;
    using TorriRa.UI.Appearance;

    public partial class ChartTypePropDialog : Window
    {
        /// <summary>
        /// The presenter is both the input and the output: its SelectedChartType picks the starting
        /// row, and HandleOk overwrites it with the chosen subtype element.
        /// </summary>
        RibbonControlPresenter _ribbonControlPresenter;

        /// <summary>
        /// The main and subtype lists are built once in the constructor and serve as the
        /// ItemsSource of the two lists for the dialog's lifetime.
        /// </summary>
        private readonly List<ChartTypeElement> _ChartMainTypes;
        private readonly List<ChartTypeElement> _ChartSubTypes;

        public ChartTypePropDialog(RibbonControlPresenter rcp, string title)
        {
            InitializeComponent();
            Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
            Title = title;

            // Create chart type lists here.
            _ChartMainTypes = this.CreateChartTypeList();
            _ChartSubTypes = this.CreateChartSubTypeList();

            _ribbonControlPresenter = rcp;

            ListChartType.ItemsSource = _ChartMainTypes;
            ListViewChartSubType.ItemsSource = _ChartSubTypes;
            // The presenter's element is looked up among freshly built elements, so whether a row
            // matches depends on how ChartTypeElement compares for equality.
            int indexToSelect = ListViewChartSubType.Items.IndexOf(_ribbonControlPresenter.SelectedChartType);
            ListViewChartSubType.SelectedIndex = indexToSelect;
            ListViewChartSubType.ScrollIntoView(ListViewChartSubType.Items[indexToSelect]);

            // Setup the event handlers for List items to be activated or not.
            ListViewChartSubType.ItemContainerGenerator.StatusChanged += HandleChartSubTypeContainerGeneratorStatusChanged;
            // No ListViewItem containers exist yet at this point, so enabling and disabling rows
            // is deferred to these generator status events.
            ListChartType.ItemContainerGenerator.StatusChanged += HandleChartTypeContainerGeneratorStatusChanged;

            // KeyDown maps Escape and Return to Cancel and OK, and PreviewKeyDown stops Return
            // from reaching that handler while a button has focus.
            KeyDown += HandleKeyDown;
            PreviewKeyDown += HandlePreviewKeyDown;
        }

        /// <summary>
        /// Builds one element per chart type, nine in all, each with the Plain subtype except
        /// Stock, which uses HighLowClose.
        /// </summary>
        private List<ChartTypeElement> CreateChartTypeList()
        {
            return new List<ChartTypeElement>()
            {
                new ChartTypeElement(BusinessLayer.Report.ChartType.Column, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Column2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Line, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Line2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Pie, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Pie2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bar, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Bar2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Area, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Area2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Scatter, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Scatter2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Stock, BusinessLayer.Report.ChartSubtype.HighLowClose, true, false, Properties.Resources.Stock2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Doughnut, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Doughnut2, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bubble, BusinessLayer.Report.ChartSubtype.Plain, true, false, Properties.Resources.Bubble2, true)
            };
        }

        /// <summary>
        /// Each chart type contributes one header element with the flag pattern false, true, …,
        /// false, followed by its variants with false, false, …, true. Except for Stock, each
        /// header has the same type and subtype as the first item under it; the Stock header is
        /// Plain while its items start at HighLowClose.
        /// </summary>
        private List<ChartTypeElement> CreateChartSubTypeList()
        {
            return new List<ChartTypeElement>()
            {
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Column, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.StackedColumn, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Column, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.ClusteredColumn, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Column, BusinessLayer.Report.ChartSubtype.Stacked, false, false, Properties.Resources.StackedColumn, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Column, BusinessLayer.Report.ChartSubtype.PercentStacked, false, false, Properties.Resources._100PercentStackedColumn, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Line, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.Line, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Line, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.Line, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Line, BusinessLayer.Report.ChartSubtype.Smooth, false, false, Properties.Resources.Line, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Pie, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.Pie, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Pie, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.Pie, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Pie, BusinessLayer.Report.ChartSubtype.Exploded, false, false, Properties.Resources.ExplodedPie, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bar, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.ClusteredBar, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bar, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.ClusteredBar, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bar, BusinessLayer.Report.ChartSubtype.Stacked, false, false, Properties.Resources.StackedBar, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bar, BusinessLayer.Report.ChartSubtype.PercentStacked, false, false, Properties.Resources._100PercentStackedBar, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Area, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.Area, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Area, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.Area, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Area, BusinessLayer.Report.ChartSubtype.Stacked, false, false, Properties.Resources.StackedArea, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Area, BusinessLayer.Report.ChartSubtype.PercentStacked, false, false, Properties.Resources._100PercentArea, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Scatter, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.ScatterWithMarkersAndLines, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Scatter, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.ScatterWithMarkersAndLines, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Scatter, BusinessLayer.Report.ChartSubtype.Line, false, false, Properties.Resources.ScatterWithStraightLinesOnly, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Scatter, BusinessLayer.Report.ChartSubtype.SmoothLine, false, false, Properties.Resources.ScatterWithSmoothLinesOnly, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Stock, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.HiLowClose, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Stock, BusinessLayer.Report.ChartSubtype.HighLowClose, false, false, Properties.Resources.HiLowClose, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Stock, BusinessLayer.Report.ChartSubtype.OpenHighLowClose, false, false, Properties.Resources.OpenHiLowClose, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Stock, BusinessLayer.Report.ChartSubtype.Candlestick, false, false, Properties.Resources.VolumeHiLowClose, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Doughnut, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.Doughnut, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Doughnut, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.Doughnut, true),
                new ChartTypeElement(BusinessLayer.Report.ChartType.Doughnut, BusinessLayer.Report.ChartSubtype.Exploded, false, false, Properties.Resources._3DDoughnut, true),
                // Headers
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bubble, BusinessLayer.Report.ChartSubtype.Plain, false, true, Properties.Resources.Bubble, false),
                // items
                new ChartTypeElement(BusinessLayer.Report.ChartType.Bubble, BusinessLayer.Report.ChartSubtype.Plain, false, false, Properties.Resources.Bubble, true)
            };
        }

        /// <summary>
        /// Copies each element's IsChartTypeEnabled onto its ListViewItem. The method does nothing
        /// until the generator reports ContainersGenerated, because before that there are no
        /// containers to change.
        /// </summary>
        private void EnableDisableChartTypeInListView(ListView listView, ItemContainerGenerator listViewGenerator)
        {
            if (listViewGenerator != null && (listViewGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated))
            {
                ListViewItem listViewItem;

                foreach (ChartTypeElement element in listView.Items)
                {
                    // ContainerFromItem returns null for items that have no realized container,
                    // and those items are skipped; a later generation pass raises StatusChanged
                    // again and reruns this loop.
                    listViewItem = listViewGenerator.ContainerFromItem(element) as ListViewItem;
                    if (listViewItem != null)
                    {
                        listViewItem.IsEnabled = element.IsChartTypeEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the subtype list only when the main list's new type differs from the currently
        /// selected subtype's type. For example, choosing Pie while Column Stacked is selected
        /// jumps the subtype list, but choosing Pie while Pie Exploded is selected keeps Exploded.
        /// The same check stops the two handlers from re-selecting each other endlessly.
        /// </summary>
        private void HandleChartTypeSelectionChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.Selector source = e.Source as System.Windows.Controls.Primitives.Selector;
            ChartTypeElement newItem = source.SelectedItem as ChartTypeElement;

            ChartTypeElement listItem = ListViewChartSubType.SelectedItem as ChartTypeElement;

            if (newItem != null && (listItem == null || (newItem.Type != listItem.Type)))
            {
                // Searches the subtype list for the main list's element itself, so which row is
                // found depends on ChartTypeElement equality and on the list order.
                int indexToSelect = ListViewChartSubType.Items.IndexOf(ListChartType.SelectedItem);
                ListViewChartSubType.SelectedIndex = indexToSelect;
                ListViewChartSubType.ScrollIntoView(ListViewChartSubType.Items[indexToSelect]);
            }
        }

        /// <summary>
        /// Mirrors the subtype selection into the main list by looking the same element up there.
        /// </summary>
        private void HandleChartSubTypeSelectionChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.Selector source = e.Source as System.Windows.Controls.Primitives.Selector;
            ChartTypeElement listItem = source.SelectedItem as ChartTypeElement;

            int indexToSelect = ListChartType.Items.IndexOf(listItem);
            // If no main entry matches, IndexOf gives -1, which clears the main list's selection,
            // and the scroll below is skipped.
            ListChartType.SelectedIndex = indexToSelect;
            if (indexToSelect >= 0)
            {
                ListChartType.ScrollIntoView(ListChartType.Items[indexToSelect]);
            }
        }

        /// <summary>
        /// With no subtype selected, the presenter keeps its previous SelectedChartType, but the
        /// dialog still closes with DialogResult true.
        /// </summary>
        private void HandleOk(object sender, RoutedEventArgs e)
        {
            if (ListViewChartSubType.SelectedItem != null)
            {
                _ribbonControlPresenter.SelectedChartType = ListViewChartSubType.SelectedItem as ChartTypeElement;
            }
            DialogResult = true;
            Close();
        }

        private void HandleClose(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Lets the whole window answer Escape as Cancel and Return as OK, whichever control has
        /// focus.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                HandleClose(sender, e);
            }
            else if (Key.Return == e.Key)
            {
                HandleOk(sender, e);
            }
        }

        /// <summary>
        /// In WPF the preview and bubbling key events share one Handled flag. Marking Return here
        /// therefore keeps HandleKeyDown from treating it as OK while either button has focus.
        /// </summary>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                if (_btnCancel.IsFocused || _btnOk.IsFocused)
                {
                    // Eat the keyboard input if this button has focus, as the Return key will be used below, otherwise as a "Close".
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The sender is the main list's generator, and it is passed on so that the status check
        /// runs against it.
        /// </summary>
        private void HandleChartTypeContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            var containerGenerator = sender as ItemContainerGenerator;
            EnableDisableChartTypeInListView(ListChartType, containerGenerator);
        }

        /// <summary>
        /// This handler is the same as the one above, but for the subtype list's generator.
        /// </summary>
        private void HandleChartSubTypeContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            var containerGenerator = sender as ItemContainerGenerator;
            EnableDisableChartTypeInListView(ListViewChartSubType, containerGenerator);
        }
    }
}

namespace TorriRa.UI.ReportPropertyDialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using TorriRa.UI.Controls;

    /// <summary>
    /// Picks the data template for each subtype row: header elements get the header template, and
    /// every other ChartTypeElement gets the normal one.
    /// </summary>
    public class SubTypeItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate dt = null;

            // Anything that is not a ChartTypeElement gets null, which leaves the list's default
            // template in effect.
            if (item != null && item is ChartTypeElement)
            {
                ChartTypeElement element = item as ChartTypeElement;

                if (element.IsHeaderItem)
                {
                    // FindResource searches upward from the container through the element tree and
                    // then the application resources, and it throws if the key is not found.
                    dt = ((FrameworkElement)container).FindResource("SubChartHeaderType") as DataTemplate;
                }
                else
                {
                    dt = ((FrameworkElement)container).FindResource("SubChartType") as DataTemplate;
                }
            }
            return dt;
        }
    }

    /// <summary>
    /// Picks the container style for each subtype row and disables header rows, so headers cannot
    /// be selected.
    /// </summary>
    public class ChartSubTypeItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style st = null;

            // Resources are looked up from the ListView that owns the container, not from the
            // container itself.
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);

            if (item != null && item is ChartTypeElement)
            {
                ChartTypeElement element = item as ChartTypeElement;

                if (element.IsHeaderItem)
                {
                    ListViewItem listViewItem = container as ListViewItem;
                    // Disables the header container as soon as it is styled, without waiting for
                    // the generator status pass in the dialog.
                    listViewItem.IsEnabled = false;

                    st = itemsControl.FindResource("HeaderItemStyle") as Style;
                }
                else
                {
                    st = itemsControl.FindResource("ListViewItemStyleBase") as Style;
                }
            }
            // Items that are not ChartTypeElement get null, so no selected style is applied to
            // them.
            return st;
        }
    }
}
