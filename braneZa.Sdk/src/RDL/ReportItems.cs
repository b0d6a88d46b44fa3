using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// The report items of a body, page header or footer, rectangle, list or cell. In RDL each
    /// child element is named after its item type (Textbox, Table, ...).
    /// </summary>
    public sealed class ReportItems : ReportLinkCollection<ReportItem>
    {
        internal ReportItems(Report r, IReportLink p)
            : base(r, p)
        {
        }

        internal ReportItems(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                ReportItem item = ReportItemFactory.CreateReportItem(r, this, xNodeLoop);
                if (item != null)
                    this.Items.Add(item);
                else
                    ProcessUnknownElement(xNodeLoop);
            }

            if (this.Count == 0)
                RDLExceptionHelper.WriteAtLeastOneItemRequiredLoggingException(GetType().Name);
        }

        /// <summary>
        /// Adds a new default textbox, named in the owner report, and returns it.
        /// </summary>
        internal Textbox AddTextBox()
        {
            Textbox textbox = new Textbox(OwnerReport, this);
            this.Items.Add(textbox);
            return textbox;
        }

        internal override object Clone(IReportLink parentLink)
        {
            ReportItems cloned = new ReportItems(Report.ReportForClone, parentLink);
            return DeepClone(cloned);
        }
    }
}
