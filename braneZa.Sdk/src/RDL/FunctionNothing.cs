using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the VB Nothing. It evaluates to null, which the typed Evaluate methods read as the empty value of their type: "", 0, DateTime.MinValue or false.
	/// </summary>
	[Serializable]
	internal sealed class FunctionNothing : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionNothing()
		{
		}

		public TypeCode TypeCode()
		{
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
			return "Nothing";
		}

		public object Evaluate()
		{
			return null;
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
