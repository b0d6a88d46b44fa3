/*
 * Opens a list-style public surface on RDLReadOnlyCollection for items that are report links: the
 * indexer, Add, Insert, RemoveAt, Remove and Clear each forward to the collection's
 * IInternalCollection implementation, reached by casting this.
 */
using System.Collections.Generic;
using System.Xml;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;

namespace TorriRa.RDL
{
    public class ReportLinkCollection<T> : RDLReadOnlyCollection<T>
        where T : BusinessLayer.Report.IReportLink
    {
        internal ReportLinkCollection(Report r, BusinessLayer.Report.IReportLink p)
            : base(r, p) { }

        internal ReportLinkCollection(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode)
            : base(r, p, xNode) { }

        internal ReportLinkCollection(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode, string Name)
            : base(r, p, xNode, Name) { }

        /// <summary>
        /// Empty hook; derived collections can override it to read attributes of their XML node.
        /// </summary>
        protected virtual void ProcessAttributes(XmlNode xNode)
        {
        }

        /// <summary>
        /// Always false, since this class exposes the changing members.
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        #region IList<ReportItem> Members

        /// <summary>
        /// Casting this to the interface reaches its implementation; the indexer is virtual so
        /// derived collections can intercept reads and writes.
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                return ((IInternalCollection<T>)this)[index];
            }
            set
            {
                ((IInternalCollection<T>)this)[index] = value;
            }
        }

        public virtual void Add(T item)
        {
            ((IInternalCollection<T>)this).Add(item);
        }

        public virtual void Insert(int index, T item)
        {
            ((IInternalCollection<T>)this).Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            ((IInternalCollection<T>)this).RemoveAt(index);
        }

        #endregion

        #region ICollection<ReportItem> Members

        public bool Remove(T item)
        {
            return ((IInternalCollection<T>)this).Remove(item);
        }

        public virtual void Clear()
        {
            ((IInternalCollection<T>)this).Clear();
        }

        #endregion
    }
}
