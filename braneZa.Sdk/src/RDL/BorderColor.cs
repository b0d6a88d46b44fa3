/*
 * Holds border colours for the default side and for each of the four sides, and can tell whether
 * any of them has a source value. Cloning creates a blank copy under the clone report and lets the
 * base class fill it.
 */
using System.Xml;
using Models = TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

using RDL = TorriRa.RDL;

namespace TorriRa.RDL
{
    /// <summary>
    /// BorderColor object
    /// </summary>
    public sealed class BorderColor : BaseBorder<RDLColor>
    {
        #region Constructor
        internal BorderColor(Report r, ReportLink p)
            : base(r, p)
        {
        }
        internal BorderColor(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }
        #endregion
        #region internal method
        internal bool EmptyBorderColor()
        {
            // && binds tighter than ||, so each side counts only when it exists and has a Source.
            // The method returns false as soon as any of the five sides carries a colour.
            if (HasDefault && Default.Source != null
                || HasLeft && Left.Source != null
                || HasRight && Right.Source != null
                || HasTop && Top.Source != null
                || HasBottom && Bottom.Source != null)
                return false;
            return true;
        }
        internal override object Clone(Models.IReportLink parentLink)
        {
            // The copy is created under the clone placeholder report, and the base Clone then
            // fills it in from this instance.
            BorderColor tmp = new BorderColor(Report.ReportForClone, (ReportLink)parentLink);
            return this.Clone(tmp, parentLink);
        }
        #endregion
    }
}
