using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the And function. Both sides are always evaluated, as VB does for And.
	/// </summary>
	[Serializable]
	internal sealed class FunctionLogicAnd : FunctionBinary
	{
		public FunctionLogicAnd(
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
			return " And ";
		}

		public override Object Evaluate()
		{
			return EvaluateBoolean();
		}

		public override bool EvaluateBoolean()
		{
			return Lhs.EvaluateBoolean() & Rhs.EvaluateBoolean();
		}

		public override int PriorityCode
		{
			get
			{
				return 11;
			}
		}
	}
}
