/*
 * Builds the < comparison node from two operands and decides it from the sign that CompareOperands
 * returns.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &lt; comparison.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalLessThan : FunctionRelational
	{
		public FunctionRelationalLessThan(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " < ";
		}

		public override bool EvaluateBoolean()
		{
			// Equal operands give zero, hence false.
			return CompareOperands() < 0;
		}
	}
}
