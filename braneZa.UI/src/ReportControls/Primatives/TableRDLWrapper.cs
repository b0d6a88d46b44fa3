/*
 * Relays change notifications from one RDL Table, and from every style, column, row, cell and
 * group inside it, to a single ITableRDLEventsHandler. The constructor walks the current tree and
 * attaches a private handler to each notifying object, and Close walks it again to detach them.
 * While the wrapper is open, each collection-changed handler keeps the subscriptions in step with
 * the tree: it hooks added items, unhooks removed ones, and then forwards the event. Rows and
 * cells under a group header or footer are reached through the group, and all other rows through
 * the table's row sections, so each row is hooked once. When no receiver is set, events are only
 * logged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls.Primatives
{
    /// <summary>
    /// One wrapper is bound to one Table for its whole life: _rdlTable is assigned only in the
    /// constructor, and every subscription is made against objects reached from it.
    /// </summary>
    internal class TableRDLWrapper
    {
        #region public interface ITableRDLEventsHandler
        /// <summary>
        /// Receives the forwarded events with the sender already cast to its RDL type. For
        /// collection events the wrapper has already hooked the added items and unhooked the
        /// removed ones before calling the matching method here.
        /// </summary>
        public interface ITableRDLEventsHandler
        {
            #region public void Style_PropertyChanged
            void Style_PropertyChanged(Style sender, PropertyChangedEventArgs e);
            #endregion

            #region public void Table_PropertyChanged
            void Table_PropertyChanged(Table sender, PropertyChangedEventArgs e);
            #endregion

            #region public void TableColumns_CollectionChanged
            void TableColumns_CollectionChanged(TableColumns sender, NotifyCollectionChangedEventArgs e);
            #endregion

            #region public void TableRows_CollectionChanged
            void TableRows_CollectionChanged(TableRows sender, NotifyCollectionChangedEventArgs e);
            #endregion

            #region public void TableGroups_CollectionChanged
            void TableGroups_CollectionChanged(TableGroups sender, NotifyCollectionChangedEventArgs e);
            #endregion

            #region public void TableColumn_PropertyChanged
            void TableColumn_PropertyChanged(TableColumn sender, PropertyChangedEventArgs e);
            #endregion

            #region public void TableRow_PropertyChanged
            void TableRow_PropertyChanged(TableRow sender, PropertyChangedEventArgs e);
            #endregion

            #region public void TableCell_PropertyChanged
            void TableCell_PropertyChanged(TableCell sender, PropertyChangedEventArgs e);
            #endregion

            #region public void TableCells_CollectionChanged
            void TableCells_CollectionChanged(TableCells sender, NotifyCollectionChangedEventArgs e);
            #endregion

            #region public void TableGroup_PropertyChanged
            void TableGroup_PropertyChanged(TableGroup sender, PropertyChangedEventArgs e);
            #endregion

        }
        #endregion

        #region private variables
        /// <summary>
        /// Shared by all wrappers; each event is traced at debug level, and an error is written
        /// when an event arrives with no receiver or with a collection action the wrapper does not
        /// handle.
        /// </summary>
        private static readonly ILogger Logger = TorriRa.BusinessLayer.SDK.GetLogger(typeof(TableRDLWrapper));

        private Table _rdlTable;
        /// <summary>
        /// May be null from construction and is set to null by Close; every forwarding method
        /// checks it before the call and logs an error instead.
        /// </summary>
        private ITableRDLEventsHandler _eventsHandler;
        #endregion

        #region ctor(s)
        /// <summary>
        /// Subscribes at once, so rdlTable must not be null and its Style, TableColumns and
        /// TableGroups must exist when the wrapper is built.
        /// </summary>
        public TableRDLWrapper(Table rdlTable, ITableRDLEventsHandler eventsHandler)
        {
            _rdlTable = rdlTable;
            _eventsHandler = eventsHandler;

            SubscribeRDLEvents();
        }
        #endregion

        #region public properties
        public Table RdlTable
        {
            get { return _rdlTable; }
        }
        /// <summary>
        /// True while a receiver is attached; the same test as the direct null checks in the
        /// collection handlers.
        /// </summary>
        private bool HasEventHandler
        {
            get
            {
                return (_eventsHandler != null);
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns the column of a cell, where cell is identified by an object in a Cells ReadOnlyCollection and this and the containing row
        /// </summary>
        /// <param name="rdlCellInRow">The cell object for which the column is retrieved</param>
        public TableColumn GetColumnOfCell(TableRow rdlRow, TableCell rdlCellInRow)
        {
            // Indexes TableColumns with the position from GetColumnIndexOfCell, so the result is
            // only as valid as that position for the given row and cell.
            return RdlTable.TableColumns[GetColumnIndexOfCell(rdlRow, rdlCellInRow)];
        }

        public int GetColumnIndexOfCell(TableRow rdlRow, TableCell rdlCellInRow)
        {
            // Finds the cell's position within its own row's TableCells, then has the table
            // convert that row-relative position into a column index for this row.
            return RdlTable.GetRowCellColumnBasedIndex(rdlRow.TableCells.IndexOf(rdlCellInRow), rdlRow);
        }

        /// <summary>
        /// After Close, the tree no longer calls into this wrapper through the hooks removed by the
        /// walk, and any forwarding method that still runs only logs an error because the receiver
        /// is null.
        /// </summary>
        public void Close()
        {
            UnsubscribeRDLEvents();
            _eventsHandler = null;
        }
        #endregion

        #region private methods
        private void SubscribeRDLEvents()
        {
            // Each handler is attached by method, so the matching removal with a new delegate
            // works, because delegates with the same target and method compare equal.
            RdlTable.Style.PropertyChanged += new PropertyChangedEventHandler(Style_PropertyChanged);
            RdlTable.PropertyChanged += new PropertyChangedEventHandler(Table_PropertyChanged);

            // Columns are hooked one by one, and then the column collection is hooked so that
            // columns added later get the same handler.
            SetupColumnPropertyChangedHandler();
            SetupColumnsCollectionChangedHandler(RdlTable.TableColumns);

            // Rows outside groups: first their row collections, then each existing row with its
            // cells.
            SetupNongroupRowsCollectionChangedHandler();
            SetupNongroupRowChangedHandlers();

            // Groups last; each group hooks its own header and footer rows, which the non-group
            // passes above skip.
            SetupGroupsCollectionChangedHandler(RdlTable.TableGroups);
            SetupGroupChangedHandlers();
        }

        /// <summary>
        /// Mirrors SubscribeRDLEvents step for step over the tree as it is now; members removed
        /// earlier were already unhooked when their Remove event passed through the collection
        /// handlers.
        /// </summary>
        private void UnsubscribeRDLEvents()
        {
            RdlTable.Style.PropertyChanged -= new PropertyChangedEventHandler(Style_PropertyChanged);
            RdlTable.PropertyChanged -= new PropertyChangedEventHandler(Table_PropertyChanged);

            CleanupColumnPropertyChangedHandler();
            CleanupColumnsCollectionChangedHandler(RdlTable.TableColumns);

            CleanupNongroupRowsCollectionChangedHandler();
            CleanupNongroupRowChangedHandlers();

            CleanupGroupsCollectionChangedHandler(RdlTable.TableGroups);
            CleanupGroupChangedHandlers();
        }

        /// <summary>
        /// Cell hooks are attached only from a row setup or from a TableCells Add event.
        /// </summary>
        private void SetupCellPropertyChangedHandler(TableCell tableCell)
        {
            tableCell.PropertyChanged += new PropertyChangedEventHandler(TableCell_PropertyChanged);
        }

        private void CleanupCellPropertyChangedHandler(TableCell tableCell)
        {
            tableCell.PropertyChanged -= new PropertyChangedEventHandler(TableCell_PropertyChanged);
        }



        #region nongroup row setup methods
        /// <summary>
        /// Visits every row in the table but hooks only rows not owned by a group, so group rows,
        /// which SetupGroupChangedHandlers hooks, do not get a second subscription and do not
        /// forward each event twice.
        /// </summary>
        private void SetupNongroupRowChangedHandlers()
        {
            TableControl.TraverseTableRowCallback rowCallback = delegate(TableRow rdlRow)
            {
                // Walks three levels up from the row; if that ancestor is a TableGroup, the row
                // belongs to a group section and is left to the group pass.
                TableGroup parentGroup = rdlRow.ParentElement.ParentElement.ParentElement as TableGroup;
                if (null == parentGroup)
                    SetupRowChangedHandlers(rdlRow);
            };
            TableControl.TraverseAllRowsInTable(RdlTable, rowCallback);
        }

        /// <summary>
        /// Shared by non-group rows, group header and footer rows, and rows added later through
        /// TableRows_CollectionChanged, so every hooked row gets the same three kinds of hook.
        /// </summary>
        private void SetupRowChangedHandlers(TableRow row)
        {
            row.PropertyChanged += new PropertyChangedEventHandler(TableRow_PropertyChanged);

            // Hooking the cell collection keeps cells added to or removed from this row in step
            // after setup.
            row.TableCells.CollectionChanged += new NotifyCollectionChangedEventHandler(TableCells_CollectionChanged);

            // Hooks the cells present now; cells added later are hooked by
            // TableCells_CollectionChanged.
            if (row.TableCells.Count > 0)
            {

                foreach (TableCell rdlCell in row.TableCells)
                {
                    SetupCellPropertyChangedHandler(rdlCell);
                }
            }

        }
        #endregion

        #region nongroup row cleanup methods
        /// <summary>
        /// Uses the same three-level group test as the setup pass, so exactly the rows hooked there
        /// are unhooked here.
        /// </summary>
        private void CleanupNongroupRowChangedHandlers()
        {
            TableControl.TraverseTableRowCallback rowCallback = delegate(TableRow rdlRow)
            {
                TableGroup parentGroup = rdlRow.ParentElement.ParentElement.ParentElement as TableGroup;
                if (null == parentGroup)
                    CleanupRowChangedHandlers(rdlRow);
            };

            TableControl.TraverseAllRowsInTable(RdlTable, rowCallback);
        }

        /// <summary>
        /// Undoes SetupRowChangedHandlers: the row, its cell collection and each of its current
        /// cells.
        /// </summary>
        private void CleanupRowChangedHandlers(TableRow row)
        {
            row.PropertyChanged -= new PropertyChangedEventHandler(TableRow_PropertyChanged);

            row.TableCells.CollectionChanged -= new NotifyCollectionChangedEventHandler(TableCells_CollectionChanged);

            if (row.TableCells.Count > 0)
            {
                foreach (TableCell rdlCell in row.TableCells)
                {
                    CleanupCellPropertyChangedHandler(rdlCell);
                }
            }

        }
        #endregion

        #region nongroup rows collection changed methods

        /// <summary>
        /// Visits every row section and hooks the row collections whose owner two levels up is not
        /// a TableGroup; group row collections are hooked by SetupGroupChangedHandlers.
        /// </summary>
        private void SetupNongroupRowsCollectionChangedHandler()
        {

            TableControl.TraverseTableRowSectionCallback tableSectionCallback = delegate(ITableRowSection sec)
            {
                // From a section's TableRows the walk is two levels up, one less than from a row,
                // so both tests reach the same ancestor.
                TableGroup parentGroup = sec.TableRows.ParentElement.ParentElement as TableGroup;

                if (null == parentGroup)
                    SetupRowsCollectionChangedHandler(sec.TableRows);
            };
            TableControl.TraverseAllRowSectionsInTable(RdlTable, tableSectionCallback);
        }

        private void SetupRowsCollectionChangedHandler(TableRows tableRows)
        {
            tableRows.CollectionChanged += new NotifyCollectionChangedEventHandler(TableRows_CollectionChanged);
        }
        #endregion

        #region nongroup rows collection changed methods

        /// <summary>
        /// Same section filter as the setup pass, so only the collections hooked there are
        /// unhooked.
        /// </summary>
        private void CleanupNongroupRowsCollectionChangedHandler()
        {

            TableControl.TraverseTableRowSectionCallback tableSectionCallback = delegate(ITableRowSection sec)
            {
                TableGroup parentGroup = sec.TableRows.ParentElement.ParentElement as TableGroup;

                if (null == parentGroup)
                    CleanupRowsCollectionChangedHandler(sec.TableRows);
            };
            TableControl.TraverseAllRowSectionsInTable(RdlTable, tableSectionCallback);
        }

        private void CleanupRowsCollectionChangedHandler(TableRows tableRows)
        {
            tableRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(TableRows_CollectionChanged);
        }
        #endregion

        /// <summary>
        /// Only the collection's own events are hooked here; hooks for the columns inside it come
        /// from SetupColumnPropertyChangedHandler.
        /// </summary>
        private void SetupColumnsCollectionChangedHandler(TableColumns tableColumns)
        {
            tableColumns.CollectionChanged += new NotifyCollectionChangedEventHandler(TableColumns_CollectionChanged);
        }

        private void CleanupColumnsCollectionChangedHandler(TableColumns tableColumns)
        {
            tableColumns.CollectionChanged -= new NotifyCollectionChangedEventHandler(TableColumns_CollectionChanged);
        }

        /// <summary>
        /// Hooks the columns present at construction; later columns are hooked through
        /// TableColumns_CollectionChanged.
        /// </summary>
        private void SetupColumnPropertyChangedHandler()
        {
            foreach (TableColumn tableColumn in RdlTable.TableColumns)
            {
                SetupColumnPropertyChangedHandler(tableColumn);
            }
        }

        private void SetupColumnPropertyChangedHandler(TableColumn tableColumn)
        {
            tableColumn.PropertyChanged += new PropertyChangedEventHandler(TableColumn_PropertyChanged);
        }

        /// <summary>
        /// Walks the columns present now, which matches what was hooked as long as every change
        /// went through Add and Remove.
        /// </summary>
        private void CleanupColumnPropertyChangedHandler()
        {
            foreach (TableColumn tableColumn in RdlTable.TableColumns)
            {
                CleanupColumnPropertyChangedHandler(tableColumn);
            }
        }

        private void CleanupColumnPropertyChangedHandler(TableColumn tableColumn)
        {
            tableColumn.PropertyChanged -= new PropertyChangedEventHandler(TableColumn_PropertyChanged);
        }


        /// <summary>
        /// Lets groups added or removed later get or lose their hooks through
        /// TableGroups_CollectionChanged.
        /// </summary>
        private void SetupGroupsCollectionChangedHandler(TableGroups groups)
        {
            groups.CollectionChanged += new NotifyCollectionChangedEventHandler(TableGroups_CollectionChanged);
        }

        private void CleanupGroupsCollectionChangedHandler(TableGroups groups)
        {
            groups.CollectionChanged -= new NotifyCollectionChangedEventHandler(TableGroups_CollectionChanged);
        }


        /// <summary>
        /// Runs after the group collection is hooked, for each group that already exists.
        /// </summary>
        private void SetupGroupChangedHandlers()
        {
            foreach (TableGroup group in RdlTable.TableGroups)
            {
                SetupGroupChangedHandlers(group);
            }
        }

        private void CleanupGroupChangedHandlers()
        {
            foreach (TableGroup group in RdlTable.TableGroups)
            {
                CleanupGroupChangedHandlers(group);
            }
        }


        /// <summary>
        /// Hooks a group, then its header and footer when present: each section's row collection
        /// first, then each row in it with its cells.
        /// </summary>
        private void SetupGroupChangedHandlers(TableGroup group)
        {
            group.PropertyChanged += new PropertyChangedEventHandler(TableGroup_PropertyChanged);

            // A missing header or footer is skipped, and Header or Footer is not touched, so a
            // group with neither gets only its own property hook.
            if (group.HasHeader)
            {
                SetupRowsCollectionChangedHandler(group.Header.TableRows);

                if (group.Header.TableRows.Count > 0)
                {
                    foreach (TableRow rdlRow in group.Header.TableRows)
                    {
                        SetupRowChangedHandlers(rdlRow);
                    }
                }
            }
            if (group.HasFooter)
            {
                SetupRowsCollectionChangedHandler(group.Footer.TableRows);

                if (group.Footer.TableRows.Count > 0)
                {
                    foreach (TableRow rdlRow in group.Footer.TableRows)
                    {
                        SetupRowChangedHandlers(rdlRow);
                    }
                }
            }
        }

        /// <summary>
        /// Exact reverse of SetupGroupChangedHandlers; it checks HasHeader and HasFooter as they
        /// are at this moment.
        /// </summary>
        private void CleanupGroupChangedHandlers(TableGroup group)
        {
            group.PropertyChanged -= new PropertyChangedEventHandler(TableGroup_PropertyChanged);
            if (group.HasHeader)
            {
                CleanupRowsCollectionChangedHandler(group.Header.TableRows);

                if (group.Header.TableRows.Count > 0)
                {
                    foreach (TableRow rdlRow in group.Header.TableRows)
                    {
                        CleanupRowChangedHandlers(rdlRow);
                    }
                }
            }
            if (group.HasFooter)
            {
                CleanupRowsCollectionChangedHandler(group.Footer.TableRows);

                if (group.Footer.TableRows.Count > 0)
                {
                    foreach (TableRow rdlRow in group.Footer.TableRows)
                    {
                        CleanupRowChangedHandlers(rdlRow);
                    }
                }
            }
        }


        /// <summary>
        /// Rdl property change handlers
        /// </summary>
        private void Style_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property handler follows the same pattern: trace at debug level, then forward
            // with the sender cast, or log an error when no receiver is attached.
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("Style_PropertyChanged() " + e.PropertyName);
            if (this.HasEventHandler)
                _eventsHandler.Style_PropertyChanged((Style)sender, e);
            else
                TableRDLWrapper.Logger.Error("Style_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        private void Table_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled) 
                TableRDLWrapper.Logger.Debug("Table_PropertyChanged() " + e.PropertyName);
            if (this.HasEventHandler)
                _eventsHandler.Table_PropertyChanged((Table)sender, e);
            else
                TableRDLWrapper.Logger.Error("Table_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        private void TableColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableColumns_CollectionChanged() " + e.Action.ToString() +
                                             ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                             ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));

            // Subscriptions are adjusted before forwarding, so the receiver can react to a new
            // column that is already hooked.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (TableColumn item in e.NewItems)
                    {
                        SetupColumnPropertyChangedHandler(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (TableColumn item in e.OldItems)
                    {
                        CleanupColumnPropertyChangedHandler(item);
                    }
                    break;
                // Replace, Move and Reset change no hooks here and are logged as errors, but the
                // event is still forwarded below.
                default:
                    if (Logger.IsErrorEnabled)
                        Logger.Error("TableColumns_CollectionChanged() unhandled event: " + e.Action.ToString() +
                                     ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                     ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));
                    break;
            }

            // Forwarding happens for every action, including the unhandled ones.
            if (_eventsHandler != null)
                _eventsHandler.TableColumns_CollectionChanged((TableColumns)sender, e);
            else
                Logger.Error("TableColumns_CollectionChanged() event received when handler is null");
        }

        #region TableRows_CollectionChanged and handling
        /// <summary>
        /// Serves row collections both inside and outside groups, since both kinds are hooked with
        /// this same method.
        /// </summary>
        private void TableRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableRows_CollectionChanged() " + e.Action.ToString() +
                                             ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                             ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // For example, adding two rows gives NewItems.Count 2, and each row gets its
                    // property hook, its cell-collection hook and a hook on every cell it already
                    // holds.
                    foreach (TableRow item in e.NewItems)
                    {
                        SetupRowChangedHandlers(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // A removed row loses its own hook, its cell-collection hook and the hooks on
                    // the cells it still holds.
                    foreach (TableRow item in e.OldItems)
                    {
                        CleanupRowChangedHandlers(item);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                        Logger.Error("TableRows_CollectionChanged() unhandled event: " + e.Action.ToString() +
                                     ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                     ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));
                    break;
            }

            if (_eventsHandler != null)
                _eventsHandler.TableRows_CollectionChanged((TableRows)sender, e);
            else
                Logger.Error("TableRows_CollectionChanged() event received when handler is null");
        }

        #endregion

        /// <summary>
        /// New groups get the full group setup, including header and footer rows, before the
        /// receiver is told.
        /// </summary>
        private void TableGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableGroups_CollectionChanged() " + e.Action.ToString() +
                                             ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                             ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // SetupGroupChangedHandlers hooks the group and its current sections and rows
                    // in one call.
                    foreach (TableGroup item in e.NewItems)
                    {
                        SetupGroupChangedHandlers(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Unhooks the group along with any header and footer rows it holds when it is
                    // removed.
                    foreach (TableGroup item in e.OldItems)
                    {
                        CleanupGroupChangedHandlers(item);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                        Logger.Error("TableGroups_CollectionChanged() unhandled event: " + e.Action.ToString() +
                                     ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                     ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));
                    break;
            }

            if (_eventsHandler != null)
                _eventsHandler.TableGroups_CollectionChanged((TableGroups)sender, e);
            else
                Logger.Error("TableGroups_CollectionChanged() event received when handler is null");
        }

        /// <summary>
        /// Besides forwarding, this keeps hooks in step when a group's Header or Footer property
        /// changes.
        /// </summary>
        private void TableGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableGroup_PropertyChanged() " + e.PropertyName);

            TableGroup rdlGroup = (TableGroup)sender;

            // Other property names only forward; for Header or Footer, the row collection of the
            // section now in place is hooked, and rows added to it later are hooked through
            // TableRows_CollectionChanged.
            switch (e.PropertyName)
            {
                case "Header":
                    SetupRowsCollectionChangedHandler(rdlGroup.Header.TableRows);
                    break;
                case "Footer":
                    SetupRowsCollectionChangedHandler(rdlGroup.Footer.TableRows);
                    break;
            }

            if (HasEventHandler)
                _eventsHandler.TableGroup_PropertyChanged(rdlGroup, e);
            else
                TableRDLWrapper.Logger.Error("TableGroup_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        /// <summary>
        /// Columns are hooked at construction or through a TableColumns Add, and this handler
        /// forwards their property changes.
        /// </summary>
        private void TableColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableColumn_PropertyChanged() " + e.PropertyName);
            if (this.HasEventHandler)
                _eventsHandler.TableColumn_PropertyChanged((TableColumn)sender, e);
            else
                TableRDLWrapper.Logger.Error("TableColumn_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        /// <summary>
        /// Reached for group and non-group rows alike, since both are hooked through
        /// SetupRowChangedHandlers.
        /// </summary>
        private void TableRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableRow_PropertyChanged() " + e.PropertyName);
            if (this.HasEventHandler)
                _eventsHandler.TableRow_PropertyChanged((TableRow)sender, e);
            else
                TableRDLWrapper.Logger.Error("TableRow_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        /// <summary>
        /// Cells are hooked per row, so this forwards property changes from any cell of any hooked
        /// row.
        /// </summary>
        private void TableCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableCell_PropertyChanged() " + e.PropertyName);
            if (this.HasEventHandler)
                _eventsHandler.TableCell_PropertyChanged((TableCell)sender, e);
            else
                TableRDLWrapper.Logger.Error("TableCell_PropertyChanged() event received when handler is null; property name=" + e.PropertyName);
        }

        /// <summary>
        /// Runs for the TableCells collection of each hooked row and keeps cell hooks in step with
        /// that row.
        /// </summary>
        private void TableCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (TableRDLWrapper.Logger.IsDebugEnabled)
                TableRDLWrapper.Logger.Debug("TableCells_CollectionChanged() " + e.Action.ToString() +
                                             ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                             ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));

            // Same scheme as rows and columns: Add hooks the new cells and Remove unhooks the old
            // ones, and any other action is only logged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (TableCell item in e.NewItems)
                    {
                        SetupCellPropertyChangedHandler(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (TableCell item in e.OldItems)
                    {
                        CleanupCellPropertyChangedHandler(item);
                    }
                    break;
                default:
                    if (Logger.IsErrorEnabled)
                        Logger.Error("TableCells_CollectionChanged() unhandled event: " + e.Action.ToString() +
                                     ", new_items=" + (null == e.NewItems ? "null" : e.NewItems.Count.ToString()) +
                                     ", old_items=" + (null == e.OldItems ? "null" : e.OldItems.Count.ToString()));
                    break;
            }

            // Forwarded last, after the cell hooks have been updated.
            if (_eventsHandler != null)
                _eventsHandler.TableCells_CollectionChanged((TableCells)sender, e);
            else
                Logger.Error("TableCells_CollectionChanged() event received when handler is null");
        }
        #endregion
    }

}
