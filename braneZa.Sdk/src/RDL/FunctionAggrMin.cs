/*
 * Minimum aggregate node; rewrites itself as Min(expr) or Min(expr, scope), quoting the scope name
 * unless it is "nothing" in any case.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate Min function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrMin : FunctionAggr
	{
		public FunctionAggrMin(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}
		
		internal override string DisplayText()
		{
			return "Min";
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Min(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Min(" + this._Expr.WriteSource() + ")";
		}
	}
}
