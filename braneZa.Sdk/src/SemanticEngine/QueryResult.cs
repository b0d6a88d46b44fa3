/*
 * Holds the newest version of one repository object seen by a query and raises PropertyChanged for
 * "LatestObject" whenever a newer version replaces it. Reads and replacements lock on the
 * instance, the same monitor that the synchronized event accessors use.
 */
namespace TorriRa.SemanticEngine
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System.Windows;
    using TorriRa.BusinessLayer.Repository;
    using TorriRa.Repository;

    public class QueryResult : IQueryResult, INotifyPropertyChanged
    {
        ISemanticElement _object;

        internal QueryResult(IRepositoryObject obj)
        {
            Append(obj);
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(propertyChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(propertyChanged, value);
            }
        }

        public ISemanticElement LatestObject
        {
            get
            {
                ISemanticElement obj;
                lock (this)
                {
                    obj = _object;
                }
                return obj;
            }
        }

        /// <summary>
        /// Replaces the element only when the incoming timestamp is strictly later, so equal or
        /// older versions are ignored and false is returned. The event is raised after the lock is
        /// released, so handlers run without holding it.
        /// </summary>
        internal bool Append(IRepositoryObject obj)
        {
            bool updated = false;

            lock (this)
            {
                if (_object == null || _object.RepositoryObject.Timestamp < obj.Timestamp)
                {
                    _object = new RepoSemanticElement(obj);
                    updated = true;
                }
            }

            if (updated && propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs("LatestObject"));

            return updated;
        }

        private PropertyChangedEventHandler propertyChanged;
    }
}
