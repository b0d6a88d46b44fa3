/*
 * Resolves a Fields!Name reference to the value in the current data row of the field's dataset.
 * Evaluate reads the field's DataField column when one is set, and otherwise evaluates the field's
 * own Value expression. When that yields null or the field is unbound, it returns a placeholder
 * chosen by TypeCode. The typed evaluators convert that one result through RDLUtil.
 */
using System;
using System.Data;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds field reference function.
	/// </summary>
	[Serializable]
	public class FunctionField : IInternalExpression, IInternalNamedExpression
	{
		private Field _Field;
		private string _Name;
		private string _Property;
		private Expression _parentExpression;

		public FunctionField(Field field, string property)
		{
			this._Field = field;
			this._Name = field.Name;
			this._Property = property;
		}
		/// <summary>
		/// Name-only form leaves _Field null, so TypeCode is String and Evaluate returns "1" until
		/// Fld is set.
		/// </summary>
		public FunctionField(string name, string property)
		{
			this._Name = name;
			this._Property = property;
		}
		public int PriorityCode
		{
			get
			{
				return 0;
			}
		}
		public string Name
		{
			get
			{
				return this._Name;
			}
		}
		/// <summary>
		/// Unbound fields report String.
		/// </summary>
		public virtual TypeCode TypeCode()
		{
			if (this._Field != null)
				return this._Field.TypeCode();
			else
				return System.TypeCode.String;
		}
		public virtual Field Fld
		{
			get
			{
				return this._Field;
			}
			internal set
			{
				this._Field = value;
			}
		}
		public virtual bool IsConstant()
		{
			return false;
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
			// A null property writes the Value form, e.g. Fields!Amount.Value; otherwise
			// Fields!Amount.<property>.
			if (this._Property == null)
				return "Fields!" + this._Name + ".Value";
			else
				return "Fields!" + this._Name + "." + this._Property;
		}

		public object Evaluate()
		{
			// Get the value out of the dataset
			object v=null;

			// The dataset is found two levels up the field's parent chain; any other shape skips
			// the lookup.
			if (this._Field != null && this._Field.ParentElement != null &&
				this._Field.ParentElement.ParentElement is DataSet)
			{
				DataSet ds = (DataSet) this._Field.ParentElement.ParentElement;
				// The else below belongs to the DataField test: with no DataField, the field's
				// Value expression supplies the result.
				if (ds.DataRow != null)
					if (!string.IsNullOrEmpty(this._Field.DataField))
					{
						try
						{
							// A lookup that throws, e.g. for an unknown column, is ignored and v
							// stays null, which leads to the placeholder.
							v = ds.DataRow[this._Field.DataField];
						}
						catch (Exception)
						{
						}
					}
					else
						v = _Field.Value.Evaluate();
			}

			// Only null falls through; a DBNull from the row is returned as is.
			if (v != null)
				return v;

			// if we don't find the field in the dataset then return a value
			//	- we do this so that the reportviewer will render a 
			//	report template with embeded expressions
			switch (TypeCode())
			{
				// Placeholders are 1, 1.0, 1m, "1", false or the current time by type; any other
				// type gives the string "#Error".
				case System.TypeCode.Int32:
					return 1;
				case System.TypeCode.Double:
					return (Double) 1;
				case System.TypeCode.Decimal:
					return Convert.ToDecimal((Double) 1);
				case System.TypeCode.String:
					return "1";
				case System.TypeCode.Boolean:
					return false;
				case System.TypeCode.DateTime:
					return DateTime.Now;
				default:
					return "#Error";
			}

		}
		public string EvaluateString()
		{
			return Convert.ToString(Evaluate());
		}
		public double EvaluateDouble()
		{
			return RDLUtil.ConvertToDouble(Evaluate());
		}
		public decimal EvaluateDecimal()
		{
			return RDLUtil.ConvertToDecimal(Evaluate());
		}
		public DateTime EvaluateDateTime()
		{
			return RDLUtil.ConvertToDateTime(Evaluate());
		}
		public bool EvaluateBoolean()
		{
			return RDLUtil.ConvertToBoolean(Evaluate());
		}
	}
}
