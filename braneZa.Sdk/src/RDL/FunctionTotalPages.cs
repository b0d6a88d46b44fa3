using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the total pages global. The designer lays a report out as the single page that Globals!PageNumber reports, so the total is that page count.
	/// </summary>
	[Serializable]
	internal sealed class FunctionTotalPages : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionTotalPages()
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
			return "Globals!TotalPages";
		}

		public object Evaluate()
		{
			return 1;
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
