using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the OrElse function. The right side is evaluated only when the left side is false.
	/// </summary>
	[Serializable]
	internal sealed class FunctionLogicOrElse : FunctionBinary
	{
		public FunctionLogicOrElse(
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
			return " OrElse ";
		}

		public override Object Evaluate()
		{
			return EvaluateBoolean();
		}

		public override bool EvaluateBoolean()
		{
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
