/*
 * Defines four report-definition element classes: a matrix corner, a raw markup chunk, a
 * name/value custom property and a data grouping. Each class can be built empty or from an
 * XmlNode, in which case its constructor reads the child elements into fields. Each class writes
 * itself back out through the WritePropertyRDL or WriteElementRDL overrides. Clone builds a fresh
 * instance on Report.ReportForClone under the given parent link and copies or clones the fields.
 * CustomProperty creates its Name and Value expressions on first access and validates them through
 * PropertyChanged handlers, while DataGrouping can also add or drop its Sorting after
 * construction.
 */
using System;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml;
using TorriRa.Exceptions;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    ///<summary>
    ///Corner represents a RDL Element for a Matrix
    ///</summary>
    public sealed class Corner : RDLOneItemContainer
    {
        internal Corner(Report r, ReportLink p) : base(r, p)
        {//constructor
        }

        internal Corner(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode)
        {
        }

        /// <summary>
        /// Height property, which is readonly
        /// Height property is calculated from the Parent matrix's column grouping hierarchy
        /// </summary>
        internal override RDLSize Height
        {
            get
            {
                // The corner takes its height from the parent matrix's column groupings, so
                // ParentElement must be a Matrix or the cast throws InvalidCastException.
                if (((Matrix)ParentElement).ColumnGroupings != null)
                    return ((Matrix)ParentElement).ColumnGroupings.Height;

                // With no column groupings the height is a default-constructed RDLSize.
                return new RDLSize();
            }
        }

        /// <summary>
        /// Width property, which is readonly
        /// Width property is calculated from the Parent matrix's row grouping hierarchy
        /// </summary>
        internal override RDLSize Width
        {
            get
            {
                // The width mirrors the height: it is read from the parent matrix's row groupings.
                if (((Matrix)ParentElement).RowGroupings != null)
                    return ((Matrix)ParentElement).RowGroupings.Width;

                return new RDLSize();
            }
        }

        internal override object Clone(IReportLink parentLink)
        {
            // Only an empty corner is built here; it is handed to the base-class Clone overload
            // together with the parent link, and that result is returned.
            Corner rCorner = new Corner(Report.ReportForClone, (ReportLink)parentLink);
            return base.Clone(rCorner, parentLink);
        }

    }


    ///<summary>
    ///Custom holds a chunk or RDL markup
    ///</summary>
    [global::System.Serializable]
    public sealed class Custom : ReportLink
    {
		/// <summary>
		/// Holds the markup as a plain string, and stays null until set by the constructor or the
		/// Value property.
		/// </summary>
		string _Value;

        public Custom(Report r, IReportLink p) : base(r, p)
        {	//constructor
        }

        public Custom(Report r, IReportLink p, XmlNode xNode) : base(r, p)
        {
            // InnerXml keeps any child tags as text, so nested markup survives as written apart
            // from trimmed outer whitespace; a null xNode throws here.
            Value = xNode.InnerXml.Trim();
        }

        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // WriteRaw emits the string without escaping, so Value must already be well-formed
            // markup for the output to stay valid XML; a null Value writes nothing.
            if (Value != null)
                rdlWriter.WriteRaw(Value);
        }

        internal override object Clone(IReportLink parentLink)
        {
            Custom rCustom = new Custom(Report.ReportForClone, parentLink);
            // The string reference is shared with the clone, which is harmless because strings are
            // immutable.
            rCustom._Value = _Value;

            return rCustom;
        }

    }//end of class Custom

    /// <summary>
    /// CustomProperty
    /// A Custom Property allows for additional Name Value pair information to be specified
    /// </summary>
	public sealed class CustomProperty : ReportLink
	{
        /// <summary>
        /// Both fields stay null until the Name or Value getter first creates them.
        /// </summary>
        Expression _Name;	    //  (value, expression)
		Expression _Value;	    //  (value, expression)

        public CustomProperty(Report r, IReportLink p) : base(r, p)
		{	//constructor
            this._Name = null;
            this._Value = null;
		}

        public CustomProperty(Report r, IReportLink p, XmlNode xNode) : base(r, p)
		{	//xmlnode constructor
            // A null node leaves an empty property whose expressions are created lazily later.
            if (xNode != null)
            {
                foreach (XmlNode xNodeLoop in xNode.ChildNodes)
                {
                    if (xNodeLoop.NodeType == XmlNodeType.Element)
                    {
                        switch (xNodeLoop.Name)
                        {
                            case "Name":
                                // Going through the Name getter ensures the expression exists and
                                // its change handler is attached before the source text is set.
                                this.Name.SetSourceAndValidate(xNodeLoop.InnerText.Trim());	//add expression hook
                                break;
                            case "Value":
                                this.Value.SetSourceAndValidate(xNodeLoop.InnerText.Trim());	//add expression hook
                                break;
                            default:
                                // Non-element nodes such as comments and whitespace were already
                                // skipped by the NodeType check; only unrecognised elements arrive
                                // here.
                                ProcessUnknownElement(xNodeLoop);
                                break;
                        }//end of switch
                    }//end of nodeType if
                }//end oif for each                
            }//end of xNode null if

		}

        void Name_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the expression's Source are validated; all other property changes
            // are ignored.
            switch (e.PropertyName)
            {
                case "Source":
                    // A null or empty name is reported, but there is no break, so if the helper
                    // returns, the duplicate check and the notification still run.
                    if (string.IsNullOrEmpty(((Expression)sender).Source))                                        
                       RDLExceptionHelper.WriteArgumentNullMessage("Name", "CustomProperty");

                    // The && short-circuits, so ParentElement is cast to CustomProperties and
                    // searched only after the first two conditions pass.
                    if (_Name != null && _Name.Source != ((Expression)sender).Source && ((CustomProperties)ParentElement).Contains(((Expression)sender).Source))                    
                        RDLExceptionHelper.NameUsedMessage("Name", ((Expression)sender).Source, "CustomProperty");
                                                
                    OnPropertyChanged("Name");
                    break;
                default:
                    break;
            }
        }

        void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    // Unlike Name, an empty string is accepted here; only null is reported, and
                    // the break then skips the "Value" notification.
                    if (((Expression)sender).Source == null)
                    {
                        RDLExceptionHelper.WriteArgumentNullMessage("Value", "CustomProperty");
                        break;
                    }

                    OnPropertyChanged("Value");
                    break;
                default:
                    break;
            }
        }

        public Expression Name
		{
			get
            {
                // Creation happens only while the field is null, so the handler is subscribed once
                // per expression.
                if (_Name == null)
                {
                    _Name = new Expression(OwnerReport, this, "", ExpressionType.String);
                    _Name.PropertyChanged += new PropertyChangedEventHandler(Name_PropertyChanged);
                    _Name.ParentElement = this;
                }

				return  _Name;	//(value, expression, M
            }

		}//end of Name

		public Expression Value
		{
			get
            {
                if (_Value == null)
                {
                    // Value uses ExpressionType.Variant while Name uses String, so a value is not
                    // limited to text.
                    _Value = new Expression(OwnerReport, this, "", ExpressionType.Variant);
                    _Value.PropertyChanged += new PropertyChangedEventHandler(Value_PropertyChanged);
                    _Value.ParentElement = this;
                }

				return  _Value;	//(value, expression, M
            }

		}//end of Value

        /// <summary>
        /// Reads Name and Value through their getters, which create them when absent.
        /// </summary>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Both elements are always written, Name before Value.
            rdlWriter.WriteElementString("Name", this.Name.Source);
            rdlWriter.WriteElementString("Value", this.Value.Source);
        }

        internal override object Clone(IReportLink parentLink)
        {
            CustomProperty rCustomProperty = new CustomProperty(Report.ReportForClone, parentLink);
            // Only expressions that exist are cloned, each with the new property as its parent;
            // the fields are set directly, so the getters' lazy creation is not used for them.
            if (this._Name != null)
                rCustomProperty._Name = (Expression) this._Name.Clone(rCustomProperty);
            if (this._Value != null)
                rCustomProperty._Value = (Expression) this._Value.Clone(rCustomProperty);
            return rCustomProperty;
        }

        protected override void DEBUGConstraint()
        {
            base.DEBUGConstraint();

            // Frame 1 of the stack trace is the method that called DEBUGConstraint, so the trace
            // line names the caller.
            string sCallingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + sCallingMethod);
        }

	}//end of CustomProperty

    /// <summary>
    /// DataGrouping
    /// DataGrouping is used as a container element for the Grouping element.
    ///It also contains the inner groupings for cascading groups.
    /// </summary>
    public sealed class DataGrouping : ReportLink, ISortable
	{
        /// <summary>
        /// Static is the only value field; the other four hold child elements and stay null when
        /// absent.
        /// </summary>
        bool _Static;		                         //true| false(default) - tablix
		Grouping _Grouping;	                         //  0..1 (value)	- tablix
        Sorting _Sorting;                            //  Sorting
        CustomProperties _CustomProperties;          //  CustomProperties
        DataGroupings _DataGroupings;	             //  DataGroupings

        internal DataGrouping(Report r, IReportLink p) : base(r, p)
		{	//constructor
             this._Static = false;
             this._Grouping = null;
             this._Sorting = null;
             this._CustomProperties = null;
             this._DataGroupings = null;
		}

        internal DataGrouping(Report r, IReportLink p, XmlNode xNode) : base(r, p)
		{	//constructor
            // The first pass builds Grouping before anything else, so it exists no matter where it
            // sits among the XML children; text nodes never match because their Name is "#text".
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "Grouping":
                        this._Grouping = new Grouping(r, this, xNodeLoop);
                        break;
                    default:
                        break;
                }//end of switch
            }//end of for each

            // The second pass handles the remaining elements in document order and skips Grouping,
            // which is already built.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Grouping":
                            break;						//processed above
                        case "Static":
                            // RDLUtil.Boolean turns the trimmed text into the flag; without a
                            // Static element the field keeps its default false.
                            this.Static = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                            break;						
                        case "Sorting":
                            this._Sorting = new Sorting(r, this, xNodeLoop);
                            break;
                        case "CustomProperties":
                            this._CustomProperties = new CustomProperties(r, this, xNodeLoop);
                            break;
                        case "DataGroupings":
                            this._DataGroupings = new DataGroupings(r, this, xNodeLoop);
                            break;						
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }//end of switch
                }//if
            }//for
		}

        public bool Static
		{
			get
            { 
				return this._Static;
            }
			set
            {
				this._Static = value;
			}
        }//end of Static

		public Grouping Grouping
		{
            get
            {
				return  this._Grouping;	//(value, , M
            }

		}//end of Grouping


		public Sorting Sorting
		{
            get
            {
				return  this._Sorting;	//(element),  M
            }

		}

		public CustomProperties CustomProperties
		{
            get
            {
				return  this._CustomProperties;	//(element), R
            }

		}//end of CustomProperties

		public DataGroupings DataGroupings
		{
            get
            {
				return  this._DataGroupings;	//(element), R
            }

		}//end of DataGroupings

        public Sorting CreateSorting(Expression sortExpression)
        {
            // A sorting is created only when none exists; otherwise the existing one is returned
            // and sortExpression is ignored.
            if (this._Sorting == null)
            {
                this._Sorting = new Sorting(OwnerReport, this, sortExpression);
                // The change notification fires only when a new sorting is actually created.
                OnPropertyChanged("Sorting");
            }

            return this._Sorting;
        }

        public void DeleteSorting()
        {
            // Deleting when there is no sorting is a no-op and raises no notification.
            if (this._Sorting != null)
            {
                this._Sorting = null;
                OnPropertyChanged("Sorting");
            }
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Static is always written, even when false.
            rdlWriter.WriteElementString("Static", RDLUtil.ToString(this._Static));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // Children are written in a fixed order: Grouping, Sorting, CustomProperties,
            // DataGroupings, with absent ones skipped.
            if (_Grouping != null)
                _Grouping.WriteRdl(rdlWriter);
            if (_Sorting != null)
                _Sorting.WriteRdl(rdlWriter);
            if (_CustomProperties != null)
                _CustomProperties.WriteRdl(rdlWriter);
            if (_DataGroupings != null)
                _DataGroupings.WriteRdl(rdlWriter);
        }

        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            DataGrouping rDataGrouping = new DataGrouping(Report.ReportForClone, parentLink);

            // Each present child is cloned with the new grouping as its parent, so the copy shares
            // no child elements with the source.
            if (this._Grouping != null)
                rDataGrouping._Grouping = (Grouping)this._Grouping.Clone(rDataGrouping);


            if (this._Sorting != null)
                rDataGrouping._Sorting = (Sorting)this._Sorting.Clone(rDataGrouping);

            if (this._CustomProperties != null)
                rDataGrouping._CustomProperties = (CustomProperties)this._CustomProperties.Clone(rDataGrouping);


            if (this._DataGroupings != null)
                rDataGrouping._DataGroupings = (DataGroupings)this._DataGroupings.Clone(rDataGrouping);

            // Static is a value type and is copied as is.
            rDataGrouping._Static = this._Static;

            return rDataGrouping;
        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            // The base owner is updated before each present child is moved to the new report.
            base.UpdateOwner(ownerReport);

            if (this._Grouping != null)
                this._Grouping.UpdateOwner(ownerReport);


            if (this._Sorting != null)
                this._Sorting.UpdateOwner(ownerReport);

            if (this._CustomProperties != null)
                this._CustomProperties.UpdateOwner(ownerReport);


            if (this._DataGroupings != null)
                this._DataGroupings.UpdateOwner(ownerReport);
        }

        protected override void DEBUGConstraint()
        {
            // Unlike CustomProperty's version, this override does not call the base method; it
            // only traces the caller's name.
            string sCallingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + sCallingMethod);
        }

	}//end of class
}
