using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate previous function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrPrev : FunctionAggr
	{
		public FunctionAggrPrev(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}

		internal override string DisplayText()
		{
			return "Previous";
		}

		/// <summary>
		/// The value of the expression in the row before the current one; Nothing in the first row.
		/// </summary>
		public override object Evaluate()
		{
			return Aggregate("Previous", ScopeValues(true));
		}

		/// <summary>
		/// The source form carries only the expression; no scope is written.
		/// </summary>
		public override string WriteSource()
		{
			return "Previous(" + this._Expr.WriteSource() + ")";
		}

	}
}
