using System.Xml;

namespace TorriRa.RDL
{
    ///<summary>
    /// MinorGridLines for a Axis/ValueAxis/CategoryAxis.  This has standard GridLine
    /// plus an Interval value (see TextBox for a definition of Value,LabelValue for a discussion of Interval).
    ///</summary>
    public sealed class MinorGridLines : BaseGridLines
    {
        internal MinorGridLines(Report r, ReportLink p)
            : base(r, p)
        {
        }

        internal MinorGridLines(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {

        }

        internal override object Clone(TorriRa.BusinessLayer.Report.IReportLink parentLink)
        {
            // The copy is built against the clone target report. The cast throws if parentLink is
            // not a ReportLink.
            MinorGridLines gl = new MinorGridLines(Report.ReportForClone, (ReportLink)parentLink);
            // The base copies the shared grid line settings into the new object.
            gl = (MinorGridLines)base.Clone(gl, parentLink);
            return gl;
        }

    }
}
