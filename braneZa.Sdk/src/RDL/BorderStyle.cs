/*
 * Holds border styles for the default side and each individual side. It sets its own default style
 * depending on how the object is created.
 */
using System.Xml;

using Models = TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

using RDL = TorriRa.RDL;

namespace TorriRa.RDL
{
    /// <summary>
    /// BorderStyle Class
    /// </summary>
    public sealed class BorderStyle : BaseBorder<Models.BorderType>
    {
        #region Constructors
        internal BorderStyle(Report r, ReportLink p): base(r, p)
        {
            // A border built from scratch starts with a default style of None.
            this.Default.SetSourceAndValidate(Models.BorderType.None.ToString());
        }
        internal BorderStyle(Report r, ReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
            // When the parent's own parent is a Line, the default becomes Solid. This is set after
            // the base has read the node, so it replaces any default read from the XML.
            if (p.ParentElement is Line)
                this.Default.SetSourceAndValidate(Models.BorderType.Solid.ToString());
        }
        #endregion
    
        internal override object Clone(Models.IReportLink parentLink)
        {
            BorderStyle tmp = new BorderStyle(Report.ReportForClone, (ReportLink)parentLink);
            return this.Clone(tmp, parentLink);
        }
    }
}
