using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// The Value Axis associated with a chart.
	/// </summary>
	public sealed class ValueAxis : ChartAxis
	{
		public ValueAxis(Report r, ReportLink p) : base(r, p)
		{
		}

		internal ValueAxis(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode)
		{
		}

		internal override object Clone(IReportLink parentLink)
		{
			DEBUGConstraint();

			// The empty copy is built under the new parent; the base Clone fills in its Axis.
			ValueAxis va = new ValueAxis(Report.ReportForClone, (ReportLink)parentLink);
			return base.Clone(va);
		}
	}
}
