/*
 * Keeps an editable grid of parameter rows, each a label/value pair checked against a shared
 * data-type combo box and allow-blank/allow-null check boxes. Each row attaches itself to those
 * controls when it is constructed and revalidates its value when they change; the collection
 * detaches those handlers when a row leaves. Rows report edits through PropertyChanged: clearing a
 * row that is not last sets RowChangeAction to Delete and the collection removes it, while filling
 * the trailing empty row sets Add and the collection appends a fresh trailing row. The two
 * concrete row types differ mainly in which report values their "=" expressions are validated
 * against.
 */
using System;
using System.Web;
using System.Windows;
using System.Globalization;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Common;
using Expression = TorriRa.RDL.Expression;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Rows must be added and removed through this collection, because only rows inserted here have
	/// their RowChangeAction and IsEditing notifications acted on.
	/// </summary>
	public class RowValues : ObservableCollection<RowValue>
	{
		#region Constructors
		/// <summary>
		/// These must be the same control instances passed to every row's constructor, since
		/// RemoveItem and ClearItems detach row handlers from exactly these objects.
		/// </summary>
		public RowValues(
            ComboBox comboBox,
			CheckBox allowBlankCheckBox,
            CheckBox allowNullCheckBox)
		{
			this._dataTypeComboBox = comboBox;
			this._allowBlankCheckBox = allowBlankCheckBox;
			this._allowNullCheckBox = allowNullCheckBox;
		}

		#endregion

		#region Functions

		/// <summary>
		/// Only turns off IsEditing on the tracked row; _currentSelectedItem keeps its reference.
		/// </summary>
		public void ClearCurrentSelectedItem()
		{
			if (this._currentSelectedItem != null)
			{
				this._currentSelectedItem.IsEditing = false;
			}
		}
		
		#endregion

		#region Protected Methods

		/// <summary>
		/// Handlers on the shared controls were already attached by the row's own constructor; this
		/// subscription is what lets the row's Delete, Add and IsEditing changes drive the
		/// collection.
		/// </summary>
		protected override void InsertItem(int index, RowValue item)
		{
			item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);

			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			RowValue parameterValue = this[index];
			
			// A newly built delegate with the same target and method compares equal to the one
			// added in the row's constructor, so these lines detach it; otherwise the removed row
			// would keep revalidating on every check box or data-type change and stay reachable
			// from the controls.
			parameterValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
            this._dataTypeComboBox.SelectionChanged -= new SelectionChangedEventHandler(parameterValue.DataTypeSelectionChanged);
			this._allowBlankCheckBox.Checked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
			this._allowBlankCheckBox.Unchecked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
			this._allowNullCheckBox.Checked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
			this._allowNullCheckBox.Unchecked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);

			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			// Runs before base.ClearItems because afterwards the rows are no longer reachable
			// through this collection to detach.
			foreach(RowValue parameterValue in this)
			{
				parameterValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
				this._dataTypeComboBox.SelectionChanged -= new SelectionChangedEventHandler(parameterValue.DataTypeSelectionChanged);
				this._allowBlankCheckBox.Checked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
				this._allowBlankCheckBox.Unchecked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
				this._allowNullCheckBox.Checked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
				this._allowNullCheckBox.Unchecked -= new System.Windows.RoutedEventHandler(parameterValue.CheckBoxChanged);
			}

			base.ClearItems();
		}

		#endregion

		#region Events
		
		private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("RowChangeAction"))
			{
				RowValue parameterValue = sender as RowValue;

				// The row has already updated its own state before notifying; Remove goes through
				// RemoveItem, so its handlers are detached as well.
				if (parameterValue.RowChangeAction == RowChangeActionType.Delete)
				{
					this.Remove(parameterValue);
				}
				else if (parameterValue.RowChangeAction == RowChangeActionType.Add)
				{
					// Example: typing "5" into the trailing row clears that row's LastRow and
					// raises Add, so a new empty row of the same type, with LastRow true, is
					// appended after it and becomes the new placeholder.
					this.Add(parameterValue.AddNewEmptyRow());
				}
			}
			else if (e.PropertyName.Equals("IsEditing"))
			{
				RowValue parameterValue = sender as RowValue;

				// When a different row starts editing, the previously tracked row is told to stop
				// only if its CellSelected string differs; with equal strings both rows stay in
				// editing mode.
				if (parameterValue.IsEditing &&
					!object.ReferenceEquals(parameterValue, _currentSelectedItem))
				{
					if (_currentSelectedItem != null && 
						!string.Equals(parameterValue.CellSelected, this._currentSelectedItem.CellSelected))
					{
                        // This re-enters item_PropertyChanged for the old row with IsEditing false
                        // before the tracked reference is moved on.
                        _currentSelectedItem.IsEditing = false;
					}

					this._currentSelectedItem = parameterValue;
				}
				else if (!parameterValue.IsEditing && 
					this._currentSelectedItem != null &&
					object.ReferenceEquals(parameterValue, _currentSelectedItem) &&
					!string.Equals(parameterValue.CellSelected, this._currentSelectedItem.CellSelected))
				{
					this._currentSelectedItem = null;
				}
			}
		}

		#endregion

		#region Data Members

		private ComboBox _dataTypeComboBox;
		private CheckBox _allowBlankCheckBox;
		private CheckBox _allowNullCheckBox;

		/// <summary>
		/// Row most recently seen starting to edit; null until the first such notification.
		/// </summary>
		private RowValue _currentSelectedItem = null;

		#endregion
	}

	/// <summary>
	/// Every setter raises PropertyChanged even when the value is unchanged, and RowValues matches
	/// the property names as string literals, so renaming RowChangeAction or IsEditing means
	/// changing those literals too.
	/// </summary>
	public abstract class RowValue : INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// The value is stored directly, not through TheValue, so it is not validated until first
		/// assigned. The label must not be null, since ValidateLabel calls StartsWith on it, and
		/// ValidateLabel runs last because it reads both _label and _reportLink.
		/// </summary>
		public RowValue(
			bool lastRow,
			string label,
			string value,
			ComboBox dataTypeComboBox,
			CheckBox allowBlankCheckBox,
			CheckBox allowNullCheckBox,
			ReportParameter reportLink)
		{
            this._reportLink = reportLink;
			this._rowChangeAction = RowChangeActionType.NoAction;
			this._lastRow = lastRow;
			this._value = value;
			this._label = label;
			this._isEditing = false;

            this._allowBlankCheckBox = allowBlankCheckBox;
            this._allowBlankCheckBox.Checked += new System.Windows.RoutedEventHandler(this.CheckBoxChanged);
			this._allowBlankCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.CheckBoxChanged);
			
            this._allowNullCheckBox = allowNullCheckBox;
			this._allowNullCheckBox.Checked += new System.Windows.RoutedEventHandler(this.CheckBoxChanged);
			this._allowNullCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.CheckBoxChanged);

            this._dataTypeComboBox = dataTypeComboBox;
			this._dataTypeComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.DataTypeSelectionChanged);

			ValidateLabel();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each CheckRowStatus call notifies through this setter, including NoAction; the
		/// collection reacts only to Delete and Add.
		/// </summary>
		public RowChangeActionType RowChangeAction
		{
			get{return this._rowChangeAction;}
			set
			{
				this._rowChangeAction = value; 
				this.OnPropertyChanged(new PropertyChangedEventArgs("RowChangeAction"));
			}
		}

		/// <summary>
		/// Compared by RowValues when deciding whether a newly editing row should end editing on
		/// the previous one.
		/// </summary>
		public string CellSelected
		{
			get{return this._cellSelected;}
			set
			{
				this._cellSelected = value; 
				this.OnPropertyChanged(new PropertyChangedEventArgs("CellSelected"));
			}
		}

		public string ErrorString
		{
			get{return this._errorString;}
			set{this._errorString = value; this.OnPropertyChanged(new PropertyChangedEventArgs("ErrorString"));}
		}

		public bool IsEditing
		{
			get{return _isEditing;}
			set{_isEditing = value; OnPropertyChanged(new PropertyChangedEventArgs("IsEditing"));}
		}

		public bool HasError
		{
			get{return this._hasError;}
			set{this._hasError = value; this.OnPropertyChanged(new PropertyChangedEventArgs("HasError"));}
		}

		public string LabelErrorString
		{
			get{return this._labelErrorString;}
			set{this._labelErrorString = value; this.OnPropertyChanged(new PropertyChangedEventArgs("LabelErrorString"));}
		}
		
		public bool LabelHasError
		{
			get{return this._labelHasError;}
			set{this._labelHasError = value; this.OnPropertyChanged(new PropertyChangedEventArgs("LabelHasError"));}
		}

        /// <summary>
        /// True only for the trailing placeholder row; CheckBoxChanged and DataTypeSelectionChanged
        /// skip revalidation while it is set.
        /// </summary>
        public bool LastRow
        {
            get { return this._lastRow; }
            set{this._lastRow = value; OnPropertyChanged(new PropertyChangedEventArgs("LastRow"));}
        }

		/// <summary>
		/// The derived setters store the value even when it is invalid and report problems through
		/// HasError and ErrorString instead of throwing.
		/// </summary>
		public abstract string TheValue
		{
			set;
			get;
		}

		/// <summary>
		/// Validates the label and, when the value is blank, fills in a default for the selected
		/// data type through TheValue, whose setter revalidates and runs CheckRowStatus before this
		/// setter does.
		/// </summary>
		public string TheLabel
		{
			set 
			{
				this._label = value;
				this.ValidateLabel();

				// Blank Value handling!!
				if (TheValue.Trim().Equals(string.Empty))
				{
					// Example: with Integer selected and value "  ", setting the label to "Ten"
					// stores TheValue "0"; with Boolean it becomes "True". The cast unboxes
					// SelectedItem, so the combo box must hold DataType items and have a
					// selection.
					switch((DataType)this._dataTypeComboBox.SelectedItem)
					{
						case DataType.Boolean:
							TheValue = Boolean.TrueString;
							break;
						case DataType.DateTime:
							// Formatted with the current culture's DateTimeFormat, the same
							// provider the DateTime check in the derived setters parses with.
							TheValue = System.DateTime.Today.ToString(CultureInfo.CurrentCulture.DateTimeFormat);
							break;
						case DataType.Integer:
							TheValue = "0";
							break;
						case DataType.Float:
							TheValue = "0.0";
							break;
						case DataType.String:
						default:
							TheValue = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
							break;
					}
				}			
				else if (this._label.Equals(string.Empty))
				{
					// To identify this as a blank value!
					this._label = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
				}

				// Once CheckRowStatus has set Delete, the collection has already removed the row
				// in response, so no TheLabel notification is raised.
				this.CheckRowStatus();
				if (this._rowChangeAction != RowChangeActionType.Delete)
				{
					this.OnPropertyChanged(new PropertyChangedEventArgs("TheLabel"));
				}
			}

			get{return this._label;}
		}

		#endregion

		#region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		public abstract RowValue AddNewEmptyRow();

        /// <summary>
        /// Reassigning TheValue to itself reruns the derived setter's checks against the new check
        /// box state, so a null-marker value becomes an error once allow-null is unchecked. The
        /// trailing row is skipped because the setter would replace its empty value with the blank
        /// marker and run CheckRowStatus, which on the last row raises Add for any non-empty value.
        /// </summary>
        public void CheckBoxChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!this._lastRow)
            {
                // A check box has changed. Revalidate the values
                this.TheValue = this.TheValue;
            }
        }

		/// <summary>
		/// Checks in order: Delete when value and label are both null, empty or the trimmed blank
		/// marker on a row that is not last; Add when the last row has any non-empty value or
		/// label; otherwise NoAction. Example: a middle row with value "" and label "" gives
		/// Delete; the trailing row with value "5" gives Add. The Add test uses IsNullOrEmpty, so
		/// whitespace or the blank marker also counts as non-empty there.
		/// </summary>
		protected void CheckRowStatus()
		{
			// Did we delete this row?
			if ((string.IsNullOrEmpty(_value) || _value.Trim().Equals(CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue"))) &&
				(string.IsNullOrEmpty(_label) || _label.Trim().Equals(CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue"))) &&
			  	(!_lastRow))
			{
				this.RowChangeAction = RowChangeActionType.Delete;
			}

				// Did we create a new row
			else if ((!string.IsNullOrEmpty(_value) || !string.IsNullOrEmpty(_label)) && _lastRow)
			{
				// Cleared before raising Add; if it stayed true, every later edit of this row
				// would take this branch again and append another trailing row.
				this.LastRow = false;
				this.RowChangeAction = RowChangeActionType.Add;
			}
			else
			{
				this.RowChangeAction = RowChangeActionType.NoAction;
			}
		}

		/// <summary>
		/// Same self-assignment as CheckBoxChanged; for example, switching to Integer marks a row
		/// holding "abc" as an error because Convert.ToInt64 throws on it.
		/// </summary>
		public void DataTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this._lastRow)
            {
                // The DataType has changed. Revalidate the values
                this.TheValue = this.TheValue;
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }            
        }

		/// <summary>
		/// Labels not starting with "=" are accepted as plain text. An "=" label is built as a
		/// String expression against the first valid-value entry of the report parameter and must
		/// validate with a type code of String or Object, so one whose type code is Int32 is
		/// rejected. Any exception, including an index error when the parameter has no valid-value
		/// entry, is caught and reported through LabelErrorString and LabelHasError.
		/// </summary>
		private void ValidateLabel()
		{
			if (!string.Equals(_label, string.Empty) &&
				_label.StartsWith("="))
			{
				// A label value is optional!  If it has a value, then it needs to start with an "="
				try
				{
					Expression e = ExpressionFactory.CreateExpression(
						this._label, 
						this._reportLink.ValidValues.ParameterValues[0], 
						ExpressionType.String);

					e.Validate();

					TypeCode result = e.InternalExpression.TypeCode();
					if (result != TypeCode.String && result != TypeCode.Object)
					{
						throw new Exception(string.Format(CommonResources.GetString("Designer.Error.InvalidLabelValue"), this._label));
					}

					this.LabelHasError = false;
				}
				catch(Exception ex)
				{
					this.LabelErrorString = ex.Message;
					this.LabelHasError = true;
				}
			}
			else
			{
				// Reset only when an error is flagged, so a label that was already valid raises no
				// extra notifications.
				if (this.LabelHasError)
				{
                        this.LabelErrorString = string.Empty;
						this.LabelHasError = false;
				}
			}
		}

		#endregion

        #region Data Members

        /// <summary>
        /// Shared with the derived TheValue setters, which read the selected data type and check
        /// box states on every assignment.
        /// </summary>
        protected ComboBox _dataTypeComboBox;
        protected CheckBox _allowBlankCheckBox;
        protected CheckBox _allowNullCheckBox;
        protected ReportParameter _reportLink;

        RowChangeActionType _rowChangeAction;

        private bool _lastRow;
		private bool _isEditing;

		private string _cellSelected;
		private string _errorString;
		private string _labelErrorString;

		/// <summary>
		/// Written directly by the derived TheValue setters; read by CheckRowStatus.
		/// </summary>
		protected string _value;
		private string _label;
			
		private bool _hasError;
		private bool _labelHasError;

        #endregion
    }

	/// <summary>
	/// A row of a parameter's valid-value list, holding both a label and a value.
	/// </summary>
	public class ValidValuesValue : RowValue
	{
        #region Constructor


		public ValidValuesValue(
			bool lastRow,
			string label,
			string value,
            ComboBox dataTypeComboBox,
            CheckBox allowBlank,
            CheckBox allowNull,
            ReportParameter reportLink) : base(lastRow, label, value, dataTypeComboBox, allowBlank, allowNull, reportLink)
		{
		}

		#endregion

		#region Properties
		
		public override string TheValue
		{
			set 
			{
                try
                {
                    // An "=" value is checked only as a Variant expression against the first
                    // valid-value entry; the data-type and blank/null checks below apply to
                    // literal values only.
                    if (!(value == string.Empty) && value.StartsWith("="))
                    {
                        this._value = value;
						Expression e = ExpressionFactory.CreateExpression(
							this._value, 
							this._reportLink.ValidValues.ParameterValues[0], 
							ExpressionType.Variant);

                        e.Validate();
                    }
                    else
                    {
                        // Blank Value handling!!
                        if (value == string.Empty)
                        {
                            // To identify this as a blank value!
                            this._value = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
                        }
                        else
                        {
                            this._value = value;
                        }

                        // Does this match the datatype of the parameter?
                        if (!this._value.Equals(Constants.NullValueString))
                        {
                            // Parsed results are discarded; only whether parsing throws matters.
                            // Examples: Integer accepts "42" but not "12.5", Boolean accepts
                            // "true" but not "yes", and Float and DateTime parse with the current
                            // culture.
                            switch ((DataType)this._dataTypeComboBox.SelectedItem)
                            {
                                case DataType.Boolean:
                                    bool booleanValue = Convert.ToBoolean(this._value);
                                    string booleanText = booleanValue.ToString();
                                    break;

                                case DataType.DateTime:
                                    DateTime datetimeValue = DateTime.Parse(this._value, CultureInfo.CurrentCulture.DateTimeFormat);
                                    string datetimeText = datetimeValue.ToString(CultureInfo.CurrentCulture.DateTimeFormat);
                                    break;

                                case DataType.Integer:
                                    long intValue = Convert.ToInt64(this._value);
                                    string intText = intValue.ToString();
                                    break;

                                case DataType.Float:
                                    float floatValue = float.Parse(this._value);
                                    string floatText = floatValue.ToString();
                                    break;

                                case DataType.String:
                                default:
                                    // A blank literal, compared with Constants.BlankValueString,
                                    // is rejected only when allow-blank is explicitly unchecked;
                                    // an indeterminate IsChecked lets it through.
                                    if (this._allowBlankCheckBox.IsChecked.HasValue &&
                                    !this._allowBlankCheckBox.IsChecked.Value &&
                                    this._value.Equals(Constants.BlankValueString))
                                    {
                                        throw new ApplicationException(CommonResources.GetString("UIControl.ParameterEditorControl.BlankValueInvalid"));
                                    }

                                    break;
                            }
                        }
                        else
                        {
							if (this._allowNullCheckBox.IsChecked.HasValue &&
								!this._allowNullCheckBox.IsChecked.Value)
							{
								throw new ApplicationException(CommonResources.GetString("UIControl.ParameterEditorControl.NullValueInvalid"));
							}
						}
                    }

                    // Reached only if every check passed; any exception in the try, including
                    // parse failures, lands in the catch, which keeps _value but records the
                    // message.
                    this.HasError = false;
                }
                catch (Exception e)
                {
                    this.ErrorString = e.Message;
                    this.HasError = true;
                }

                // Blank Value handling!!
                if (this.TheLabel.Trim().Equals(string.Empty))
                {
                    this.TheLabel = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
                }

                // Example: with the label already blank, assigning "" on a row that is not last
                // stores the blank marker, which CheckRowStatus counts as blank, so it raises
                // Delete and the TheValue notification is skipped.
                this.CheckRowStatus();
                if (this.RowChangeAction != RowChangeActionType.Delete)
                {
                    this.OnPropertyChanged(new PropertyChangedEventArgs("TheValue"));
                }
            }
			get{return this._value;}
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// The new row shares this row's controls and report parameter, and its constructor
        /// attaches its own handlers to them; its empty label and value stay unvalidated until
        /// assigned.
        /// </summary>
        public override RowValue AddNewEmptyRow()
		{
            return new ValidValuesValue(true, string.Empty, string.Empty, this._dataTypeComboBox, this._allowBlankCheckBox, this._allowNullCheckBox, this._reportLink);
		}

		#endregion

		#region Event Handling
		
		#endregion
	}
	
	/// <summary>
	/// A row of a parameter's default-value list; it is built with an empty label, which becomes
	/// the blank marker the first time a value is assigned.
	/// </summary>
	public class DefaultValueValue : RowValue
	{
        #region Constructor


		public DefaultValueValue(
			bool lastRow,
			string value,
            ComboBox dataTypeComboBox,
            CheckBox allowBlank,
            CheckBox allowNull,
            ReportParameter reportLink) : base(lastRow, string.Empty, value, dataTypeComboBox, allowBlank, allowNull, reportLink)
		{
		}

		#endregion

        #region Properties

        public override string TheValue
		{
			set 
			{
                try
                {
                    // Same steps as ValidValuesValue.TheValue, except that "=" expressions are
                    // built against the first default value, so a parameter with no default value
                    // gets the index error recorded as a value error.
                    if (!(value == string.Empty) && value.StartsWith("="))
                    {
						this._value = value;
						Expression e = ExpressionFactory.CreateExpression(
							this._value, 
							this._reportLink.DefaultValue.Values[0],
							ExpressionType.Variant);

                        e.Validate();
                    }
                    else
                    {
                        // Blank Value handling!!
                        if (value == string.Empty)
                        {
                            // To identify this as a blank value!
                            this._value = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
                        }
                        else
                        {
                            this._value = value;
                        }

                        // Does this match the datatype of the parameter?
                        if (!this._value.Equals(Constants.NullValueString))
                        {
                            switch ((DataType)this._dataTypeComboBox.SelectedItem)
                            {
                                case DataType.Boolean:
                                    bool booleanValue = Convert.ToBoolean(this._value);
                                    string booleanText = booleanValue.ToString();
                                    break;

                                case DataType.DateTime:
                                    DateTime datetimeValue = DateTime.Parse(this._value, CultureInfo.CurrentCulture.DateTimeFormat);
                                    string datetimeText = datetimeValue.ToString(CultureInfo.CurrentCulture.DateTimeFormat);
                                    break;

                                case DataType.Integer:
                                    long intValue = Convert.ToInt64(this._value);
                                    string intText = intValue.ToString();;
                                    break;

                                case DataType.Float:
                                    float floatValue = float.Parse(this._value);
                                    string floatText = floatValue.ToString();;
                                    break;

                                case DataType.String:
                                default:
                                    if (this._allowBlankCheckBox.IsChecked.HasValue &&
                                    !this._allowBlankCheckBox.IsChecked.Value &&
                                    this._value.Equals(Constants.BlankValueString))
                                    {
                                        throw new ApplicationException(CommonResources.GetString("UIControl.ParameterEditorControl.BlankValueInvalid"));
                                    }

                                    break;
                            }
                        }
                        else
                        {
							if (this._allowNullCheckBox.IsChecked.HasValue &&
								!this._allowNullCheckBox.IsChecked.Value)
							{
								throw new ApplicationException(CommonResources.GetString("UIControl.ParameterEditorControl.NullValueInvalid"));
							}
                        }
                    }

                    this.HasError = false;
                }
                catch (Exception e)
                {
                    this.ErrorString = e.Message;
                    this.HasError = true;
                }

                // Blank Value handling!!
                if (this.TheLabel.Trim().Equals(string.Empty))
                {
                    this.TheLabel = CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue");
                }

                this.CheckRowStatus();
                if (this.RowChangeAction != RowChangeActionType.Delete)
                {
                    this.OnPropertyChanged(new PropertyChangedEventArgs("TheValue"));
                }
            }
			get{return this._value;}
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends as the new trailing placeholder: LastRow true, empty value, and the same shared
        /// controls and report parameter.
        /// </summary>
        public override RowValue AddNewEmptyRow()
		{
            return new DefaultValueValue(true, string.Empty, this._dataTypeComboBox, this._allowBlankCheckBox, this._allowNullCheckBox, this._reportLink);
		}

		#endregion

		#region Event Handling
		
		#endregion
	}
	
	
}
