/*
 * Holds border widths for the default side and for each individual side. It declares the allowed
 * width range and the unit type that the range is expressed in.
 */
using System.Xml;
using Models = TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

using RDL = TorriRa.RDL;

namespace TorriRa.RDL
{
    /// <summary>
    /// BorderWidth object
    /// </summary>
    public sealed class BorderWidth: BaseBorder<RDLSize>
    {
        #region Constants

        /// <summary>
        /// The width bounds are 0.25 to 20, given together with the Points unit type declared
        /// below.
        /// </summary>
        internal const double Max = 20;
        internal const double Min = .25;
        internal static readonly Models.RdlUnitType UnitType = Models.RdlUnitType.Points;
        #endregion

        #region Constructors
        internal BorderWidth(Report r, ReportLink p): base(r, p)
        {
        }
        internal BorderWidth(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
        }
        #endregion
        /// <summary>
        /// Clones by creating an empty width under the clone report, which the base Clone then
        /// fills.
        /// </summary>
        internal override object Clone(Models.IReportLink parentLink)
        {
            BorderWidth tmp = new BorderWidth(Report.ReportForClone, (ReportLink)parentLink);
            return this.Clone(tmp, parentLink);
        }
        
    }
}
