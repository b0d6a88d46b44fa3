/*
 * Logical Not node: negates the operand's boolean value, and both Evaluate and EvaluateBoolean
 * give that same result.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds NOT function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionLogicNot : FunctionUnary
	{
		public FunctionLogicNot(
			IInternalExpression rhs)
		{
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override string UnaryOperator()
		{
			return "Not ";
		}
		public override Object Evaluate()
		{
			// Boxes the EvaluateBoolean result, so both paths agree.
			return EvaluateBoolean();
		}

		public override bool EvaluateBoolean()
		{
			return !(this.Rhs.EvaluateBoolean());
		}

		public override int PriorityCode
		{
			get
			{
				// 10, above the arithmetic operators' codes and below Or's 12.
				return 10;
			}
		}
	}

}
