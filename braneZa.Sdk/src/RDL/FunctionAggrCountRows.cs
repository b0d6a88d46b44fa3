/*
 * Row-count aggregate node: has no inner expression, is typed Int32, and renders as CountRows() or
 * CountRows(scope).
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate count rows function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrCountRows : FunctionAggr
	{
		/// <summary>
		/// Passes null as the expression, so WriteSource never reads _Expr.
		/// </summary>
		public FunctionAggrCountRows(object scp) : 
			base(null, scp)
		{
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		internal override string DisplayText()
		{
			return "CountRows";
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "CountRows(" + nameScope + ")";
			}
			return "CountRows()";
		}
	}
}
