/*
 * Variance aggregate node: always typed Double, whatever the inner expression's type, and rendered
 * as Var(expr) or Var(expr, scope).
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate variance function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrVar : FunctionAggr
	{
		public FunctionAggrVar(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}
		
		internal override string DisplayText()
		{
			return "Var";
		}

		/// <summary>
		/// Fixed at Double even for Decimal input, unlike Sum and Avg.
		/// </summary>
		public override TypeCode TypeCode()
		{
			return System.TypeCode.Double;
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Var(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Var(" + this._Expr.WriteSource() + ")";
		}

	}
}
