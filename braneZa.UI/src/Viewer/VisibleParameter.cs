/*
 * Wraps a ReportParameter for a WPF report viewer, passing through its prompt, name and flags, and
 * holding the user's selected value or values plus the list of available values. Setting
 * SelectedValue on a non-string parameter with no available values converts the input to the
 * parameter's data type using the invariant culture. A failed conversion is reported through
 * ErrorString and HasError instead of throwing. SelectedValue, ErrorString and HasError raise
 * PropertyChanged so bound controls refresh, and replacing Values clears any error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel; //Needed to implement INotifyPropertyChanged
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Globalization;
using DataType = TorriRa.BusinessLayer.Report.DataType;

namespace TorriRa.UI.Viewer
{
    public class VisibleParameter : INotifyPropertyChanged
    {
        //Local Variables
        public bool isCascading;
        /// <summary>
        /// Exposed both as this public field and through the read-only DefaultValues property, so
        /// both refer to the same list.
        /// </summary>
        public List<Object> defaultValues;

        //Variables
        public ReportParameter Parameter;

        #region "Constructor(s)"
        public VisibleParameter(ReportParameter parameter)
        {
            Parameter = parameter;
            _values = new List<ParameterValue>();
            _selectedValues = new List<object>();
            defaultValues = new List<object>();
            _errorString = string.Empty;
            _hasError = false;

            // Goes through the setter rather than the field, so a non-string parameter starts with
            // its error state reset; null itself is never converted.
            this.SelectedValue = null;
        }
        #endregion

        #region "Properties"
        public bool MultiSelect { get { return Parameter.MultiValue; } }
        /// <summary>
        /// Only string parameters can be blank, whatever the report parameter's own flag says.
        /// </summary>
        public bool AllowBlank { get { return (Parameter.DataType == DataType.String && Parameter.AllowBlank); } }
        public bool Nullable { get { return Parameter.Nullable; } }
        public bool EditableField 
        {
            get 
            {
                // An empty available-values list means the user types the value freely, which is
                // the only case where SelectedValue converts its input.
                if (this.Values.Count == 0)
                    return true;
                else
                    return false;
            }
        }
        public string Prompt { get { return Parameter.Prompt; } }
        public List<Object> DefaultValues { get { return defaultValues; } }
        public string DisplayName { get { return Parameter.DisplayName; } }

        public string ErrorString
        {
            get { return this._errorString; }
            set 
            {
                this._errorString = value;
                OnPropertyChanged("ErrorString");
            }
        }
        private string _errorString;
        
        public bool HasError
        {
            get { return this._hasError; }
            set
            {
                this._hasError = value;
                OnPropertyChanged("HasError");
            }
        }
        private bool _hasError;

        public string Name { get { return Parameter.Name; } }
        public Object SelectedValue
        {
            get { return _selectedValue; }
            set 
            {
                if (this.EditableField && this.Parameter.DataType != DataType.String)
                {
                    // Taken together, the three cases exclude only a null value on a nullable
                    // parameter, which is stored as null without touching the error state.
                    if ((value == null && !this.Nullable)
                        || (value != null && this.Nullable)
                        || (value != null && !this.Nullable))
                    {
                            try
                            {
                                // Converts in place through ref, so for an Integer parameter the
                                // string "42" is stored as the Int32 42.
                                EnforceParameterValueDataType(ref value, this.Parameter.DataType);
                                if (!string.IsNullOrEmpty(this.ErrorString))
                                    this.ErrorString = string.Empty;
                                this.HasError = false;
                            }
                            catch (Exception ex)
                            {
                                // The conversion's own message becomes the displayed error, and
                                // the unconverted input is still stored below.
                                this.ErrorString = ex.Message;
                                this.HasError = true;
                            }
                    }
                }
                // Runs whether or not conversion happened or failed, so SelectedValue always holds
                // the last value assigned.
                _selectedValue = value;
                OnPropertyChanged("SelectedValue");
            }
        }
        private Object _selectedValue;
        
        public List<Object> SelectedValues
        {
            get { return _selectedValues; }
            set
            {
                _selectedValues = value;
            }
        }
        private List<Object> _selectedValues;
        
        public List<ParameterValue> Values
        {
            get { return _values; }
            set 
            {
                // Assigning a new list clears any earlier conversion error, since the field may
                // stop being editable.
                _values = value;
                if (!string.IsNullOrEmpty(this.ErrorString))
                    this.ErrorString = string.Empty;
                if (this.HasError)
                    this.HasError = false;
            }
        }
        private List<ParameterValue> _values;

        /// <summary>
        /// Null and unlisted data types pass through unchanged. Convert throws on bad input, and
        /// callers must catch it. With the invariant culture, "1.5" becomes the double 1.5 for
        /// Float but throws FormatException for Integer.
        /// </summary>
        internal static void EnforceParameterValueDataType(ref object value, DataType dataType)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;
            if (value != null)
            {
                switch (dataType)
                {
                    case DataType.Boolean:
                        value = Convert.ToBoolean(value, formatProvider);
                        break;
                    case DataType.DateTime:
                        value = Convert.ToDateTime(value, formatProvider);
                        break;
                    case DataType.Integer:
                        value = Convert.ToInt32(value, formatProvider);
                        break;
                    case DataType.Float:
                        value = Convert.ToDouble(value, formatProvider);
                        break;
                    case DataType.String:
                        value = Convert.ToString(value, formatProvider);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Linear search over Values that returns the first entry RDLUtil.CompareObjects reports as
        /// equal (zero), or null when none matches or the list is empty.
        /// </summary>
        internal ParameterValue FindParameterValueByValue(object value)
        {
            foreach (ParameterValue pValue in this.Values)
            {
                if (RDLUtil.CompareObjects(pValue.Value, value) == 0)
                    return pValue;
            }
            return null;
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps the null check valid even if the last handler
            // unsubscribes before the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        } 
        #endregion
    }
}
