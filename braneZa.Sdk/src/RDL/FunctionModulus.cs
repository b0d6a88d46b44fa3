/*
 * Modulus node ("Mod", priority 5) computing the remainder of the operands' double values.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds modulus function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionModulus : FunctionBinary
	{
		public FunctionModulus(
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
			return " Mod ";
		}

		public override Object Evaluate()
		{
			double lhs = Lhs.EvaluateDouble();
			double rhs = Rhs.EvaluateDouble();
			// C# % on doubles keeps the dividend's sign: -7 Mod 3 gives -1.0, and a zero divisor
			// gives NaN.
			return (lhs % rhs);
		}
		public override int PriorityCode
		{
			get
			{
				return 5;
			}
		}
	}

}
