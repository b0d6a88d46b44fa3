/*
 * Reads grid-line settings from an RDL XML node, keeps them as properties and writes them back as
 * RDL. The settings are a ShowGridLines flag and an optional Style child. Reading Style creates an
 * empty style on demand, so HasStyle, the writers, IsDefault, UpdateOwner and Clone check the
 * field instead and do not create one. Clone, UpdateOwner and UpdateNamedReferences each pass on
 * to the style only when it exists.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    public abstract class BaseGridLines : ReportLink
    {
        bool _ShowGridLines;
        Style _Style;

        /// <summary>
        /// Grid lines start off and no style exists until the Style property is read or Clone sets
        /// one.
        /// </summary>
        internal BaseGridLines(Report r, ReportLink p) :
            base(r, p)
        {

        }
        internal BaseGridLines(Report r, ReportLink p, XmlNode xNode) :
            base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Whitespace, comments and other non-element nodes are skipped, and unrecognised
                // elements go to ProcessUnknownElement.
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "ShowGridLines":
                        this._ShowGridLines = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Style":
                        this._Style = new Style(r,this,xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        #region Properties
        public bool ShowGridLines
        {
            get { return _ShowGridLines; }
            set
            {
                // A notification is raised only on a real change, so assigning the current value
                // is silent.
                if (_ShowGridLines != value)
                {
                    _ShowGridLines = value;
                    OnPropertyChanged("ShowGridLines");
                }
            }
        }

        public bool HasStyle
        {
            get
            {
                // Reads the field rather than the property, so asking never creates a style.
                return !(_Style == null);
            }
        }

        public Style Style
        {
            get
            {
                // The first read creates an empty style owned by this object, and after that
                // HasStyle returns true.
                if (_Style == null)
                {
                    _Style = new Style(this.OwnerReport, this);
                }
                return this._Style;
            }
        }
        #endregion
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Only true is written, so false is left out and parses back as the field's default of
            // false.
            if (this.ShowGridLines)
                rdlWriter.WriteElementString("ShowGridLines", RDLUtil.ToString(ShowGridLines));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }

        protected internal override bool IsDefault()
        {
    
            // For example, ShowGridLines false with no style, or with a style whose IsDefault is
            // true, gives true.
            return !ShowGridLines &&
                (_Style == null || _Style.IsDefault());
        }

        /// <summary>
        /// reportLink must be a BaseGridLines or the cast throws; the style is cloned with
        /// parentLink passed in, and the target is returned.
        /// </summary>
        internal object Clone(IReportLink reportLink, IReportLink parentLink)
        {
            ((BaseGridLines)reportLink)._ShowGridLines = this._ShowGridLines;
            if (this._Style != null)
                ((BaseGridLines)reportLink)._Style = (Style)this._Style.Clone(parentLink);
            return reportLink;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);

            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            if (this._Style != null)
                this.Style.UpdateNamedReferences();
        }
    }
}
