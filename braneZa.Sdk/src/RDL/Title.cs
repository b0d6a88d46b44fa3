/*
 * Holds a chart or axis title: a caption expression, an optional style and a position. It reads
 * these from XML and writes them back. The caption and the style are created lazily, so a null
 * field means the part was never read or touched. The writers, IsDefault, Clone, UpdateOwner and
 * UpdateNamedReferences all test those fields directly, rather than the getters, so that they
 * never create parts as a side effect.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Title element of a chart or an axis: the caption, its style and its position.
    /// </summary>
    [Serializable]
    public sealed class Title : ReportLink
    {
        /// <summary>
        /// Caption and Style stay null until they are read from XML or their getters are first
        /// used.
        /// </summary>
        private Expression _Caption;
        private Style _Style;
        private TitlePosition _Position;

        public Title(Report r, ReportLink p)
            : base(r, p)
        {
        }

        /// <summary>
        /// Reads Caption, Style and Position from the child elements of xNode, and passes any other
        /// element to the base class.
        /// </summary>
        public Title(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Caption":
                        // Calling the getter here creates the caption expression, with its change
                        // forwarding attached, before the text is set and validated.
                        Caption.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Style":
                        _Style = new Style(r, this, xNodeLoop);
                        break;
                    case "Position":
                        _Position = RDLUtil.ConvertToEnum<TitlePosition>(xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        /// <summary>
        /// The text of the title; may be an expression.
        /// </summary>
        public Expression Caption
        {
            get
            {
                // On first use, an empty string expression is created and its changes are
                // re-raised as a Caption change on this title.
                if (_Caption == null)
                {
                    _Caption = new Expression(OwnerReport, this, "", ExpressionType.String);
                    _Caption.PropertyChanged += (s, e) => { OnPropertyChanged("Caption"); };
                }
                return _Caption;
            }
        }

        /// <summary>
        /// Lets callers test for a style without the Style getter creating one.
        /// </summary>
        public bool HasStyle
        {
            get { return _Style != null; }
        }

        public Style Style
        {
            get
            {
                if (_Style == null)
                    _Style = new Style(OwnerReport, this);
                return _Style;
            }
        }

        public TitlePosition Position
        {
            get { return _Position; }
            set
            {
                if (_Position != value)
                {
                    _Position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // An empty caption source is left out, so an unused caption writes nothing.
            if (_Caption != null && !string.IsNullOrEmpty(_Caption.Source))
                rdlWriter.WriteElementString("Caption", _Caption.Source);
            // Center is the position that is never written, which matches the test in IsDefault.
            if (_Position != TitlePosition.Center)
                rdlWriter.WriteElementString("Position", RDLUtil.ToString(_Position));
        }

        /// <summary>
        /// The style is written as a nested element, and only when one exists.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Nothing is written when WritePropertyRDL and the style would write nothing.
        /// </summary>
        protected internal override bool IsDefault()
        {
            return (_Caption == null || string.IsNullOrEmpty(_Caption.Source))
                && _Position == TitlePosition.Center
                && (_Style == null || _Style.IsDefault());
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            Title t = new Title(Report.ReportForClone, (ReportLink)parentLink);
            // Copying the source through the clone's getter gives the copy its own caption
            // expression, with the change forwarding wired to the copy.
            if (_Caption != null)
                t.Caption.Source = _Caption.Source;
            // The style is cloned with the new title as its parent, so the two titles never share
            // a style object.
            if (_Style != null)
                t._Style = (Style)_Style.Clone(t);
            t._Position = _Position;
            return base.Clone(t);
        }

        /// <summary>
        /// Passes a new owning report on to the caption and the style, once the base class has been
        /// updated.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_Caption != null)
                _Caption.UpdateOwner(ownerReport);
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Revalidates the caption expression and lets the style follow any renamed objects.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_Caption != null)
                _Caption.Validate(true);
            if (_Style != null)
                _Style.UpdateNamedReferences();
        }
    }
}
