using System.Xml;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
	/// <summary>
	/// Summary description for TableGroup.
	/// </summary>
	public sealed class TableGroups : ReportLinkCollection<TableGroup>
	{

		/// <summary>
		/// Intilization for Collection
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		internal TableGroups(Report r, IReportLink p):base(r, p)
		{}


		/// <summary>
		/// Intilization for Collection
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p"></param>
		internal TableGroups(Report r, IReportLink p, XmlNode xNode):base(r, p, xNode)
		{}


		// Override to XmlAble.CreateItem(...) - for construction from node
		protected override TableGroup CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new TableGroup(r, p, xNode);
		}

		public TableGroup Add(string groupingName, Expression groupExpression)
		{
			// New groups always go at the end of the collection.
			TableGroup item = new TableGroup(OwnerReport, this, groupingName, groupExpression);
			Items.Add(item);
			return item;
		}

		internal override object Clone(IReportLink parentLink)
		{
			// Built with ReportForClone so DeepClone can fill it with copies of each group.
			TableGroups tableGroups = new TableGroups(Report.ReportForClone, parentLink);
			return base.DeepClone(tableGroups);            
		}
	}
}
