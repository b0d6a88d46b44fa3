/*
 * Node for Globals!ExecutionTime: typed DateTime, never constant, and evaluated by reading the
 * current clock. The typed evaluators convert that DateTime through Convert.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds execution time function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionExecutionTime : IInternalExpression
	{
		/// <summary>
		/// NonSerialized, so after deserialization this holds default(DateTime), which equals
		/// DateTime.MinValue; Evaluate does not read it.
		/// </summary>
		[NonSerialized] DateTime _StartReport;		// Time from when report starting running
		Expression _parentExpression;

		public FunctionExecutionTime()
		{
			_StartReport = DateTime.MinValue;
		}

		internal DateTime StartReport
		{
			set {_StartReport = value;}
			get {return _StartReport;}
		}

		public TypeCode TypeCode()
		{
			return System.TypeCode.DateTime;
		}

		public bool IsConstant()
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
		
		public int PriorityCode
		{
			get
			{
				return 0;
			}
		}
		public string WriteSource()
		{
			return "Globals!ExecutionTime";
		}
		public object Evaluate()
		{
			// Read fresh on every call, so two evaluations in one run can differ.
			return DateTime.Now;
		}

		public double EvaluateDouble()
		{
			return Convert.ToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return Convert.ToDecimal(this.Evaluate());
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			return Convert.ToDateTime(this.Evaluate());
		}
		public bool EvaluateBoolean()
		{
			return Convert.ToBoolean(this.Evaluate());
		}
	}

}
