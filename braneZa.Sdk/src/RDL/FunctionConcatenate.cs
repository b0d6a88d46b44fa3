using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the &amp; function, which joins the string forms of both sides. The parser
	/// also builds it for + when either side is typed String. Nothing joins as "".
	/// </summary>
	[Serializable]
	internal sealed class FunctionConcatenate : FunctionBinary
	{
		public FunctionConcatenate(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.String;
		}

		public override string BinaryOperator()
		{
			return " & ";
		}

		public override Object Evaluate()
		{
			return Lhs.EvaluateString() + Rhs.EvaluateString();
		}

		public override int PriorityCode
		{
			get
			{
				return 7;
			}
		}
	}
}
