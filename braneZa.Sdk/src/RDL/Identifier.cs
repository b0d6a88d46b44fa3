using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a bare name that is not resolved to a value, such as the function name Sum in RunningValue(x, Sum, Nothing). It evaluates to its own name.
	/// </summary>
	[Serializable]
	internal sealed class Identifier : IInternalExpression, IInternalNamedExpression
	{
		string _Name;
		Expression _parentExpression;

		public Identifier(string name)
		{
			_Name = name;
		}

		public string Name
		{
			get { return _Name; }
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
			return _Name;
		}

		public object Evaluate()
		{
			return _Name;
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
