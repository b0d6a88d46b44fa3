using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.RDL
{
    /// <summary>
    /// Base of every RDL element: knows its owner report and parent element, raises property
    /// changes, keeps the namespaced elements and attributes it does not know so they are written
    /// back, and writes itself as &lt;Tag&gt; properties, child elements &lt;/Tag&gt;.
    /// </summary>
    [Serializable]
    public abstract class ReportLink : IReportLink
    {
        #region Fields
        private Report _OwnerReport;
        private IReportLink _ParentElement;
        private List<RDLXmlNode> _ProperietaryElements = new List<RDLXmlNode>();
        private List<RDLXmlNode> _ProperietaryAttributes = new List<RDLXmlNode>();

        [NonSerialized]
        protected internal ILogger LOGGER;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructors
        protected ReportLink()
        {
            LOGGER = LogManager.Instance.GetLogger(this.GetType().Name);
        }

        protected ReportLink(Report r, IReportLink p)
            : this()
        {
            _OwnerReport = r;
            _ParentElement = p;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The report this element belongs to; the clone or factory report while it is detached.
        /// </summary>
        public Report OwnerReport
        {
            get { return _OwnerReport; }
            internal set { _OwnerReport = value; }
        }

        /// <summary>
        /// The element or collection that holds this element.
        /// </summary>
        public IReportLink ParentElement
        {
            get { return _ParentElement; }
            set
            {
                if (_ParentElement == value)
                    return;
                _ParentElement = value;
                OnPropertyChanged("Parent");
            }
        }
        #endregion

        #region Notification
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region RDL writing
        /// <summary>
        /// The element name; by default the class name, as RDL names its elements after them.
        /// </summary>
        public virtual string GetTag()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// True when the element holds only default values and is left out of the RDL.
        /// </summary>
        protected internal virtual bool IsDefault()
        {
            return false;
        }

        public virtual void WriteRdl(XmlTextWriter rdlWriter)
        {
            if (IsDefault())
                return;

            rdlWriter.WriteStartElement(GetTag());
            foreach (RDLXmlNode att in _ProperietaryAttributes)
                rdlWriter.WriteAttributeString(att.Name, att.Value);
            WritePropertyRDL(rdlWriter);
            WriteElementRDL(rdlWriter);
            foreach (RDLXmlNode unknown in _ProperietaryElements)
                unknown.WriteTo(rdlWriter);
            rdlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the attributes and the simple valued child elements.
        /// </summary>
        protected virtual void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
        }

        /// <summary>
        /// Writes the child elements that are objects themselves.
        /// </summary>
        protected virtual void WriteElementRDL(XmlTextWriter rdlWriter)
        {
        }

        /// <summary>
        /// Keeps an element of a declared foreign namespace (e.g. rd:) for writing back; logs
        /// any other unknown element.
        /// </summary>
        protected void ProcessUnknownElement(XmlNode xmlNode)
        {
            if (KeepsProprietary(xmlNode))
                _ProperietaryElements.Add(new RDLXmlNode(xmlNode));
            else
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xmlNode.Name, GetType().Name));
        }

        protected void ProcessUnknownAttribute(XmlNode xmlNode)
        {
            if (KeepsProprietary(xmlNode))
                _ProperietaryAttributes.Add(new RDLXmlNode(xmlNode));
            else
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xmlNode.Name, GetType().Name));
        }

        private bool KeepsProprietary(XmlNode xmlNode)
        {
            return xmlNode.Prefix != string.Empty && OwnerReport != null
                && OwnerReport.RDLAttributes.ContainsKey(xmlNode.Prefix);
        }
        #endregion

        #region Names, owner and copies
        /// <summary>
        /// Registers (Add), releases (Remove) or makes unique (Resolve) the name of this element
        /// in the owner report, reading Name or DisplayName as OwnerReport.ClsCompliant says,
        /// and returns the name to keep. A resolved rename is recorded as an ObjectReplacement.
        /// </summary>
        internal string ResolveNames(SyncType type)
        {
            IIdentifiable identifiable = this as IIdentifiable;
            if (identifiable == null)
                return null;

            string name = OwnerReport.ClsCompliant ? identifiable.Name : identifiable.DisplayName;
            if (name == null || OwnerReport == Report.ReportForClone || OwnerReport == Report.ReportForFactory)
                return name;

            GlobalNameCategory category = this is DataRegion ? GlobalNameCategory.DataRegion
                : (this is ReportItem ? GlobalNameCategory.ReportItem : GlobalNameCategory.GroupingDataset);
            switch (type)
            {
                case SyncType.Add:
                    OwnerReport.AddElementName(category, name, this);
                    return name;
                case SyncType.Remove:
                    OwnerReport.RemoveElementName(category, name);
                    return name;
                default:
                    string newName = OwnerReport.ResolveElementName(category, name, this, true);
                    if (newName != name && OwnerReport.ClsCompliant)
                    {
                        ReportElementType elementType = this is ReportItem ? ReportElementType.ReportItem
                            : (this is DataSet ? ReportElementType.DataSet : ReportElementType.Grouping);
                        OwnerReport.ObjectReplacementList.Add(new ObjectReplacement(elementType, name, newName));
                    }
                    return newName;
            }
        }

        /// <summary>
        /// Keeps the names of the element tree in step with the owner report; elements that own
        /// named children override it.
        /// </summary>
        internal virtual void SyncNames(SyncType type)
        {
        }

        /// <summary>
        /// Finds the persistible element under this one whose primary key, its ObjectId (Guid key)
        /// or Name, is key.
        /// </summary>
        internal virtual IPersistible FindBy(object key)
        {
            IPersistible persistible = this as IPersistible;
            if (persistible == null || key == null)
                return null;
            if (key is Guid)
                return persistible.ObjectId.Equals(key) ? persistible : null;
            return persistible.Name == key.ToString() ? persistible : null;
        }

        /// <summary>
        /// Moves this element to another report; elements override it to move their children.
        /// </summary>
        internal virtual void UpdateOwner(Report ownerReport)
        {
            _OwnerReport = ownerReport;
        }

        /// <summary>
        /// Refreshes references to other elements by name after names were replaced.
        /// </summary>
        public virtual void UpdateNamedReferences()
        {
        }

        /// <summary>
        /// Subclasses create their copy and pass it here as copy: the state kept by this base
        /// (the proprietary XML) is copied into it and the copy is returned.
        /// </summary>
        internal virtual object Clone(IReportLink copy)
        {
            ReportLink target = copy as ReportLink;
            if (target != null && target != this)
            {
                target._ProperietaryElements = new List<RDLXmlNode>(_ProperietaryElements);
                target._ProperietaryAttributes = new List<RDLXmlNode>(_ProperietaryAttributes);
            }
            return copy;
        }

        /// <summary>
        /// A deep copy under the same parent, owned by the clone report until it is inserted.
        /// </summary>
        public object Clone()
        {
            return this.Clone(this.ParentElement);
        }

        /// <summary>
        /// True when the required child element exists; traces the ones that are missing.
        /// </summary>
        protected bool HasSubElement(object element)
        {
            if (element == null)
                System.Diagnostics.Trace.WriteLine(this.GetTag() + " is missing a sub element");
            return element != null;
        }

        /// <summary>
        /// Writes a trace line naming the caller; elements override it with their own check.
        /// </summary>
        protected virtual void DEBUGConstraint()
        {
            string caller = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + caller);
        }
        #endregion
    }
}
