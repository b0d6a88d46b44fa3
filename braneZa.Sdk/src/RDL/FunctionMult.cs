using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds Multiplication function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionMult : FunctionBinary
	{
		public override int PriorityCode
		{
			get
			{
				return 3;
			}
		}
		public FunctionMult()
		{
			this.Lhs = null;
			this.Rhs = null;
		}

		public FunctionMult(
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
			return " * ";
		}

		public override Object Evaluate()
		{
			object lhs = Lhs.Evaluate();
			object rhs = Rhs.Evaluate();

			double d=0;
			int k = TowToThePowerof16;
			// handle integer mults directly
			if ((lhs is Int32) && (rhs is Int32))
			{
				long p = (long) Convert.ToInt32(lhs) * Convert.ToInt32(rhs);
				if (p >= Int32.MinValue && p <= Int32.MaxValue)
					return (Int32) p;
				return (double) p;
			}

			// return values less than maxvalue of double and for better fidelity
			// don't return more digits than there was in the multipliers
			d = Lhs.EvaluateDouble() * Rhs.EvaluateDouble();
			// The bound keeps d * k in double range. A fraction under 1/65536 is dropped, so
			// 3.000001 * 1 becomes 3. Whole products return as Int32, so 2.5 * 4 gives 10.
			if (Math.Abs(d) < double.MaxValue / (k))
			{
				double j = Math.Abs((Int32) d * k - d * k);
				if (j < 1 && j > 0)
					d = (Int32) d * k / k;

				if (d == (Int32)d)
					return (Int32) d;
			}
			return d;
		}
	}
}
