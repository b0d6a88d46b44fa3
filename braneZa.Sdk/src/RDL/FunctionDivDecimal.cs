/*
 * Decimal division node at priority 3. It uses the operands' decimal values, returns "Infinity"
 * for a near-zero divisor, and otherwise returns an Int32 when the quotient is whole and within
 * Int32 range, or a decimal.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds division function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionDivDecimal : FunctionBinary
	{
		public override int PriorityCode
		{
			get
			{
				return 3;
			}
		}
		public FunctionDivDecimal()
		{
			this.Lhs = null;
			this.Rhs = null;
		}

		public FunctionDivDecimal(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			this.Lhs = lhs;
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Decimal;
		}

		public override string BinaryOperator()
		{
			return " / ";
		}

		public override Object Evaluate()
		{
			Lhs.Evaluate();
			object vrhs = Rhs.Evaluate();

			decimal d = 0;
			// The zero test goes through double: any divisor under 1/TowToThePowerof16 in
			// magnitude, null included, returns the string "Infinity".
			if (Math.Abs(Convert.ToDouble(vrhs)) < (double) 1/TowToThePowerof16)
				return "Infinity";

			d = Lhs.EvaluateDecimal() / Rhs.EvaluateDecimal();

			if (Math.Abs(d) < decimal.MaxValue / TowToThePowerof16)
			{
				// Truncate drops the fraction toward zero; a fraction whose scaled size is
				// strictly between 0 and 1 is then removed from d.
				decimal k = 
					Math.Abs(decimal.Truncate(d) * TowToThePowerof16 - 
							 d * TowToThePowerof16);

				if (k < 1 && k > 0)
					d = decimal.Truncate(d) * TowToThePowerof16 / TowToThePowerof16;
				// The range test keeps the cast from overflowing: 9 / 3 gives Int32 3, while a
				// whole quotient above Int32.MaxValue stays decimal.
				if (d == decimal.Truncate(d) && d >= Int32.MinValue && d <= Int32.MaxValue)
					return (Int32) d;
			}
			return d;
		}
	}
}
