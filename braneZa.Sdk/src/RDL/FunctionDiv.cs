/*
 * Floating-point division node at priority 3. It returns the string "Infinity" for a near-zero
 * divisor, an Int32 when the quotient is whole, and a double otherwise.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds division function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionDiv : FunctionBinary
	{
		public override int PriorityCode
		{
			get
			{
				return 3;
			}
		}
		public FunctionDiv()
		{
		}

		public FunctionDiv(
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
			return " / ";
		}

		public override Object Evaluate()
		{
			// Both operands are evaluated here and again through EvaluateDouble below; only the
			// right-hand result is inspected.
			Lhs.Evaluate();
			object vrhs = Rhs.Evaluate();
			double d=0;
			// A divisor smaller in magnitude than 1/TowToThePowerof16, including 0 or a null value
			// (Convert gives 0), returns the string "Infinity", not a number.
			if (Math.Abs(Convert.ToDouble(vrhs)) < 1d/TowToThePowerof16)
				return "Infinity";

			d = Lhs.EvaluateDouble() / Rhs.EvaluateDouble();

			if (Math.Abs(d) < double.MaxValue / TowToThePowerof16)
			{
				// k measures the fractional part scaled by TowToThePowerof16; when it lies
				// strictly between 0 and 1, d is replaced by its whole part.
				double k = Math.Abs((Int32)d * TowToThePowerof16 - 
					d * TowToThePowerof16);
				if (k < 1 && k > 0)
					d = (Int32) d * TowToThePowerof16 / TowToThePowerof16;

				// A whole quotient is returned as Int32, e.g. 6 / 3 gives Int32 2 instead of 2.0.
				if (d == (Int32) d)
					return (Int32) d;
			}
			return d;
		}
	}

}
