/*
 * Edits the values of the RDL filter taken from the DataContext, without writing to that filter
 * itself. On Loaded it subscribes to the filter's PropertyChanged and chooses a ControlTemplate
 * from Resources by the filter's operator. Each template's pickers call the picker-loaded
 * handlers, which bind their enabled state to the inverse of a prompting property, fill selectors
 * with PotentialFilterValues and pre-select the filter's current values. User edits are raised as
 * FilterValueChanged events that carry the filter, a value index and the new value, for a listener
 * to apply. The shared _ignoringSelectionChanges flag keeps programmatic reselection by the two
 * workaround methods from echoing back as such events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using Border = System.Windows.Controls.Border;
using Expression = TorriRa.RDL.Expression;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Interaction logic for DataFilterValueControl.xaml
    /// </summary>
    public partial class DataFilterValueControl : UserControl
    {
        /// <summary>
        /// Direct routed event raised for every user edit. Index 0 and 1 address the first and
        /// second values, text entry uses the current value count as an append index, and a popup
        /// commit sends 0..n-1 followed by nulls.
        /// </summary>
        public static readonly RoutedEvent FilterValueChangedEvent =
            EventManager.RegisterRoutedEvent("FilterValueChanged", RoutingStrategy.Direct, typeof(FilterValueChangeHandler), typeof(DataFilterValueControl));

        /// <summary>
        /// Raised with plain RoutedEventArgs when a picker is first pressed after loading or when a
        /// popup is opened, asking listeners for sample data.
        /// </summary>
        public static readonly RoutedEvent SampleFilterDataRequestedEvent =
            EventManager.RegisterRoutedEvent("SampleFilterDataRequested", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataFilterValueControl));


        /// <summary>
        /// Read only inside HandleValuePickerLoad and assigned there as ItemsSource. With no change
        /// callback, a new value here does not reach pickers that have already loaded.
        /// </summary>
        public static readonly DependencyProperty PotentialFilterValuesProperty =
            DependencyProperty.Register(
                "PotentialFilterValues",
                typeof(IEnumerable),
                typeof(DataFilterValueControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));



        /// <summary>
        /// Read only through bindings made in HandleSingleValuePickerLoaded with
        /// InverseBoolConverter, so true disables the first picker and makes a combo box
        /// non-editable.
        /// </summary>
        public static readonly DependencyProperty Value0IsPromptingProperty =
           DependencyProperty.Register(
               "Value0IsPrompting",
               typeof(bool),
               typeof(DataFilterValueControl),
               new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));



        /// <summary>
        /// Counterpart for the second picker, bound in HandleSecondValuePickerLoaded.
        /// </summary>
        public static readonly DependencyProperty Value1IsPromptingProperty =
           DependencyProperty.Register(
               "Value1IsPrompting",
               typeof(bool),
               typeof(DataFilterValueControl),
               new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));


        /// <summary>
        /// Handlers receive FilterValueChangedEventArgs built by the handlers below.
        /// </summary>
        public event FilterValueChangeHandler FilterValueChanged
        {
            add { AddHandler(FilterValueChangedEvent, value); }
            remove { RemoveHandler(FilterValueChangedEvent, value); }
        }

        /// <summary>
        /// Backed by SampleFilterDataRequestedEvent; raised from element_PreviewMouseDown and
        /// HandleOpenValuePickerClicked.
        /// </summary>
        public event RoutedEventHandler SampleFilterDataRequested
        {
            add { AddHandler(SampleFilterDataRequestedEvent, value); }
            remove { RemoveHandler(SampleFilterDataRequestedEvent, value); }
        }

        /// <summary>
        /// This is a list object of possible filter values that may potentially be selected.
        /// </summary>
        public IEnumerable PotentialFilterValues
        {
            get { return (IEnumerable)GetValue(PotentialFilterValuesProperty); }
            set { SetValue(PotentialFilterValuesProperty, value); }
        }

        /// <summary>
        /// This is a boolean value indicating whether the filter being bound to this value control is prompting
        /// the user for a value when the report is run.  It is bound with an inverse boolean converter to
        /// enable or disable the first value picker.
        /// </summary>
        public bool Value0IsPrompting
        {
            get { return (bool)GetValue(Value0IsPromptingProperty); }
            set { SetValue(Value0IsPromptingProperty, value); }
        }

        public bool Value1IsPrompting
        {
            get { return (bool)GetValue(Value1IsPromptingProperty); }
            set { SetValue(Value1IsPromptingProperty, value); }
        }


        /// <summary>
        /// Grabs the data context of this control, which represents the ReportLink-compatible RDL Filter.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        internal TorriRa.RDL.Filter GetFilter()
        {
            // Returns null when the DataContext is not a Filter, and most callers dereference the
            // result unchecked, so a Filter context must be in place before Loaded.
            return this.DataContext as TorriRa.RDL.Filter;
        }

        /// <summary>
        /// One instance, shared by every selector, chooses item templates. The checks run in order:
        /// report-parameter expressions, then empty strings, then strings starting with "=", and
        /// anything else falls through to the base selector.
        /// </summary>
        private class FilterValueItemContainerTemplateSelector : DataTemplateSelector
        {
            private DataFilterValueControl _owner;
            internal FilterValueItemContainerTemplateSelector(DataFilterValueControl owner)
            {
                _owner = owner;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                Expression str = item as Expression;
                FunctionReportParameter frp;
                // Checked first, so an Expression that resolves to a report parameter never
                // reaches the string tests.
                if (str != null && DataFiltersControlPresenter.TryGetFunctionReportParameterFromExpr(str, out frp))
                {
                    return Appearance.DataTemplates.Instance["FilterValueReportParameterExpression"] as DataTemplate;
                }
                if (item is string)
                {
                    string s =  item.ToString();
                    if (string.IsNullOrEmpty(s))
                    {
                        return Appearance.DataTemplates.Instance["EmptyStringTemplate"] as DataTemplate;
                    }
                    else if (s.Trim().StartsWith("="))
                    {
                        FunctionField ff;
                        FunctionSystem fs;
                        // The date-time template depends on the filter's own FilterExpression, not
                        // on the item. For example, when that expression yields a FunctionSystem
                        // whose Func equals the Month operation's name, every "=" item gets the
                        // month template.
                        ValueConverters.DataFieldConverter.GetFieldFromExpression(_owner.GetFilter().FilterExpression, out ff, out fs);
                        if(fs != null && (fs.Func == DateTimeFieldOperation.Month.ToString()))
                        {
                            return Appearance.DataTemplates.Instance["DateTimeExpressionMonthTemplate"] as DataTemplate;
                        }
                        else if(fs != null && (fs.Func == DateTimeFieldOperation.Weekday.ToString()))
                        {
                           
                            return Appearance.DataTemplates.Instance["DateTimeExpressionWeekdayTemplate"] as DataTemplate;
                        }

                        // Used for "=" strings when the filter expression has no FunctionSystem or
                        // its function is neither Month nor Weekday.
                        return Appearance.DataTemplates.Instance["DateTimeExpressionTemplate"] as DataTemplate;
                    }
                
                }
                // The base DataTemplateSelector returns null, leaving the item to default
                // rendering.
                return base.SelectTemplate(item, container);
            }
        }

        /// <summary>
        /// True only while the two workaround methods run, so their selection changes raise no
        /// FilterValueChanged.
        /// </summary>
        private bool _ignoringSelectionChanges;
        /// <summary>
        /// Created once per control and assigned to every picker's ItemTemplateSelector.
        /// </summary>
        private DataTemplateSelector _templateSelector;

        public DataFilterValueControl()
        {
            InitializeComponent();

            // The filter subscription is made on Loaded and removed on Unloaded, so the filter's
            // PropertyChanged does not keep calling a control that has unloaded.
            Loaded += DataFilterValueControl_Loaded;
            Unloaded += DataFilterValueControl_Unloaded;
            _templateSelector = new FilterValueItemContainerTemplateSelector(this);
        }

        /// <summary>
        /// Replaces the whole ControlTemplate according to the operator. The seven comparison-style
        /// operators share one template, and top/bottom N and top/bottom percent share one each.
        /// Any other operator builds its key from its name, so an operator named X looks up
        /// "FilterOpTemplate.X".
        /// </summary>
        private void ApplyFilterOperator()
        {
            FilterOperator filterOp = this.GetFilter().Operator;
            string model;
            switch (filterOp)
            {
                case FilterOperator.Equal:
                case FilterOperator.GreaterThan:
                case FilterOperator.GreaterThanOrEqual:
                case FilterOperator.LessThan:
                case FilterOperator.LessThanOrEqual:
                case FilterOperator.Like:
                case FilterOperator.NotEqual:
                    {
                        model = "FilterOpTemplate.BinaryComparisonOperator";
                        break;
                    }
                case FilterOperator.TopN:
                case FilterOperator.BottomN:
                    {
                        model = "FilterOpTemplate.TopOrBottomN";
                        break;
                    }
                case FilterOperator.TopPercent:
                case FilterOperator.BottomPercent:
                    {
                        model =  "FilterOpTemplate.TopOrBottomPercent";
                        break;
                    }
                default:
                    {
                        model = "FilterOpTemplate." + this.GetFilter().Operator.ToString();
                        break;
                    }
            }

            // A key missing from Resources gives null, which leaves the control with no template.
            this.Template = (ControlTemplate)Resources[model];
        }

        private void DataFilterValueControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.GetFilter().PropertyChanged += RdlFilterPropertyChanged;
            // Applied on every load, because the operator may have changed while the control was
            // unloaded and no change notices arrived then.
            ApplyFilterOperator();
        }

        private void DataFilterValueControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.GetFilter().PropertyChanged -= RdlFilterPropertyChanged;
        }

        private void HandleNumericUpDownValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // A numeric picker always edits value 0.
            RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), 0, e.NewValue));
        }

        /// <summary>
        /// One lost-focus handler, dispatched by sender type. A combo box sends its text as value 0
        /// even when unchanged, a DockPanel closes its popup, and a text box appends its text.
        /// </summary>
        private void HandleSingleValueLostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                string itemString = cb.Text;
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), 0, itemString));
                return;
            }


            DockPanel popupHost = sender as DockPanel;
            if (popupHost != null)
            {
                
                // Skips the case where focus only moved between elements inside the panel.
                if (!popupHost.IsKeyboardFocusWithin)
                {
                    foreach (UIElement elem in popupHost.Children)
                    {
                        Popup pop = elem as Popup;
                        if (pop != null)
                        {
                            // Focus that moved into the popup keeps it open; only the first Popup
                            // child is considered.
                            if (pop.IsKeyboardFocusWithin)
                                break;
                            
                            // close the popup if it was open (maintains this state through lost focus)
                            pop.IsOpen = false;

                            break;
                        }
                    }
                }
                return;
            }

            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                SaveTextboxFilterValue(tb);
            }
        }

        /// <summary>
        /// Appends a value: with two values already in the filter, the text goes out as index 2.
        /// Clearing the box afterwards means a later LostFocus finds it empty and raises nothing,
        /// so Enter followed by a focus change commits only once.
        /// </summary>
        private void SaveTextboxFilterValue(TextBox tb)
        {
            // empty textboxes are dead-ends
            if (!string.IsNullOrEmpty(tb.Text))
            {
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), GetFilter().FilterValues.Count, tb.Text));
                tb.Text = String.Empty;
            }
        }

        private void HandleKeyDownValueInputTextBox(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            // Enter commits the same way as losing focus; other keys are left alone.
            if (e.Key == Key.Return)
            {
                SaveTextboxFilterValue(tb);
            }
        }

        private void HandleSecondValueLostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Typed text is sent only when nothing is selected, so a chosen item is not replaced
            // by its display text.
            if (cb != null && cb.SelectedItem == null)
            {
                string itemString = cb.Text;
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), 1, itemString));
            }
        }

        private void HandleSingleValueSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Ignores the null selection left by clearing, and any change made while the
            // workaround methods run.
            if (cb != null && cb.SelectedItem != null && !_ignoringSelectionChanges)
            {
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), 0, cb.SelectedItem));
            }
        }

        private void HandleSecondValueSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null && cb.SelectedItem != null && !_ignoringSelectionChanges)
            {
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), 1, cb.SelectedItem));
            }
        }

        /// <summary>
        /// Handles Loaded for whichever first-value element the current template uses: a Selector,
        /// a NumericUpDown or a TextBlock. Every branch first binds IsEnabled to the inverse of
        /// Value0IsPrompting.
        /// </summary>
        private void HandleSingleValuePickerLoaded(object sender, RoutedEventArgs e)
        {

            FrameworkElement el = (FrameworkElement)sender;

            Binding lockValuesEnabledBinding = new Binding(Value0IsPromptingProperty.Name) { Converter = ValueConverters.InverseBoolConverter.Instance, Source = this };
            el.SetBinding(FrameworkElement.IsEnabledProperty, lockValuesEnabledBinding);
            Selector itemsCtrl = sender as Selector;
            if (itemsCtrl != null)
            {
                el.PreviewMouseDown += element_PreviewMouseDown;
                // Runs before SelectionChanged is subscribed, so pre-selecting the filter's
                // current value raises no FilterValueChanged.
                HandleValuePickerLoad(itemsCtrl, 0);
                itemsCtrl.SelectionChanged += HandleSingleValueSelectionChanged;

                // For a selector hosted in a popup, the element holding that popup is also
                // disabled while prompting, and focus moves to the selector.
                Popup parentPopup = CommonTools.FindFirstAncestor<Popup>(itemsCtrl);
                if (parentPopup != null)
                {
          
                    FrameworkElement grandparent = parentPopup.Parent as FrameworkElement;
                    grandparent.SetBinding(FrameworkElement.IsEnabledProperty, lockValuesEnabledBinding);
                    itemsCtrl.Focus();
                }
                ComboBox cb = itemsCtrl as ComboBox;
                if(cb != null)
                {
                    // The same inverse binding makes the combo box non-editable while prompting.
                    cb.SetBinding(ComboBox.IsEditableProperty, lockValuesEnabledBinding);
                }
           
                return;
            }

            NumericUpDown numericUpDown = sender as NumericUpDown;
            if (numericUpDown != null)
            {
                // A values string that does not parse as a decimal leaves the picker's value as it was.
                decimal value;
                if (decimal.TryParse(DataFiltersControlPresenter.GetFilterValuesString(GetFilter()), out value))
                    numericUpDown.Value = value;
                // Both handlers are removed again in HandleValuePickerUnloaded.
                numericUpDown.Unloaded += HandleValuePickerUnloaded;
                numericUpDown.ValueChanged += HandleNumericUpDownValueChanged;
              
                return;
            }

            TextBlock tb = sender as TextBlock;
            if (tb != null)
            {
                // A TextBlock only shows the current values as one string and asks for sample data
                // on its first press.
                el.PreviewMouseDown += element_PreviewMouseDown;
                tb.Text = DataFiltersControlPresenter.GetFilterValuesString(GetFilter());
            }

        }

        /// <summary>
        /// One-shot per subscription: the handler removes itself, so sample data is requested once
        /// per picker load, not on every click.
        /// </summary>
        void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement el = (FrameworkElement)sender;
            el.PreviewMouseDown -= element_PreviewMouseDown;
            RaiseEvent(new RoutedEventArgs(SampleFilterDataRequestedEvent, this));
        }

        /// <summary>
        /// Unlike the first picker, the press handler is attached to any element type here, while
        /// only a ComboBox is filled with items.
        /// </summary>
        private void HandleSecondValuePickerLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement el = (FrameworkElement)sender;

            Binding lockValuesEnabledBinding = new Binding(Value1IsPromptingProperty.Name) { Converter = ValueConverters.InverseBoolConverter.Instance, Source = this };
            el.SetBinding(FrameworkElement.IsEnabledProperty, lockValuesEnabledBinding);
            el.PreviewMouseDown += element_PreviewMouseDown;

            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                // Pre-selection happens before SelectionChanged is subscribed, as in the first
                // picker.
                HandleValuePickerLoad(cmb, 1);
                cmb.SelectionChanged += HandleSecondValueSelectionChanged;
                cmb.SetBinding(ComboBox.IsEditableProperty, lockValuesEnabledBinding);
            }

        }

        /// <summary>
        /// Gives the selector the shared template selector and the potential values, then records
        /// it with its value index for the workaround methods. The ContainsKey guard stops a
        /// reloaded selector from throwing on a duplicate key.
        /// </summary>
        private void HandleValuePickerLoad(Selector itemsCtrl, int valueIdx)
        {
            itemsCtrl.ItemTemplateSelector = _templateSelector;
            itemsCtrl.ItemsSource = this.PotentialFilterValues;

            if (!_valueSelectors.ContainsKey(itemsCtrl))
                _valueSelectors.Add(itemsCtrl, valueIdx);

            SelectFilterValuesInList(itemsCtrl, valueIdx);

            itemsCtrl.Unloaded += HandleValuePickerUnloaded;
        }

        /// <summary>
        /// A multi-select ListBox has its selection replaced by every current value. Any other
        /// selector takes only the first one, so values A and B on a ComboBox select A. An empty
        /// sequence leaves the existing selection as it was.
        /// </summary>
        private void SelectFilterValuesInList(Selector itemsCtrl, int valueIdx)
        {
            IEnumerable filterVals = DataFiltersControlPresenter.GetCurrentFilterValues(GetFilter(), valueIdx, PotentialFilterValues);
            ListBox listBox = itemsCtrl as ListBox;
            if (listBox != null && listBox.SelectionMode == SelectionMode.Multiple)
            {
                listBox.UnselectAll();
                foreach (object currVal in filterVals)
                {
                    listBox.SelectedItems.Add(currVal);
                }
            }
            else
            {
                foreach (object currVal in filterVals)
                {
                    itemsCtrl.SelectedItem = currVal;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the handlers attached at load, matched by sender type, so reloading a template
        /// does not stack duplicate subscriptions.
        /// </summary>
        private void HandleValuePickerUnloaded(object sender, RoutedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                cmb.SelectionChanged -= HandleSingleValueSelectionChanged;
                cmb.Unloaded -= HandleValuePickerUnloaded;
                return;
            }

            NumericUpDown numericUpDown = sender as NumericUpDown;
            if (numericUpDown != null)
            {
                numericUpDown.Unloaded -= HandleValuePickerUnloaded;
                numericUpDown.ValueChanged -= HandleNumericUpDownValueChanged;
                return;
            }
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                listBox.Unloaded -= HandleValuePickerUnloaded;
            }
        }

        /// <summary>
        /// Maps each loaded selector to its value index (0 or 1). Entries are added in
        /// HandleValuePickerLoad and read by the workaround methods.
        /// </summary>
        private Dictionary<Selector, int> _valueSelectors = new Dictionary<Selector, int>(4);

        /// <summary>
        /// Only Operator changes matter here, because a new operator can need a different template.
        /// </summary>
        private void RdlFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {            
            switch (e.PropertyName)
            {
                case "Operator":
                    ApplyFilterOperator();
                    break;
            }
        }

        /// <summary>
        /// Marks mouse moves inside the popup as handled so they stop routing further.
        /// </summary>
        private void OnPopupMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void HandleClosePopupClicked(object sender, RoutedEventArgs e)
        {
            // The close button must sit inside the popup; the commit then works from that popup.
            Popup parentPopup = CommonTools.FindFirstAncestor<Popup>((Button)sender);
      
            CommitPopupChanges(parentPopup);
        }

        /// <summary>
        /// Toggles the first Popup among the button's siblings and raises the sample-data request
        /// only when opening it.
        /// </summary>
        private void HandleOpenValuePickerClicked(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                Panel t  = (Panel)b.Parent;
                foreach (UIElement elem in t.Children)
                {
                    Popup p = elem as Popup;
                    if (p != null)
                    {
                        bool show = !p.IsOpen;
                        if (show)
                            RaiseEvent(new RoutedEventArgs(SampleFilterDataRequestedEvent, this));
                        p.IsOpen = show;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Expects the popup's Child to be a Border around a Panel that holds a ListView, and the
        /// casts throw if it is not. An empty selection leaves the popup open and raises nothing.
        /// </summary>
        private void CommitPopupChanges(Popup popup)
        {
            ListView listView = null;
            Border border = (Border)popup.Child;
            Panel panel = (Panel)border.Child;
            foreach(UIElement el in panel.Children)
            {
                if (el is ListView)
                {
                    listView = (ListView)el;
                    break;
                }
            }

            if (listView.SelectedItems.Count == 0)
                return;
           
            popup.IsOpen = false;
            // Copying first keeps the loop independent of SelectedItems, which listeners of the
            // raised events may change while it runs.
            object[] itemsCopy = new object[listView.SelectedItems.Count];
            listView.SelectedItems.CopyTo(itemsCopy, 0);
            int i = 0;
            foreach(object selectedItem in itemsCopy)
            {
                // Selected items become values 0..n-1 in the order SelectedItems holds them.
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), i++, selectedItem));
            }
            // Trims surplus values by sending null for the current last index. The loop ends only
            // when FilterValues.Count falls to the selection count, so a listener must remove a
            // value when given null. With four values and two selected, nulls go to index 3 and
            // then index 2.
            while (i<GetFilter().FilterValues.Count && itemsCopy.Length < GetFilter().FilterValues.Count)
            {
                RaiseEvent(new FilterValueChangedEventArgs(FilterValueChangedEvent, this, GetFilter(), GetFilter().FilterValues.Count - 1, null));
            }

            // Refreshes the summary TextBlock beside the popup so it shows the committed values.
            Panel parentPanel = (Panel)popup.Parent;
            foreach (UIElement el in parentPanel.Children)
            {
                TextBlock tb = el as TextBlock;
                if (tb != null)
                {
                    tb.Text = DataFiltersControlPresenter.GetFilterValuesString(GetFilter());
                    break;
                }
            }
        }

        /// <summary>
        /// Enter commits and Escape closes without committing, and both are marked handled. Any
        /// other key returns early and stays unhandled.
        /// </summary>
        private void HandlePopupKeyDown(object sender, KeyEventArgs args)
        {
            Popup p = (Popup)sender;
            if (args.Key == Key.Return)
            {                
                CommitPopupChanges(p);
            }
            else if (args.Key == Key.Escape)
                p.IsOpen = false;
            else
                return;
            args.Handled = true;
        }

        /// <summary>
        /// Clears the selection of every recorded selector: UnselectAll for a ListBox,
        /// SelectedIndex -1 for the rest. The flag suppresses FilterValueChanged during this, and
        /// finally resets it even if clearing throws.
        /// </summary>
        internal void WpfBugWorkaroundUnselectEverything()
        {
            _ignoringSelectionChanges = true;
            try
            {
                foreach (KeyValuePair<Selector, int> valSelector in _valueSelectors)
                {
                    ListBox lb = valSelector.Key as ListBox;
                    if (lb != null)
                    {
                        lb.UnselectAll();
                    }
                    else
                    {
                        valSelector.Key.SelectedIndex = -1;
                    }
                }
            }
            finally
            {
                _ignoringSelectionChanges = false;
            }
        }

        /// <summary>
        /// Restores each recorded selector from the filter's current values, using its stored
        /// index, with the flag set so the restored selection is not sent back as an edit.
        /// </summary>
        internal void WpfBugWorkaroundReselectEverything()
        {
            _ignoringSelectionChanges = true;
            try
            {
                foreach (KeyValuePair<Selector, int> valSelector in _valueSelectors)
                {
                    SelectFilterValuesInList(valSelector.Key, valSelector.Value);
                }
            }
            finally
            {
                _ignoringSelectionChanges = false;
            }
        }
        }
}
