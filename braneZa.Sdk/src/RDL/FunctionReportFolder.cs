using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the report folder global, the folder of the report on a report server. A report opened in the designer is not deployed to a server folder, so its folder is empty.
	/// </summary>
	[Serializable]
	internal sealed class FunctionReportFolder : IInternalExpression
	{
		Expression _parentExpression;

		public FunctionReportFolder()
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
			return "Globals!ReportFolder";
		}

		public object Evaluate()
		{
			return string.Empty;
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
