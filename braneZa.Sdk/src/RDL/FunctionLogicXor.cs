using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the Xor function: true when exactly one side is true.
	/// </summary>
	[Serializable]
	internal sealed class FunctionLogicXor : FunctionBinary
	{
		public FunctionLogicXor(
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
			return " Xor ";
		}

		public override Object Evaluate()
		{
			return EvaluateBoolean();
		}

		public override bool EvaluateBoolean()
		{
			return Lhs.EvaluateBoolean() ^ Rhs.EvaluateBoolean();
		}

		public override int PriorityCode
		{
			get
			{
				return 13;
			}
		}
	}
}
