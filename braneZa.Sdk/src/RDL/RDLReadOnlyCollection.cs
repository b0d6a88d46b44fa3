/*
 * Provides an observable, read-only list of report links that only the report model can change,
 * through the explicitly implemented IInternalCollection members. Each add, insert, replace or
 * remove moves the item between owner reports and keeps the report's name registrations in step,
 * via TakeInNames and RemoveNames. Collections are loaded from the child elements of an XML node
 * through CreateItem. They are written back under their class name, and any prefixed unknown
 * elements and attributes are kept and written back too. Name checking, lookup, deep cloning and
 * owner propagation are also handled here. A small case-insensitive string comparer sits
 * alongside.
 */
using System;
using System.Xml;
using Collections = System.Collections;
using Generic = System.Collections.Generic;
using Xml = System.Xml;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Models = TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.RDL
{  
   
    internal sealed class CaseInsensitiveCompare : Generic.IEqualityComparer<String> {
        public bool Equals(string x, string y) {
            // Equality ignores case using the invariant culture. The hash lowercases using the
            // current culture, and a null string throws in GetHashCode.
            return string.Equals(x, y, StringComparison.InvariantCultureIgnoreCase);
        }

        public int GetHashCode(string obj) {
            return obj.ToLower().GetHashCode();
        }
    }
    
    /// <summary>
    /// Callers can only read the public surface. Changes go through IInternalCollection, whose
    /// members write to Items, the wrapped ObservableCollection. That collection raises the change
    /// events this wrapper forwards.
    /// </summary>
    public abstract class RDLReadOnlyCollection<T> : ReadOnlyObservableCollection<T>, IInternalCollection<T>, Models.IReportLink, ICloneable where T : Models.IReportLink
    {
        #region Fields
        Report _ownerReport;
        Models.IReportLink _parent;
        /// <summary>
        /// These lists hold unknown elements and attributes that have a recognised namespace
        /// prefix, so that WriteRdl can write them out again.
        /// </summary>
        private Generic.List<RDLXmlNode> _ProperietaryElements = new Generic.List<RDLXmlNode>();
        private Generic.List<RDLXmlNode> _ProperietaryAttributes = new Generic.List<RDLXmlNode>();
        protected internal ILogger LOGGER;
        #endregion

        #region Constructor
        internal RDLReadOnlyCollection(Report r, Models.IReportLink p):base(new ObservableCollection<T>()) 
        {
            if (r != Report.ReportForClone && r != Report.ReportForFactory
                && !(this is DataSources) && !(this is EmbeddedImages)
                && !(this is DataSets) && !(this is CustomProperties))
            {
            }
            _ownerReport = r;
            _parent = p;
            // The logger is named after the runtime type, so each subclass logs under its own
            // name.
            LOGGER = LogManager.Instance.GetLogger(this.GetType().Name);
        }
        /// <summary>
        /// internal use only, for report parts.
        /// </summary>
        /// <param name="list"></param>
        internal RDLReadOnlyCollection(ObservableCollection<T> list): base(list)
        {
        }
 
        /// <summary>
        /// By default the child tag name is the item type's name.
        /// </summary>
        internal RDLReadOnlyCollection(Report r, Models.IReportLink p, XmlNode xNode) : this(r, p, xNode, typeof(T).Name)
        {
        }

        internal RDLReadOnlyCollection(Report r, Models.IReportLink p, XmlNode xNode, string tagName) :this(r, p)
        {
            T newObject;
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                newObject = default(T);
                if (xNodeLoop.NodeType == Xml.XmlNodeType.Element)
                {
                    // Only element children with the expected tag become items. Other elements are
                    // logged as warnings, and text and comment nodes are ignored.
                    if (xNodeLoop.Name == tagName)
                    {
                        newObject = this.CreateItem(r, this, xNodeLoop);
                        // Items are added straight to Items, so no name registration or reference
                        // update happens while reading.
                        this.Items.Add(newObject);
                    }
                    else
                    {
                        //Unkown node
                        LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xNodeLoop.Name, GetType().Name));
                    }
                }
            }
            //Has element
            if (this.Count == 0)
                RDLExceptionHelper.WriteAtLeastOneItemRequiredLoggingException(GetType().Name);
        }

        protected virtual T CreateItem(Report r, Models.IReportLink p, Xml.XmlNode xNode)
        {
            // Subclasses override this to build an item from its element; the base version returns
            // default(T).
            return default(T);
        }
        #endregion
    
        #region Public Properties
        /// <summary>
        /// Makes the protected CollectionChanged event of the base class public by forwarding to
        /// it.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { base.CollectionChanged += value; }
            remove { base.CollectionChanged -= value; }
        }

        /// <summary>
        /// swap the two elements at the indexes specified
        /// </summary>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        void IInternalCollection<T>.Swap(int index1, int index2)
        {
            // Both indexes must lie in 0 to Count-1. Example: Swap(0,2) on [a,b,c] gives [c,b,a]
            // through two replacements.
            if (index1 < 0 || index1 >= this.Count)
                throw new IndexOutOfRangeException(index1.ToString() + "is out of boundary");
            if (index2 < 0 || index2 >= this.Count)
                throw new IndexOutOfRangeException(index2.ToString() + "is out of boundary");
            T tmpReportLink = Items[(index1)];
            Items[(index1)] = Items[(index2)];
            Items[(index2)] = tmpReportLink;
        }

        /// <summary>
        /// assigns the value to the given index removing the original
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        T IInternalCollection<T>.this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                // Assigning the same ReportLink that is already there, or assigning null, changes
                // nothing.
                if (base[index] as ReportLink == value as ReportLink)
                    return;
                if (value == null)
                    return;

                // A value owned by a real report only produces a use-clone message, and the
                // assignment still goes ahead.
                if (value.OwnerReport != Report.ReportForFactory && value.OwnerReport != Report.ReportForClone)
                    RDLExceptionHelper.WriteUseCloneMessage(GetType().Name);
                 

                // The old item gives up its names and moves to the factory report before the new
                // item takes in its names and its place.
                RemoveNames(base[index] as ReportLink);
                TakeInNames(value as ReportLink);
                Items[(index)] = value;
            }
        }

        /// <summary>
        /// Add the given element to the end of the collection
        /// </summary>
        /// <param name="item"></param>
        void IInternalCollection<T>.Add(T item)
        {
            // Names are taken in before references are updated. Inside the clone report, the
            // reference update and the clearing of the replacement list are skipped.
            TakeInNames(item as ReportLink);
            if (this.OwnerReport != Report.ReportForClone)
            {
                item.UpdateNamedReferences();
                this.OwnerReport.ObjectReplacementList.Clear();
            }
                
            Items.Add(item);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        void IInternalCollection<T>.Clear()
        {
            // The count is read once up front because every RemoveItem(0) shrinks the list.
            // Removing items one at a time sends each item through RemoveNames.
            int num = this.Count;
            for (int index = 0; index < num; index++)
            {
                RemoveItem(0);
            }
        }
        /// <summary>
        /// Inserts an element into the System.Collections.ObjectModel.Collection`1 at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        void IInternalCollection<T>.Insert(int index, T item)
        {
            TakeInNames(item as ReportLink);
            item.UpdateNamedReferences();
            // Unlike Add, Insert always updates references and clears the owner's replacement
            // list, even inside the clone report.
            this.OwnerReport.ObjectReplacementList.Clear();
            Items.Insert(index, item);
        }
        /// <summary>
        /// Removes the element at the specified index of the System.Collections.ObjectModel.Collection`1.
        /// </summary>
        /// <param name="index"></param>
        void IInternalCollection<T>.RemoveAt(int index)
        {
            RemoveItem(index);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.ObjectModel.Collection`1.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool IInternalCollection<T>.Remove(T item)
        {
            // The lookup uses IndexOf with default equality; an item that is not found returns
            // false and changes nothing.
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveItem(index);
            return true;
        }

        /// <summary>
        /// Removes the item at the given index taking care of reference removal, and observable event generation.
        /// </summary>
        /// <param name="index"></param>
        virtual protected void RemoveItem(int index)
        {
            // Every removal path ends here, so a subclass override covers RemoveAt, Remove and
            // Clear alike.
            T oldItem = this[index];
            RemoveNames(oldItem as ReportLink);
            Items.RemoveAt(index);
        }
        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Owner ReportLink property.
        /// </summary>
        public Report OwnerReport 
        { 
            get { return _ownerReport; }
            internal set { _ownerReport = value; }
        }
        /// <summary>
        /// Parent ReportLink property.
        /// </summary>
        public Models.IReportLink ParentElement 
        {
            get { return _parent; }
            // The change is raised under the name Parent.
            set { _parent = value; OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Parent")); }
        }
        public string GetTag()
        {
            // The runtime class name doubles as the XML element name, so a subclass's name must
            // match its RDL tag.
            return this.GetType().Name;
        }
        #endregion // Methods

        #region Internal Methods

        /// <summary>
        /// Syncronize the names of all reportlinks in collection
        /// </summary>
        internal virtual void SyncNames(SyncType type)
        {
            foreach (T item in this)
            {
                var reportLink = item as ReportLink;
                // Iteration stops, rather than skipping, at the first item that is not a
                // ReportLink.
                if (reportLink == null)
                    break;
                
                reportLink.SyncNames(type);
            }
        }
        /// <summary>
        /// Remove the Id references of the ReportLink
        /// </summary>
        /// <param name="reportLink"></param>
        private void RemoveNames(ReportLink reportLink)
        {
            if (reportLink == null)
                return;

            // Names are unregistered only when neither this collection nor the item belongs to the
            // clone or factory placeholder report.
            if (this.OwnerReport != Report.ReportForClone && this.OwnerReport != Report.ReportForFactory 
                && reportLink.OwnerReport != Report.ReportForClone 
                && reportLink.OwnerReport != Report.ReportForFactory)
                reportLink.SyncNames(SyncType.Remove);
            // The item is always moved to the factory report, which detaches it from its former
            // owner.
            reportLink.UpdateOwner(Report.ReportForFactory);
        }

        /// <summary>
        /// Adds references to the Id's
        /// </summary>
        /// <param name="reportLink"></param>
        private void TakeInNames(ReportLink reportLink)
        {
            if (reportLink == null)
                return;
            //merge the report attribute first
            foreach (RDLXmlNode attr in reportLink.OwnerReport.RDLAttributes.Values)
            {
                if (!this.OwnerReport.RDLAttributes.ContainsKey(attr.LocalName))
                    this.OwnerReport.RDLAttributes.Add(attr.LocalName, attr);
            }
            // An item that already belongs to this report needs nothing more.
            if (reportLink == null || this.OwnerReport == reportLink.OwnerReport)//already owned
                return;

            if (Report.NameNeedResolving 
                || reportLink.OwnerReport == Report.ReportForClone 
                || reportLink.OwnerReport == Report.ReportForFactory)//take on new name
            {
                // When names must be resolved, or the item comes from a placeholder report, the
                // item is adopted. It gets this collection as parent and the new owner, then its
                // names are resolved. IsCopyAction is true only for items coming from the clone
                // report.
                this.OwnerReport.IsCopyAction = reportLink.OwnerReport == Report.ReportForClone;
                reportLink.ParentElement = this;
                reportLink.UpdateOwner(_ownerReport);
                reportLink.SyncNames(SyncType.Resolve);
            }
            else //preserve np name, just add it
                reportLink.SyncNames(SyncType.Add);
        }
        /// <summary>
        /// Write Region.
        /// </summary>
        /// <param name="rdlWriter"></param>
        public void WriteRdl(Xml.XmlTextWriter rdlWriter)
        {
            // An empty collection writes nothing at all, not even an empty element.
            if (this.Count <= 0)
                return;

            rdlWriter.WriteStartElement(this.GetTag());
            //write attributes
            foreach (RDLXmlNode att in this._ProperietaryAttributes)
            {
                rdlWriter.WriteAttributeString(att.Name, att.Value);
            }

            //write elements
            foreach (T item in this)
            {
                if (item == null)
                    continue;
                item.WriteRdl(rdlWriter);
            }
            //write proietary element
            foreach (RDLXmlNode unknown in this._ProperietaryElements)
            {
                // Proprietary elements are written whole, with their tag, as they were read.
                unknown.WriteTo(rdlWriter);
            }
            rdlWriter.WriteEndElement();
        }

        private Collection<string> NameCollection() {
            // Only items that are IIdentifiable contribute a Name; all other items are skipped.
            Collection<string> list = new Collection<string>();
            foreach (T obj in this) {
                Models.IIdentifiable tmpObj = obj as Models.IIdentifiable;
                if (tmpObj == null)
                    continue;
                list.Add(tmpObj.Name);
            }
            return list;
        }
        private Collection<string> DisplayNameCollection() {
            // Only items that are IPersistible contribute a DisplayName; all other items are
            // skipped.
            Collection<string> list = new Collection<string>();
            foreach (T obj in this) {
                Models.IPersistible tmpObj = obj as Models.IPersistible;
                if (tmpObj == null)
                    continue;
                list.Add(tmpObj.DisplayName);
            }
            return list;
        }

        /// <summary>
        /// Check if name is ok to be used
        /// </summary>
        /// <param name="name"></param>
        internal string ResolveName(string name)
        {
            string returnName = name;
            // Inside a placeholder report, the name is returned unchanged.
            if (this.OwnerReport ==  Report.ReportForClone || this.OwnerReport == Report.ReportForFactory)
                return returnName;
            // When names need resolving, the name is checked against the item Names if the report
            // is ClsCompliant, and against the DisplayNames otherwise.
            if (Report.NameNeedResolving) {
                if(this.OwnerReport.ClsCompliant)
                    returnName = BaseIdentifier.ResolveName(name, NameCollection());
                else
                    returnName = BaseIdentifier.ResolveName(name, DisplayNameCollection());
            }
            else {
                // Otherwise each clash is reported through NameOccupiedMessage together with a
                // suggested name, but the name returned is still the one that was given.
                if (this.OwnerReport.ClsCompliant) {
                    foreach (T obj in this) {
                        Models.IIdentifiable tmpObj = obj as Models.IIdentifiable;
                        if (tmpObj == null)
                            continue;

                        if (tmpObj.Name == name)
                            RDLExceptionHelper.NameOccupiedMessage(name, tmpObj.GetType().Name, this.SuggestName(name));
                    }
                }
                else {
                    foreach (T obj in this) {
                        Models.IPersistible tmpObj = obj as Models.IPersistible;
                        if (tmpObj == null)
                            continue;

                        if (tmpObj.DisplayName == name)
                            RDLExceptionHelper.NameOccupiedMessage(name, tmpObj.GetType().Name, this.SuggestName(name));
                    }
                }
            }
            return returnName;
        }
        private string SuggestName(string baseName) {
            Collection<string> list = new Collection<string>();
            foreach (T obj in this) {
                // Unlike NameCollection, this casts each item directly, so every item must
                // implement the interface that matches ClsCompliant.
                list.Add(OwnerReport.ClsCompliant? ((Models.IIdentifiable)obj).Name: ((Models.IPersistible)obj).DisplayName);
            }
            return BaseIdentifier.ResolveName(baseName, list);
        }

        /// <summary>
        /// Helper method for subclass's FindBy() method, allows for the quick iteration over its collection.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal Models.IPersistible FindBy(Object key)
        {
            Models.IPersistible item = null;
            foreach (T reportLink in this)
            {
                // Returns the first match in list order, or null when nothing matches or the list
                // is empty. Every item must be a ReportLink.
                item = (reportLink as ReportLink).FindBy(key);
                if (item != null)
                    break;
            }
            return item;
        }

        /// <summary>
        /// Deep copy thru the collection
        /// </summary>
        /// <returns></returns>
        internal Object DeepClone(RDLReadOnlyCollection<T> container)
        {
            // The target's items are replaced with clones whose parent is the container.
            // Non-ReportLink items are dropped, and no name registration takes place.
            container.Items.Clear();
            foreach(T reportLink in this)
            {
                if (reportLink is ReportLink)
                    container.Items.Add((T)(reportLink as ReportLink).Clone(container));
            }
            return container;
        }

        /// <summary>
        /// Implement using the deep copy constructor
        /// </summary>
        /// <returns></returns>
        public Object Clone()
        {
            return this.Clone(null);
        }
        internal virtual Object Clone(Models.IReportLink parentLink)
        {
            // The base version returns null; subclasses supply a real copy.
            return null;
        }

        internal void UpdateOwner(Report ownerReport)
        {
            // Sets the owner on the collection itself and then on each ReportLink item.
            _ownerReport = ownerReport;
            foreach (var reportLink in this)
            {
                if (reportLink is ReportLink)
                    (reportLink as ReportLink).UpdateOwner(ownerReport);
            }
        }
        protected void ProcessUnknownElement(Xml.XmlNode xmlNode)
        {
            // A node is kept only if its prefix is a key in the report's RDLAttributes; any other
            // node is logged and dropped.
            if (xmlNode.Prefix != string.Empty && OwnerReport.RDLAttributes.ContainsKey(xmlNode.Prefix))
                this._ProperietaryElements.Add(new RDLXmlNode(xmlNode));
            else
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xmlNode.Name, GetType().Name));
     
        }
        protected void ProcessUnknownAttrbute(Xml.XmlNode xmlNode)
        {
            // Kept attributes are written back as attributes on the collection's own element.
            if (xmlNode.Prefix != string.Empty && OwnerReport.RDLAttributes.ContainsKey(xmlNode.Prefix))
                this._ProperietaryAttributes.Add(new RDLXmlNode(xmlNode));
            else
                LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xmlNode.Name, GetType().Name));
     
        }
    
        
        public virtual void UpdateNamedReferences()
        {
            foreach (T item in this)
            {
                // Null entries are skipped; every other item updates its own references.
                if (item != null)
                    item.UpdateNamedReferences();
            }
        }
        #endregion
    }
}
