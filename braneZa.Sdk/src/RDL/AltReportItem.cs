/*
 * Holds the single fallback report item of a custom report item, read from RDL, and forwards
 * writing, cloning, owner updates, name syncing, lookups and reference updates to it.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL AltReportItem element of a custom report item: the one report item shown by
    /// renderers that do not know the custom item.
    /// </summary>
    [Serializable]
    public sealed class AltReportItem : ReportLink
    {
        private ReportItem _ReportItem;

        public AltReportItem(Report r, IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                ReportItem item = ReportItemFactory.CreateReportItem(r, this, xNodeLoop);
                // The first element the factory turns into an item is kept; a second item, or an
                // element the factory returns null for, goes to ProcessUnknownElement.
                if (item != null && _ReportItem == null)
                    _ReportItem = item;
                else
                    ProcessUnknownElement(xNodeLoop);
            }
            // Reports that exactly one ReportItem is required when none was found; the other
            // members check for null, so an empty instance still writes, clones and updates.
            if (_ReportItem == null)
                RDLExceptionHelper.WriteExactlyOneItemRequiredMessage("ReportItem", this.GetType().Name);
        }

        /// <summary>
        /// Used only by Clone, which fills in the item afterwards.
        /// </summary>
        private AltReportItem(Report r, IReportLink p)
            : base(r, p)
        {
        }

        public ReportItem ReportItem
        {
            get { return _ReportItem; }
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_ReportItem != null)
                _ReportItem.WriteRdl(rdlWriter);
        }

        internal override object Clone(IReportLink parentLink)
        {
            // The clone is parented to the given link and built on Report.ReportForClone; the
            // item's clone is parented to the new instance, not to this one.
            AltReportItem a = new AltReportItem(Report.ReportForClone, parentLink);
            if (_ReportItem != null)
                a._ReportItem = (ReportItem)_ReportItem.Clone(a);
            return base.Clone(a);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_ReportItem != null)
                _ReportItem.UpdateOwner(ownerReport);
        }

        internal override void SyncNames(SyncType type)
        {
            if (_ReportItem != null)
                _ReportItem.SyncNames(type);
        }

        internal override IPersistible FindBy(object key)
        {
            return _ReportItem != null ? _ReportItem.FindBy(key) : null;
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_ReportItem != null)
                _ReportItem.UpdateNamedReferences();
        }
    }
}
