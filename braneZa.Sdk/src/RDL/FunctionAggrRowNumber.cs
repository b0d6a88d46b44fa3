using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate row number function: the running count of rows in the scope up
	/// to the current row. The scope must contain the expression; with none it is null.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrRowNumber : FunctionAggr
	{
		public FunctionAggrRowNumber(object scp) : 
			base(null, scp)
		{
		}

		public override TypeCode TypeCode()
		{
			return System.TypeCode.Int32;
		}

		public override object Evaluate()
		{
			return ScopeValues(true).Count;
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";
				return "RowNumber(" + nameScope + ")";
			}
			return "RowNumber()";
		}
	}
}
