using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the Is comparison of two references, as in Fields!Name.Value Is Nothing. A DBNull field value counts as Nothing.
	/// </summary>
	[Serializable]
	internal sealed class FunctionRelationalIs : FunctionRelational
	{
		public FunctionRelationalIs(
			IInternalExpression lhs, IInternalExpression rhs)
		{
			Lhs = lhs;
			Rhs = rhs;
		}

		public override string BinaryOperator()
		{
			return " Is ";
		}

		public override bool EvaluateBoolean()
		{
			return IsSameObject(Lhs.Evaluate(), Rhs.Evaluate());
		}

		private static bool IsSameObject(object lhs, object rhs)
		{
			if (lhs is DBNull)
				lhs = null;
			if (rhs is DBNull)
				rhs = null;
			return Object.ReferenceEquals(lhs, rhs);
		}
	}
}
