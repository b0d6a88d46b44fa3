/*
 * Represents a chart's major grid lines. All parsing, writing and state live in BaseGridLines;
 * Clone creates an empty instance for the clone report and has the inherited Clone(d, parentLink)
 * fill it.
 */
using TorriRa.BusinessLayer.Report;
using System.Drawing.Drawing2D;
using System.Xml;

namespace TorriRa.RDL
{
    /// <summary>
    /// Represents the MajorGridLines element.
    /// </summary>
    public sealed class MajorGridLines : BaseGridLines
    {
        #region Constructors
        internal MajorGridLines(Report r, ReportLink p) :
            base(r, p)
        {
        }

        internal MajorGridLines(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }

        internal override object Clone(IReportLink parentLink)
        {
            // The cast throws InvalidCastException when parentLink is not a ReportLink.
            MajorGridLines d = new MajorGridLines(Report.ReportForClone, (ReportLink)parentLink);
            d = (MajorGridLines)this.Clone(d, parentLink);
            return d;
        }
        #endregion
    }
}
