/*
 * Holds the ParameterValue items of a report element, letting the base collection build each from
 * an XML child through CreateItem. ContainsNull is true as soon as any item has no value, and
 * Clone deep-copies the items into a new collection owned by the clone report.
 */
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	public sealed class ParameterValues : ReportLinkCollection<ParameterValue>
	{
		#region Constructors
		internal ParameterValues(Report r, IReportLink p) : base(r, p)
		{
		}

		internal ParameterValues(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode)
		{
		}
		#endregion

		protected override ParameterValue CreateItem(Report r, IReportLink p, XmlNode xNode)
		{
			return new ParameterValue(r, p, xNode);
		}

		internal bool ContainsNull
		{
			get
			{
				foreach (ParameterValue pv in this)
				{
					if (!pv.HasValue)
						return true;
				}
				return false;
			}
		}

		internal override object Clone(IReportLink parentLink)
		{
			ParameterValues tmp = new ParameterValues(Report.ReportForClone, (ReportLink)parentLink);
			return DeepClone(tmp);
		}
	}
}
