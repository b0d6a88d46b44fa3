using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the unary minus function for an operand not typed Int32.
	/// </summary>
	[Serializable]
	internal sealed class FunctionUnaryMinus : FunctionUnary
	{
		public FunctionUnaryMinus(
			IInternalExpression rhs)
		{
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Double;
		}

		public override string UnaryOperator()
		{
			return "-";
		}

		public override Object Evaluate()
		{
			// A Decimal operand keeps its type; any other value is negated as a double.
			object value = this.Rhs.Evaluate();
			if (value is decimal)
				return -(decimal) value;
			return -RDLUtil.ConvertToDouble(value);
		}

		/// <summary>
		/// Signs bind tighter than * and / but looser than ^, so -2 ^ 2 is -(2 ^ 2).
		/// </summary>
		public override int PriorityCode
		{
			get
			{
				return 2;
			}
		}
	}
}
