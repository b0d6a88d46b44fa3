/*
 * Parses, builds, clones and measures the static members, rows and columns of a report's
 * groupings. Each collection turns XML child nodes into items through CreateItem, and some also
 * build items directly through Add. StaticMember holds one Label expression. It passes changes to
 * that expression's Source on as a "Label" property change, writes it back as a Label element, and
 * rebinds it when the owner report changes. StaticColumns and StaticRows reduce their items'
 * minimum sizes to one value for layout.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Diagnostics;
using System.Windows;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
    abstract public class StaticMembers : RDLReadOnlyCollection<StaticMember>
    {
        #region Constructors
        internal StaticMembers(Report r, IReportLink p) : base(r, p) { }
        internal StaticMembers(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion
        #region RDLParser
        protected override StaticMember CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new StaticMember(r, p, xNode);
        }
        #endregion

        /// <summary>
        /// Appends a member built from the given text, with this collection as its parent; an empty
        /// string becomes "[Value]" in the StaticMember constructor.
        /// </summary>
        internal StaticMember Add(string label)
        {
            StaticMember s = new StaticMember(OwnerReport, this, label);
            Items.Add(s);
            return s;
        }
    }

    public sealed class StaticColumns : RDLReadOnlyCollection<StaticColumn>
    {
        #region Constructors
        internal StaticColumns(Report r, IReportLink p) : base(r, p) { }
        internal StaticColumns(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion
        #region RDLParser
        protected override StaticColumn CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new StaticColumn(r, p, xNode);
        }
        #endregion

        #region Properties
        //bubble up through RDL heirarchy until we get Groupings 
        internal RDLSize Height { get { return ((ColumnGrouping)ParentElement).Height; } }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the largest child minimum, starting from zero, so an empty collection yields 0.
        /// For example, columns with minimum heights 1, 3 and 2 give 0, then 1, then 3, and the 2
        /// is skipped.
        /// </summary>
        internal RDLSize MinHeight()
        {   //minimum height is the largest min height of the static columns
            RDLSize minHeight = new RDLSize();      //defaults to 0            
            foreach (StaticColumn sc in this)
            {
                if (minHeight < sc.MinHeight())
                {
                    minHeight.Import(sc.MinHeight());
                }
            }
            return minHeight;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Builds an empty collection under Report.ReportForClone with the new parent, then
        /// DeepClone fills it.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
        {
            StaticColumns clonedItem = new StaticColumns(Report.ReportForClone, parentLink);
            return DeepClone(clonedItem);
        }
        #endregion
    }

    [Serializable]
    public sealed class StaticMember : ReportLink
    {
        /// <summary>
        /// Stays null until a Label element is parsed or the Label getter creates an empty
        /// expression.
        /// </summary>
        Expression _Label;


        /// <summary>
        /// Reading Label here creates the expression through the private setter, so the change
        /// handler is hooked before SetSourceAndValidate sets the text.
        /// </summary>
        public StaticMember(Report r, IReportLink p, string label) : base(r, p)
        {
            // Label
            if (label == String.Empty)
            {
                label = "[Value]";
            }
            Label.SetSourceAndValidate(label);
        }
        #region Constructors
        /// <summary>
        /// Reads only element children, trims the Label text and passes any other element to
        /// ProcessUnknownElement. A missing Label element is logged after the loop.
        /// </summary>
        public StaticMember(Report r, IReportLink p, XmlNode xNode) : base(r, p)
        {
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Label":
                            Label.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
            // Label required
            if (_Label == null)
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Label", this.GetType().Name);

        }
        #endregion  

        #region PropertyEvents
        /// <summary>
        /// Only Source changes are raised as "Label" on this member; format and other expression
        /// properties are ignored.
        /// </summary>
        private void _Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {   
                case "Source":
                    base.OnPropertyChanged("Label");
                    break;
                default: //this property is just a passthrough - things like format ignored completly here
                    break;
            }
        }
        #endregion
        #region IPersistable
        internal bool HasLabel
        {
            // Becomes true as soon as the field is set, including when the Label getter creates an
            // empty expression, so reading Label also makes this true.
            get { return (_Label == null) ? false : true; }
        }
        public TorriRa.RDL.Expression Label
        {
            get
            {   //Label is thoretically required, but default to empty otherwise
                if (_Label == null)
                {
                    // Assigning through the setter instead of the field attaches the
                    // PropertyChanged handler to the new expression.
                    Label = new TorriRa.RDL.Expression(OwnerReport, this, "", ExpressionType.Variant);
                }
                return _Label;
            }
            private set { _Label = value; _Label.PropertyChanged += new PropertyChangedEventHandler(_Label_PropertyChanged); }

        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            // Writes the label's source text, not its evaluated value.
            rdlWriter.WriteElementString("Label", _Label.Source);
        }
        #endregion

        #region ICloneable Members
        internal override object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();
            // "temp" is only a placeholder; it is replaced right away by the source of the label
            // cloned under the new member.
            StaticMember clonedItem = new StaticMember(Report.ReportForClone, parentLink, "temp");
            // Clone the label
            clonedItem.Label.SetSourceAndValidate(((Expression)_Label.Clone(clonedItem)).Source);
            return clonedItem;
        }
        #endregion
        #region Methods



        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            base.UpdateOwner(ownerReport);
            // The label expression holds its own owner reference, so it has to be rebound after
            // the base call.
            _Label.UpdateOwner(ownerReport);
        }
        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Checks the field first, so validation never makes the getter create an empty label.
            if (_Label != null)
                Label.Validate(true);
        }
        #endregion

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called DEBUGConstraint, and its name goes into the trace
            // line.
            String callerMethod = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + callerMethod);
        }

    }

    public sealed class StaticRows : RDLReadOnlyCollection<StaticRow>
    {
        #region Constructors
        internal StaticRows(Report r, IReportLink p) : base(r, p) { }
        internal StaticRows(Report r, IReportLink p, XmlNode xNode) : base(r, p, xNode) { }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the smallest child minimum, starting from this[0], so at least one row is
        /// needed. For example, widths 2, 1 and 3 give 2, then 1, and the 3 is skipped.
        /// </summary>
        internal RDLSize MinWidth()
        {   //minimum width is the smallest min width of the static rows
            RDLSize minwidth = this[0].MinWidth();              
            foreach (StaticRow sr in this)
            {
                if (minwidth > sr.MinWidth())
                {
                    minwidth.Import(sr.MinWidth());
                }
            }
            return minwidth;
        }
        #endregion
        #region RDLParser
        protected override StaticRow CreateItem(Report r, IReportLink p, XmlNode xNode)
        {
            return new StaticRow(r, p, xNode);
        }
        #endregion

        /// <summary>
        /// Inserts at the given position instead of appending, so the rows after it shift down by
        /// one.
        /// </summary>
        internal StaticRow Add(int index)
        {
            StaticRow s = new StaticRow(OwnerReport, this);
            Items.Insert(index,s);
            return s;
        }
        #region ICloneable Members
        internal override object Clone(IReportLink parentLink)
        {
            // Same as the column version: an empty copy under Report.ReportForClone, filled by
            // DeepClone.
            StaticRows clonedItem = new StaticRows(Report.ReportForClone, parentLink);
            return DeepClone(clonedItem);
        }
        #endregion
    }
}
