using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the Like comparison of a string with a VB pattern: ? is one character, * any run, # one digit, [a-z] or [!a-z] one character in or out of a list.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalLike : FunctionRelational
	{
		public FunctionRelationalLike(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " Like ";
		}

		public override bool EvaluateBoolean()
		{
			return Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(Lhs.EvaluateString(), Rhs.EvaluateString(), Microsoft.VisualBasic.CompareMethod.Binary);
		}
	}
}
