/*
 * Counts distinct non-null, non-DBNull expression values over the scope's rows through the base
 * Evaluate and Aggregate, and writes the call back as source.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate count distinct function: the number of different non-null values.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrCountDistinct : FunctionAggr
	{
		public FunctionAggrCountDistinct(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}

		/// <summary>
		/// Aggregate picks its case by this name lowercased; values 1, 1, Nothing, 2 give 2, and no
		/// values give 0.
		/// </summary>
		internal override string DisplayText()
		{
			return "CountDistinct";
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "CountDistinct(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "CountDistinct(" + this._Expr.WriteSource() + ")";
		}
	}
}
