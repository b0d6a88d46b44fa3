/*
 * Node for Globals!PageNumber: typed Double, never constant, and evaluating to the Int32 1. The
 * typed evaluators convert that value through Convert.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds page number function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionPageNumber : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionPageNumber()
		{
		}

		public TypeCode TypeCode()
		{
			return System.TypeCode.Double;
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
			return "Globals!PageNumber";
		}
		public object Evaluate()
		{
			// Returns Int32 1 on every call, though TypeCode reports Double.
			return 1;
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public double EvaluateDouble()
		{
			return Convert.ToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return Convert.ToDecimal(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			// Convert.ToDateTime on an Int32 throws InvalidCastException; EvaluateBoolean gives
			// true and EvaluateString gives "1".
			return Convert.ToDateTime(this.Evaluate());
		}
		public bool EvaluateBoolean()
		{
			return Convert.ToBoolean(this.Evaluate());
		}
	}

}
