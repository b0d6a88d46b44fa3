/*
 * Models a chart data label in a report definition: it reads its settings from an XML node's child
 * elements, exposes them as properties that raise change notifications, and writes back only the
 * settings that differ from their defaults. Style and Value are created lazily by their getters,
 * so the later methods test the backing fields to tell an untouched child from one in use.
 * IsDefault, Clone, UpdateOwner and UpdateNamedReferences handle Style and Value only when those
 * fields are non-null. Output is split between WritePropertyRDL for simple elements and
 * WriteElementRDL for the nested Style.
 */
#region Using Directives

using System;
using System.Xml;
using System.Diagnostics;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

#endregion
namespace TorriRa.RDL
{
    [
    Serializable()
    ]
    public sealed class DataLabel : ReportLink
    {
        private Style _Style;		// Style for this chart item
        private Expression _Value;  // the value to display
        private bool _Visible;		    // whether chart element should be visible
        private DataLabelPosition _Position;    // where should data labels be relative to points
        private int _Rotation;

        public DataLabel(Report r, ReportLink p)
            : base(r, p)
        {
        }

        /// <summary>
        /// Non-element children such as comments or whitespace are skipped, and unrecognised names
        /// go to ProcessUnknownElement. Visible is stored straight into the field with no
        /// notification, while Position and Rotation go through their setters, which notify only
        /// when the parsed value differs from the current one.
        /// </summary>
        public DataLabel(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodeLoop.Name)
                {
                    case "Style":
                        _Style = new Style(this.OwnerReport, this, xNodeLoop);
                        break;
                    case "Value":
                        // Reading the Value property first creates an empty Variant expression, so
                        // there is always an object to receive the source text.
                        this.Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
                    case "Visible":
                        _Visible = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                        break;
                    case "Position":
                        this.Position = RDLUtil.ConvertToEnum<DataLabelPosition>(xNodeLoop);
                        break;
                    case "Rotation":
                        this.Rotation = RDLUtil.Integer(xNodeLoop.InnerText.Trim());
                        break;
                    default:
                        ProcessUnknownElement(xNodeLoop);
                        break;
                }
            }
        }

        #region Properties

        public bool HasStyle
        {
            get { return _Style != null; }
        }

        /// <summary>
        /// Reading this property creates an empty Style, after which HasStyle is true and
        /// WriteElementRDL and IsDefault both take that style into account.
        /// </summary>
        public Style Style
        {
            get
            {
                if (_Style == null)
                {
                    _Style = new Style(this.OwnerReport, this);
                }

                return _Style;
            }
        }

        public Expression Value
        {
            get
            {
                if (_Value == null)
                {
                    // An empty source counts as no value: WritePropertyRDL skips it and IsDefault
                    // treats it as default.
                    _Value = new Expression(this.OwnerReport, this, "", ExpressionType.Variant);
                    _Value.ParentElement = this;
                }
                return _Value;
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Assigning the current value again raises no notification.
                if (_Visible != value)
                {
                    _Visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        public DataLabelPosition Position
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

        #endregion

        /// <summary>
        /// Each element is written only when it differs from its default (Value empty, Visible
        /// false, Position Auto, Rotation 0); for example, Rotation 45 writes a Rotation element,
        /// while Rotation 0 writes nothing.
        /// </summary>
        override protected void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            if (_Value != null  &&
                !string.IsNullOrEmpty(_Value.Source))
            {
                rdlWriter.WriteElementString("Value", RDLUtil.ToString(_Value.Source));
            }
            if (Visible)
            {
                rdlWriter.WriteElementString("Visible", RDLUtil.ToString(Visible));
            }
            if (Position != DataLabelPosition.Auto)
            {
                rdlWriter.WriteElementString("Position", RDLUtil.ToString(Position));
            }
            if (Rotation != 0)
            {
                rdlWriter.WriteElementString("Rotation", RDLUtil.ToString(Rotation));
            }
        }

        override protected void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// True only when every setting holds the value that WritePropertyRDL omits and the style
        /// is either absent or default itself. When _Value is non-null, the Value getter returns it
        /// without creating anything.
        /// </summary>
        override protected internal bool IsDefault()
        {
            bool bDefault = true;
            bDefault = 
                bDefault &&
                (_Value == null || string.IsNullOrEmpty(this.Value.Source)) &&
                !Visible &&
                Position == DataLabelPosition.Auto &&
                _Rotation == 0 &&
                (_Style == null || _Style.IsDefault());

            return bDefault;
        }

        /// <summary>
        /// Style and Value are cloned with the new label as their parent, so the copy shares no
        /// child objects with this label. The plain settings are copied into the fields directly,
        /// so the copy raises no change notifications.
        /// </summary>
        override internal object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            DataLabel src = new DataLabel(Report.ReportForClone, (ReportLink)parentLink);
            if (_Style != null)
                src._Style = (Style)_Style.Clone(src);
            if (_Value != null)
                src._Value = (Expression)_Value.Clone(src);
            src._Visible = _Visible;
            src._Position = _Position;
            src._Rotation = _Rotation;

            return src;
        }

        /// <summary>
        /// Only children that already exist are moved to the new owner report.
        /// </summary>
        override internal void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
            if (_Value != null)
                _Value.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Children that were never created are skipped, so this call never creates them through
        /// the getters.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (_Value != null)
                this.Value.Validate(true);
            if (_Style != null)
                this.Style.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called this check, and its name goes into the trace line.
            string sCaller = (new StackTrace()).GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sCaller);
        }
    }
}
