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

		/// <summary>
		/// The depth of the current row in the recursive hierarchy of the scope grouping, whose
		/// Parent expression gives each row the group value of its parent row: 0 at the top, and
		/// 0 when there is no such grouping, no loaded data or no current row.
		/// </summary>
		public override object Evaluate()
		{
			Grouping group = Scope as Grouping;
			DataSet ds = ScopeDataSet;
			System.Data.DataSet data = ds != null && ds.HasLatestData ? ds.GetData() : null;
			if (group == null || string.IsNullOrEmpty(group.Parent.Source) || data == null ||
				data.Tables.Count == 0 || ds.DataRow == null)
				return 0;
			System.Data.DataRow current = ds.DataRow;
			int level = 0;
			try
			{
				object parent = group.Parent.Evaluate();
				// Bounded by the row count, so a cycle in the data cannot loop forever.
				while (parent != null && !(parent is DBNull) && level < data.Tables[0].Rows.Count)
				{
					System.Data.DataRow parentRow = null;
					foreach (System.Data.DataRow row in data.Tables[0].Rows)
					{
						if (RDLUtil.CompareObjects(GroupKey(group, ds, row)[0], parent) == 0)
						{
							parentRow = row;
							break;
						}
					}
					if (parentRow == null)
						break;
					level++;
					ds.DataRow = parentRow;
					parent = group.Parent.Evaluate();
				}
			}
			finally
			{
				ds.DataRow = current;
			}
			return level;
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
