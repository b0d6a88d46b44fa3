/*
 * Holds one chart axis read from RDL and writes it back out. The XML constructor walks the
 * element's children, parsing flags and tick-mark kinds into fields and handing expression and
 * child elements to their own objects; WritePropertyRDL and WriteElementRDL then write only what
 * differs from the empty state. Expression and child-part properties create their objects on first
 * read, so the Has* checks, Clone, UpdateOwner and UpdateNamedReferences all go by the backing
 * fields, so that they never create parts the RDL did not have. Edits reach listeners through
 * OnPropertyChanged, including edits made inside the axis's expressions.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL Axis element inside a chart's CategoryAxis or ValueAxis: visibility, style, title,
    /// tick marks, grid lines, intervals and scale of the axis.
    /// </summary>
    [Serializable]
    public sealed class Axis : ReportLink
    {
        /// <summary>
        /// Flags stay false when their element is absent; WritePropertyRDL writes each one only
        /// when it is true, so a false value and a missing element read back the same.
        /// </summary>
        private bool _Visible;
        private bool _Margin;
        private bool _Reverse;
        private bool _Interlaced;
        private bool _Scalar;
        private bool _LogScale;
        /// <summary>
        /// Written only when not TickMarks.None.
        /// </summary>
        private TickMarks _MajorTickMarks;
        private TickMarks _MinorTickMarks;
        /// <summary>
        /// Each expression stays null until its property is first read; a null expression and one
        /// with an empty source are both left out of the RDL.
        /// </summary>
        private Expression _MajorInterval;
        private Expression _MinorInterval;
        private Expression _CrossAt;
        private Expression _Min;
        private Expression _Max;
        /// <summary>
        /// Child parts; null means absent. Reading the matching property creates an empty part,
        /// which from then on counts as present and is written out.
        /// </summary>
        private Style _Style;
        private Title _Title;
        private MajorGridLines _MajorGridLines;
        private MinorGridLines _MinorGridLines;
        /// <summary>
        /// Unlike the other parts, Custom never creates this, so it stays null unless the RDL had a
        /// CustomProperties element.
        /// </summary>
        private CustomProperties _CustomProperties;

        /// <summary>
        /// Builds an empty axis, as Clone does before filling it: every flag false, every
        /// expression and child part null.
        /// </summary>
        public Axis(Report r, ReportLink p)
            : base(r, p)
        {
        }

        public Axis(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Text, whitespace and comment nodes are skipped; a repeated flag, tick-mark or
            // child-part element replaces the value of the earlier one.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Visible":
                        // RDLUtil.Boolean parses the trimmed element text, so surrounding
                        // whitespace in the XML does not matter.
                        _Visible = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Margin":
                        _Margin = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Reverse":
                        _Reverse = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Interlaced":
                        _Interlaced = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Scalar":
                        _Scalar = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "LogScale":
                        _LogScale = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "MajorTickMarks":
                        // RDLUtil.ConvertToEnum maps the element's text to a TickMarks value.
                        _MajorTickMarks = RDLUtil.ConvertToEnum<TickMarks>(xNodeLoop);
                        break;
                    case "MinorTickMarks":
                        _MinorTickMarks = RDLUtil.ConvertToEnum<TickMarks>(xNodeLoop);
                        break;
                    case "MajorInterval":
                        // Goes through the property rather than the field so the expression is
                        // created, with its change forwarding attached, before its source is set
                        // from the trimmed text.
                        MajorInterval.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "MinorInterval":
                        MinorInterval.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "CrossAt":
                        CrossAt.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Min":
                        Min.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Max":
                        Max.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Style":
                        // Child parts parse their own element and take this axis as their parent.
                        _Style = new Style(r, this, xNodeLoop);
                        break;
                    case "Title":
                        _Title = new Title(r, this, xNodeLoop);
                        break;
                    case "MajorGridLines":
                        _MajorGridLines = new MajorGridLines(r, this, xNodeLoop);
                        break;
                    case "MinorGridLines":
                        _MinorGridLines = new MinorGridLines(r, this, xNodeLoop);
                        break;
                    case "CustomProperties":
                        _CustomProperties = new CustomProperties(r, this, xNodeLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        #region Properties
        public bool Visible
        {
            get { return _Visible; }
            // Each setter raises OnPropertyChanged only on a real change; assigning the current
            // value notifies nobody.
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        public bool Margin
        {
            get { return _Margin; }
            set
            {
                if (_Margin != value)
                {
                    _Margin = value;
                    OnPropertyChanged("Margin");
                }
            }
        }

        public bool Reverse
        {
            get { return _Reverse; }
            set
            {
                if (_Reverse != value)
                {
                    _Reverse = value;
                    OnPropertyChanged("Reverse");
                }
            }
        }

        public bool Interlaced
        {
            get { return _Interlaced; }
            set
            {
                if (_Interlaced != value)
                {
                    _Interlaced = value;
                    OnPropertyChanged("Interlaced");
                }
            }
        }

        public bool Scalar
        {
            get { return _Scalar; }
            set
            {
                if (_Scalar != value)
                {
                    _Scalar = value;
                    OnPropertyChanged("Scalar");
                }
            }
        }

        public bool LogScale
        {
            get { return _LogScale; }
            set
            {
                if (_LogScale != value)
                {
                    _LogScale = value;
                    OnPropertyChanged("LogScale");
                }
            }
        }

        /// <summary>
        /// Tick-mark setters follow the same rule as the flags: an equal value raises no
        /// notification.
        /// </summary>
        public TickMarks MajorTickMarks
        {
            get { return _MajorTickMarks; }
            set
            {
                if (_MajorTickMarks != value)
                {
                    _MajorTickMarks = value;
                    OnPropertyChanged("MajorTickMarks");
                }
            }
        }

        public TickMarks MinorTickMarks
        {
            get { return _MinorTickMarks; }
            set
            {
                if (_MinorTickMarks != value)
                {
                    _MinorTickMarks = value;
                    OnPropertyChanged("MinorTickMarks");
                }
            }
        }

        public Expression MajorInterval
        {
            get
            {
                // Created on demand with an empty source and Variant type, so merely reading the
                // property adds nothing to the RDL output.
                if (_MajorInterval == null)
                {
                    _MajorInterval = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    // Any change inside the expression is reported as a MajorInterval change on
                    // the axis, so listeners on the axis see edits made through the returned
                    // object.
                    _MajorInterval.PropertyChanged += (s, e) => { OnPropertyChanged("MajorInterval"); };
                }
                return _MajorInterval;
            }
        }

        public Expression MinorInterval
        {
            get
            {
                if (_MinorInterval == null)
                {
                    // Same lazy creation and forwarding as MajorInterval, reported under
                    // MinorInterval.
                    _MinorInterval = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _MinorInterval.PropertyChanged += (s, e) => { OnPropertyChanged("MinorInterval"); };
                }
                return _MinorInterval;
            }
        }

        public Expression CrossAt
        {
            get
            {
                if (_CrossAt == null)
                {
                    // Same lazy creation and forwarding as MajorInterval, reported under CrossAt.
                    _CrossAt = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _CrossAt.PropertyChanged += (s, e) => { OnPropertyChanged("CrossAt"); };
                }
                return _CrossAt;
            }
        }

        public Expression Min
        {
            get
            {
                if (_Min == null)
                {
                    // Same lazy creation and forwarding as MajorInterval, reported under Min.
                    _Min = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _Min.PropertyChanged += (s, e) => { OnPropertyChanged("Min"); };
                }
                return _Min;
            }
        }

        public Expression Max
        {
            get
            {
                if (_Max == null)
                {
                    // Same lazy creation and forwarding as MajorInterval, reported under Max.
                    _Max = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _Max.PropertyChanged += (s, e) => { OnPropertyChanged("Max"); };
                }
                return _Max;
            }
        }

        /// <summary>
        /// Lets callers test for a Style without the getter creating one.
        /// </summary>
        public bool HasStyle
        {
            get { return _Style != null; }
        }

        public Style Style
        {
            get
            {
                // The first read creates a default Style owned by this axis; after that HasStyle
                // is true and WriteElementRDL writes it, so read HasStyle first when only
                // checking.
                if (_Style == null)
                    _Style = new Style(OwnerReport, this);
                return _Style;
            }
        }

        public bool HasTitle
        {
            get { return _Title != null; }
        }

        public Title Title
        {
            get
            {
                // The first read creates a default Title, which then counts as present and is
                // written out.
                if (_Title == null)
                    _Title = new Title(OwnerReport, this);
                return _Title;
            }
        }

        public bool HasMajorGridLines
        {
            get { return _MajorGridLines != null; }
        }

        public MajorGridLines MajorGridLines
        {
            get
            {
                // The first read creates default major grid lines, which are then written out;
                // check HasMajorGridLines to avoid this.
                if (_MajorGridLines == null)
                    _MajorGridLines = new MajorGridLines(OwnerReport, this);
                return _MajorGridLines;
            }
        }

        public bool HasMinorGridLines
        {
            get { return _MinorGridLines != null; }
        }

        public MinorGridLines MinorGridLines
        {
            get
            {
                // The first read creates default minor grid lines, which are then written out;
                // check HasMinorGridLines to avoid this.
                if (_MinorGridLines == null)
                    _MinorGridLines = new MinorGridLines(OwnerReport, this);
                return _MinorGridLines;
            }
        }

        /// <summary>
        /// Null when the RDL had no CustomProperties element, so callers must check before use.
        /// </summary>
        public CustomProperties Custom
        {
            get { return _CustomProperties; }
        }
        #endregion

        #region Methods
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Only true flags are written; for example Visible false, Margin true and the rest
            // false yields a single Margin element.
            if (_Visible)
                rdlWriter.WriteElementString("Visible", RDLUtil.ToString(_Visible));
            if (_Margin)
                rdlWriter.WriteElementString("Margin", RDLUtil.ToString(_Margin));
            if (_Reverse)
                rdlWriter.WriteElementString("Reverse", RDLUtil.ToString(_Reverse));
            if (_Interlaced)
                rdlWriter.WriteElementString("Interlaced", RDLUtil.ToString(_Interlaced));
            if (_Scalar)
                rdlWriter.WriteElementString("Scalar", RDLUtil.ToString(_Scalar));
            if (_LogScale)
                rdlWriter.WriteElementString("LogScale", RDLUtil.ToString(_LogScale));
            // A tick-mark setting of None is left out, the same as one never set.
            if (_MajorTickMarks != TickMarks.None)
                rdlWriter.WriteElementString("MajorTickMarks", RDLUtil.ToString(_MajorTickMarks));
            if (_MinorTickMarks != TickMarks.None)
                rdlWriter.WriteElementString("MinorTickMarks", RDLUtil.ToString(_MinorTickMarks));
            // An expression that was read but never given a source is skipped just like a null
            // one.
            if (_MajorInterval != null && !string.IsNullOrEmpty(_MajorInterval.Source))
                rdlWriter.WriteElementString("MajorInterval", _MajorInterval.Source);
            if (_MinorInterval != null && !string.IsNullOrEmpty(_MinorInterval.Source))
                rdlWriter.WriteElementString("MinorInterval", _MinorInterval.Source);
            if (_CrossAt != null && !string.IsNullOrEmpty(_CrossAt.Source))
                rdlWriter.WriteElementString("CrossAt", _CrossAt.Source);
            if (_Min != null && !string.IsNullOrEmpty(_Min.Source))
                rdlWriter.WriteElementString("Min", _Min.Source);
            if (_Max != null && !string.IsNullOrEmpty(_Max.Source))
                rdlWriter.WriteElementString("Max", _Max.Source);
        }

        /// <summary>
        /// Child parts are written after the simple properties, in this fixed order: Style, Title,
        /// major grid lines, minor grid lines, custom properties; absent parts write nothing.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
            if (_Title != null)
                _Title.WriteRdl(rdlWriter);
            if (_MajorGridLines != null)
                _MajorGridLines.WriteRdl(rdlWriter);
            if (_MinorGridLines != null)
                _MinorGridLines.WriteRdl(rdlWriter);
            if (_CustomProperties != null)
                _CustomProperties.WriteRdl(rdlWriter);
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            // The copy starts as an empty axis tied to Report.ReportForClone and to the given
            // parent, then receives this axis's values.
            Axis a = new Axis(Report.ReportForClone, (ReportLink)parentLink);
            // Flags and tick marks are value types, so plain assignment gives the copy its own
            // values.
            a._Visible = _Visible;
            a._Margin = _Margin;
            a._Reverse = _Reverse;
            a._Interlaced = _Interlaced;
            a._Scalar = _Scalar;
            a._LogScale = _LogScale;
            a._MajorTickMarks = _MajorTickMarks;
            a._MinorTickMarks = _MinorTickMarks;
            // Expressions are copied by source text through the copy's own properties, so each new
            // expression forwards its changes to the copy rather than to this axis.
            if (_MajorInterval != null)
                a.MajorInterval.Source = _MajorInterval.Source;
            if (_MinorInterval != null)
                a.MinorInterval.Source = _MinorInterval.Source;
            if (_CrossAt != null)
                a.CrossAt.Source = _CrossAt.Source;
            if (_Min != null)
                a.Min.Source = _Min.Source;
            if (_Max != null)
                a.Max.Source = _Max.Source;
            // Child parts are cloned with the new axis as their parent; parts absent here stay
            // absent in the copy, and their Has* checks stay false.
            if (_Style != null)
                a._Style = (Style)_Style.Clone(a);
            if (_Title != null)
                a._Title = (Title)_Title.Clone(a);
            if (_MajorGridLines != null)
                a._MajorGridLines = (MajorGridLines)_MajorGridLines.Clone(a);
            if (_MinorGridLines != null)
                a._MinorGridLines = (MinorGridLines)_MinorGridLines.Clone(a);
            if (_CustomProperties != null)
                a._CustomProperties = (CustomProperties)_CustomProperties.Clone(a);
            // The filled-in copy goes through base.Clone, and what that returns is the result.
            return base.Clone(a);
        }

        /// <summary>
        /// Moves the axis and every existing part to another report; it goes by the fields, so no
        /// empty parts are created along the way.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            base.UpdateOwner(ownerReport);
            if (_MajorInterval != null)
                _MajorInterval.UpdateOwner(ownerReport);
            if (_MinorInterval != null)
                _MinorInterval.UpdateOwner(ownerReport);
            if (_CrossAt != null)
                _CrossAt.UpdateOwner(ownerReport);
            if (_Min != null)
                _Min.UpdateOwner(ownerReport);
            if (_Max != null)
                _Max.UpdateOwner(ownerReport);
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
            if (_Title != null)
                _Title.UpdateOwner(ownerReport);
            if (_MajorGridLines != null)
                _MajorGridLines.UpdateOwner(ownerReport);
            if (_MinorGridLines != null)
                _MinorGridLines.UpdateOwner(ownerReport);
            if (_CustomProperties != null)
                _CustomProperties.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Validates each expression that exists and passes the call down to each existing child
        /// part, again going by the fields so that nothing is created.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_MajorInterval != null)
                _MajorInterval.Validate(true);
            if (_MinorInterval != null)
                _MinorInterval.Validate(true);
            if (_CrossAt != null)
                _CrossAt.Validate(true);
            if (_Min != null)
                _Min.Validate(true);
            if (_Max != null)
                _Max.Validate(true);
            if (_Style != null)
                _Style.UpdateNamedReferences();
            if (_Title != null)
                _Title.UpdateNamedReferences();
            if (_MajorGridLines != null)
                _MajorGridLines.UpdateNamedReferences();
            if (_MinorGridLines != null)
                _MinorGridLines.UpdateNamedReferences();
            if (_CustomProperties != null)
                _CustomProperties.UpdateNamedReferences();
        }
        #endregion
    }
}
