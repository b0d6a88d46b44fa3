using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the unary plus function for an operand not typed Int32.
	/// </summary>
	[Serializable]
	internal sealed class FunctionUnaryPlus : FunctionUnary
	{
		public FunctionUnaryPlus(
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
			return "+";
		}

		public override Object Evaluate()
		{
			// A Decimal operand keeps its type; any other value is read as a double.
			object value = this.Rhs.Evaluate();
			if (value is decimal)
				return value;
			return RDLUtil.ConvertToDouble(value);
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
