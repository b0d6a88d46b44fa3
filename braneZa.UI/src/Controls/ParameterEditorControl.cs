namespace TorriRa.UI.Controls
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Data;
    using System.Windows.Media;

    using TorriRa;
    using Common = TorriRa.Common;
    using RDL = TorriRa.RDL;
    using TorriRa.UI.ValueConverters;

    /// <summary>
    /// Interaction logic for ParameterEditorControl.xaml
    /// </summary>
    public partial class ParameterEditorControl : UserControl, IParameterEditorControl
    {
        private RDL.ReportParameter _parameter;
        private RDL.ReportParameter _dummyParameter;

        private RowValues _validValuesValues;
        private RowValues _defaultValueValues;

        /// <summary>
        /// Raised when an expression should be built for a value.
        /// </summary>
        public event EventHandler BuildExpressionClick;

        /// <summary>
        /// Initializes a new instance of the ParameterEditorControl class, in modifying mode.
        /// </summary>
        /// <param name="dsCollection">The Datasets from the report's definition</param>
        /// <param name="parameter">The parameter being edited</param>
        /// <param name="dummyParameter">The Parameter used to evaluate expressions.</param>
        public ParameterEditorControl(RDL.DataSets dsCollection, RDL.ReportParameter parameter, RDL.ReportParameter dummyParameter)
        {
            this.InitializeComponent();
            _parameter = parameter;
            _dummyParameter = dummyParameter;
            this.DataContext = parameter;

            // With no prompt, the prompt box is filled with the display name. A non-empty prompt
            // comes in through the OneWay binding instead.
            if (string.IsNullOrEmpty(_parameter.Prompt))
            {
                _txtDisplayName.Text = _parameter.DisplayName;
            }

            // Each query section gets its own view over the same dataset collection, so the two
            // Dataset combo boxes can track a current item apart from each other through
            // IsSynchronizedWithCurrentItem.
            CollectionView validValueDatasetsView = new CollectionView(dsCollection);
            CollectionView defaultValueDatasetsView = new CollectionView(dsCollection);

            {
                // Visibility of the single-value default box depends on the Multi-value check box
                // state, the selected default value source and whether that check box is enabled.
                // VisibilityMultiValueConverter interprets them with the "SingleValue" parameter.
                MultiBinding multibinding = new MultiBinding();
                Binding bind = new Binding("IsChecked");
                bind.Source = this._cbMultiValue;
                multibinding.Bindings.Add(bind);
                bind = new Binding("SelectedIndex");
                bind.Source = this._lbDefaultValues;
                multibinding.Bindings.Add(bind);
                bind = new Binding("IsEnabled");
                bind.Source = this._cbMultiValue;
                multibinding.Bindings.Add(bind);

                multibinding.Converter = VisibilityMultiValueConverter.Instance;
                multibinding.ConverterParameter = "SingleValue";

                _gridSingleValueDefaultValue.SetBinding(Grid.VisibilityProperty, multibinding);
            }

            {
                // The same three inputs control the multi-value default grid. Only the converter
                // parameter differs, so exactly the layout that matches the mode is chosen.
                MultiBinding multibinding = new MultiBinding();
                Binding bind = new Binding("IsChecked");
                bind.Source = this._cbMultiValue;
                multibinding.Bindings.Add(bind);
                bind = new Binding("SelectedIndex");
                bind.Source = this._lbDefaultValues;
                multibinding.Bindings.Add(bind);
                bind = new Binding("IsEnabled");
                bind.Source = this._cbMultiValue;
                multibinding.Bindings.Add(bind);

                multibinding.Converter = VisibilityMultiValueConverter.Instance;
                multibinding.ConverterParameter = "MultiValue";

                _lvMultiValueDefaultValue.SetBinding(ListView.VisibilityProperty, multibinding);
            }

            // The rows keep references to the data type combo box and the allow blank and allow
            // null check boxes, so they read those settings live when a value is entered and do
            // not work from a copy.
            _validValuesValues = new RowValues(this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox);

            // Index 0 is "Specify values". Index 1, the query option, is selected only when the
            // parameter holds a dataset reference.
            _lbAvailableValues.SelectedIndex = 0;
            if (_parameter.HasValidValues)
            {
                if (_parameter.ValidValues.DataSetReference != null)
                {
                    _lbAvailableValues.SelectedIndex = 1;
                    SetViewToCurrentDatasetSelection(validValueDatasetsView, _parameter.ValidValues.DataSetReference.DataSetName);
                    this._cmbValidValuesLabelField.Text = _parameter.ValidValues.DataSetReference.LabelField;
                    this._cmbValidValuesValueField.Text = _parameter.ValidValues.DataSetReference.ValueField;
                }
                else if (_parameter.ValidValues.ParameterValues != null)
                {
                    string valueString;
                    foreach (RDL.ParameterValue pv in _parameter.ValidValues.ParameterValues)
                    {
                        // A value that is absent becomes Constants.NullValueString. Null and empty
                        // sources become localized placeholder strings, so the grid never shows an
                        // empty cell for either one.
                        valueString = pv.HasValue ? CheckForNullorBlankString(pv.Value.Source) : Constants.NullValueString;
                        _validValuesValues.Add(new ValidValuesValue(false, CheckForNullorBlankString(pv.Label.Source), valueString, this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox, _dummyParameter));
                    }
                }
            }

            // Add in the blank row
            _validValuesValues.Add(new ValidValuesValue(true, string.Empty, string.Empty, this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox, _dummyParameter));

            _lvValidValues.ItemsSource = _validValuesValues;

            _defaultValueValues = new RowValues(this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox);

            // Index 2 is "No default value". It stays selected unless the parameter has a default
            // value coming from a dataset or from a list of values.
            _lbDefaultValues.SelectedIndex = 2;
            if (_parameter.HasDefaultValue)
            {
                if (_parameter.DefaultValue.DataSetReference != null)
                {
                    _lbDefaultValues.SelectedIndex = 1;

                    // ValidValues is checked for null here because the default value branch does
                    // not depend on HasValidValues.
                    if (_parameter.ValidValues != null
                        && _parameter.ValidValues.DataSetReference != null
                        && _parameter.DefaultValue.DataSetReference.DataSetName.Equals(_parameter.ValidValues.DataSetReference.DataSetName))
                    {
                        // When both queries use the same dataset, the default value view is set to
                        // the position the available values view already found, so the lookup is
                        // not repeated. Both views wrap the same dsCollection, so their positions
                        // match.
                        defaultValueDatasetsView.MoveCurrentToPosition(validValueDatasetsView.CurrentPosition);
                    }
                    else
                    {
                        SetViewToCurrentDatasetSelection(defaultValueDatasetsView, _parameter.DefaultValue.DataSetReference.DataSetName);
                    }
                    this._cmbDefaultValueValueField.Text = _parameter.DefaultValue.DataSetReference.ValueField;
                }
                else if (_parameter.DefaultValue.Values != null)
                {
                    _lbDefaultValues.SelectedIndex = 0;
                    // A single stored value on a single-value parameter goes to the one-line
                    // expression box. Several values, or any multi-value parameter, fill the grid
                    // instead, one row for each expression.
                    if (_parameter.DefaultValue.Values.Count == 1 && !_parameter.MultiValue)
                    {
                        DefaultValueExpression.TheValue = CheckForNullorBlankString(_parameter.DefaultValue.Values[0].Source);
                    }
                    else
                    {
                        foreach (RDL.Expression exp in _parameter.DefaultValue.Values)
                        {
                            _defaultValueValues.Add(new DefaultValueValue(false, CheckForNullorBlankString(exp.Source), this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox, _dummyParameter));
                        }
                    }
                }
            }

            // Add in the blank row
            _defaultValueValues.Add(new DefaultValueValue(true, string.Empty, this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox, _dummyParameter));
            _lvMultiValueDefaultValue.ItemsSource = _defaultValueValues;

            this._gridDatasetReferenceAvailableValues.DataContext = validValueDatasetsView;
            this._gridDatasetReferenceDefaultValue.DataContext = defaultValueDatasetsView;

            {
                // The Up arrow is enabled from the number of rows and the selected index. The
                // converter receives both so it can account for the first row and the blank last
                // row.
                MultiBinding multibinding = new MultiBinding();
                Binding bind = new Binding("ItemsSource.Count");
                bind.Source = this._lvValidValues;
                multibinding.Bindings.Add(bind);
                bind = new Binding("SelectedIndex");
                bind.Source = this._lvValidValues;
                multibinding.Bindings.Add(bind);

                multibinding.Converter = MoveArrowKeyEnablerConverter.Instance;
                multibinding.ConverterParameter = "MoveUp";

                _btnMoveUp.SetBinding(Button.IsEnabledProperty, multibinding);
            }

            {
                MultiBinding multibinding = new MultiBinding();
                Binding bind = new Binding("ItemsSource.Count");
                bind.Source = this._lvValidValues;
                multibinding.Bindings.Add(bind);
                bind = new Binding("SelectedIndex");
                bind.Source = this._lvValidValues;
                multibinding.Bindings.Add(bind);

                multibinding.Converter = MoveArrowKeyEnablerConverter.Instance;
                multibinding.ConverterParameter = "MoveDown";

                _btnMoveDown.SetBinding(Button.IsEnabledProperty, multibinding);
            }
        }

        /// <summary>
        /// Get the ComboBox for Data Type.
        /// </summary>
        public System.Windows.Controls.ComboBox DataTypeComboBox
        {
            get
            {
                return _cmbDataType;
            }
        }

        /// <summary>
        /// Get the checkbox for Allow Blank.
        /// </summary>
        public System.Windows.Controls.CheckBox AllowBlankCheckBox
        {
            get
            {
                return _cbAllowBlank;
            }
        }

        /// <summary>
        /// Get the checkbox for Allow Null.
        /// </summary>
        public System.Windows.Controls.CheckBox AllowNullCheckBox
        {
            get
            {
                return _cbAllowNull;
            }
        }

        /// <summary>
        /// Respond to a check box changing.
        /// </summary>
        /// <param name="sender">The check box.</param>
        /// <param name="e">Some arguments.</param>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            // Quickest workaround to get the assigned/parsed values to update to the values that are acceptable
            if (DefaultValueExpression != null)
            {
                // Assigning the value to itself pushes it back through the row's setter, so it is
                // parsed again against the newly checked or unchecked flag and the displayed text
                // follows.
                DefaultValueExpression.TheValue = DefaultValueExpression.TheValue;
            }
        }

        private string CheckForNullorBlankString(string target)
        {
            // A null target gives the localized null text and an empty string gives the localized
            // blank text. Any other string comes back unchanged.
            if (String.Equals(target, null))
            {
                return TorriRa.Common.CommonResources.GetString("UIControls.ParameterEditorControl.NullValue");
            }
            else if (String.Equals(target, string.Empty))
            {
                return TorriRa.Common.CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
            }
            return target;
        }

        /// <summary>
        /// Respond to the data type combo box changing.
        /// </summary>
        /// <param name="sender">The combo box.</param>
        /// <param name="e">Some arguments.</param>
        public void DataTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Quickest workaround to get the assigned/parsed values to update to the values that are acceptable
            if (DefaultValueExpression != null)
            {
                // Same self-assignment as for the check boxes: the single default value is parsed
                // again against the newly selected data type.
                DefaultValueExpression.TheValue = DefaultValueExpression.TheValue;
            }
        }

        /// <summary>
        /// Do what must be done when the Build Expression Button is pressed
        /// from either Default Value or Available Values grids
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">E.</param>
        private void HandleBuildExpression(object sender, RoutedEventArgs e)
        {
            // The toolbar button raises the event with the control itself as sender. The cell
            // combo boxes pass themselves as sender, which tells a subscriber where the click came
            // from.
            if (this.BuildExpressionClick != null)
            {
                this.BuildExpressionClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// DataGrid edit cell lost focus handler.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void HandleEditCellLostFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Editing ends only when keyboard focus leaves the combo box completely. Moving focus
            // among its own parts leaves the cell in edit mode.
            if ((bool)e.NewValue == false)
            {
                ComboBox combo = sender as ComboBox;
                if (combo != null)
                {
                    RowValue value = combo.DataContext as RowValue;
                    if (value != null)
                    {
                        value.IsEditing = false;
                    }
                }
            }
        }

        private void HandleGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes in both the available values grid and the default values grid land
            // here, yet only the default values collection has its current item cleared.
            _defaultValueValues.ClearCurrentSelectedItem();
        }

        /// <summary>
        /// Move the selected row in Available Values downward if possible.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void HandleMoveDownButtonClick(object sender, RoutedEventArgs e)
        {
            ValidValuesValue srv = _lvValidValues.SelectedItem as ValidValuesValue;
            if (srv == null)
            {
                return;
            }
            int index = _validValuesValues.IndexOf(srv);
            // The last row is always the blank entry row, so the highest row that may move down is
            // Count - 3. With 4 rows (3 values plus the blank one), only indexes 0 and 1 pass, and
            // the blank row stays last.
            if (index < 0 || (_validValuesValues.Count - 1) - 2 < index)
            {
                return;
            }

            _validValuesValues.Move(index, index + 1);
            return;
        }

        /// <summary>
        /// Move the selected row in Available Values upward if possible.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void HandleMoveUpButtonClick(object sender, RoutedEventArgs e)
        {
            ValidValuesValue srv = _lvValidValues.SelectedItem as ValidValuesValue;
            if (srv == null)
            {
                return;
            }
            int index = _validValuesValues.IndexOf(srv);
            // Index 0 cannot move up, and neither can the blank entry row at Count - 1, so that
            // it stays last.
            if (index <= 0 || (_validValuesValues.Count - 1) - 1 < index)
            {
                return;
            }

            _validValuesValues.Move(index, index - 1);
            return;
        }

        private void HandleNameChanged(object sender, RoutedEventArgs e)
        {
            // Validation runs only when the text differs from the saved DisplayName. Typing the
            // original name back clears any error.
            if (!_parameter.DisplayName.Equals(_txtParameterName.Text))
            {
                // Validate report paramater name
                string errorMessage = string.Empty;
                if (String.IsNullOrEmpty(_txtParameterName.Text))
                {
                    errorMessage = TorriRa.Common.CommonResources.GetString("UIControls.ParameterEditorControl.BlankNameErrorMessage");
                }
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    _txtParameterName.BorderBrush = Brushes.Red;
                    _txtParameterName.ToolTip = errorMessage;
                }
                else if (_txtParameterName.ToolTip != null)
                {
                    // This brush restores the TextBox border after a name error clears. It is set
                    // only when a tooltip is present, so a box that never showed an error keeps
                    // its themed border.
                    _txtParameterName.BorderBrush = new BrushConverter().ConvertFromString("#FF7F9DB9") as Brush;
                    _txtParameterName.ToolTip = null;
                }
            }
            else if (_txtParameterName.ToolTip != null)
            {
                _txtParameterName.BorderBrush = new BrushConverter().ConvertFromString("#FF7F9DB9") as Brush;
                _txtParameterName.ToolTip = null;
            }
        }

        /// <summary>
        /// User is choosing to edit a combo box item.
        /// This is required to issue a click to the button,
        /// because the combo box stops the event from 
        /// bubbling up to the button event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Don't like doing it this way but the combobox eats the click event
            if (this.BuildExpressionClick != null)
            {
                // The sender here is the ComboBoxItem, so its Parent, the combo box, is passed as
                // the event sender. Marking the event handled keeps the item from being selected
                // as text.
                ComboBoxItem cp = sender as ComboBoxItem;
                ComboBox cb = cp.Parent as ComboBox;
                this.BuildExpressionClick(cb, EventArgs.Empty);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Single mouse button down event handler for DataGrid cells,
        /// item to edit is held by the DataContext of the sender.
        /// </summary>
        /// <param name="sender">The originator of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleSelectEditCellItem(object sender, MouseButtonEventArgs e)
        {
            TextBlock stack = sender as TextBlock;
            if (stack != null)
            {
                RowValue val = stack.DataContext as RowValue;
                if (val != null)
                {
                    // Only ValidValuesValue rows belong to the available values grid. Every other
                    // RowValue is taken to come from the default values grid.
                    if (val is ValidValuesValue)
                    {
                        // We now know what grid originated the selection
                        _lvValidValues.SelectedItem = val;
                    }
                    else
                    {
                        _lvMultiValueDefaultValue.SelectedItem = val;
                    }
                    // The Path of the TextBlock's Text binding, "TheLabel" or "TheValue", becomes
                    // CellSelected. The cell template's trigger compares against exactly that
                    // string to turn the cell into an editable combo box, so the two names have to
                    // stay the same.
                    Binding binding = BindingOperations.GetBinding(stack, TextBlock.TextProperty);
                    val.CellSelected = binding.Path.Path;
                    val.IsEditing = true;
                }
            }
        }

        /// <summary>
        /// Select the parameter name.
        /// </summary>
        public void RefocusReportParameterNameTextBox()
        {
            this._txtParameterName.Focus();
            this._txtParameterName.SelectAll();
        }

        /// <summary>
        /// Initialize the control based on the currently selected item.
        /// </summary>
        /// <param name="view">The view to initialize.</param>
        /// <param name="datasetName">Name of the data set.</param>
        private void SetViewToCurrentDatasetSelection(CollectionView view, string datasetName)
        {
            int index = 0;
            foreach (RDL.DataSet dataset in view)
            {
                if (dataset.Name.Equals(datasetName))
                {
                    break;
                }
                else
                {
                    index++;
                }
            }

            // If no dataset has the name, the loop ends with index equal to Count and the view
            // keeps its current item. The comparison is ordinal and case-sensitive, and a dataset
            // with a null Name would throw.
            if (index < view.Count)
            {
                view.MoveCurrentToPosition(index);
            }
        }

        /// <summary>
        /// Get the name of the parameter.
        /// </summary>
        public string ParameterName
        {
            get
            {
                return _txtParameterName.Text;
            }
        }

        /// <summary>
        /// Get the prompt of the parameter.
        /// </summary>
        public string Prompt
        {
            get
            {
                return _txtDisplayName.Text;
            }
        }

        /// <summary>
        /// Get the data type of the parameter.
        /// </summary>
        public BusinessLayer.Report.DataType DataType
        {
            get
            {
                // The data type combo box is filled from Enum.GetValues, so a selected item
                // unboxes to DataType. If nothing is selected this cast throws.
                return (BusinessLayer.Report.DataType)_cmbDataType.SelectedItem;
            }
        }

        /// <summary>
        /// Get a boolean indicating whether or not the parameter allows blank values.
        /// </summary>
        public bool AllowBlank
        {
            get
            {
                // IsChecked can be null on a three-state check box, and the control reports that
                // case as false. The Hidden, MultiValue and Nullable getters below treat null the
                // same way.
                return _cbAllowBlank.IsChecked == null ? false : _cbAllowBlank.IsChecked.Value;
            }
        }

        /// <summary>
        /// Get a boolean indicating whether the parameter is hidden or not.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return _cbHidden.IsChecked == null ? false : _cbHidden.IsChecked.Value;
            }
        }

        /// <summary>
        /// Get a boolean indicating whether the parameter allows multiple values or not.
        /// </summary>
        public bool MultiValue
        {
            get
            {
                return _cbMultiValue.IsChecked == null ? false : _cbMultiValue.IsChecked.Value;
            }
        }

        /// <summary>
        /// Get a boolean indicating whether the parameter allows null or not.
        /// </summary>
        public bool Nullable
        {
            get
            {
                return _cbAllowNull.IsChecked == null ? false : _cbAllowNull.IsChecked.Value;
            }
        }

        /// <summary>
        /// Get the valid values source.
        /// </summary>
        public Constants.ParameterValuesSourceType ValidValuesSource
        {
            get
            {
                // Any selection other than "Specify values" counts as a dataset reference,
                // including the case where nothing is selected.
                if (_lbAvailableValues.SelectedItem == _lbiNonQueriedAvailableValues)
                {
                    return Constants.ParameterValuesSourceType.ParameterValues;
                }
                return Constants.ParameterValuesSourceType.DatasetReference;
            }
        }

        /// <summary>
        /// Get the name of the data set.
        /// </summary>
        public string ValidValuesDataset
        {
            get
            {
                return _cmbValidValuesDataset.Text;
            }
        }

        /// <summary>
        /// Get the value field name.
        /// </summary>
        public string ValidValuesValueField
        {
            get
            {
                return _cmbValidValuesValueField.Text;
            }
        }

        /// <summary>
        /// Get the label field name.
        /// </summary>
        public string ValidValuesLabelField
        {
            get
            {
                return _cmbValidValuesLabelField.Text;
            }
        }

        /// <summary>
        ///  Get the source for the default value.
        /// </summary>
        public Constants.ParameterValuesSourceType DefaultValueSource
        {
            get
            {
                if (_lbDefaultValues.SelectedItem == _lbiNonQueriedDefaultValues)
                {
                    return Constants.ParameterValuesSourceType.ParameterValues;
                }
                else if (_lbDefaultValues.SelectedItem == _lbiFromQueryDefaultValues)
                {
                    return Constants.ParameterValuesSourceType.DatasetReference;
                }
                else
                {
                    return Constants.ParameterValuesSourceType.Null;
                }
            }
        }

        /// <summary>
        /// Get the name of the default value data set.
        /// </summary>
        public string DefaultValueDataset
        {
            get
            {
                return _cmbDefaultValueDataset.Text;
            }
        }

        /// <summary>
        /// Get the default value field name.
        /// </summary>
        public string DefaultValueValueField
        {
            get
            {
                return _cmbDefaultValueValueField.Text;
            }
        }

        /// <summary>
        /// Get the expression used to get the default value.
        /// </summary>
        public RowValue DefaultValueExpression
        {
            get
            {
                // Reading this property always yields a RowValue: until a DefaultValueValue is
                // attached, the grid inherits the ReportParameter as DataContext from the control,
                // so the getter swaps in a blank row the first time it is read. Any code that
                // reads it, the check box and data type handlers included, therefore creates this
                // row as a side effect.
                if (_gridSingleValueDefaultValue.DataContext == null || _gridSingleValueDefaultValue.DataContext is RDL.ReportParameter)
                {
                    _gridSingleValueDefaultValue.DataContext = new DefaultValueValue(true, string.Empty, this.DataTypeComboBox, this.AllowBlankCheckBox, this.AllowNullCheckBox, _dummyParameter);
                }
                return _gridSingleValueDefaultValue.DataContext as RowValue;
            }
            set
            {
                _gridSingleValueDefaultValue.DataContext = value;
            }
        }

        /// <summary>
        /// Get the available values.
        /// </summary>
        public RowValues ParameterValues
        {
            get
            {
                return _validValuesValues;
            }
        }

        /// <summary>
        /// Get the default values.
        /// </summary>
        public RowValues Values
        {
            get
            {
                return _defaultValueValues;
            }
        }
    }
}
