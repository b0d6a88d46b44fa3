/*
 * Tests whether the left operand orders after the right under the VB rules of CompareOperands.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &gt; comparison.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalGreaterThan : FunctionRelational
	{
		public FunctionRelationalGreaterThan(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " > ";
		}

		public override bool EvaluateBoolean()
		{
			// True > False is false, as True counts as -1.
			return CompareOperands() > 0;
		}
	}
}
