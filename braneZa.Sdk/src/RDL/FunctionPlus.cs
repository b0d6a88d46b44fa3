using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds plus function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionPlus : FunctionBinary
	{
		public FunctionPlus()
		{
		}

		public FunctionPlus(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			// Matching operand types give that type, so String + String reports String; mixed
			// types report Double.
			if (Lhs.TypeCode() == Rhs.TypeCode())
				return Lhs.TypeCode();
			else
				return System.TypeCode.Double;
		}

		public override string BinaryOperator()
		{
			return " + ";
		}

		public override Object Evaluate()
		{
			object lhs = Lhs.Evaluate();
			object rhs = Rhs.Evaluate();

			double d=0;
			int k = TowToThePowerof16;
			// Two Int32 values add as integers (a sum beyond Int32 as a Double); whole double sums
			// also come back as Int32, so 1.5 + 1.5 gives 3.
			if (lhs is Int32 && rhs is Int32)
			{
				long sum = (long) Convert.ToInt32(lhs) + Convert.ToInt32(rhs);
				if (sum >= Int32.MinValue && sum <= Int32.MaxValue)
					return (Int32) sum;
				return (double) sum;
			}

			d = Lhs.EvaluateDouble() + Rhs.EvaluateDouble();
			if (Math.Abs(d) < double.MaxValue / (k))
			{
				double j = Math.Abs((Int32) d * k - d * k);
				if (j < 1 && j > 0)
					d = (Int32)d * k / (k);

				if (d == (Int32) d)
					return (Int32)d;
			}
			return d;
		}

		/// <summary>
		/// Lower codes bind tighter: ^ is 1, * and / are 3, Mod is 5, + and - are 6, Not is 10, Or
		/// is 12.
		/// </summary>
		public override int PriorityCode
		{
			get
			{
				return 6;
			}
		}
	}
}
