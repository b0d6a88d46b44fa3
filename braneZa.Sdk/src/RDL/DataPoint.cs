/*
 * Models one chart data point as a node in the report object tree. It is either built empty or
 * parsed from the child elements of an XML node, then written back to RDL, cloned under another
 * parent, or moved to a new owner report. DataValues is the one required child, and it is
 * dereferenced without null checks when writing, cloning and changing owners. The optional
 * DataLabel, Action, Style and Marker stay null until they are parsed or first read through their
 * properties. Writing, cloning, owner updates and reference updates each walk the same set of
 * children, so a new child field needs handling in all four.
 */
using System;
using System.Diagnostics;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Defines a chart data point with a value or set of values.
    /// </summary>
    [Serializable]
    public sealed class DataPoint : ReportLink
    {
        /// <summary>
        /// Required child. The empty constructor always sets it; the XML constructor sets it only
        /// when a DataValues element is present and otherwise reports through RDLExceptionHelper.
        /// </summary>
        private DataValues _DataValues;
        private DataLabel _DataLabel; // 0 or 1
        private Action _Action; // 0 or 1
        private Style _Style; // 0 or 1
        private Marker _Marker; // 0 or 1
        private string _DataElementName; // string with blanks allowed 0 or 1
        private DataElementOutputNormal _DataElementOutput; // [AutomaticIncludeDataType] [DataElementOutputNormal]  default is "Auto"; 0 or 1 

        /// <summary>
        /// Creates an empty DataValues so the required child exists from the start; every optional
        /// child stays null until parsed or read through its property.
        /// </summary>
        internal DataPoint(Report r,
            IReportLink p)
            : base(r, p)
        {
            _DataValues = new DataValues(OwnerReport, this);
        }

        internal DataPoint(Report r,
            IReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Only element children are examined, so comments, whitespace and text nodes are
            // skipped. If an element name appears twice, the later object replaces the earlier
            // one.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "DataValues":
                            _DataValues = new DataValues(r, this, xNodeLoop);
                            break;
                        case "DataLabel":
                            _DataLabel = new DataLabel(r, this, xNodeLoop);
                            break;
                        case "Action":
                            _Action = new Action(r, this, xNodeLoop);
                            break;
                        case "Style":
                            _Style = new Style(r, this, xNodeLoop);
                            break;
                        case "Marker":
                            _Marker = new Marker(r, this, xNodeLoop);
                            break;
                        case "DataElementName":
                            // Assigning through the property runs the trimmed name through
                            // ClsCompliantIdentifier.Check and raises a change notification,
                            // unlike Clone, which sets the field directly.
                            DataElementName = xNodeLoop.InnerText.Trim();
                            break;
                        case "DataElementOutput":
                            _DataElementOutput = RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodeLoop);
                            break;
                        default:
                            // Any element name not matched above goes to the base class's
                            // ProcessUnknownElement.
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            //check required item(s)
            if (_DataValues == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("DataValues", this.GetType().Name);
        }

        /// <summary>
        /// Values of the data point.
        /// </summary>
        public DataValues DataValues
        {
            get { return _DataValues; }
        }

        /// <summary>
        /// Check for existence of DataLabel for chart data point.
        /// </summary>
        public bool HasDataLabel
        {
            get { return _DataLabel != null; }
        }

        /// <summary>
        /// Label of the chart data point.
        /// </summary>
        public DataLabel DataLabel
        {
            // A read creates and keeps an empty DataLabel when none exists, which makes
            // HasDataLabel true and makes WriteElementRDL emit it; check HasDataLabel to test for
            // one without adding it.
            get 
            {
                if (_DataLabel == null)
                    _DataLabel = new DataLabel(OwnerReport, this);
                return _DataLabel; 
            }
        }

        /// <summary>
        /// Check for existence of Action for chart data point.
        /// </summary>
        public bool HasAction
        {
            get { return _Action != null; }
        }

        /// <summary>
        /// Action associated with the chart data point.
        /// </summary>
        public Action Action
        {
            // Creates an Action on first read, like DataLabel, so a read alone adds an Action that
            // will later be written and cloned.
            get 
            {
                if (_Action == null)
                    _Action = new Action(OwnerReport, this);
                return _Action; 
            }
        }

        /// <summary>
        /// Marker for the chart data point.
        /// </summary>
        public Marker Marker
        {
            // There is no HasMarker, so any read of this property leaves a Marker attached that
            // WriteElementRDL will emit; only the _Marker field shows whether one exists without
            // creating it.
            get
            {
                if( _Marker == null )
                    _Marker = new Marker( OwnerReport, this );
                return _Marker;
            }
        }

        /// <summary>
        /// Check for existence of Style for chart data point.
        /// </summary>
        public bool HasStyle
        {
            get { return _Style != null; }
        }

        /// <summary>
        /// Style of the chart data point.
        /// </summary>
        public Style Style
        {
            // Creates a Style on first read, like DataLabel; HasStyle reports presence without
            // creating one.
            get 
            {
                if (_Style == null)
                    _Style = new Style(OwnerReport, this);
                return _Style; 
            }
        }

        /// <summary>
        /// Name of the dataset that maps to the DataPoint. 
        /// InnerText can contain a transformed localizable XML.
        /// </summary>
        public string DataElementName
        {
            get { return _DataElementName; }
            set
            {
                // An unchanged value returns before the identifier check and raises no
                // OnPropertyChanged.
                if (_DataElementName == value)
                    return;
                ClsCompliantIdentifier.Check( value );
                _DataElementName = value;
                OnPropertyChanged( "DataElementName" );
            }
        }

        /// <summary>
        /// Defines the output behavior for this data element for renderers.
        /// </summary>
        public DataElementOutputNormal DataElementOutput
        {
            get { return _DataElementOutput; }
            set
            {
                if (_DataElementOutput != value)
                {
                    _DataElementOutput = value;
                    OnPropertyChanged( "DataElementOutput" );
                }
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Null and empty names are both treated as absent and produce no element.
            if (_DataElementName != null && _DataElementName != "")
            {
                rdlWriter.WriteElementString("DataElementName", RDLUtil.ToString(this.DataElementName));
            }
            // A value equal to Output is left unwritten, so such a point round-trips without this
            // element; every other value is written explicitly.
            if (this.DataElementOutput != DataElementOutputNormal.Output)
            {
                rdlWriter.WriteElementString("DataElementOutput", RDLUtil.ToString(this.DataElementOutput));
            }
        }

        /// <summary>
        /// Children are always written in the order DataValues, DataLabel, Action, Marker, Style,
        /// whatever their order in the source XML; absent optional children produce nothing.
        /// </summary>
        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            _DataValues.WriteRdl(rdlWriter);
            if (_DataLabel != null)
                _DataLabel.WriteRdl(rdlWriter);
            if (_Action != null)
                _Action.WriteRdl(rdlWriter);
            if (_Marker != null)
                _Marker.WriteRdl(rdlWriter);
            if (_Style != null)
                _Style.WriteRdl(rdlWriter);
        }

        /// <summary>
        /// Make a copy for cloning purposes.
        /// </summary>
        /// <returns></returns>
        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            // The new point gets an empty DataValues from its constructor, which the next line
            // replaces with a copy.
            DataPoint newDataPoint = new DataPoint(Report.ReportForClone, parentLink);

            // Each child is cloned with the new point as its parent, so the copied subtree links
            // to the copy rather than to this point.
            newDataPoint._DataValues = (DataValues) _DataValues.Clone(newDataPoint);
            if (_DataLabel != null)
                newDataPoint._DataLabel = (DataLabel) _DataLabel.Clone(newDataPoint);
            if (_Action != null)
                newDataPoint._Action = (Action)_Action.Clone(newDataPoint);
            if (_Style != null)
                newDataPoint._Style = (Style)_Style.Clone(newDataPoint);
            if (_Marker != null)
                newDataPoint._Marker = (Marker)_Marker.Clone( newDataPoint );
            // Copied straight into the field, which skips the setter's identifier check and change
            // notification.
            if (_DataElementName != null)
                newDataPoint._DataElementName = _DataElementName;
            newDataPoint._DataElementOutput = _DataElementOutput;
            return newDataPoint;
        }

        /// <summary>
        /// Override to also update Report objects
        /// </summary>
        /// <param name="ownerReport"></param>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            // Updates the base first, then each existing child, so the whole subtree ends up under
            // the same owner report; null optional children are skipped rather than created.
            base.UpdateOwner(ownerReport);
            _DataValues.UpdateOwner(ownerReport);
            if (_DataLabel != null)
                _DataLabel.UpdateOwner(ownerReport);
            if (_Action != null)
                _Action.UpdateOwner(ownerReport);
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
            if (_Marker != null)
                _Marker.UpdateOwner(ownerReport);
        }

        /// <summary>
        /// Update any internal object references associated with this object.
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            // Each field is null-checked before its creating property is read, so this pass never
            // adds a DataLabel, Action, Style or Marker that did not already exist.
            if (_DataValues != null)
                DataValues.UpdateNamedReferences();
            if (_DataLabel != null)
                DataLabel.UpdateNamedReferences();
            if (_Action != null)
                Action.UpdateNamedReferences();
            if (_Style != null)
                Style.UpdateNamedReferences();
            if (_Marker != null)
                Marker.UpdateNamedReferences();
        }

        protected sealed override void DEBUGConstraint()
        {
            // Frame 1 of a new stack trace is the method that called this one, such as Clone or
            // UpdateOwner, and its name goes into the trace message with this element's tag.
            string strCallingMethod = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine( "Entering Check Constraint for " + GetTag() + " called by " + strCallingMethod );
        }
    }
}
