using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the report name global. It reads the name of the report that owns the expression it sits in; with no owning expression yet it gives null.
	/// </summary>
	[Serializable]
	internal sealed class FunctionReportName : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionReportName()
		{
		}

		public TypeCode TypeCode()
		{
			return System.TypeCode.String;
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
			return "Globals!ReportName";
		}

		public object Evaluate()
		{
			if (_parentExpression == null || _parentExpression.OwnerReport == null)
				return null;
			return _parentExpression.OwnerReport.Name;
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
