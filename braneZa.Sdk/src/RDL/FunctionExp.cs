/*
 * Exponent node ("^", priority 1) that rebuilds right-nested powers as left-nested ones and
 * computes Math.Pow on the operands' double values.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds exponential function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionExp : FunctionBinary
	{
		public override int PriorityCode
		{
			get
			{
				return 1;
			}
		}
		public FunctionExp()
		{
		}

		public FunctionExp(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			// An a ^ (b ^ c) tree is stored as (a ^ b) ^ c, so 2 ^ 3 ^ 2 evaluates as 8 ^ 2 = 64.
			if (rhs is FunctionExp)
			{
				Lhs = new FunctionExp(lhs, ((FunctionExp) rhs).Lhs);
				Rhs = ((FunctionExp) rhs).Rhs;
			}
			else
			{
				this.Lhs = lhs;
				this.Rhs = rhs;
			}
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Double;
		}

		public override string BinaryOperator()
		{
			return "^";
		}

		public override Object Evaluate()
		{
			// Always a double, e.g. 2 ^ 3 gives 8.0, never an Int32.
			return 
				Math.Pow(
					Lhs.EvaluateDouble(), Rhs.EvaluateDouble()
				);
		}
		
	}
}
