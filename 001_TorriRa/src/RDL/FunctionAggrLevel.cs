using System;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds aggregate Level function.
	/// </summary>
	[Serializable]
	internal sealed class FunctionAggrLevel : FunctionAggr
	{
		/// <summary>
		/// Level takes no expression, only an optional scope, and always reports a double.
		/// </summary>
		public FunctionAggrLevel(object scp) : 
			base(null, scp)
		{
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
				return "Level(" + nameScope + ")";
			}
			else
				return "Level()";
		}
	}
}
