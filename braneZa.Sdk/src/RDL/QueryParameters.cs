using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// A collection of <code>QueryParameter</code> items.
	/// </summary>
	public sealed class QueryParameters : ReportLinkCollection<QueryParameter>
	{
		#region Constructors
		internal QueryParameters(Report r, ReportLink p) : base(r, p)
		{
		}

		internal QueryParameters(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode)
		{
		}
		#endregion

		protected override QueryParameter CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new QueryParameter(r, p, xNode);
		}

		/// <summary>
		/// Append a new <code>QueryParameter</code> to the set that is built from
		/// the given name-value pair.
		/// </summary>
		public QueryParameter Add(string name, string value)
		{
			QueryParameter newItem = new QueryParameter(OwnerReport, this, name, value);

			Items.Add(newItem);

			return newItem;
		}
	}
}
