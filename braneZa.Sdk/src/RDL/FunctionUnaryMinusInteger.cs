using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the unary minus function for an operand typed Int32.
	/// </summary>
	[Serializable]
	internal sealed class FunctionUnaryMinusInteger : FunctionUnary
	{
		public FunctionUnaryMinusInteger(
			IInternalExpression rhs)
		{
			this.Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		public override string UnaryOperator()
		{
			return "-";
		}

		public override Object Evaluate()
		{
			return -RDLUtil.ConvertToInt32(this.Rhs.Evaluate());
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
