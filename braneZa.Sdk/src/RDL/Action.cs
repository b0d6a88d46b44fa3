using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Action element of a report item: what a click on the item does, either follow a
    /// hyperlink, drill through to another report or jump to a bookmark.
    /// </summary>
    [Serializable]
    public sealed class Action : ReportLink
    {
        private Expression _Hyperlink;
        private Drillthrough _Drillthrough;
        private Expression _BookmarkLink;

        public Action(Report r, ReportLink p)
            : base(r, p)
        {
        }

        public Action(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Hyperlink":
                        _Hyperlink = new Expression(r, this, xNodeLoop.InnerText.Trim(), ExpressionType.String);
                        break;
                    case "Drillthrough":
                        _Drillthrough = new Drillthrough(r, this, xNodeLoop);
                        break;
                    case "BookmarkLink":
                        _BookmarkLink = new Expression(r, this, xNodeLoop.InnerText.Trim(), ExpressionType.String);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        /// <summary>
        /// URL to open; null when the action is no hyperlink.
        /// </summary>
        public Expression Hyperlink
        {
            get { return _Hyperlink; }
        }

        /// <summary>
        /// Report to drill through to; null when the action is no drillthrough.
        /// </summary>
        public Drillthrough Drillthrough
        {
            get { return _Drillthrough; }
        }

        /// <summary>
        /// Bookmark to jump to; null when the action is no bookmark link.
        /// </summary>
        public Expression BookmarkLink
        {
            get { return _BookmarkLink; }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            if (_Hyperlink != null && !string.IsNullOrEmpty(_Hyperlink.Source))
                rdlWriter.WriteElementString("Hyperlink", _Hyperlink.Source);
            if (_BookmarkLink != null && !string.IsNullOrEmpty(_BookmarkLink.Source))
                rdlWriter.WriteElementString("BookmarkLink", _BookmarkLink.Source);
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Drillthrough != null)
                _Drillthrough.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// An action without a target is left out of the RDL.
        /// </summary>
        protected internal override bool IsDefault()
        {
            return (_Hyperlink == null || string.IsNullOrEmpty(_Hyperlink.Source))
                && (_BookmarkLink == null || string.IsNullOrEmpty(_BookmarkLink.Source))
                && _Drillthrough == null;
        }

        internal override object Clone(IReportLink parentLink)
        {
            Action a = new Action(Report.ReportForClone, (ReportLink)parentLink);
            if (_Hyperlink != null)
                a._Hyperlink = (Expression)_Hyperlink.Clone(a);
            if (_Drillthrough != null)
                a._Drillthrough = (Drillthrough)_Drillthrough.Clone(a);
            if (_BookmarkLink != null)
                a._BookmarkLink = (Expression)_BookmarkLink.Clone(a);
            return base.Clone(a);
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_Hyperlink != null)
                _Hyperlink.UpdateOwner(ownerReport);
            if (_Drillthrough != null)
                _Drillthrough.UpdateOwner(ownerReport);
            if (_BookmarkLink != null)
                _BookmarkLink.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_Hyperlink != null)
                _Hyperlink.Validate(true);
            if (_Drillthrough != null)
                _Drillthrough.UpdateNamedReferences();
            if (_BookmarkLink != null)
                _BookmarkLink.Validate(true);
        }
    }
}
