/*
 * Tests two operands for equality under the VB rules of CompareOperands.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the = comparison.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalEqual : FunctionRelational
	{
		public FunctionRelationalEqual(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " = ";
		}

		public override bool EvaluateBoolean()
		{
			// So "10" = 10, Nothing = "" and Nothing = Nothing are all true.
			return CompareOperands() == 0;
		}
	}
}
