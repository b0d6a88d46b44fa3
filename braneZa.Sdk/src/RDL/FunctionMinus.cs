/*
 * Subtraction node at priority 6. It subtracts two Int32 values as integers and two DateTimes as a
 * TimeSpan. Any other operands go through doubles, and whole results come back as Int32.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds minus function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionMinus : FunctionBinary
	{
		public FunctionMinus()
		{
			this.Lhs = null;
			this.Rhs = null;
		}

		public FunctionMinus(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			this.Lhs = lhs;
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Double;
		}

		public override string BinaryOperator()
		{
			return " - ";
		}
	
		public override Object Evaluate()
		{
			Object lhs = Lhs.Evaluate();
			Object rhs = Rhs.Evaluate();

			double d=0;
			// i is the scale used below to decide whether a fractional part is small enough to
			// drop.
			int i = TowToThePowerof16;
			// Two Int32 values subtract as integers and return Int32 (a difference beyond Int32 as a
			// Double).
			if (lhs is Int32 && rhs is Int32)
			{
				long difference = (long) Convert.ToInt32(lhs) - Convert.ToInt32(rhs);
				if (difference >= Int32.MinValue && difference <= Int32.MaxValue)
					return (Int32) difference;
				return (double) difference;
			}

			if (lhs is DateTime && rhs is DateTime)
			{
				// Subtracting DateTimes yields a TimeSpan.
				return Convert.ToDateTime(lhs) - Convert.ToDateTime(rhs);
			}

			// Mixed or non-integer operands are evaluated again as doubles.
			d = Lhs.EvaluateDouble() - Rhs.EvaluateDouble();

			if (Math.Abs(d) < double.MaxValue / i)
			{
				// j is the fractional part times i; a value strictly between 0 and 1 means the
				// fraction is dropped and d keeps its whole part.
				double j = Math.Abs((Int32) d * i - d * i);
				if (j < 1 && j > 0)
					d = (Int32) d * i / i;

				// Whole results become Int32, e.g. 7.5 - 2.5 gives Int32 5.
				if (d == (Int32)d)
					return (Int32) d;
			}
			return d;
		}

		public override int PriorityCode
		{
			get
			{
				return 6;
			}
		}
	}


}
