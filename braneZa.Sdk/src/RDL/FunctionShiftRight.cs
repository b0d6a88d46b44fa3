using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &gt;&gt; (arithmetic shift right) function: -16 &gt;&gt; 2 gives -4.
	/// </summary>
	[Serializable]
	internal sealed class FunctionShiftRight : FunctionBinary
	{
		public FunctionShiftRight(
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
			return " >> ";
		}

		public override Object Evaluate()
		{
			// As VB does for an Integer, the left side is rounded to a whole number and the shift
			// count is taken modulo 32.
			int lhs = Convert.ToInt32(Lhs.EvaluateDouble());
			int count = Convert.ToInt32(Rhs.EvaluateDouble()) & 31;
			return lhs >> count;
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
