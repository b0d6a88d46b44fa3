/*
 * Defines the subtotal element of a matrix grouping: a container that may hold only a Textbox,
 * plus an optional style, a position relative to its group, and settings for XML output. Child XML
 * elements given to ProcessExtraElement fill these fields, and WritePropertyRDL and
 * WriteElementRDL write them back, leaving out default values. Height and Width are not stored but
 * read from the parent DynamicRows or DynamicColumns. Both constructors subscribe to the row and
 * column collections of the Matrix four levels up, so any change there raises a Height or Width
 * change notification. Clone and UpdateOwner carry the private fields along with the base state.
 */
using System;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Definition of Subtotal in a table, matrix, or list. 
    /// Most properties for subtotal are provided by
    /// the ReportItem on which it is based.
    /// </summary>
    public sealed class Subtotal : RDLOneItemContainer
    {
        /// <summary>
        /// Created on demand; null means no style was set, which HasStyle reports and
        /// WriteElementRDL skips.
        /// </summary>
        Style _Style;

        // how to position the subtotal in relation to the data
        SubtotalPosition _Position;

        String _DataElementName;                        // Specifies the name of the XML element for the data when it is being rendered in a target that supports XML.
        /// <summary>
        /// Starts at NoOutput, the same value WritePropertyRDL treats as the default and leaves
        /// out.
        /// </summary>
        DataElementOutputNormal _DataElementOutput = DataElementOutputNormal.NoOutput;  // Indicates if the data should be rendered when XML is emitted.

        /// <summary>
        /// Seeds the contained textbox with the literal value expression "Total"; the cast throws
        /// unless the item set up by the base constructor is a Textbox.
        /// </summary>
        internal Subtotal(Report r, ReportLink p)
            : base(r, p)
        {
            ((Textbox)this.ReportItem).Value.SetSourceAndValidate("Total");
            // Both constructors need the subtotal already linked under its Matrix, because
            // RegisterSizeChangeEvent walks the parent chain.
            RegisterSizeChangeEvent();
        }

        internal Subtotal(Report r, ReportLink p, System.Xml.XmlNode xNode)
            : base(r, p, xNode)
        {
            RegisterSizeChangeEvent();
            // Runs after base parsing, so it checks whatever item the XML supplied; the ReportItem
            // setter applies the same Textbox-only rule to later assignments.
            if (!(this.ReportItem is Textbox))
                RDLExceptionHelper.WriteExactlyOneTextBoxRequired(this.GetType().Name, this.ReportItem.GetType().Name);
        }

        protected override void ProcessExtraElement(XmlNode xNodeLoop)
        {
            switch (xNodeLoop.Name)
            {
                case "ReportItems":
                    this.ReportItems = new ReportItems(this.OwnerReport, this, xNodeLoop);
                    break;
                case "Style":
                    _Style = new Style(this.OwnerReport, this, xNodeLoop);
                    break;
                case "Position":
                    _Position = RDLUtil.ConvertToEnum<SubtotalPosition>(xNodeLoop);
                    break;
                case "DataElementName":
                    this.DataElementName = xNodeLoop.InnerText.Trim();
                    break;
                case "DataElementOutput":
                    _DataElementOutput = RDLUtil.ConvertToEnum<DataElementOutputNormal>(xNodeLoop);
                    break;
                default:
                    // Any element not listed here goes to ProcessUnknownElement.
                    ProcessUnknownElement(xNodeLoop);
                    break;
            }
        }

        /// <summary>
        /// ReportElement contained in the subtotal.  Only Textbox subtype is valid.
        /// </summary>
        override public ReportItem ReportItem
        {
            get { return base.ReportItem; }
            // A non-Textbox value is passed to the error helper and never assigned.
            internal set
            {
                // Validate input
                if (value is Textbox)
                    base.ReportItem = value;
                else
                    RDLExceptionHelper.WriteExactlyOneTextBoxRequired(this.GetType().Name, value.GetType().Name);
            }
        }

        public bool HasStyle
        {
            // Does not touch the Style property, which would create a style and make this true.
            get { return !(_Style == null); }
        }

        /// <summary>
        /// Specify style for text box
        /// </summary>
        public Style Style
        {
            get
            {
                // Reading Style creates an empty style, after which HasStyle is true and the style
                // is written out.
                if (_Style == null)
                    _Style = new Style(this.OwnerReport, this);
                return _Style;
            }
        }

        /// <summary>
        /// Position of subtotal relative to its group.
        /// </summary>
        public SubtotalPosition Position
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

        //Only use if the renderer supports XML.
        public String DataElementName
        {
            get { return _DataElementName; }
            set
            {
                // The equality test comes first, so setting the current value again, null
                // included, skips both ClsCompliantIdentifier.Check and the notification.
                if (_DataElementName == value)
                    return; //no need to check
                ClsCompliantIdentifier.Check(value);

                _DataElementName = value;
                OnPropertyChanged("DataElementName");
            }
        }

        public DataElementOutputNormal DataElementOutput
        {
            get { return _DataElementOutput; }
            set
            {
                if (_DataElementOutput != value)
                {
                    _DataElementOutput = value;
                    OnPropertyChanged("DataElementOutput");
                }
            }
        }

        internal override RDLSize Height
        {
            get
            {
                // A subtotal spans the whole band of its dynamic rows or columns, so it uses that
                // band's height; any other parent gives a default RDLSize.
                if (ParentElement is DynamicRows)
                    return ((DynamicRows)ParentElement).Height;
                else if (ParentElement is DynamicColumns)
                    return ((DynamicColumns)ParentElement).Height;
                return new RDLSize();
            }
        }

        internal override RDLSize Width
        {
            get
            {
                // Width follows the same parent rule as Height.
                if (ParentElement is DynamicRows)
                    return ((DynamicRows)ParentElement).Width;
                else if (ParentElement is DynamicColumns)
                    return ((DynamicColumns)ParentElement).Width;
                return new RDLSize();
            }
        }

        /// <summary>
        /// Raises only a notification; Height is recomputed from the parent the next time it is
        /// read.
        /// </summary>
        void MatrixRows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Height");
        }

        void MatrixColumns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Width");
        }

        internal void ChangeWidth()
        {
            OnPropertyChanged("Width");
        }

        internal void ChangeHeight()
        {
            OnPropertyChanged("Height");
        }

        /// <summary>
        /// Assumes the element four ParentElement steps up is a Matrix; a shallower chain or a
        /// different type makes the cast or a null parent throw during construction.
        /// </summary>
        void RegisterSizeChangeEvent()
        {
            ((Matrix)this.ParentElement.ParentElement.ParentElement.ParentElement).MatrixColumns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MatrixColumns_CollectionChanged);
            ((Matrix)this.ParentElement.ParentElement.ParentElement.ParentElement).MatrixRows.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MatrixRows_CollectionChanged);
        }

        /// <summary>
        /// Position is written only when it is not After, DataElementName only when non-null, and
        /// DataElementOutput only when not NoOutput.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Only write out position if it's not the default.
            if (Position != SubtotalPosition.After)
                rdlWriter.WriteElementString("Position", RDLUtil.ToString(this.Position));
            if (this.DataElementName != null)
            {
                rdlWriter.WriteElementString("DataElementName", this.DataElementName);
            }

            if (this.DataElementOutput != DataElementOutputNormal.NoOutput)
                rdlWriter.WriteElementString("DataElementOutput", RDLUtil.ToString(this.DataElementOutput));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);

            if (_Style != null)
            {
                _Style.WriteRdl(rdlWriter);
            }
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();		//Make sure that the constraints are still preserved

            // This constructor also seeds the Total value and subscribes to the Matrix reached
            // through parentLink.
            Subtotal newSubtotal = new Subtotal(Report.ReportForClone, (ReportLink)parentLink);

            // The base Clone copies the shared container state into the new instance; the fields
            // below are private to Subtotal and must be copied here.
            newSubtotal = (Subtotal)this.Clone(newSubtotal, parentLink);

            // The style is cloned with the new subtotal as its parent, not shared, and is copied
            // only if one was created.
            if (_Style != null)
                newSubtotal._Style = (Style)_Style.Clone(newSubtotal);

            //Do private members
            newSubtotal._Position = _Position;
            newSubtotal._DataElementName = _DataElementName;
            newSubtotal._DataElementOutput = _DataElementOutput;

            return newSubtotal;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();		//Make sure that the constraints are still preserved

            // The base call must run first; the private Style is then moved to the new owner too.
            base.UpdateOwner(ownerReport);

            // Update private elements
            if (_Style != null)
                _Style.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Guarded by the field so that no empty style is created just to update references.
            if (_Style != null)
                Style.UpdateNamedReferences();
        }

        protected override void DEBUGConstraint()
        {
            base.DEBUGConstraint();

            // Frame 1 of the stack trace is the method that called DEBUGConstraint, such as Clone
            // or UpdateOwner, whose name is written to the trace.
            String Method = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + Method);
        }
    }
}
