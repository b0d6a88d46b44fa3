using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base of the operators with a left and a right operand. WriteSource joins both sides with
	/// BinaryOperator and puts parentheses around a side that binds looser than this operator
	/// (a higher PriorityCode), and around a right side of the same priority, so the written text
	/// parses back to the same tree: (1 + 2) * 3, 1 - (2 - 3).
	/// </summary>
	[Serializable]
	internal abstract class FunctionBinary : IInternalExpression
	{
		/// <summary>
		/// 2 to the 16th; quotients are cut to this many binary places before they are tested for a
		/// whole number.
		/// </summary>
		protected const int TowToThePowerof16 = 65536;

		IInternalExpression _Lhs;
		IInternalExpression _Rhs;
		Expression _parentExpression;

		public IInternalExpression Lhs
		{
			get { return _Lhs; }
			set { _Lhs = value; }
		}

		public IInternalExpression Rhs
		{
			get { return _Rhs; }
			set { _Rhs = value; }
		}

		public abstract TypeCode TypeCode();

		public abstract string BinaryOperator();

		public abstract object Evaluate();

		public abstract int PriorityCode { get; }

		public virtual bool IsConstant()
		{
			return _Lhs.IsConstant() && _Rhs.IsConstant();
		}

		/// <summary>
		/// Handed on to both operands, so a nested node such as Globals!ReportName can reach its
		/// report.
		/// </summary>
		public Expression ParentExpression
		{
			set
			{
				if (this._parentExpression != value)
					this._parentExpression = value;
				if (_Lhs != null)
					_Lhs.ParentExpression = value;
				if (_Rhs != null)
					_Rhs.ParentExpression = value;
			}
			get
			{
				return this._parentExpression;
			}
		}

		public virtual string WriteSource()
		{
			string lhs = _Lhs.WriteSource();
			string rhs = _Rhs.WriteSource();
			if (_Lhs.PriorityCode > PriorityCode)
				lhs = "(" + lhs + ")";
			if (_Rhs.PriorityCode >= PriorityCode && _Rhs.PriorityCode > 0)
				rhs = "(" + rhs + ")";
			return lhs + BinaryOperator() + rhs;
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
