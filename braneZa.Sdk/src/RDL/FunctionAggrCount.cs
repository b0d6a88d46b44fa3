/*
 * Count aggregate node: always typed Int32, and rendered back as Count(expr) or Count(expr, scope)
 * with the scope name quoted unless it is "nothing".
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate count function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrCount : FunctionAggr
	{
		public FunctionAggrCount(
			IInternalExpression e, object scp) : base(e, scp)
		{
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		internal override string DisplayText()
		{
			return "Count";
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Count(" + _Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Count(" + _Expr.WriteSource() + ")";
		}



	}
}
