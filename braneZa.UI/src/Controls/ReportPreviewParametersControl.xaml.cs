/*
 * Shows report parameters for editing and writes the user's choices back onto the VisibleParameter
 * objects held in the control's "Parameters" resource; the display button then raises
 * DisplayReportClick. A parameter can get a single pick from a list, a multi-pick or a null
 * choice. For multi-pick, the converter turns a VisibleParameter into ValuePairs that are checked
 * where the value is already in SelectedValues. HandleMultiSelectNullValue then arms a flag, so
 * that the next HandleMultiSelectionChanged rebuilds SelectedValues and the combo text from the
 * checked pairs. ParameterTemplateSelector picks the row template for each parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using TorriRa.UI.Viewer;
using System.Collections.ObjectModel;

namespace TorriRa.UI.Controls
{
    public partial class ReportPreviewParametersControl : UserControl, IReportPreviewParametersControl
    {
          /// <summary>
          /// Set by HandleMultiSelectNullValue and reset by HandleMultiSelectionChanged; while
          /// false, selection-change calls on a multi-select box change nothing.
          /// </summary>
          bool _multiSelectionChange = false;

        public event EventHandler DisplayReportClick;
        
        public ReportPreviewParametersControl()
        {
            InitializeComponent();

            // The click is routed through OnDisplayReportClick, which raises DisplayReportClick
            // only when it has subscribers.
            _displayReportButton.Click += new RoutedEventHandler((sender, e) => OnDisplayReportClick());
        }

        public VisibleParameters ParametersCollection
        {
            get
            {
                // The lookup uses this control's own Resources, and the cast expects the
                // provider's Data to be a VisibleParameters instance.
                ObjectDataProvider requestedObject = this.Resources["Parameters"] as ObjectDataProvider;
                return (VisibleParameters)requestedObject.Data;
            }
        }

        public bool DisplayReportButtonEnabled
        {
            get
            {
                return _displayReportButton.IsEnabled;
            }

            set
            {
                _displayReportButton.IsEnabled = value;
            }
        }

        void HandleMultiSelectionChanged(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            // Returns without work unless a preceding HandleMultiSelectNullValue call armed the
            // flag.
            if (box == null || _multiSelectionChange == false)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            VisibleParameter param = box.DataContext as VisibleParameter;
            if (param != null)
            {
                // ItemsSource is expected to be the ValuePairs built by
                // ConvertToObservableCollecionFromDictionary.
                ValuePairs list = (ValuePairs)box.ItemsSource;
                // Cleared first, so afterwards SelectedValues holds exactly the checked items, in
                // list order.
                param.SelectedValues.Clear();

                foreach (ValuePair item in list)
                {
                    // Second is the checked flag and First the label; for A checked, B unchecked
                    // and C checked, the text becomes "A, C" and SelectedValues becomes the values
                    // of A and C.
                    if (item.Second == true)
                    {
                        if (sb.Length != 0)
                        {
                            sb.Append(", ");
                        }

                        param.SelectedValues.Add(item.Value);
                        sb.Append(item.First);
                    }
                }
            }

             
            // Runs even when the DataContext is not a VisibleParameter, so the text is emptied and
            // the flag is disarmed.
            box.Text = sb.ToString();
            _multiSelectionChange = false;
        }

        void HandleMultiSelectNullValue(object sender, RoutedEventArgs e)
        {
            _multiSelectionChange = true;
        }

        void HandleNullValueChange(object sender, RoutedEventArgs e)
        {
            CheckBox box = sender as CheckBox;
            VisibleParameter param = box.DataContext as VisibleParameter;
            // An unchecked or indeterminate box stores an empty string, and a checked box stores
            // null, so null marks the null choice.
            if (box.IsChecked == null || box.IsChecked.Value == false)
            {
                param.SelectedValue = String.Empty;
                return;
            }

            param.SelectedValue = null;
        }

        void HandleItemSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            VisibleParameter param = box.DataContext as VisibleParameter;
            ParameterValue value = (ParameterValue)box.SelectedItem;
            // A cleared selection (null SelectedItem) leaves the parameter's current value in
            // place.
            if (value != null)
            {
                param.SelectedValue = value.Value;           
            }
        }

        void OnDisplayReportClick()
        {
            if (DisplayReportClick != null)
            {
                DisplayReportClick(this, EventArgs.Empty);
            }
        }
    }

    public class ConvertToObservableCollecionFromDictionary : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            ValuePairs list = new ValuePairs();
            VisibleParameter visibleParameter = value as VisibleParameter;
            if (visibleParameter != null)
            {
                // Tracks values already marked, so if Values repeats a selected value, only its
                // first entry is checked and later duplicates are listed unchecked.
                List<object> processedItems = new List<object>();
                foreach (ParameterValue param in visibleParameter.Values)
                {
                    bool isSelected = false;
                    if ( !processedItems.Contains(param.Value ) && 
                        visibleParameter.SelectedValues.Contains(param.Value))
                    {
                        isSelected = true;
                        processedItems.Add(param.Value);
                    }
                    list.Add(new ValuePair(param.Label, isSelected, param.Value));
                }
            }
            
            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// A shared instance, so XAML can reference the converter without creating a new one.
        /// </summary>
        public static readonly ConvertToObservableCollecionFromDictionary Instance = new ConvertToObservableCollecionFromDictionary();
    }
     
    public class ParameterTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not VisibleParameter get a null template.
            DataTemplate template = null;

            VisibleParameter parameter = item as VisibleParameter;

            if (parameter != null)
            {
                string parameterDataTemplateName;
                // Typed entry wins over multi-select: an editable field (every parameter has a data type)
                // always gets the entry template, even if MultiSelect is set.
                if (parameter.EditableField)
                {
                    parameterDataTemplateName = "UserEnteredParameterTemplate";
                }
                else if (parameter.MultiSelect == true )
                {
                    parameterDataTemplateName = "MultiSelectParameterTemplate";
                }
                else
                {
                    parameterDataTemplateName = "SelectionParameterTemplate";
                }

                // FindResource searches the container's resource tree and throws if the named
                // template is absent.
                template = (DataTemplate)((FrameworkElement)container).
                   FindResource(parameterDataTemplateName);
            }
            return template;
        }
    }

    class ValuePairs : ObservableCollection<ValuePair>
    {

    }
    
    /// <summary>
    /// First holds the label and Second holds the checked state; Value carries the underlying
    /// parameter value that goes into SelectedValues.
    /// </summary>
    class ValuePair : Pair<string, bool>
    {
        object _value;

        internal ValuePair(string label, bool isSelected, object value )
            :base( label, isSelected)
        {
            _value = value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
