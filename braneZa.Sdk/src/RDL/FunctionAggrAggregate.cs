using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds the Aggregate function, which stands for the aggregate the data provider computes itself: the value the expression has in the current row.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrAggregate : FunctionAggr
	{
		public FunctionAggrAggregate(IInternalExpression expression, object scp) : 
			base(expression, scp)
		{
		}

		internal override string DisplayText()
		{
			return "Aggregate";
		}

		public override object Evaluate()
		{
			return _Expr.Evaluate();
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				// Nothing, in any case, stays bare; other scope names are quoted.
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "Aggregate(" + this._Expr.WriteSource() + ", " + nameScope + ")";
			}
			else
				return "Aggregate(" + this._Expr.WriteSource() + ")";
		}
	}
}
