/*
 * Holds a chart marker's type, size and optional Style, reads them from XML and writes them back
 * as RDL. The type is omitted when it is None, and the size when its text is "0pt". The Size and
 * Style getters create these on demand, and the size's own PropertyChanged events are relayed as a
 * change of this marker's Size. IsDefault applies the same defaults as writing, so a default
 * marker writes no Type or Size element.
 */
using System;
using TorriRa.BusinessLayer.Report;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;


namespace TorriRa.RDL
{
    /// <summary>
    /// Represents the Marker element.
    /// </summary>
    [Serializable]
    public sealed class Marker : ReportLink
    {
        #region Fields
        private MarkerType _Type;
        private RDLSize _Size;
        private Style _Style;		// optional
        #endregion

        #region Constructors
        public Marker(Report r, ReportLink p) :
            base(r, p)
        {
        }

        /// <summary>
        /// Type goes through its setter and Size through the private setter, which attaches the
        /// change relay. Style is stored directly, and unknown elements go to
        /// ProcessUnknownElement.
        /// </summary>
        public Marker(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            foreach (XmlNode xNodLoop in xNode.ChildNodes)
            {
                if (xNodLoop.NodeType != XmlNodeType.Element)
                    continue;
                switch (xNodLoop.Name)
                {
                    case "Type":
                        Type = RDLUtil.ConvertToEnum<MarkerType>(xNodLoop);
                        break;
                    case "Size":
                        Size = new RDLSize(r, xNodLoop);
                        break;
                    case "Style":
                        _Style = new Style(r, this, xNodLoop);
                        break;
                    default:
                        ProcessUnknownElement(xNodLoop);
                        break;
                }
            }
        }
        #endregion

        #region Public Properties

        public MarkerType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (_Type != value)
                {
                    _Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        public bool HasStyle
        {
            get
            {
                return this._Style != null;
            }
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

        public RDLSize Size
        {
            get
            {
                // A missing size is replaced by "0 pt" through the setter, so even the default
                // size has the change relay attached.
                if (this._Size == null)
                    Size = new RDLSize(OwnerReport, "0 pt");
                return _Size;
            }
            // Each assignment subscribes a handler on the new RDLSize, so any change to its values
            // raises PropertyChanged with "Size" on this marker.
            private set
            {
                _Size = value;
                _Size.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    OnPropertyChanged("Size");
                };

            }
        }
        #endregion

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            if (Type != MarkerType.None)
                rdlWriter.WriteElementString("Type", RDLUtil.ToString(this.Type));
         
            // Compares the size's text form with "0pt". Reading Size here creates the default size
            // if none exists.
            if (Size.ToString() != "0pt")
                rdlWriter.WriteElementString("Size", RDLUtil.ToString(this.Size));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // Write out the Style element
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// All three conditions must hold: the size text is "0pt", the type is None, and the Style
        /// is absent or itself default. Like writing, this reads Size and so may create the default
        /// size.
        /// </summary>
        protected internal override bool IsDefault()
        {
            bool ret = true;
            ret = ret && Size.ToString() == "0pt";
            ret = ret && Type == MarkerType.None;
            ret = ret && (_Style == null || _Style.IsDefault());

            return ret;
        }

        #region ICloneable Members

        /// <summary>
        /// The copy's Size getter first creates a default size with the relay attached, and the
        /// source size is then imported into it rather than shared. The Style is cloned with the
        /// copy as its parent.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            Marker m = new Marker(Report.ReportForClone, (ReportLink)parentLink);
            m._Type = this._Type;
            if (this._Size != null)
                m.Size.Import(_Size);
            if (_Style != null)
                m._Style = (Style)_Style.Clone(m);
            return m;
        }

        #endregion

        #region IReportLink overloads
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner (ownerReport);
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            if (this._Style != null)
                this.Style.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            StackTrace st = new StackTrace();
            string methodCalled = st.GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + methodCalled);
        }

        #endregion

    }
}
