/*
 * Backs one row of a table-join editor. A TableRelationUIWrapper exposes bindable properties for a
 * relation between the main table in the UI and one other table, and forwards nearly all of them
 * to a swappable implementation object. A new relation keeps its choices in memory until
 * CommitRelation adds it to the owning SqlBuilder and swaps in the existing-relation
 * implementation, which reuses the same option list and field-pair collection. An existing
 * relation is editable when the main table is its FromTable and read-only when it is its ToTable.
 * Field pairs live in a FieldPairCollection that keeps an empty pair at its end, and their changes
 * bubble up as property-changed events on the wrapper, while sibling wrappers in one parent
 * collection keep their other-table choices distinct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.UI.Controls.Internals
{
    /// <summary>
    /// Every read-through property reflects the current _impl, so values can change when a
    /// committed new relation swaps its implementation. Selection setters forward to _impl, which
    /// raises the change events on this wrapper.
    /// </summary>
    internal class TableRelationUIWrapper : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Shared by every instance and returned as is by the base JoinTypeOptions, so all editable
        /// rows offer the same list object.
        /// </summary>
        private static List<JoinType> s_supportedJoinTypes;

        /// <summary>
        /// The sibling wrappers this row is checked against. When it is null,
        /// OtherTableOptionsFilter rejects every table and the option list stays empty.
        /// </summary>
        private TableRelationUIWrappers _parentCollection;
        /// <summary>
        /// The current state object. It is replaced only through ChangeImpl, when a new relation is
        /// committed.
        /// </summary>
        private TableRelationUIWrapperImpl _impl;
        private string _selectedCell;
        private bool _isDisposed;

        public event PropertyChangedEventHandler PropertyChanged;

        static TableRelationUIWrapper()
        {
            // The capacity matches the five join types added below, and their order is the order
            // JoinTypeOptions offers them in.
            s_supportedJoinTypes = new List<JoinType>(5);
            s_supportedJoinTypes.Add(JoinType.InnerJoin);
            s_supportedJoinTypes.Add(JoinType.LeftOuter);
            s_supportedJoinTypes.Add(JoinType.RightOuter);
            s_supportedJoinTypes.Add(JoinType.FullOuter);
            s_supportedJoinTypes.Add(JoinType.CrossJoin);
        }

        /// <summary>
        /// Starts a row for a relation that is not yet in the SqlBuilder. The given table becomes
        /// MainTableInUI and nothing else is chosen.
        /// </summary>
        public TableRelationUIWrapper(TableRelationUIWrappers parentCollection, Table table)
        {
            _parentCollection = parentCollection;
            _impl = new TableRelationUIWrapperNewRelationImpl(this, table);
        }

        /// <summary>
        /// Wraps a relation already in the SqlBuilder. The side that matches mainTableInUI under
        /// SqlTableComparer picks the state: FromTable gives the editable one and ToTable the
        /// read-only view. If both sides match, the FromTable test runs first and wins; a table on
        /// neither side throws.
        /// </summary>
        public TableRelationUIWrapper(TableRelationUIWrappers parentCollection, TableRelation tableRelation, Table mainTableInUI)
        {
            _parentCollection = parentCollection;

            if (SqlTableComparer.AreTablesEqual(mainTableInUI, tableRelation.FromTable))
                _impl = new TableRelationUIWrapperExistingRelationFromTableImpl(this, tableRelation);
            else if (SqlTableComparer.AreTablesEqual(mainTableInUI, tableRelation.ToTable))
                _impl = new TableRelationUIWrapperExistingRelationToTableImpl(this, tableRelation);
            else
                throw new Exception("TableRelationUIWrapper(3) mainTableInUI is neither the FromTable nor the ToTable...?");
        }

        /// <summary>
        /// Reaches the SqlBuilder through the main table's Tables collection. Commit and delete use
        /// it to add or remove the relation.
        /// </summary>
        public SqlBuilder OwnerSqlBuilder { get { return (MainTableInUI.Tables.SqlBuilder); } }
        public Table MainTableInUI { get { return (_impl.MainTableInUI); } }
        /// <summary>
        /// IsRelationModifiable and IsDeleteRelationEnabled are false only for the read-only
        /// ToTable state; the other two states return true.
        /// </summary>
        public bool IsRelationModifiable { get { return (_impl.IsRelationModifiable); } }
        public bool IsRelationComplete { get { return (_impl.IsRelationComplete); } }
        public bool IsRelationEmpty { get { return (_impl.IsRelationEmpty); } }
        public bool IsDeleteRelationEnabled { get { return (_impl.IsDeleteRelationEnabled); } }
        /// <summary>
        /// Plain storage for the UI. The event fires on every set, even when the value is
        /// unchanged.
        /// </summary>
        public string SelectedCell { get { return (_selectedCell); } set { _selectedCell = value; FirePropertyChangedEvent("SelectedCell"); } }
        public IEnumerable OtherTableOptions { get { return (_impl.OtherTableOptions); } }
        /// <summary>
        /// These setters raise nothing themselves. Each state decides whether to raise events, and
        /// the read-only state ignores the value.
        /// </summary>
        public Table SelectedOtherTable { get { return (_impl.SelectedOtherTable); } set { _impl.SelectedOtherTable = value; } }
        public bool HasSelectedOtherTable { get { return (_impl.HasSelectedOtherTable); } }
        public bool IsOtherTableSelectionEnabled { get { return (_impl.IsOtherTableSelectionEnabled); } }
        public IEnumerable JoinTypeOptions { get { return (_impl.JoinTypeOptions); } }
        public object SelectedJoinType { get { return (_impl.SelectedJoinType); } set { _impl.SelectedJoinType = value; } }
        public bool HasSelectedJoinType { get { return (_impl.HasSelectedJoinType); } }
        public bool IsJoinTypeSelectionEnabled { get { return (_impl.IsJoinTypeSelectionEnabled); } }
        public IEnumerable FirstField1Options { get { return (_impl.FirstField1Options); } }
        public TableField SelectedFirstField1 { get { return (_impl.SelectedFirstField1); } set { _impl.SelectedFirstField1 = value; } }
        public bool HasSelectedFirstField1 { get { return (_impl.HasSelectedFirstField1); } }
        public bool IsFirstField1SelectionEnabled { get { return (_impl.IsFirstField1SelectionEnabled); } }
        public IEnumerable FirstField2Options { get { return (_impl.FirstField2Options); } }
        public TableField SelectedFirstField2 { get { return (_impl.SelectedFirstField2); } set { _impl.SelectedFirstField2 = value; } }
        public bool HasSelectedFirstField2 { get { return (_impl.HasSelectedFirstField2); } }
        public bool IsFirstField2SelectionEnabled { get { return (_impl.IsFirstField2SelectionEnabled); } }
        /// <summary>
        /// Null for the read-only ToTable state, so callers must check it before enumerating.
        /// </summary>
        public FieldPairCollection FieldPairs { get { return (_impl.FieldPairs); } }

        /// <summary>
        /// For the read-only ToTable state this throws, which is why that state reports
        /// IsDeleteRelationEnabled as false.
        /// </summary>
        public void DeleteRelation()
        {
            _impl.DeleteRelation();
        }

        /// <summary>
        /// Receives another wrapper's old and new other table. States that have already built their
        /// option list move those tables in or out of it; the others do nothing.
        /// </summary>
        public void HandleOtherWrapperSelectedOtherTableChanged(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable)
        {
            _impl.HandleOtherWrapperSelectedOtherTableChanged(changedWrapper, oldOtherTable, newOtherTable); 
        }

        /// <summary>
        /// May throw when the relation is incomplete. For a new relation it replaces _impl on
        /// success.
        /// </summary>
        public void CommitRelation()
        {
            _impl.CommitRelation();
        }

        /// <summary>
        /// Releases the current state, which unhooks its field-pair event handlers. Calls after the
        /// first do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected IEnumerable SupportedJoinTypes { get { return (s_supportedJoinTypes); } }

        /// <summary>
        /// The states and FieldPair call this, so each of their events carries the wrapper as
        /// sender.
        /// </summary>
        protected void FirePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Besides the name, passes the old and new value to the PropertyChangedEventArgs&lt;T&gt;
        /// constructor. The states use it for SelectedOtherTable, so listeners get the table given
        /// up as well as the one taken.
        /// </summary>
        protected void FirePropertyChangedEvent<T>(string propertyName, T oldValue, T newValue)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs<T>(propertyName, oldValue, newValue));
        }

        /// <summary>
        /// Each state that asks builds its list here once. An ObservableCollection is used so the
        /// later Remove and Add calls in RefreshOtherTableOptions raise collection-change
        /// notifications.
        /// </summary>
        protected IEnumerable CreateOtherTableOptions()
        {
            ObservableCollection<Table> otherTableOptions;

            otherTableOptions = new ObservableCollection<Table>();
            GenerateOtherTableOptions(otherTableOptions);
            return otherTableOptions;
        }
        
        /// <summary>
        /// Keeps this row's options in step with a sibling's choice: the table the sibling now
        /// holds is taken out, and the one it gave up is appended. Example: options [B, C] and a
        /// sibling moving from D to B give [C, D]. The cast requires a list made by
        /// CreateOtherTableOptions. Removing a table that is not in the list changes nothing.
        /// </summary>
        protected void RefreshOtherTableOptions(IEnumerable otherTableOptions, TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable)
        {
            ObservableCollection<Table> collection;

            collection = (ObservableCollection<Table>)otherTableOptions;

            if (newOtherTable != null)
                collection.Remove(newOtherTable);

            if (oldOtherTable != null)
                collection.Add(oldOtherTable);
        }

        /// <summary>
        /// Empties the list in place through IList, so anything bound to it sees it become empty.
        /// </summary>
        protected void DisposeOtherTableOptions(IEnumerable otherTableOptions)
        {
            ((IList)otherTableOptions).Clear();
        }

        /// <summary>
        /// Its only caller in this class is the new-relation commit. The old state must already be
        /// disposed so that it stops handling the shared field-pair events.
        /// </summary>
        private void ChangeImpl(TableRelationUIWrapperImpl newImpl)
        {
            _impl = newImpl;
        }

        /// <summary>
        /// Rebuilds the list from the tables in the main table's Tables collection that pass the
        /// filter, in that collection's order.
        /// </summary>
        private void GenerateOtherTableOptions(IList destinationList)
        {
            destinationList.Clear();

            foreach (Table table in MainTableInUI.Tables.Values)
                if (OtherTableOptionsFilter(table))
                    destinationList.Add(table);
        }

        /// <summary>
        /// A table is offered unless it is null, is the main table itself by reference, or is
        /// already chosen as the other table by a sibling in the parent collection. The loop skips
        /// this wrapper, so its own choice stays in its own list. With no parent collection,
        /// nothing is offered.
        /// </summary>
        private bool OtherTableOptionsFilter(object arg)
        {
            if (arg == null)
                return (false);

            if (_parentCollection == null)
                return (false);

            //If the arg equals the main table in the UI, return false
            if (object.ReferenceEquals(arg, MainTableInUI))
                return (false);

            Table table;
            table = (Table)arg;

            foreach (TableRelationUIWrapper other in _parentCollection)
                if (!object.ReferenceEquals(this, other))
                    if (other.HasSelectedOtherTable)
                        if (SqlTableComparer.AreTablesEqual(other.SelectedOtherTable, table))
                            return (false);

            return (true);
        }

        /// <summary>
        /// The _isDisposed flag makes the cleanup run once. The false path would only set the flag.
        /// </summary>
        private void Dispose(bool disposeManagedResources)
        {
            if (!_isDisposed)
            {
                if (disposeManagedResources)
                    DisposeManagedResources();

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Disposes only the current state. A previous state was already disposed before ChangeImpl
        /// replaced it.
        /// </summary>
        private void DisposeManagedResources()
        {
            if (_impl != null)
                _impl.Dispose();
        }

        /// <summary>
        /// One row of the join-condition grid: a field of the main table paired with a field of the
        /// other table. It listens to its owner and clears both fields whenever the owner's other
        /// table changes.
        /// </summary>
        public class FieldPair : INotifyPropertyChanged
        {
            private TableRelationUIWrapper _ownerWrapper;
            private TableField _field1;
            private TableField _field2;
            private string _selectedCell;

            public event PropertyChangedEventHandler PropertyChanged;

            public FieldPair(TableRelationUIWrapper ownerWrapper)
            {
                _ownerWrapper = ownerWrapper;
                // This subscription is the only way the pair learns that a new other table was
                // chosen.
                _ownerWrapper.PropertyChanged += ownerWrapper_PropertyChanged; 
            }

            /// <summary>
            /// Used to load pairs from an existing relation's links. The fields are set directly,
            /// so construction raises no change events.
            /// </summary>
            public FieldPair(TableRelationUIWrapper ownerWrapper, TableField field1, TableField field2)
                : this(ownerWrapper)
            {
                _field1 = field1;
                _field2 = field2;
            }

            public TableRelationUIWrapper OwnerUIWrapper { get { return (_ownerWrapper); } }
            /// <summary>
            /// A pair with exactly one field is neither empty nor complete. The collection treats
            /// such a pair as partly filled.
            /// </summary>
            public bool IsFieldPairEmpty { get { return (!HasSelectedField1 && !HasSelectedField2); } }
            public bool IsFieldPairComplete { get { return (HasSelectedField1 && HasSelectedField2); } }
            public string SelectedCell { get { return (_selectedCell); } set { _selectedCell = value; FirePropertyChangedEvent("SelectedCell"); } }

            public TableField SelectedField1
            {
                get { return (_field1); }
                set
                {
                    // Uses reference comparison, unlike the SqlTableComparer checks in the states.
                    // The old flags are read before the assignment so that only real transitions
                    // raise events below.
                    if (!object.ReferenceEquals(value, _field1))
                    {
                        bool oldHasSelectedField1;
                        bool oldIsFieldPairComplete;
                        bool oldIsRelationComplete;

                        oldHasSelectedField1 = this.HasSelectedField1;
                        oldIsFieldPairComplete = this.IsFieldPairComplete;
                        oldIsRelationComplete = _ownerWrapper.IsRelationComplete;

                        _field1 = value;
                        FirePropertyChangedEvent("SelectedField1");

                        // Completeness can only change when the has-flag flips, which is why its
                        // check is nested. Example: with Field2 set, setting Field1 from null
                        // raises HasSelectedField1, Field1Options and IsFieldPairComplete. If this
                        // is the trailing pair, the collection's trailing handler runs before the
                        // relay handler and appends a new empty pair during that event. The
                        // owner's IsRelationComplete, read next, already sees that pair.
                        if (this.HasSelectedField1 != oldHasSelectedField1)
                        {
                            FirePropertyChangedEvent("HasSelectedField1");
                            FirePropertyChangedEvent("Field1Options");

                            if (this.IsFieldPairComplete != oldIsFieldPairComplete)
                            {
                                FirePropertyChangedEvent("IsFieldPairComplete");

                                if (_ownerWrapper.IsRelationComplete != oldIsRelationComplete)
                                    _ownerWrapper.FirePropertyChangedEvent("IsRelationComplete");
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Left-hand options are the main table's fields, but only once an other table is
            /// chosen; until then the result is null.
            /// </summary>
            public IEnumerable Field1Options { get { return (!_ownerWrapper.HasSelectedOtherTable ? null : _ownerWrapper.MainTableInUI.Fields.Values); } }
            public bool HasSelectedField1 { get { return (null != _field1); } }

            /// <summary>
            /// Mirrors SelectedField1 for the other-table side, with the same nested order of
            /// events.
            /// </summary>
            public TableField SelectedField2
            {
                get { return (_field2); }
                set
                {
                    if (!object.ReferenceEquals(value, _field2))
                    {
                        bool oldHasSelectedField2;
                        bool oldIsFieldPairComplete;
                        bool oldIsRelationComplete;

                        oldHasSelectedField2 = this.HasSelectedField2;
                        oldIsFieldPairComplete = this.IsFieldPairComplete;
                        oldIsRelationComplete = _ownerWrapper.IsRelationComplete;

                        _field2 = value;
                        FirePropertyChangedEvent("SelectedField2");

                        if (this.HasSelectedField2 != oldHasSelectedField2)
                        {
                            FirePropertyChangedEvent("HasSelectedField2");
                            FirePropertyChangedEvent("Field2Options");

                            if (this.IsFieldPairComplete != oldIsFieldPairComplete)
                            {
                                FirePropertyChangedEvent("IsFieldPairComplete");

                                if (_ownerWrapper.IsRelationComplete != oldIsRelationComplete)
                                    _ownerWrapper.FirePropertyChangedEvent("IsRelationComplete");
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Right-hand options come from the chosen other table and are null while none is
            /// chosen.
            /// </summary>
            public IEnumerable Field2Options { get { return (!_ownerWrapper.HasSelectedOtherTable ? null : _ownerWrapper.SelectedOtherTable.Fields.Values); } }
            public bool HasSelectedField2 { get { return (null != _field2); } }

            private void FirePropertyChangedEvent(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// When the owner's other table changes, both fields are nulled through their setters
            /// so the usual has-flag and completeness events fire. The option lists are then
            /// announced again, because they now come from a different table. All other owner
            /// properties are ignored.
            /// </summary>
            private void ownerWrapper_PropertyChanged(object Sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "SelectedOtherTable":
                        this.SelectedField1 = null;
                        FirePropertyChangedEvent("Field1Options");

                        this.SelectedField2 = null;
                        FirePropertyChangedEvent("Field2Options");

                        break;
                }
            }
        }

        /// <summary>
        /// Keeps an empty pair at the end for the next entry. Once that pair becomes complete, a
        /// new empty one is appended; removing it or clearing the list adds a fresh one.
        /// FieldPairPropertyChanged relays property changes of every pair added through InsertItem.
        /// </summary>
        public class FieldPairCollection : ObservableCollection<FieldPair>
        {
            TableRelationUIWrapper _ownerWrapper;
            /// <summary>
            /// Only this pair carries lastFieldPair_PropertyChanged. The handler moves to each new
            /// trailing pair.
            /// </summary>
            FieldPair _lastFieldPair; //since we DENY null reference exceptions, our policy is to represent an empty list with a collection that contains 1 empty FieldPair

            public event PropertyChangedEventHandler FieldPairPropertyChanged;

            /// <summary>
            /// A new relation starts with only the trailing empty pair.
            /// </summary>
            public FieldPairCollection(TableRelationUIWrapper ownerWrapper)
            {
                _ownerWrapper = ownerWrapper;

                AddEmptyFieldPairAtEnd();
            }

            /// <summary>
            /// Copies each link's FromField and ToField into a pair, in link order, then adds the
            /// trailing pair. These adds happen before any state subscribes to CollectionChanged,
            /// so loading does not mark the relation dirty.
            /// </summary>
            public FieldPairCollection(TableRelationUIWrapper ownerWrapper, TableRelation existingRelation)
            {
                _ownerWrapper = ownerWrapper;

                foreach (LinkPair linkPair in existingRelation.Links)
                    this.Add(new FieldPair(ownerWrapper, linkPair.FromField, linkPair.ToField));

                AddEmptyFieldPairAtEnd();
            }

            /// <summary>
            /// Complete means the trailing pair is untouched, at least one pair is complete and no
            /// pair is partly filled. [A=B, empty] gives true. [empty]
            /// gives false because Count is 1. [A=B, X=?] gives false because the trailing pair is
            /// partly filled.
            /// </summary>
            public bool IsFieldPairCollectionComplete { get { return (_lastFieldPair != null && _lastFieldPair.IsFieldPairEmpty == false ? false : (this.Count < 2 ? false : HasCompleteAndNoPartialFieldPairs())); } }
            /// <summary>
            /// A single untouched pair means nothing was entered. Example: [empty] gives true, and
            /// [A=B, empty] gives false.
            /// </summary>
            public bool IsFieldPairCollectionEmpty { get { return (this.Count == 1 && _lastFieldPair.IsFieldPairEmpty); } }

            /// <summary>
            /// Every inserted pair gets the relay handler, including the trailing pair that
            /// AddEmptyFieldPairAtEnd adds.
            /// </summary>
            protected override void InsertItem(int index, FieldPair item)
            {
                item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
                base.InsertItem(index, item);
            }

            /// <summary>
            /// The pair is read before removal so it can be compared with the trailing pair
            /// afterwards. Removing the trailing pair drops its trailing-only handler and appends a
            /// new empty pair. Removing an inner pair leaves the trailing pair in place.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                FieldPair removedFieldPair;

                removedFieldPair = this[index];
                base.RemoveItem(index);

                if (object.ReferenceEquals(removedFieldPair, _lastFieldPair))
                {
                    _lastFieldPair.PropertyChanged -= lastFieldPair_PropertyChanged;
                    AddEmptyFieldPairAtEnd();
                }
            }

            /// <summary>
            /// The old trailing handler is removed before base.ClearItems raises a Reset, and a
            /// fresh empty pair is appended right after, which raises an Add. Anything reading the
            /// list during the Reset sees it empty.
            /// </summary>
            protected override void ClearItems()
            {
                if (_lastFieldPair != null)
                    _lastFieldPair.PropertyChanged -= lastFieldPair_PropertyChanged;

                base.ClearItems();

                AddEmptyFieldPairAtEnd();
            }

            /// <summary>
            /// Scans every pair. A complete one sets the flag, a partly filled one ends the scan
            /// with false, and empty ones are ignored. Example: [A=B, empty, C=D] gives true, while
            /// [A=?, C=D] returns false at the first pair.
            /// </summary>
            private bool HasCompleteAndNoPartialFieldPairs()
            {
                bool hasCompleteFieldPair = false;

                foreach (FieldPair fieldPair in this)
                {
                    if (fieldPair.IsFieldPairComplete)
                        hasCompleteFieldPair = true;
                    else if (!fieldPair.IsFieldPairEmpty)
                        return (false);
                }

                return (hasCompleteFieldPair);
            }

            /// <summary>
            /// The trailing-only handler is attached before Add, so it runs ahead of the relay
            /// handler that InsertItem attaches.
            /// </summary>
            private void AddEmptyFieldPairAtEnd()
            {
                _lastFieldPair = new FieldPair(_ownerWrapper);
                _lastFieldPair.PropertyChanged += new PropertyChangedEventHandler(lastFieldPair_PropertyChanged);
                this.Add(_lastFieldPair);
            }

            /// <summary>
            /// Reacts only to the trailing pair turning complete, and moves the trailing role to a
            /// new empty pair. Other property names are ignored.
            /// </summary>
            private void lastFieldPair_PropertyChanged(object Sender, PropertyChangedEventArgs e)
            {
                if (_lastFieldPair.IsFieldPairComplete && e.PropertyName.Equals("IsFieldPairComplete"))
                {
                    _lastFieldPair.PropertyChanged -= lastFieldPair_PropertyChanged;
                    AddEmptyFieldPairAtEnd();
                }
            }

            /// <summary>
            /// Forwards with the pair as sender. The states cast the sender to FieldPair to tell
            /// whether it is the first pair.
            /// </summary>
            private void item_PropertyChanged(object Sender, PropertyChangedEventArgs e)
            {
                if (FieldPairPropertyChanged != null)
                    FieldPairPropertyChanged(Sender, e);
            }
        }

        /// <summary>
        /// Base of the three row states. IsRelationComplete and IsRelationEmpty have shared
        /// formulas here, and JoinTypeOptions defaults to the shared list; each state supplies
        /// everything else. Disposal calls DisposeManagedResourcesOverride once.
        /// </summary>
        private abstract class TableRelationUIWrapperImpl : IDisposable
        {
            private TableRelationUIWrapper _ownerWrapper;
            private bool _isDisposed;

            public TableRelationUIWrapperImpl(TableRelationUIWrapper ownerWrapper)
            {
                _ownerWrapper = ownerWrapper;
            }

            public TableRelationUIWrapper OwnerWrapper { get { return (_ownerWrapper); } }
            public abstract Table MainTableInUI { get; }
            public abstract bool IsRelationModifiable { get; }
            /// <summary>
            /// Short-circuiting stops the JoinType cast from running while no join type is chosen.
            /// Example: with an other table and CrossJoin chosen this is true with no pairs, but
            /// with InnerJoin the pair list must also be complete.
            /// </summary>
            public virtual bool IsRelationComplete { get { return (HasSelectedOtherTable && HasSelectedJoinType && (!TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType) || this.FieldPairs.IsFieldPairCollectionComplete)); } }
            /// <summary>
            /// Empty means nothing at all was chosen. This lets a new relation commit as a no-op.
            /// </summary>
            public virtual bool IsRelationEmpty { get { return (!HasSelectedOtherTable && !HasSelectedJoinType && this.FieldPairs.IsFieldPairCollectionEmpty); } }
            public abstract bool IsDeleteRelationEnabled { get; }
            public abstract IEnumerable OtherTableOptions { get; }
            public abstract Table SelectedOtherTable { get; set; }
            public abstract bool HasSelectedOtherTable { get; }
            public abstract bool IsOtherTableSelectionEnabled { get; }
            public virtual IEnumerable JoinTypeOptions { get { return (OwnerWrapper.SupportedJoinTypes); } }
            public abstract object SelectedJoinType { get; set;  }
            public abstract bool HasSelectedJoinType { get; }
            public abstract bool IsJoinTypeSelectionEnabled { get; }
            public abstract IEnumerable FirstField1Options { get; }
            public abstract TableField SelectedFirstField1 { get; set; }
            public abstract bool HasSelectedFirstField1 { get; }
            public abstract bool IsFirstField1SelectionEnabled { get; }
            public abstract IEnumerable FirstField2Options { get; }
            public abstract TableField SelectedFirstField2 { get; set; }
            public abstract bool HasSelectedFirstField2 { get; }
            public abstract bool IsFirstField2SelectionEnabled { get; }
            public abstract FieldPairCollection FieldPairs { get; }
            public abstract void HandleOtherWrapperSelectedOtherTableChanged(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable); //handler of the "OtherTable" property changes in the other wrappers
            public abstract void DeleteRelation();
            public abstract void CommitRelation();

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void DisposeManagedResourcesOverride() { }

            private void Dispose(bool disposeManagedResources)
            {
                if (!_isDisposed)
                {
                    if (disposeManagedResources)
                        DisposeManagedResourcesOverride();
                    
                    _isDisposed = true;
                }
            }
        }

        /// <summary>
        /// Editable view of a stored relation whose FromTable is the main table. Edits write
        /// straight into the relation's ToTable and JoinType, while field pairs stay in the
        /// collection until CommitRelation rebuilds the links from them. _isFieldPairsDirty records
        /// that a rebuild is needed.
        /// </summary>
        private class TableRelationUIWrapperExistingRelationFromTableImpl : TableRelationUIWrapperImpl
        {
            TableRelation _relation;
            IEnumerable _otherTableOptions;
            FieldPairCollection _fieldPairs;
            /// <summary>
            /// Set by any pair or collection change and by other-table and join-type edits. It is
            /// cleared after a commit or a delete.
            /// </summary>
            bool _isFieldPairsDirty;

            public TableRelationUIWrapperExistingRelationFromTableImpl(TableRelationUIWrapper ownerWrapper, TableRelation relation)
                : this(ownerWrapper, relation, null, null) { }

            /// <summary>
            /// Receives the option list and pair collection of a just-committed new relation, or
            /// builds a pair collection from the relation's links when none is given. The dirty
            /// flag starts false because the passed pairs match the links just written.
            /// </summary>
            public TableRelationUIWrapperExistingRelationFromTableImpl(TableRelationUIWrapper ownerWrapper, TableRelation relation, IEnumerable otherTableOptions, FieldPairCollection fieldPairs)
                : base(ownerWrapper)
            {
                _relation = relation;

                _fieldPairs = fieldPairs == null ? new FieldPairCollection(ownerWrapper, _relation) : fieldPairs;
                _fieldPairs.CollectionChanged += fieldPairs_CollectionChanged;
                _fieldPairs.FieldPairPropertyChanged += fieldPairs_FieldPairPropertyChanged;
                _isFieldPairsDirty = false;

                _otherTableOptions = otherTableOptions;
            }

            public override Table MainTableInUI { get { return (_relation.FromTable); } }
            public override bool IsRelationModifiable { get { return (true); } }
            public override bool IsDeleteRelationEnabled { get { return (true); } }
            /// <summary>
            /// Built on first read using the sibling-aware filter. Until then
            /// HandleOtherWrapperSelectedOtherTableChanged has nothing to refresh.
            /// </summary>
            public override IEnumerable OtherTableOptions { get { if (_otherTableOptions == null) _otherTableOptions = OwnerWrapper.CreateOtherTableOptions(); return (_otherTableOptions); } }

            public override Table SelectedOtherTable
            {
                get { return (_relation.ToTable); }
                set
                {
                    // Pairs are cleared first because their fields belong to the previous table,
                    // and Clear's Reset re-raises the first-field properties. The relation's
                    // ToTable is then overwritten immediately, before any commit.
                    if (!SqlTableComparer.AreTablesEqual(value, this.SelectedOtherTable))
                    {
                        //set to dirty state
                        _fieldPairs.Clear();
                        _isFieldPairsDirty = true;

                        bool oldHasSelectedOtherTable;
                        bool oldIsRelationComplete;
                        Table oldSelectedOtherTable;

                        oldHasSelectedOtherTable = this.HasSelectedOtherTable;
                        oldIsRelationComplete = this.IsRelationComplete;
                        oldSelectedOtherTable = _relation.ToTable;
                        _relation.ToTable = value;

                        // The FieldPair objects listening to the owner null their fields on this
                        // event.
                        OwnerWrapper.FirePropertyChangedEvent("SelectedOtherTable", oldSelectedOtherTable, value);

                        if (this.HasSelectedOtherTable != oldHasSelectedOtherTable)
                        {
                            OwnerWrapper.FirePropertyChangedEvent("HasSelectedOtherTable");

                            if (this.IsRelationComplete != oldIsRelationComplete)
                                OwnerWrapper.FirePropertyChangedEvent("IsRelationComplete");
                        }
                    }
                }
            }

            public override bool HasSelectedOtherTable { get { return (null != this.SelectedOtherTable); } }
            public override bool IsOtherTableSelectionEnabled { get { return (true); } }

            public override object SelectedJoinType 
            {
                get { return (_relation.JoinType); }
                set
                {
                    // A null value is ignored, and the relation keeps its current join type, so
                    // HasSelectedJoinType stays true here.
                    if (value != null)
                    {
                        JoinType joinType;
                        joinType = (JoinType)value;

                        if (joinType != _relation.JoinType)
                        {
                            bool field1Was, field1Is;
                            field1Was = this.IsFirstField1SelectionEnabled;
                            
                            _isFieldPairsDirty = true;

                            _relation.JoinType = joinType;
                            OwnerWrapper.FirePropertyChangedEvent("SelectedJoinType");

                            field1Is = this.IsFirstField1SelectionEnabled;
                            // Only a switch into or out of CrossJoin flips whether fields can be
                            // chosen. Switching into CrossJoin clears the pairs, while switching
                            // out of it only re-enables the field cells. Example: InnerJoin to
                            // CrossJoin clears the pairs, and CrossJoin to LeftOuter does not.
                            if (field1Was != field1Is)
                            {
                                if (field1Is == false)
                                    _fieldPairs.Clear();

                                OwnerWrapper.FirePropertyChangedEvent("IsFirstField1SelectionEnabled");   
                                OwnerWrapper.FirePropertyChangedEvent("IsFirstField2SelectionEnabled"); 
                            }
                        }
                    }
                }
            }

            public override bool HasSelectedJoinType { get { return (true); } }
            public override bool IsJoinTypeSelectionEnabled { get { return (true); } }
            /// <summary>
            /// The count check covers a pair list with no element at index 0, in which case there
            /// are no options.
            /// </summary>
            public override IEnumerable FirstField1Options { get { return (_fieldPairs.Count <= 0 ? null : _fieldPairs[0].Field1Options); } }

            /// <summary>
            /// The first-field selectors are pair 0 of the grid. A write here goes to pair 0, or
            /// adds a new pair when the list is empty. If pair 0 is the trailing pair and the write
            /// completes it, a new empty pair is appended.
            /// </summary>
            public override TableField SelectedFirstField1 
            { 
                get { return (!this.HasSelectedFirstField1 ? null : _fieldPairs[0].SelectedField1); } 
                set 
                {
                    if (!SqlTableComparer.AreTableFieldsEqual(value, this.SelectedFirstField1))
                    {
                        if (_fieldPairs.Count <= 0)
                        {
                            FieldPair fieldPair;

                            fieldPair = new FieldPair(OwnerWrapper);
                            // The field is set before Add, so no collection handler sees this
                            // pair's own change events; the Add itself is announced.
                            fieldPair.SelectedField1 = value;

                            _fieldPairs.Add(fieldPair);
                        }
                        else
                            _fieldPairs[0].SelectedField1 = value;
                    }
                }
            }

            public override bool HasSelectedFirstField1 { get { return (_fieldPairs.Count <= 0 ? false : _fieldPairs[0].HasSelectedField1); } }
            /// <summary>
            /// With no join type chosen, selection is enabled. Otherwise it follows
            /// IsFieldSelectionNeededForJoinType, so only CrossJoin disables it.
            /// </summary>
            public override bool IsFirstField1SelectionEnabled { get { return (!this.HasSelectedJoinType || TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType)); } }
            public override IEnumerable FirstField2Options { get { return (_fieldPairs.Count <= 0 ? null : _fieldPairs[0].Field2Options); } }

            public override TableField SelectedFirstField2
            {
                get { return (!this.HasSelectedFirstField2 ? null : _fieldPairs[0].SelectedField2); }
                set
                {
                    if (!SqlTableComparer.AreTableFieldsEqual(value, this.SelectedFirstField2))
                    {
                        if (_fieldPairs.Count <= 0)
                        {
                            FieldPair fieldPair;

                            fieldPair = new FieldPair(OwnerWrapper);
                            fieldPair.SelectedField2 = value;

                            _fieldPairs.Add(fieldPair);
                        }
                        else
                            _fieldPairs[0].SelectedField2 = value;
                    }
                }
            }

            public override bool HasSelectedFirstField2 { get { return (_fieldPairs.Count <= 0 ? false : _fieldPairs[0].HasSelectedField2); } }
            public override bool IsFirstField2SelectionEnabled { get { return (!this.HasSelectedJoinType || TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType)); } }

            public override FieldPairCollection FieldPairs { get { return (_fieldPairs); } }

            /// <summary>
            /// Only an option list that has already been built is refreshed. A list built later
            /// runs the sibling filter anyway.
            /// </summary>
            public override void HandleOtherWrapperSelectedOtherTableChanged(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable)
            {
                if (_otherTableOptions != null)
                    OwnerWrapper.RefreshOtherTableOptions(_otherTableOptions, changedWrapper, oldOtherTable, newOtherTable);
            }

            /// <summary>
            /// Removes the relation from the SqlBuilder at once. Clearing the dirty flag stops a
            /// later CommitRelation from writing links into the removed relation, and Dispose
            /// unhooks the pair events.
            /// </summary>
            public override void DeleteRelation()
            {
                this.OwnerWrapper.OwnerSqlBuilder.Relations.Remove(_relation);
                _isFieldPairsDirty = false; //do this to prevent commit behavior
                Dispose();
            }

            /// <summary>
            /// Does nothing unless something changed. The checks run before Links.Clear, so an
            /// incomplete relation throws and the stored links stay as they were. The links are
            /// then rebuilt wholesale from the complete pairs, and none are added for CrossJoin.
            /// Example: pairs [A=B, C=D, empty] yield two links.
            /// </summary>
            public override void CommitRelation()
            {
                if (_isFieldPairsDirty)
                {
                    //perform commit checks
                    TableRelationUIWrappersUtils.TableRelationUIWrapperImplCommitCheck(this);

                    //clear all the links in the relation. Why? See the clear behavior were the _isFieldPairsDirty flag gets set.
                    _relation.Links.Clear();

                    //add back all the links in the FieldPairs collection
                    if (TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType)) //update as much as possible... only update the Links if it is possible for there to be any selected
                        foreach (FieldPair fieldPair in this.FieldPairs)
                            if (fieldPair.IsFieldPairComplete)
                                _relation.Links.Add(fieldPair.SelectedField1, fieldPair.SelectedField2);

                    _isFieldPairsDirty = false;
                }
            }

            /// <summary>
            /// After unhooking, later pair changes no longer mark this relation dirty or raise
            /// events on the owner.
            /// </summary>
            protected override void DisposeManagedResourcesOverride()
            {
                base.DisposeManagedResourcesOverride();

                if (_fieldPairs != null)
                {
                    _fieldPairs.CollectionChanged -= fieldPairs_CollectionChanged;
                    _fieldPairs.FieldPairPropertyChanged -= fieldPairs_FieldPairPropertyChanged;
                }
            }

            /// <summary>
            /// Any add, remove or reset marks the links for rebuild before the event is forwarded.
            /// </summary>
            private void fieldPairs_CollectionChanged(object Sender, NotifyCollectionChangedEventArgs e)
            {
                _isFieldPairsDirty = true;
                TableRelationUIWrappersUtils.TableRelationUIWrapperImplHandleFieldPairCollectionChanged(this, (FieldPairCollection)Sender, e);
            }

            private void fieldPairs_FieldPairPropertyChanged(object Sender, PropertyChangedEventArgs e)
            {
                _isFieldPairsDirty = true;
                TableRelationUIWrappersUtils.TableRelationUIWrapperImplHandleFieldPairPropertyChanged(this, (FieldPair)Sender, e);
            }
        }

        /// <summary>
        /// Read-only view of a relation seen from its ToTable: the main table is the ToTable and
        /// the other table is the FromTable. Setters ignore their value, selection is disabled, and
        /// the option lists are one-item lists holding the current values so bound controls can
        /// still display them.
        /// </summary>
        private class TableRelationUIWrapperExistingRelationToTableImpl : TableRelationUIWrapperImpl
        {
            TableRelation _relation;
            IEnumerable _otherTableOptions; //always a singleton-list ([S]). Will be lazy-loaded
            IEnumerable _joinTypeOptions; //always a singleton-list ([S]). Will be lazy-loaded

            public TableRelationUIWrapperExistingRelationToTableImpl(TableRelationUIWrapper ownerWrapper, TableRelation relation)
                : base(ownerWrapper)
            {
                _relation = relation;
            }

            /// <summary>
            /// FieldPairs is null here, so the base formula would dereference it for every join
            /// type except CrossJoin. The relation is reported complete instead.
            /// </summary>
            public override bool IsRelationComplete { get { return (true); } }
            public override bool IsRelationEmpty { get { return (false); } }
            public override Table MainTableInUI { get { return (_relation.ToTable); } }
            public override bool IsRelationModifiable { get { return (false); } }
            public override bool IsDeleteRelationEnabled { get { return (false); } }
            /// <summary>
            /// Built on first read. HasSelectedOtherTable is constant true in this state, so the
            /// list is created the first time it is read.
            /// </summary>
            public override IEnumerable OtherTableOptions { get { if (_otherTableOptions == null && HasSelectedOtherTable) { List<Table> tableList = new List<Table>(1); tableList.Add(this.SelectedOtherTable); _otherTableOptions = tableList; } return (_otherTableOptions); } }
            public override Table SelectedOtherTable { get { return (_relation.FromTable); } set { /*nop*/ } }
            public override bool HasSelectedOtherTable { get { return (true); } }
            public override bool IsOtherTableSelectionEnabled { get { return (false); } }
            public override IEnumerable JoinTypeOptions { get { if (_joinTypeOptions == null && HasSelectedJoinType) { List<JoinType> joinTypeList = new List<JoinType>(1); joinTypeList.Add((JoinType)this.SelectedJoinType); _joinTypeOptions = joinTypeList; } return (_joinTypeOptions); } }
            public override object SelectedJoinType { get { return (_relation.JoinType); } set { /*nop*/ } }
            public override bool HasSelectedJoinType { get { return (true); } }
            public override bool IsJoinTypeSelectionEnabled { get { return (false); } }
            public override IEnumerable FirstField1Options { get { return (null); } }
            public override TableField SelectedFirstField1 { get { return (null); } set { /*nop*/ } }
            public override bool HasSelectedFirstField1 { get { return (false); } }
            public override bool IsFirstField1SelectionEnabled { get { return (false); } }
            public override IEnumerable FirstField2Options { get { return (null); } }
            public override TableField SelectedFirstField2 { get { return (null); } set { /*nop*/ } }
            public override bool HasSelectedFirstField2 { get { return (false); } }
            public override bool IsFirstField2SelectionEnabled { get { return (false); } }
            public override FieldPairCollection FieldPairs { get { return (null); } }
            /// <summary>
            /// This state reports IsDeleteRelationEnabled as false, and a call anyway throws.
            /// </summary>
            public override void DeleteRelation() { throw (new Exception("DeleteRelation() should not be called.")); }
            public override void CommitRelation() { /*nop*/ }
            public override void HandleOtherWrapperSelectedOtherTableChanged(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable) { /*nop*/  }
        }
        
        /// <summary>
        /// State of a relation not yet in the SqlBuilder. Choices live in its own fields until
        /// CommitRelation writes a new relation and switches the owner to the editable
        /// existing-relation state.
        /// </summary>
        private class TableRelationUIWrapperNewRelationImpl : TableRelationUIWrapperImpl
        {
            Table _mainTableInUI;
            IEnumerable _otherTableOptions;
            Table _selectedOtherTable;
            /// <summary>
            /// Held as object so that null can mean no join type is chosen.
            /// </summary>
            object _selectedJoinType;
            FieldPairCollection _fieldPairs;

            public TableRelationUIWrapperNewRelationImpl(TableRelationUIWrapper ownerWrapper, Table mainTableInUI)
                : base(ownerWrapper)
            {
                _fieldPairs = new FieldPairCollection(ownerWrapper);
                _fieldPairs.CollectionChanged += fieldPairs_CollectionChanged;
                _fieldPairs.FieldPairPropertyChanged += fieldPairs_FieldPairPropertyChanged;
                _mainTableInUI = mainTableInUI;
            }


            public override Table MainTableInUI { get { return (_mainTableInUI); } }
            public override bool IsRelationModifiable { get { return (true); } }
            public override bool IsDeleteRelationEnabled { get { return (true); } }
            public override IEnumerable OtherTableOptions { get { if (_otherTableOptions == null) _otherTableOptions = OwnerWrapper.CreateOtherTableOptions(); return (_otherTableOptions); } }

            public override Table SelectedOtherTable
            {
                get { return (_selectedOtherTable); }
                set
                {
                    if (!SqlTableComparer.AreTablesEqual(value, _selectedOtherTable))
                    {
                        bool oldHasSelectedOtherTable;
                        bool oldIsRelationComplete;
                        Table oldSelectedOtherTable;

                        oldHasSelectedOtherTable = this.HasSelectedOtherTable;
                        oldIsRelationComplete = this.IsRelationComplete;
                        oldSelectedOtherTable = _selectedOtherTable;
                        _selectedOtherTable = value;

                        // Unlike the existing-relation state, this setter does not clear the pair
                        // list; each pair nulls its own fields when it sees this event.
                        OwnerWrapper.FirePropertyChangedEvent("SelectedOtherTable", oldSelectedOtherTable, value);

                        if (this.HasSelectedOtherTable != oldHasSelectedOtherTable)
                        {
                            OwnerWrapper.FirePropertyChangedEvent("HasSelectedOtherTable");

                            if (this.IsRelationComplete != oldIsRelationComplete)
                                OwnerWrapper.FirePropertyChangedEvent("IsRelationComplete");
                        }
                    }
                }
            }

            public override bool HasSelectedOtherTable { get { return (null != this.SelectedOtherTable); } }
            public override bool IsOtherTableSelectionEnabled { get { return (true); } }

            public override object SelectedJoinType
            {
                get { return (_selectedJoinType); }
                set
                {
                    if (value != _selectedJoinType)
                    {
                        bool oldHasSelectedJoinType;
                        bool oldIsRelationComplete;

                        oldHasSelectedJoinType = this.HasSelectedJoinType;
                        oldIsRelationComplete = this.IsRelationComplete;

                        bool field1Was, field1Is;
                        field1Was = this.IsFirstField1SelectionEnabled;

                        _selectedJoinType = value;
                        OwnerWrapper.FirePropertyChangedEvent("SelectedJoinType");

                        // The has-flag flips only between null and a value.
                        if (this.HasSelectedJoinType != oldHasSelectedJoinType)
                            OwnerWrapper.FirePropertyChangedEvent("HasSelectedJoinType");

                        field1Is = this.IsFirstField1SelectionEnabled;
                        // Choosing CrossJoin, from none or from another type, disables field
                        // selection and clears the pairs. Choosing a non-cross type from none
                        // keeps selection enabled, so nothing is cleared. Example: null to
                        // CrossJoin gives was true and is false, so the pairs are cleared.
                        if (field1Was != field1Is)
                        {
                            if (field1Is == false)
                                _fieldPairs.Clear();

                            OwnerWrapper.FirePropertyChangedEvent("IsFirstField1SelectionEnabled");
                            OwnerWrapper.FirePropertyChangedEvent("IsFirstField2SelectionEnabled");
                        }

                        // Checked last so the pair clearing above is counted. Example: with an
                        // other table chosen and no pairs filled, switching to CrossJoin makes the
                        // relation complete.
                        if (this.IsRelationComplete != oldIsRelationComplete)
                            OwnerWrapper.FirePropertyChangedEvent("IsRelationComplete");
                    }
                }
            }

            public override bool HasSelectedJoinType { get { return (null != _selectedJoinType); } }
            public override bool IsJoinTypeSelectionEnabled { get { return (true); } }
            public override IEnumerable FirstField1Options { get { return (_fieldPairs.Count <= 0 ? null : _fieldPairs[0].Field1Options); } }

            public override TableField SelectedFirstField1
            {
                get { return (!this.HasSelectedFirstField1 ? null : _fieldPairs[0].SelectedField1); }
                set
                {
                    if (!SqlTableComparer.AreTableFieldsEqual(value, this.SelectedFirstField1))
                    {
                        if (_fieldPairs.Count <= 0)
                        {
                            FieldPair fieldPair;

                            fieldPair = new FieldPair(OwnerWrapper);
                            fieldPair.SelectedField1 = value;

                            _fieldPairs.Add(fieldPair);
                        }
                        else
                            _fieldPairs[0].SelectedField1 = value;
                    }
                }
            }

            public override bool HasSelectedFirstField1 { get { return (_fieldPairs.Count <= 0 ? false : _fieldPairs[0].HasSelectedField1); } }
            public override bool IsFirstField1SelectionEnabled { get { return (!this.HasSelectedJoinType || TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType)); } }
            public override IEnumerable FirstField2Options { get { return (_fieldPairs.Count <= 0 ? null : _fieldPairs[0].Field2Options); } }

            public override TableField SelectedFirstField2
            {
                get { return (!this.HasSelectedFirstField2 ? null : _fieldPairs[0].SelectedField2); }
                set
                {
                    if (!SqlTableComparer.AreTableFieldsEqual(value, this.SelectedFirstField2))
                    {
                        if (_fieldPairs.Count <= 0)
                        {
                            FieldPair fieldPair;

                            fieldPair = new FieldPair(OwnerWrapper);
                            fieldPair.SelectedField2 = value;

                            _fieldPairs.Add(fieldPair);
                        }
                        else
                            _fieldPairs[0].SelectedField2 = value;
                    }
                }
            }

            public override bool HasSelectedFirstField2 { get { return (_fieldPairs.Count <= 0 ? false : _fieldPairs[0].HasSelectedField2); } }
            public override bool IsFirstField2SelectionEnabled { get { return (!this.HasSelectedJoinType || TableRelationUIWrappersUtils.IsFieldSelectionNeededForJoinType((JoinType)SelectedJoinType)); } }

            public override FieldPairCollection FieldPairs { get { return (_fieldPairs); } }

            public override void HandleOtherWrapperSelectedOtherTableChanged(TableRelationUIWrapper changedWrapper, Table oldOtherTable, Table newOtherTable)
            {
                if (_otherTableOptions != null)
                    OwnerWrapper.RefreshOtherTableOptions(_otherTableOptions, changedWrapper, oldOtherTable, newOtherTable);
            }

            /// <summary>
            /// Nothing is stored yet, so deleting only unhooks the pair events.
            /// </summary>
            public override void DeleteRelation()
            {
                Dispose();
            }

            public override void CommitRelation()
            {
                // An untouched row commits as a no-op instead of failing the checks below.
                if (IsRelationEmpty) //if the whole relation is empty, silently return
                    return;

                //perform commit checks
                TableRelationUIWrappersUtils.TableRelationUIWrapperImplCommitCheck(this);

                //let's turn this NewRelationImpl into an ExistingRelationFromTableImpl
                TableRelation relation;
                // The relation is added to the SqlBuilder before its links. Only complete pairs
                // become links, so the trailing empty pair is skipped. Example: pairs [A=B, empty]
                // give one link A to B.
                relation = this.OwnerWrapper.OwnerSqlBuilder.Relations.Add(null, this.MainTableInUI, this.SelectedOtherTable, (JoinType)this.SelectedJoinType);
                foreach (FieldPair fieldPair in this.FieldPairs)
                    if (fieldPair.IsFieldPairComplete)
                        relation.Links.Add(fieldPair.SelectedField1, fieldPair.SelectedField2);

                // Dispose must come before the swap so this object stops handling the shared pair
                // events before the new state subscribes to them. The new state takes over the
                // same option list and pair collection, so bound controls keep their items.
                // OtherTableOptions is built here if it was never read.
                Dispose();
                OwnerWrapper.ChangeImpl(new TableRelationUIWrapperExistingRelationFromTableImpl(OwnerWrapper, relation, this.OtherTableOptions, this.FieldPairs));
            }

            protected override void DisposeManagedResourcesOverride()
            {
                base.DisposeManagedResourcesOverride();

                if (_fieldPairs != null)
                {
                    _fieldPairs.CollectionChanged -= fieldPairs_CollectionChanged;
                    _fieldPairs.FieldPairPropertyChanged -= fieldPairs_FieldPairPropertyChanged;
                }
            }

            private void fieldPairs_CollectionChanged(object Sender, NotifyCollectionChangedEventArgs e)
            {
                TableRelationUIWrappersUtils.TableRelationUIWrapperImplHandleFieldPairCollectionChanged(this, (FieldPairCollection)Sender, e);
            }

            private void fieldPairs_FieldPairPropertyChanged(object Sender, PropertyChangedEventArgs e)
            {
                TableRelationUIWrappersUtils.TableRelationUIWrapperImplHandleFieldPairPropertyChanged(this, (FieldPair)Sender, e);
            }
        }
        
        private static class TableRelationUIWrappersUtils
        {
            /// <summary>
            /// Throws a plain Exception with a localized message for the first failure found,
            /// checked in this order: no other table, no join type, then incomplete pairs for a
            /// join that needs fields.
            /// </summary>
            public static void TableRelationUIWrapperImplCommitCheck(TableRelationUIWrapperImpl implToCommit)
            {
                //check to make sure SelectedOtherTable is good
                if (!implToCommit.HasSelectedOtherTable)
                    throw (new Exception(TorriRa.Common.CommonResources.GetString("Designer.TableJoin.ToTableNotChosen")));

                //check to make sure SelectedJoinType is good
                if (!implToCommit.HasSelectedJoinType)
                    throw (new Exception(TorriRa.Common.CommonResources.GetString("Designer.TableJoin.JoinTypeNotChosen")));

                //we don't want to save off LinkPairs when we don't need them, such as in a "cross" join
                if (IsFieldSelectionNeededForJoinType((JoinType)implToCommit.SelectedJoinType))
                    if (!implToCommit.FieldPairs.IsFieldPairCollectionComplete)
                        throw (new Exception(TorriRa.Common.CommonResources.GetString("Designer.TableJoin.FieldSelectionNotComplete")));
            }

            /// <summary>
            /// Only a removal at index 0 or a reset re-raises the first-field properties, because
            /// those change which pair is first. FieldPairs is raised for every action.
            /// </summary>
            public static void TableRelationUIWrapperImplHandleFieldPairCollectionChanged(TableRelationUIWrapperImpl impl, FieldPairCollection eventSender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldStartingIndex == 0) //if the removed index is the first one
                        {
                            //update SelectedFirstField1 with the new SelectedField1 of the new index 0 field pair
                            impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField1");
                            impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField1");

                            //update SelectedFirstField2 with the new SelectedField2 of the new index 0 field pair
                            impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField2");
                            impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField2");
                        }
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        //update SelectedFirstField1 with the new SelectedField1 of the new index 0 field pair
                        impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField1");
                        impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField1");

                        //update SelectedFirstField2 with the new SelectedField2 of the new index 0 field pair
                        impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField2");
                        impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField2");
                        break;
                }

                impl.OwnerWrapper.FirePropertyChangedEvent("FieldPairs");
            }

            /// <summary>
            /// Maps a change on pair 0 to the matching first-field property of the owner. Changes
            /// on other pairs only raise FieldPairs. An empty list returns before anything is
            /// raised.
            /// </summary>
            public static void TableRelationUIWrapperImplHandleFieldPairPropertyChanged(TableRelationUIWrapperImpl impl, FieldPair eventSender, PropertyChangedEventArgs e)
            {
                if (impl.FieldPairs.Count <= 0)
                    return;

                if (object.ReferenceEquals(impl.FieldPairs[0], eventSender))
                {
                    switch (e.PropertyName)
                    {
                        case "Field1Options":
                            impl.OwnerWrapper.FirePropertyChangedEvent("FirstField1Options");
                            break;

                        case "Field2Options":
                            impl.OwnerWrapper.FirePropertyChangedEvent("FirstField2Options");
                            break;

                        case "SelectedField1":
                            impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField1");
                            break;

                        case "SelectedField2":
                            impl.OwnerWrapper.FirePropertyChangedEvent("SelectedFirstField2");
                            break;

                        case "HasSelectedField1":
                            impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField1");
                            break;

                        case "HasSelectedField2":
                            impl.OwnerWrapper.FirePropertyChangedEvent("HasSelectedFirstField2");
                            break;
                    }
                }

                // Raised for a change on any pair, not only the first, so listeners on FieldPairs
                // hear about every cell edit.
                impl.OwnerWrapper.FirePropertyChangedEvent("FieldPairs");
            }

            /// <summary>
            /// Only CrossJoin works without a join condition. Every other supported type needs
            /// field pairs.
            /// </summary>
            public static bool IsFieldSelectionNeededForJoinType(JoinType joinType)
            {
                return (joinType == JoinType.CrossJoin ? false : true);
            }
        }

        /// <summary>
        /// These strings match the property names the code passes as literals to
        /// FirePropertyChangedEvent, so renaming a property means updating both.
        /// </summary>
        public static class Tags
        {
            public const string IsRelationComplete = "IsRelationComplete";
            public const string OtherTableOptions = "OtherTableOptions";
            public const string SelectedOtherTable = "SelectedOtherTable";
            public const string HasSelectedOtherTable = "HasSelectedOtherTable";
            public const string IsOtherTableSelectionEnabled = "IsOtherTableSelectionEnabled";
            public const string JoinTypeOptions = "JoinTypeOptions";
            public const string SelectedJoinType = "SelectedJoinType";
            public const string HasSelectedJoinType = "HasSelectedJoinType";
            public const string IsJoinTypeSelectionEnabled = "IsJoinTypeSelectionEnabled";
            public const string FirstField1Options = "FirstField1Options";
            public const string SelectedFirstField1 = "SelectedFirstField1";
            public const string HasSelectedFirstField1 = "HasSelectedFirstField1";
            public const string IsFirstField1SelectionEnabled = "IsFirstField1SelectionEnabled";
            public const string FirstField2Options = "FirstField2Options";
            public const string SelectedFirstField2 = "SelectedFirstField2";
            public const string HasSelectedFirstField2 = "HasSelectedFirstField2";
            public const string IsFirstField2SelectionEnabled = "IsFirstField2SelectionEnabled";
            public const string FieldPairs = "FieldPairs";
            public const string SelectedCell = "SelectedCell";

            /// <summary>
            /// The same names that a FieldPair raises through its own FirePropertyChangedEvent.
            /// </summary>
            public static class FieldPairTags
            {
                public const string IsFieldPairComplete = "IsFieldPairComplete";
                public const string SelectedField1 = "SelectedField1";
                public const string HasSelectedField1 = "HasSelectedField1";
                public const string Field1Options = "Field1Options";
                public const string SelectedField2 = "SelectedField2";
                public const string HasSelectedField2 = "HasSelectedField2";
                public const string Field2Options = "Field2Options";
                public const string SelectedCell = "SelectedCell";
            }
        }
    }
}
