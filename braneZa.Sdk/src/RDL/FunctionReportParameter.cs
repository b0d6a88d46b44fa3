using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a Parameters!Name.Property reference. The property is Value (also when
	/// none is written), Label, Count or IsMultiValue, and an index such as Parameters!P.Value(2)
	/// picks one value of a multi-value parameter. The values are the parameter's chosen values,
	/// read as its DataType.
	/// </summary>
	[Serializable]
	public sealed class FunctionReportParameter : IInternalExpression, IInternalNamedExpression
	{
		ReportParameter _Parameter;
		string _Name;
		string _Property;
		int _ValPosition;
		Expression _parentExpression;

		/// <summary>
		/// valPosition is -1 when no index is written.
		/// </summary>
		internal FunctionReportParameter(ReportParameter parameter, string property, int valPosition)
		{
			_Parameter = parameter;
			_Name = parameter.Name;
			_Property = property;
			_ValPosition = valPosition;
		}

		/// <summary>
		/// The name written in the source; a rename sets it without touching the parameter.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public ReportParameter Parameter
		{
			get { return _Parameter; }
		}

		public TypeCode TypeCode()
		{
			switch (PropertyName)
			{
				case "label":
					return System.TypeCode.String;
				case "count":
					return System.TypeCode.Int32;
				case "ismultivalue":
					return System.TypeCode.Boolean;
			}
			if (_Parameter.MultiValue && _ValPosition < 0)
				return System.TypeCode.Object;
			switch (_Parameter.DataType)
			{
				case DataType.Boolean:
					return System.TypeCode.Boolean;
				case DataType.DateTime:
					return System.TypeCode.DateTime;
				case DataType.Integer:
					return System.TypeCode.Int32;
				case DataType.Float:
					return System.TypeCode.Double;
				default:
					return System.TypeCode.String;
			}
		}

		public bool IsConstant()
		{
			return false;
		}

		public int PriorityCode
		{
			get
			{
				return 0;
			}
		}

		public Expression ParentExpression
		{
			set
			{
				if (this._parentExpression != value)
					this._parentExpression = value;
			}
			get
			{
				return this._parentExpression;
			}
		}

		public string WriteSource()
		{
			string source = "Parameters!" + _Name + "." + (_Property == null ? "Value" : _Property);
			if (_ValPosition >= 0)
				source += "(" + _ValPosition + ")";
			return source;
		}

		/// <summary>
		/// A multi-value parameter without an index gives an array of all its values; an index out
		/// of range, or a parameter with no chosen value, gives null.
		/// </summary>
		public object Evaluate()
		{
			List<object> values = new List<object>();
			if (_Parameter.ChosenValue != null)
				foreach (object value in _Parameter.ChosenValue)
					values.Add(ConvertValue(value));

			switch (PropertyName)
			{
				case "count":
					return values.Count;
				case "ismultivalue":
					return _Parameter.MultiValue;
				case "label":
					for (int i = 0; i < values.Count; i++)
						values[i] = GetLabel(values[i]);
					break;
			}
			if (_ValPosition >= 0)
				return _ValPosition < values.Count ? values[_ValPosition] : null;
			if (_Parameter.MultiValue)
				return values.ToArray();
			return values.Count > 0 ? values[0] : null;
		}

		private string PropertyName
		{
			get { return _Property == null ? "value" : _Property.ToLower(); }
		}

		/// <summary>
		/// Chosen values are kept as text; a text that does not read as the DataType stays text.
		/// </summary>
		private object ConvertValue(object value)
		{
			if (!(value is string))
				return value;
			try
			{
				switch (_Parameter.DataType)
				{
					case DataType.Boolean:
						return RDLUtil.ConvertToBoolean(value);
					case DataType.DateTime:
						return RDLUtil.ConvertToDateTime(value);
					case DataType.Integer:
						return RDLUtil.ConvertToInt32(value);
					case DataType.Float:
						return RDLUtil.ConvertToDouble(value);
				}
			}
			catch (FormatException)
			{
			}
			return value;
		}

		/// <summary>
		/// The label of the static valid value equal to value, or the value's text when there is
		/// none.
		/// </summary>
		private string GetLabel(object value)
		{
			if (_Parameter.HasValidValues && _Parameter.ValidValues.ParameterValues != null)
			{
				foreach (ParameterValue validValue in _Parameter.ValidValues.ParameterValues)
				{
					if (Convert.ToString(ConvertValue(validValue.Value.Evaluate())) == Convert.ToString(value))
						return validValue.HasLabel ? Convert.ToString(validValue.Label.Evaluate()) : Convert.ToString(value);
				}
			}
			return Convert.ToString(value);
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public double EvaluateDouble()
		{
			return RDLUtil.ConvertToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return RDLUtil.ConvertToDecimal(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			return RDLUtil.ConvertToDateTime(this.Evaluate());
		}

		public bool EvaluateBoolean()
		{
			return RDLUtil.ConvertToBoolean(this.Evaluate());
		}
	}
}
