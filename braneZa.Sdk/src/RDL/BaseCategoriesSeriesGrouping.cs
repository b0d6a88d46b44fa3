using System;
using System.Diagnostics;
using System.Xml;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// A base class for ChartCategoryGrouping and ChartSeriesGrouping
    /// </summary>
    public abstract class BaseCategoriesSeriesGrouping : ReportLink, ISortable
    {
        /// <summary>
        /// Label and Sorting are optional and may stay null; Grouping is expected to be set by
        /// every constructor.
        /// </summary>
        private Expression _Label;
        private Grouping _Grouping;
        private Sorting _Sorting;

        /// <summary>
        /// Constructor to create a new Report
        /// </summary>
        /// <param name="r">The components report</param>
        /// <param name="p">The parent ReportLink</param>
        internal BaseCategoriesSeriesGrouping(Report r, ReportLink p)
            : this(r, p, "Grouping", ExpressionFactory.CreateExpression(string.Empty), null)
        {
        }

        /// <summary>
        /// Constructor an explicit parent
        /// </summary>
        /// <param name="r">The components report</param>
        /// <param name="p">The parent ReportLink</param>
        /// <param name="groupingName">The name of the grouping</param>
        /// <param name="groupExpression">The expression to group on.</param>
        /// <param name="label">The label to apply to the group.</param>
        internal BaseCategoriesSeriesGrouping(Report r, ReportLink p, string groupingName, Expression groupExpression, string label)
            : base(r, p)
        {
            // Creates the grouping from the given name and expression; this is the only place the
            // non-XML constructors set it.
            if (this._Grouping == null)
                this._Grouping = new Grouping(r, this, groupingName, groupExpression);

            // When a label is given, reading Label creates the expression on demand, so after this
            // HasLabel is true and the label is written out.
            if (label != null)
                this.Label.SetSourceAndValidate(label);
        }

        /// <summary>
        /// Constructor to create from xml.Used when parsing xml
        ///
        /// property MyProperty return  (MyTag != null)?MyTag.InnerText:null;
        ///
        /// </summary>
        /// <param name="r">The containing report</param>
        /// <param name="p">The parent ReportLink</param>
        /// <param name="xNode">The xml node </param>
        internal BaseCategoriesSeriesGrouping(Report r, ReportLink p, XmlNode xNode)
            : base(r, p)
        {
            // Only element children are read, in document order; a repeated Label, Grouping or
            // Sorting element replaces the earlier one.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Label":
                            this.Label.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Grouping":
                            this._Grouping = new Grouping(r, this, xNodeLoop);
                            break;
                        case "Sorting":
                            this._Sorting = new Sorting(r, this, xNodeLoop);
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }

            // A missing Grouping is only reported here, after every child is read. Later members
            // such as WriteElementRDL, SyncNames, Clone and UpdateOwner dereference it without a
            // null check.
            if (this._Grouping == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Grouping", this.GetType().Name);
        }

        /// <summary>
        /// Returns true if the object has a label.
        /// </summary>
        internal bool HasLabel
        {
            // Reads the field and not the property, because reading Label would create an empty
            // label and make this always true.
            get { return (this._Label != null); } // optional Tag
        }

        /// <summary>
        /// For group expressions used with charts, the label represents the text to display in the tooltip. You can use an expression
        /// for the value to make the displayed labels context dependent. You can also use the Label property to associate a name
        /// with a grouping expression.Because this property allows an expression, you can reference the fields collection and show .
        /// .. (If no label is specified, the label defaults to the value from Value.)
        /// </summary>
        public Expression Label
        {
            get
            {
                // The empty string expression is created on first read. Any read of Label
                // therefore makes HasLabel true and causes a Label element to be written.
                if (this._Label == null)
                {
                    this._Label = new Expression(base.OwnerReport, this, string.Empty, ExpressionType.String);
                }
                return this._Label;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public Grouping Grouping
        {
            get { return this._Grouping; }
        }

        /// <summary>
        /// Accessor.  May be null.
        /// </summary>
        public Sorting Sorting
        {
            get { return this._Sorting; }
        }

        /// <summary>
        /// Constructs all the child elements.
        /// </summary>
        /// <param name="rdlWriter"></param>
        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Checks the field so that a label nobody touched produces no Label element.
            if (this._Label != null)
            {
                rdlWriter.WriteElementString("Label", this._Label.Source);
            }
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            // Grouping is written before Sorting, and Sorting only when present.
            this._Grouping.WriteRdl(rdlWriter);

            if (this._Sorting != null)
            {
                this._Sorting.WriteRdl(rdlWriter);
            }
        }

        /// <summary>
        /// Creates the sorting object.
        /// </summary>
        public Sorting CreateSorting(Expression sortExpression)
        {
            // Repeated calls return the existing sorting and ignore the new expression. The change
            // notice is raised only when a sorting is actually created.
            if (this._Sorting == null)
            {
                this._Sorting = new Sorting(this.OwnerReport, this, sortExpression);
                OnPropertyChanged("Sorting");
            }
            return this._Sorting;
        }

        /// <summary>
        /// Deletes the sorting object.
        /// </summary>
        public void DeleteSorting()
        {
            // The notice is raised only when something was removed, so repeated deletes stay
            // silent.
            if (this._Sorting != null)
            {
                this._Sorting = null;
                OnPropertyChanged("Sorting");
            }
        }

        /// <summary>
        /// Updates all the named expressions
        /// Called when objects are loaded or the name is updated.
        /// e.g. =Count(Fields!ID, "Thing123") e.g. =Count(Fields!ID, "AAA")
        /// </summary>
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();

            // Checks the field so that validation does not create a label as a side effect.
            if (this._Label != null)
            {
                this.Label.Validate(true);
            }

            if (this._Grouping != null)
            {
                this.Grouping.UpdateNamedReferences();
            }

            if (this._Sorting != null)
            {
                this.Sorting.UpdateNamedReferences();
            }
        }

        /// <summary>
        /// Synchronize all the names when an object is deleted or added
        /// e.g. =Count(Fields!ID, "Thing123") e.g. =Count(Fields!ID, "AAA")
        /// </summary>
        internal override void SyncNames(SyncType type)
        {
            this._Grouping.SyncNames(type);
        }

        /// <summary>
        /// Copies the child elements into the given clone.
        /// </summary>
        internal object Clone(IReportLink reportLink, IReportLink parentLink)
        {
            DEBUGConstraint(); // debug parent and attribute match
            // The caller supplies the new instance; only the child elements are copied into it,
            // each parented to the clone.
            BaseCategoriesSeriesGrouping cloned = (BaseCategoriesSeriesGrouping)reportLink;

            if (this._Label != null)
                cloned._Label = (Expression)this._Label.Clone(cloned);
            cloned._Grouping = (Grouping)this._Grouping.Clone(cloned);
            if (this._Sorting != null)
                cloned._Sorting = (Sorting)this._Sorting.Clone(cloned);
            return cloned;
        }

        /// <summary>
        /// Internal implementation to replace the containing report. Does so recursively.
        /// Prevents an infinite recursion of the parent property.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            this._Grouping.UpdateOwner(ownerReport);
            if (this._Sorting != null)
                this._Sorting.UpdateOwner(ownerReport);
            if (this._Label != null)
                this._Label.UpdateOwner(ownerReport);
        }

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called DEBUGConstraint, so the trace names the caller.
            string objName = new StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + objName);
        }
    }
}
