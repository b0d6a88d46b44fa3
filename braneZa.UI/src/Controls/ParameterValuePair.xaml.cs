/*
 * Wraps one DbParameter so a bound view can edit its value. The constructor keeps the starting
 * value twice, as text and as the object itself, and drops a leading "@" from the name shown to
 * the user. Setting ParameterValue converts the input to match the parameter's DbType and reports
 * failures through HasError and ErrorString. The setter keeps the converted value in this object
 * only. RevertToCacheValue writes a value back to the wrapped parameter and raises the
 * ParameterValue change notice.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    internal class ParameterValuePair
        : INotifyPropertyChanged
    {
        DbParameter _parameter;
        bool _hasError;
        string _errorString;
        string _parameterName;
        object _parameterValue;
        /// <summary>
        /// Text form of the starting value, used by RevertToCacheValue. It stays empty when the
        /// parameter's value was null, and then reverting does nothing.
        /// </summary>
        string _parameterValueCache = string.Empty;
        /// <summary>
        /// Kept so a byte[] value can be put back as the same object, since its ToString text
        /// cannot be converted back into the bytes.
        /// </summary>
        object _originalValue;


        internal ParameterValuePair(DbParameter parameter)
        {
            _parameter = parameter;
            if( parameter.Value != null)
                _parameterValueCache = parameter.Value.ToString();
            _parameterValue = parameter.Value;
            _originalValue = parameter.Value;
            // Substring(1, Length - 1) drops only the first character, so "@Id" becomes "Id". A
            // name without the prefix is kept as it is.
            if (parameter.ParameterName.StartsWith("@"))
                _parameterName = parameter.ParameterName.Substring(1, parameter.ParameterName.Length - 1);
            else
                _parameterName = parameter.ParameterName;
            _hasError = false;
            _errorString = string.Empty;
        }

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                _hasError = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HasError"));
            }
        }

        public string ErrorString
        {
            get { return _errorString; }
            set
            {
                _errorString = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ErrorString"));
            }
        }
        
        public DbParameter Parameter
        {
            get { return _parameter; }
        }

        public string ParameterName
        {
            get { return _parameterName; }
        }

        public object ParameterValue
        {
            get { return _parameterValue; }
            set
            {
                try
                {
                    _parameterValue = ConvertToType(value);
                }
                catch (Exception ex)
                {
                    // The error state is set before rethrowing so bound views can show the
                    // message. _parameterValue keeps its previous value because the assignment
                    // never ran.
                    this.HasError = true;
                    this.ErrorString = ex.Message;
                    throw;
                }
                // Reached only after a successful conversion. It raises the HasError notice every
                // time, even when the flag was already false.
                this.HasError = false;
            }
        }

        /// <summary>
        /// Numeric types go through Convert, which throws on bad text or out-of-range input; for
        /// example, "300" for Byte throws OverflowException. Convert turns a null input into zero.
        /// Binary and Object values pass through unchanged. String-like types, Boolean, Guid,
        /// VarNumeric, Xml and any unlisted type become ToString text, which throws on null.
        /// </summary>
        private object ConvertToType(object value)
        {
	        object returnValue = null;
	        switch (_parameter.DbType)
	        {
                case DbType.AnsiString:
                    returnValue = value.ToString();
                    break;
                case DbType.AnsiStringFixedLength:
                    returnValue = value.ToString();
                    break;
		        case DbType.Binary :
                    returnValue = value;
			        break;
		        case DbType.Boolean:
                    returnValue = value.ToString();
			        break;
		        case DbType.Byte:
                    returnValue = Convert.ToByte( value);
			        break;
		        case DbType.Currency:
			        returnValue = Convert.ToDecimal( value);
			        break;
		        case DbType.Date:
                    // The (string) cast needs a string input; any other type throws
                    // InvalidCastException. Parsing follows the current culture's date format, so
                    // the same text can give different dates on different machines.
                    returnValue = DateTime.Parse((string)value, CultureInfo.CurrentCulture.DateTimeFormat);
                    break;
		        case DbType.DateTime:
                    returnValue = DateTime.Parse((string)value, CultureInfo.CurrentCulture.DateTimeFormat);
			        break;
		        case DbType.Decimal:
			        returnValue = Convert.ToDecimal(value);
			        break;
		        case DbType.Double:
			        returnValue = Convert.ToDouble(value);
			        break;
		        case DbType.Guid:
                    returnValue = value.ToString();
			        break;
		        case DbType.Int16:
			        returnValue = Convert.ToInt16(value);
			        break;
		        case DbType.Int32:
			        returnValue = Convert.ToInt32(value);
			        break;
		        case DbType.Int64:
			        returnValue = Convert.ToInt64(value);
			        break;
		        case DbType.Object:
                    returnValue = value;
			        break;
		        case DbType.SByte:
			        returnValue = Convert.ToSByte(value);
			        break;
		        case DbType.Single:
			        returnValue = Convert.ToSingle(value);
			        break;
		        case DbType.String:
                    returnValue = value.ToString();
			        break;
		        case DbType.StringFixedLength:
                    returnValue = value.ToString();
			        break;
		        case DbType.Time:
                    returnValue = DateTime.Parse((string)value, CultureInfo.CurrentCulture.DateTimeFormat);
			        break;
		        case DbType.UInt16:
			        returnValue = Convert.ToUInt16(value);
			        break;
		        case DbType.UInt32:
			        returnValue = Convert.ToUInt32(value);
			        break;
		        case DbType.UInt64:
			        returnValue = Convert.ToUInt64(value);
			        break;
		        case DbType.VarNumeric:
			        returnValue = value.ToString();
			        break;
                case DbType.Xml:
                    returnValue = value.ToString();
                    break;
		        default:
			        returnValue = value.ToString();
			        break;
	        }
            return returnValue;
        }

        /// <summary>
        /// Returns true only when cached text exists and the conversion succeeds. Exceptions are
        /// swallowed here, so a failed revert leaves HasError and ErrorString unchanged.
        /// </summary>
        public bool RevertToCacheValue()
        {
            bool returnValue = false;
            if( !string.IsNullOrEmpty(_parameterValueCache))
            {
                try
                {
                    // The value is written to the wrapped DbParameter first, then copied into
                    // _parameterValue, so both hold the same restored value.
                    _parameter.Value = _originalValue is byte[] ? _originalValue : ConvertToType(_parameterValueCache);
                    _parameterValue = _parameter.Value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ParameterValue"));
                    returnValue = true;
                }
                catch
                {
                }
            }
            return returnValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The null check avoids a NullReferenceException when no view has subscribed yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

    }
}
