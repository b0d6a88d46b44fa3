/*
 * Logical Or node, typed Boolean with priority 12, combining both operands' boolean values.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds or function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionLogicOr : FunctionBinary
	{
		public FunctionLogicOr(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Boolean;
		}

		public override string BinaryOperator()
		{
			return " Or ";
		}

		public override Object Evaluate()
		{
			// C# || short-circuits: when the left side is true the right side is not evaluated.
			return Lhs.EvaluateBoolean() || Rhs.EvaluateBoolean();
		}

		public override int PriorityCode
		{
			get
			{
				return 12;
			}
		}
	}
}
