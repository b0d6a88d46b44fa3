/*
 * Evaluates through the base class, whose Aggregate computes the sample standard deviation over
 * the scope's rows, and writes the call as source.
 */
using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate standard deviation function, of the values as a sample.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrStdev : FunctionAggr
	{
		public FunctionAggrStdev(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}

		internal override string DisplayText()
		{
			// Lowercased to stdev: squares divided by n - 1; 2 and 4 give √2, fewer than two
			// values give Nothing.
			return "StDev";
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
				return "StDev(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "StDev(" + this._Expr.WriteSource() + ")";
		}
	}
}
