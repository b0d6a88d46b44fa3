using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate running value function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrRunningValue : FunctionAggr
	{
		TypeCode _TypeCode;
		string _AggrName;		// average, count etc
		public FunctionAggrRunningValue(IInternalExpression expression, 
			string aggrName, object scp ) : 
			base(expression, scp)
		{
			// Only a decimal input keeps decimal; all other inputs report double, whichever
			// aggregate is named.
			_TypeCode = expression.TypeCode();
			_AggrName = aggrName;
			if (_TypeCode != System.TypeCode.Decimal)
				_TypeCode = System.TypeCode.Double;
		}

		public override TypeCode TypeCode()
		{
			return _TypeCode;
		}

		/// <summary>
		/// The named aggregate over the rows of the scope up to the current row.
		/// </summary>
		public override object Evaluate()
		{
			return Aggregate(_AggrName, ScopeValues(true));
		}

		public override string WriteSource()
		{
			string nameScope = string.Empty;
			if (Scope != null)
			{
				nameScope = GetScopeAsString();
				if (nameScope.ToLower() != "nothing")
					nameScope = "\"" + nameScope + "\"";

				// The aggregate name is written as given, unquoted, between the expression and the
				// optional scope.
				return "RunningValue(" + _Expr.WriteSource() + ", " + _AggrName +
					", " + nameScope + ")";
			}
			else
				return "RunningValue(" + _Expr.WriteSource() + ", " + _AggrName + ")";
		}


	}
}
