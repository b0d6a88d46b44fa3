using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the \ (integer division) function. As in VB, both sides are first rounded
	/// to whole numbers, half to even, and the quotient is cut toward zero: 7 \ 2 gives 3.
	/// </summary>
	[Serializable]
	internal sealed class FunctionIntDiv : FunctionBinary
	{
		public FunctionIntDiv(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			this.Lhs = lhs;
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		public override string BinaryOperator()
		{
			return " \\ ";
		}

		public override Object Evaluate()
		{
			long lhs = Convert.ToInt64(Lhs.EvaluateDouble());
			long rhs = Convert.ToInt64(Rhs.EvaluateDouble());
			// A zero divisor gives the same "Infinity" marker as the / operator.
			if (rhs == 0)
				return "Infinity";
			long d = lhs / rhs;
			if (d >= Int32.MinValue && d <= Int32.MaxValue)
				return (Int32) d;
			return d;
		}

		public override int PriorityCode
		{
			get
			{
				return 4;
			}
		}
	}
}
