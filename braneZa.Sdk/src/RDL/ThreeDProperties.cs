/*
 * Reads a chart's ThreeDProperties element from XML, exposes its settings as change-notifying
 * properties, and writes them back. The XML constructor fills the private fields, and each
 * property setter raises a change event only when the value actually differs. WritePropertyRDL and
 * IsDefault test the same twelve fields against the same defaults, so an instance whose write
 * would produce nothing reports itself as default. Clone copies the fields straight across. A new
 * setting therefore has to be added in the reader, the writer, IsDefault and Clone together, or it
 * will be lost on one of those paths.
 */
using System;
using System.Xml;

using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// RDL ThreeDProperties element of a chart: whether and how the chart is drawn in 3D.
    /// Only values other than the defaults (off, perspective, 0, no shading, cube) are written.
    /// </summary>
    [Serializable]
    public sealed class ThreeDProperties : ReportLink
    {
        /// <summary>
        /// Each field keeps its type's default (false, 0, or the enum's default) until an element
        /// or a setter changes it, and those defaults are exactly the values the writer leaves out.
        /// </summary>
        private bool _Enabled;
        private ProjectionMode _ProjectionMode;
        private int _Rotation;
        private int _Inclination;
        private int _Perspective;
        private int _HeightRatio;
        private int _DepthRatio;
        private Shading _Shading;
        private int _GapDepth;
        private int _WallThickness;
        private DrawingStyle _DrawingStyle;
        private bool _Clustered;

        /// <summary>
        /// Builds an empty instance under the given report and parent, with every setting at its
        /// default, for code that creates the element rather than reading it.
        /// </summary>
        public ThreeDProperties(Report r, ReportLink p)
            : base(r, p)
        {
        }

        /// <summary>
        /// Reads each child element of xNode into its field; child elements that are absent leave
        /// their fields at the defaults.
        /// </summary>
        public ThreeDProperties(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Whitespace, comments and other non-element nodes are skipped, so only real child
                // elements are matched by name.
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    // If an element name appears twice, the later one overwrites the earlier,
                    // because each case simply assigns its field.
                    case "Enabled":
                        _Enabled = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "ProjectionMode":
                        // The enum-valued elements are converted from the node itself, while the
                        // numeric and boolean ones are parsed from its trimmed inner text.
                        _ProjectionMode = RDLUtil.ConvertToEnum<ProjectionMode>(xNodeLoop);
                        break;
                    case "Rotation":
                        // This class applies no range check to the integers, so any value the
                        // parser accepts is stored as given.
                        _Rotation = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "Inclination":
                        _Inclination = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "Perspective":
                        _Perspective = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "HeightRatio":
                        _HeightRatio = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "DepthRatio":
                        _DepthRatio = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "Shading":
                        _Shading = RDLUtil.ConvertToEnum<Shading>(xNodeLoop);
                        break;
                    case "GapDepth":
                        _GapDepth = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "WallThickness":
                        _WallThickness = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    case "DrawingStyle":
                        _DrawingStyle = RDLUtil.ConvertToEnum<DrawingStyle>(xNodeLoop);
                        break;
                    case "Clustered":
                        _Clustered = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    // Elements this class does not recognise are passed to the base class's
                    // handler instead of being dropped here.
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        /// <summary>
        /// Every setter in this class follows one pattern: assigning an equal value does nothing,
        /// while a different value is stored first and then announced under the property's name, so
        /// listeners that read the property see the new value.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled != value)
                {
                    _Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public ProjectionMode ProjectionMode
        {
            get { return _ProjectionMode; }
            set
            {
                if (_ProjectionMode != value)
                {
                    _ProjectionMode = value;
                    OnPropertyChanged("ProjectionMode");
                }
            }
        }

        public int Rotation
        {
            get { return _Rotation; }
            set
            {
                if (_Rotation != value)
                {
                    _Rotation = value;
                    OnPropertyChanged("Rotation");
                }
            }
        }

        public int Inclination
        {
            get { return _Inclination; }
            set
            {
                if (_Inclination != value)
                {
                    _Inclination = value;
                    OnPropertyChanged("Inclination");
                }
            }
        }

        public int Perspective
        {
            get { return _Perspective; }
            set
            {
                if (_Perspective != value)
                {
                    _Perspective = value;
                    OnPropertyChanged("Perspective");
                }
            }
        }

        public int HeightRatio
        {
            get { return _HeightRatio; }
            set
            {
                if (_HeightRatio != value)
                {
                    _HeightRatio = value;
                    OnPropertyChanged("HeightRatio");
                }
            }
        }

        public int DepthRatio
        {
            get { return _DepthRatio; }
            set
            {
                if (_DepthRatio != value)
                {
                    _DepthRatio = value;
                    OnPropertyChanged("DepthRatio");
                }
            }
        }

        public Shading Shading
        {
            get { return _Shading; }
            set
            {
                if (_Shading != value)
                {
                    _Shading = value;
                    OnPropertyChanged("Shading");
                }
            }
        }

        public int GapDepth
        {
            get { return _GapDepth; }
            set
            {
                if (_GapDepth != value)
                {
                    _GapDepth = value;
                    OnPropertyChanged("GapDepth");
                }
            }
        }

        public int WallThickness
        {
            get { return _WallThickness; }
            set
            {
                if (_WallThickness != value)
                {
                    _WallThickness = value;
                    OnPropertyChanged("WallThickness");
                }
            }
        }

        public DrawingStyle DrawingStyle
        {
            get { return _DrawingStyle; }
            set
            {
                if (_DrawingStyle != value)
                {
                    _DrawingStyle = value;
                    OnPropertyChanged("DrawingStyle");
                }
            }
        }

        public bool Clustered
        {
            get { return _Clustered; }
            set
            {
                if (_Clustered != value)
                {
                    _Clustered = value;
                    OnPropertyChanged("Clustered");
                }
            }
        }

        /// <summary>
        /// Writes a child element only for a setting that differs from its default. For example,
        /// with Rotation 30 and everything else left at its default, only a Rotation element is
        /// written.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            if (_Enabled)
                rdlWriter.WriteElementString("Enabled", RDLUtil.ToString(_Enabled));
            // The enum settings are compared against default(T), the same test that IsDefault
            // uses, so the two methods agree on what counts as unset.
            if (_ProjectionMode != default(ProjectionMode))
                rdlWriter.WriteElementString("ProjectionMode", RDLUtil.ToString(_ProjectionMode));
            if (_Rotation != 0)
                rdlWriter.WriteElementString("Rotation", RDLUtil.ToString(_Rotation));
            if (_Inclination != 0)
                rdlWriter.WriteElementString("Inclination", RDLUtil.ToString(_Inclination));
            if (_Perspective != 0)
                rdlWriter.WriteElementString("Perspective", RDLUtil.ToString(_Perspective));
            if (_HeightRatio != 0)
                rdlWriter.WriteElementString("HeightRatio", RDLUtil.ToString(_HeightRatio));
            if (_DepthRatio != 0)
                rdlWriter.WriteElementString("DepthRatio", RDLUtil.ToString(_DepthRatio));
            if (_Shading != default(Shading))
                rdlWriter.WriteElementString("Shading", RDLUtil.ToString(_Shading));
            if (_GapDepth != 0)
                rdlWriter.WriteElementString("GapDepth", RDLUtil.ToString(_GapDepth));
            if (_WallThickness != 0)
                rdlWriter.WriteElementString("WallThickness", RDLUtil.ToString(_WallThickness));
            if (_DrawingStyle != default(DrawingStyle))
                rdlWriter.WriteElementString("DrawingStyle", RDLUtil.ToString(_DrawingStyle));
            if (_Clustered)
                rdlWriter.WriteElementString("Clustered", RDLUtil.ToString(_Clustered));
        }

        /// <summary>
        /// Returns true exactly when WritePropertyRDL would write no element at all; it checks the
        /// twelve fields in the same order and against the same defaults.
        /// </summary>
        protected internal override bool IsDefault()
        {
            return !_Enabled
                && _ProjectionMode == default(ProjectionMode)
                && _Rotation == 0
                && _Inclination == 0
                && _Perspective == 0
                && _HeightRatio == 0
                && _DepthRatio == 0
                && _Shading == default(Shading)
                && _GapDepth == 0
                && _WallThickness == 0
                && _DrawingStyle == default(DrawingStyle)
                && !_Clustered;
        }

        /// <summary>
        /// Builds the copy under Report.ReportForClone and the new parent. It assigns the fields
        /// directly, so the copy raises no property-changed events while it is being filled.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
        {
            ThreeDProperties t = new ThreeDProperties(Report.ReportForClone, (ReportLink)parentLink);
            t._Enabled = _Enabled;
            t._ProjectionMode = _ProjectionMode;
            t._Rotation = _Rotation;
            t._Inclination = _Inclination;
            t._Perspective = _Perspective;
            t._HeightRatio = _HeightRatio;
            t._DepthRatio = _DepthRatio;
            t._Shading = _Shading;
            t._GapDepth = _GapDepth;
            t._WallThickness = _WallThickness;
            t._DrawingStyle = _DrawingStyle;
            t._Clustered = _Clustered;
            // Hands the filled copy to the base class so that it can finish the cloning of the
            // shared ReportLink state.
            return base.Clone(t);
        }
    }
}
