/*
 * Models a line report item: it parses its XML through the shared report-item element parser and
 * fixes which common report-item properties apply. It clones by handing a fresh Line to the base
 * class, which copies the shared state.
 */
using System;
using TorriRa.BusinessLayer.Report;
using System.Xml;

namespace TorriRa.RDL
{
    /// <summary>
    /// Summary description for Line.
    /// </summary>
    [Serializable]
    public sealed class Line : ReportItem
    {
        public Line(Report r, IReportLink p) :
            base(r, p)
        {
        }

        public Line(Report r, IReportLink p, XmlNode xNode)
            : base(r, p, xNode)
        {
            // Handle Elements specific to Line
            foreach (XmlNode xNodLoop in xNode.ChildNodes)
            {
                // Only element children are passed on, and since none is handled here
                // specifically, every one goes to ParseReportItemElements.
                if (xNodLoop.NodeType == XmlNodeType.Element)
                    ParseReportItemElements(xNodLoop);
            }

            // Set the Display Name if Someone hasn't changed it
			if (String.IsNullOrEmpty(ProtectedDisplayName))
				DisplayName = this.Name;
       }

        /// <summary>
        /// For lines, action, data element name and output, link-to-child and tooltip are switched
        /// off; the rest are enabled.
        /// </summary>
        protected override void InitializeProperties()
        {
            ActionEnabled = false;
            BookmarkEnabled = true;
            CustomEnabled = true;
            DataElementNameEnabled = false;
            DataElementOutputEnabled = false;
            LabelEnabled = true;
            LinkToChildEnabled = false;
            RepeatWidthEnabled = true;
            ToolTipEnabled = false;
            WidthEnabled = true;
        }


		#region ICloneable Members

		override internal object Clone(IReportLink parentLink)
		{
			Line cl = new Line(Report.ReportForClone, parentLink);
			return base.Clone(cl, parentLink);
		}
	
		#endregion

    }
}
