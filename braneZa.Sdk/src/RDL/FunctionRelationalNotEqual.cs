/*
 * Builds the <> comparison node from two operands. It is true whenever CompareOperands gives a
 * nonzero result.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &lt;&gt; comparison.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalNotEqual : FunctionRelational
	{
		public FunctionRelationalNotEqual(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " <> ";
		}

		public override bool EvaluateBoolean()
		{
			// Only equal operands, which give zero, yield false.
			return CompareOperands() != 0;
		}
	}
}
