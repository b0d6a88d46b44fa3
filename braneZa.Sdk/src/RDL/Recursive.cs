/*
 * Holds the Recursive or Simple option of an aggregate call as a node of a parsed expression. It
 * writes back and evaluates as its RecursiveEnum value. The typed Evaluate methods hand that enum
 * to the RDLUtil conversions.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the Recursive or Simple option that may follow an aggregate's scope, as in Sum(x, "Group1", Recursive).
	/// </summary>
	[Serializable]
	internal sealed class Recursive : IInternalExpression
	{
		RecursiveEnum _Value;
		Expression _parentExpression;

		public Recursive(RecursiveEnum value)
		{
			_Value = value;
		}

		public RecursiveEnum Value
		{
			get { return _Value; }
		}

		public TypeCode TypeCode()
		{
			// Object, because the value is an enum rather than a string or number.
			return System.TypeCode.Object;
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
			// Enum ToString gives the member name, so the source text is the option's name as
			// declared in RecursiveEnum.
			return _Value.ToString();
		}

		public object Evaluate()
		{
			// Returns the boxed enum, not its name; EvaluateString gets the name through
			// Convert.ToString.
			return _Value;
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
