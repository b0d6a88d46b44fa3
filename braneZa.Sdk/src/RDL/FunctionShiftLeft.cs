using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &lt;&lt; (arithmetic shift left) function: 1 &lt;&lt; 3 gives 8.
	/// </summary>
	[Serializable]
	internal sealed class FunctionShiftLeft : FunctionBinary
	{
		public FunctionShiftLeft(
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
			return " << ";
		}

		public override Object Evaluate()
		{
			// As VB does for an Integer, the left side is rounded to a whole number and the shift
			// count is taken modulo 32.
			int lhs = Convert.ToInt32(Lhs.EvaluateDouble());
			int count = Convert.ToInt32(Rhs.EvaluateDouble()) & 31;
			return lhs << count;
		}

		public override int PriorityCode
		{
			get
			{
				return 8;
			}
		}
	}
}
