/*
 * Evaluates through the base class, whose Aggregate computes the population variance over the
 * scope's rows, and writes the call as source.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate population variance function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrVarp : FunctionAggr
	{
		public FunctionAggrVarp(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}

		internal override string DisplayText()
		{
			// Lowercased to varp: squares divided by n, no root; 2 and 4 give 1, no values give
			// Nothing.
			return "VarP";
		}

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
				return "VarP(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "VarP(" + this._Expr.WriteSource() + ")";
		}
	}
}
