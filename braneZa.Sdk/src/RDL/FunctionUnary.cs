/*
 * Shared base for one-operand operators. Subclasses supply the operator text, the priority and
 * Evaluate. This class writes the source, passes the parent expression down to the operand, and by
 * default derives each typed result from Evaluate.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Base of the operators with one operand, written after UnaryOperator. An operand that binds
	/// looser than the operator is put in parentheses: -(1 + 2), Not (a Or b).
	/// </summary>
	[Serializable]
	internal abstract class FunctionUnary : IInternalExpression
	{
		IInternalExpression _Rhs;
		Expression _parentExpression;

		public IInternalExpression Rhs
		{
			get { return _Rhs; }
			set { _Rhs = value; }
		}

		public abstract TypeCode TypeCode();

		public abstract string UnaryOperator();

		public abstract object Evaluate();

		public abstract int PriorityCode { get; }

		/// <summary>
		/// The node is constant exactly when its operand is. A subclass may override this.
		/// </summary>
		public virtual bool IsConstant()
		{
			return _Rhs.IsConstant();
		}

		public Expression ParentExpression
		{
			set
			{
				if (this._parentExpression != value)
					this._parentExpression = value;
				// The operand gets the same parent so it can reach the owning expression. A null
				// operand is skipped.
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
			string rhs = _Rhs.WriteSource();
			// A higher PriorityCode binds looser, so only such an operand is wrapped. An operand
			// with an equal or lower code is written bare.
			if (_Rhs.PriorityCode > PriorityCode)
				rhs = "(" + rhs + ")";
			return UnaryOperator() + rhs;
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
