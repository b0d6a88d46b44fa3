using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base of the literal values in an expression tree. A constant's value is fixed when it is
	/// built, so IsConstant is always true, and the typed Evaluate methods convert that value.
	/// </summary>
	[Serializable]
	public abstract class Constant : IInternalExpression
	{
		Expression _parentExpression;

		public abstract TypeCode TypeCode();

		public bool IsConstant()
		{
			return true;
		}

		public abstract string WriteSource();

		public abstract object Evaluate();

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

		public virtual string EvaluateString()
		{
			return Convert.ToString(Evaluate());
		}

		public virtual double EvaluateDouble()
		{
			return RDLUtil.ConvertToDouble(Evaluate());
		}

		public virtual decimal EvaluateDecimal()
		{
			return RDLUtil.ConvertToDecimal(Evaluate());
		}

		public virtual DateTime EvaluateDateTime()
		{
			return RDLUtil.ConvertToDateTime(Evaluate());
		}

		public virtual bool EvaluateBoolean()
		{
			return RDLUtil.ConvertToBoolean(Evaluate());
		}
	}
}
