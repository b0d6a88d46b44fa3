/*
 * Drives a dialog that edits a report table's groups: the list shows dataset fields not yet used
 * as a single-expression grouping, and the tree shows the table's groups with each group's header
 * and footer rows beneath it. Add, remove, reorder, row-insert and option edits go to the command
 * manager as commands, often a composite that first disables drilldown on the neighbouring groups.
 * Afterwards the collection views are refreshed, because their filter and order depend on table
 * state they cannot observe. Button enabled states are bound to the current selections, and OK
 * disposes the presenter, which disposes both collection views and detaches them from the control.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.Common;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Templates;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.Appearance;
using TorriRa.UI.ValueConverters;




namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Presenter for the TableGroupingControl view; it owns the two collection views it creates and
    /// releases them in Dispose.
    /// </summary>
    internal class TableGroupingControlPresenter : IModalDialogPresenter, IControlPresenter, ICmdDrivenModalDialogPresenter, IDisposable
    {


        /// <summary>
        /// The view this presenter fills and listens to; it is either created by the short
        /// constructor or passed in.
        /// </summary>
        private readonly TableGroupingControl _ctrl;
        private readonly Table _RdlTable;
        /// <summary>
        /// Every change made by this presenter and its context menus is sent through this manager.
        /// </summary>
        private readonly ICommandManager _cmdMgr;
        /// <summary>
        /// Set by Dispose(bool), so repeated Dispose calls do not clean up twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The presenter gets the new WizardCommandManager rather than cmdMgr, so its commands go
        /// there; the host receives both managers before the dialog is tied to the owner's window.
        /// </summary>
        public static Window CreateTableGroupingDialog(Table table, ICommandManager cmdMgr, UIEngine ownerUIEngine)
        {
            IWizardCommandManager wizCmdMgr = new WizardCommandManager();


            CmdDrivenModalDialogHost dlg = new CmdDrivenModalDialogHost(wizCmdMgr, cmdMgr);
            dlg.Init(new TableGroupingControlPresenter(table, wizCmdMgr), CommonResources.GetString("UIControl.TableGroupingControlPresenter.Dialog.Title"));
            ownerUIEngine.AssociateDialogToParentWindow(dlg);
            return dlg;
        }

        /// <summary>
        /// Chooses tree templates: groups get the grouping template, header and footer rows get the
        /// row template, and any other item falls back to the base selector.
        /// </summary>
        class TableGroupsTreeTemplateSelector : DataTemplateSelector
        {

            /// <summary>
            /// The selector keeps no state, so one shared instance serves every tree.
            /// </summary>
            public static TableGroupsTreeTemplateSelector Instance = new TableGroupsTreeTemplateSelector();
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {


                if (item is TableGroup)
                {
                    return DataTemplates.TableGroupingTreeTemplate;
                }

                if (item is TableRow)
                {
                    return DataTemplates.TableRowTemplate;
				}

                return base.SelectTemplate(item, container);
			}


		}




        /// <summary>
        /// Convenience overload that builds a fresh TableGroupingControl for the view.
        /// </summary>
        internal TableGroupingControlPresenter(Table table, ICommandManager cmdMgr)
            : this(table, cmdMgr, new TableGroupingControl())
        {
        }

        internal TableGroupingControlPresenter(Table table, ICommandManager cmdMgr, TableGroupingControl tableGroupingControl)
        {
            _RdlTable = table;
            _ctrl = tableGroupingControl;
            _cmdMgr = cmdMgr;



            // Assumes the table's DataSetName names a dataset in the owning report; the fields of
            // that dataset feed the available list.
            string tableDatasetName = _RdlTable.DataSetName;
            DataSet ds = _RdlTable.OwnerReport.DataSets[tableDatasetName];
            _ctrl.AvailableFieldsListView.ItemTemplate = DataTemplates.DataFieldTemplate;
            DisposableListCollectionView cv = new DisposableListCollectionView(ds.Fields);
            // The filter hides each field already used as a group's only expression, so a field
            // cannot be added twice.
            cv.Filter = IsDataFieldNotInGrouping;

            _ctrl.AvailableFieldsListView.ItemsSource = cv;

            _ctrl.TableGroupsTreeView.ItemsSource = new DisposableListCollectionView(_RdlTable.TableGroups);
            _ctrl.TableGroupsTreeView.ItemTemplateSelector = TableGroupsTreeTemplateSelector.Instance;

            // Context menus and child rows can only be attached once tree item containers exist,
            // which this event reports.
            _ctrl.TableGroupsTreeView.ItemContainerGenerator.StatusChanged += new EventHandler(this.ItemContainerGenerator_StatusChanged);




            // Remove, Move up and Move down are enabled only when the tree selection is a
            // TableGroup, not a TableRow.
            Binding isEnabledBinding = new Binding("SelectedItem");
            isEnabledBinding.Converter = ValueIsTypeConverter<TableGroup>.Instance;

            isEnabledBinding.Source = _ctrl.TableGroupsTreeView;


            _ctrl.RemoveButton.SetBinding(Button.IsEnabledProperty, isEnabledBinding);
            _ctrl.MoveupButton.SetBinding(Button.IsEnabledProperty, isEnabledBinding);
            _ctrl.MovedownButton.SetBinding(Button.IsEnabledProperty, isEnabledBinding);


            // Options is enabled for any tree selection, because OptionsButton_Click handles both
            // groups and rows.
            isEnabledBinding = new Binding("SelectedItem");
            isEnabledBinding.Converter = ValueIsNotNullConverter.Instance;

            isEnabledBinding.Source = _ctrl.TableGroupsTreeView;


            _ctrl.OptionsButton.SetBinding(Button.IsEnabledProperty, isEnabledBinding);

            // Add is enabled whenever a field is selected in the available list.
            isEnabledBinding = new Binding("SelectedItem");
            isEnabledBinding.Converter = ValueIsNotNullConverter.Instance;

            isEnabledBinding.Source = _ctrl.AvailableFieldsListView;


            _ctrl.AddButton.SetBinding(Button.IsEnabledProperty, isEnabledBinding);

            _ctrl.AddButton.Click += new RoutedEventHandler(this.AddButton_Click);
            _ctrl.RemoveButton.Click += new RoutedEventHandler(this.RemoveButton_Click);
            _ctrl.MovedownButton.Click += new RoutedEventHandler(this.MovedownButton_Click);
            _ctrl.MoveupButton.Click += new RoutedEventHandler(this.MoveupButton_Click);
            _ctrl.OptionsButton.Click += new RoutedEventHandler(this.OptionsButton_Click);
        }

        /// <summary>
        /// Disposes each collection view this presenter created, then clears the item sources and
        /// the group box's DataContext so the control no longer refers to them.
        /// </summary>
        private void CleanupCore()
        {

            DisposableListCollectionView dispListView = _ctrl.AvailableFieldsListView.ItemsSource as DisposableListCollectionView;

            if (dispListView != null)
            {
                dispListView.Dispose();
            }

            dispListView = _ctrl.TableGroupsTreeView.ItemsSource as DisposableListCollectionView;

            if (dispListView != null)
            {
                dispListView.Dispose();
            }

            _ctrl.AvailableFieldsListView.ItemsSource = null;
            _ctrl.TableGroupsTreeView.ItemsSource = null;
            _ctrl.AvailableFieldsGroupBox.DataContext = null;

        }


        /// <summary>
        /// Filter predicate for the available fields. A field is hidden when its value or DataField
        /// is null or empty, or when some group has exactly one expression whose text equals the
        /// field's RDL string under current-culture comparison; a group with two expressions never
        /// hides a field.
        /// </summary>
        private bool IsDataFieldNotInGrouping(object obj)
        {

            TorriRa.RDL.Field field = obj as Field;
            if (field == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(field.DataField))
            {
                return false;
            }

            string dataFieldStr = RDLUtil.GetFieldRdlString(field);

            foreach (TableGroup group in _RdlTable.TableGroups)
            {
                GroupExpressions expressions = group.Grouping.GroupExpressions;

                if (expressions.Count == 1  && 
                    String.Compare(expressions[0].ToString(), dataFieldStr, StringComparison.CurrentCulture) == 0)
                {
                    return false;
                }
            }


            return true;

        }


        /// <summary>
        /// Appends one group at the end of the table for each selected field, then refreshes the
        /// filtered list so the added fields disappear and moves the selection to a remaining item.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ctrl.AvailableFieldsListView.SelectedItems.Count <= 0)
            {
                return;
            }

            _ctrl.Cursor = Cursors.Wait;

            int oldSelectIdx = -1;
            // Saved before adding, because the refresh below removes the added fields from the
            // list and from its selection.
            int itemCount = _ctrl.AvailableFieldsListView.SelectedItems.Count;

            try
            {
                foreach (Field field in _ctrl.AvailableFieldsListView.SelectedItems)
                {
                    string dataFieldStr = RDLUtil.GetFieldRdlString(field);

                    // Runs on each new group: it adds a header row whose first cell is cast to
                    // Textbox and given an expression built from the field's RDL string, and it
                    // adds an empty footer row.
                    CustomItemUpdateCallback<TorriRa.RDL.TableGroup> cb =
                        delegate(TorriRa.RDL.TableGroup tgroup)
                        {
                            TableRow headerRow = tgroup.Header.TableRows.Add(0, TableDefaults.RowSize);
                            Textbox headerTB = (Textbox)headerRow.TableCells[0].ReportItem;
                            headerTB.Value.SetSourceAndValidate(ExpressionFactory.CreateExpression(dataFieldStr, ExpressionType.String).Source);

                            tgroup.Footer.TableRows.Add(0, TableDefaults.RowSize);
                        };

                    CompositeCommand compositeCmd = new CompositeCommand(2);
                    // The current last group stops being last once a group is appended, so its
                    // drilldown is disabled in the same composite command.
                    if (_RdlTable.TableGroups.Count > 0)
                    {
                        compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(_RdlTable.TableGroups[_RdlTable.TableGroups.Count - 1]));
                    }

                    // Index Count with InsertPosition.Before places the new group after all
                    // existing ones; for example, with two groups it goes in at index 2.
                    compositeCmd.Add(new TableInsertGroupingCommand(_RdlTable, ExpressionFactory.CreateExpression(dataFieldStr), field.Name,
                                                                 _RdlTable.TableGroups.Count, InsertPosition.Before,
                                                                 cb));

                    _cmdMgr.DoCommand(compositeCmd);

                    // Keeps the highest list index among the added fields, which, with the count,
                    // decides the new selection once they are filtered out.
                    if (_ctrl.AvailableFieldsListView.Items.IndexOf(field) > oldSelectIdx)
                    {
                        oldSelectIdx = _ctrl.AvailableFieldsListView.Items.IndexOf(field);
                    }
                }

                RefreshAvailableDataFieldsListView();
            }
            finally
            {
                // The wait cursor is cleared in finally, so an exception from a command does not
                // leave it set.
                _ctrl.Cursor = null;
            }

            // Runs after the refresh, so the item count passed in is the count with the added
            // fields already gone.
            _ctrl.AvailableFieldsListView.SelectedIndex =
                CommonTools.GetNewSelectedIndexOnListViewItemRemove(itemCount, oldSelectIdx,
                                                     _ctrl.AvailableFieldsListView.Items.Count);

        }

        /// <summary>
        /// Removes the selected group, first disabling drilldown on it and on the group directly
        /// above it, and then re-shows its field in the available list.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            TableGroup tg = _ctrl.TableGroupsTreeView.SelectedItem as TableGroup;

            if (tg == null)
            {
                return;
            }

            _ctrl.Cursor = Cursors.Wait;

            try
            {
                CompositeCommand compositeCmd = new CompositeCommand(2);

                // If the parent is not a TableGroups collection, the drilldown steps are skipped
                // and only the removal command runs.
                TableGroups groups = tg.ParentElement as TableGroups;

                if (groups != null)
                {
                    int tgIdx = groups.IndexOf(tg);
                    compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(tg));
                    if (tgIdx > 0)
                    {
                        compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(groups[tgIdx - 1]));
                    }
                }

                compositeCmd.Add(new TableRemoveGroupingCommand(tg, _RdlTable.TableGroups));

                _cmdMgr.DoCommand(compositeCmd);

                RefreshAvailableDataFieldsListView();
            }
            finally
            {
                _ctrl.Cursor = null;
            }
        }

        /// <summary>
        /// The tree's order and content change through commands that the view cannot see, so it is
        /// refreshed by hand after a move or an options edit.
        /// </summary>
        private void RefreshAvailableTableGroupsListView()
        {
            ICollectionView cv = _ctrl.TableGroupsTreeView.ItemsSource as ICollectionView;
            if (cv != null)
            {
                cv.Refresh();
            }
        }

        /// <summary>
        /// Re-applies IsDataFieldNotInGrouping after groups are added or removed, because the
        /// filter depends on table state the view does not track.
        /// </summary>
        private void RefreshAvailableDataFieldsListView()
        {
            ICollectionView cv = _ctrl.AvailableFieldsListView.ItemsSource as ICollectionView;
            if (cv != null)
            {
                cv.Refresh();
            }
        }

        //This traps the generation of table group item containers, so that we can add the context menu to the items
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Partial generator states are ignored; work starts only when all containers exist.
            if (_ctrl.TableGroupsTreeView.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            for (int ii = 0; ii < _ctrl.TableGroupsTreeView.Items.Count; ii++)
            {
                TreeViewItem tgNode = _ctrl.TableGroupsTreeView.ItemContainerGenerator.ContainerFromIndex(ii) as TreeViewItem;
                // This direct cast assumes every top-level tree item is a TableGroup.
                TableGroup tg = (TableGroup)_ctrl.TableGroupsTreeView.Items[ii];

                if (tgNode != null && tg != null)
                {
                    // Generation can happen again after a refresh; the null checks keep an
                    // existing menu or child list instead of replacing it.
                    if (tgNode.ContextMenu == null)
                    {
                        tgNode.ContextMenu = new TableGroupContextMenu(this, tg);
                    }

                    if (tgNode.ItemsSource == null)
                    {
                        // A group's children are its header rows followed by its footer rows,
                        // combined into one list for the tree.
                        CombinedList<TableRow> combinedRows = new CombinedList<TableRow>(tg.Header.TableRows, tg.Footer.TableRows);
                        tgNode.ItemsSource = combinedRows;
					}
                }
            }
        }


        /// <summary>
        /// Moves a group by removing it and reinserting it at targetIdx in one composite command.
        /// For A,B,C, moving B from 1 to 2 leaves A,C after removal, and inserting before index 2
        /// gives A,C,B.
        /// </summary>
        void MoveTableGroup(TableGroup group, TableGroups groups, int targetIdx)
        {
            _ctrl.Cursor = Cursors.Wait;

            try
            {
                int tgIdx = groups.IndexOf(group);

                CompositeCommand compositeCmd = new CompositeCommand(2);

                // The moved group and the group that sat above it lose neighbours, so drilldown is
                // disabled on both before the move.
                compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(group));
                if (tgIdx > 0)
                {
                    compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(groups[tgIdx - 1]));
                }
                // The third neighbour is whichever group will sit just above the moved group once
                // it lands. Moving index 3 up to 2 disables groups 3, 2 and 1. Moving index 0 down
                // to 1 disables 0 and then 1. A move up to index 0 adds no third command.
                if (targetIdx < tgIdx && targetIdx > 0)
                { 
                    compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(groups[targetIdx - 1]));
                }
                else if (targetIdx > tgIdx)
                {
                    compositeCmd.Add(TableDrilldownHelper.DisableDrilldown(groups[targetIdx]));
                }
                // Removal comes before insertion, so targetIdx is read against the list that no
                // longer holds the group.
                compositeCmd.Add(new TableRemoveGroupingCommand(group, groups));
                compositeCmd.Add(new TableInsertGroupingCommand(_RdlTable, group, targetIdx, InsertPosition.Before));
                _cmdMgr.DoCommand(compositeCmd);

                // After the refresh, the moved group is selected again if its tree container
                // exists yet.
                RefreshAvailableTableGroupsListView();

                if (_ctrl.TableGroupsTreeView.ItemContainerGenerator.ContainerFromItem(group) is TreeViewItem)
                {
                    (_ctrl.TableGroupsTreeView.ItemContainerGenerator.ContainerFromItem(group) as TreeViewItem).IsSelected = true;
                }

            }
            finally
            {
                _ctrl.Cursor = null;
            }

        }

        private void MovedownButton_Click(object sender, RoutedEventArgs e)
        {

            TableGroup tg = _ctrl.TableGroupsTreeView.SelectedItem as TableGroup;

            if (tg == null)
            {
                return;
            }

            TableGroups groups = (TableGroups)tg.ParentElement;
            int idx = groups.IndexOf(tg);
            // Only indexes from 0 to Count minus 2 can move down; with three groups, index 2 is
            // already last and is ignored.
            if (idx < 0 || groups.Count - 2 < idx)
            {
                return;
            }

            MoveTableGroup(tg, groups, idx + 1);
        }

        private void MoveupButton_Click(object sender, RoutedEventArgs e)
        {

            TableGroup tg = _ctrl.TableGroupsTreeView.SelectedItem as TableGroup;

            if (tg == null)
            {
                return;
            }

            TableGroups groups = (TableGroups)tg.ParentElement;
            int idx = groups.IndexOf(tg);
            // Only indexes from 1 to Count minus 1 can move up; index 0 is already first.
            if (idx <= 0 || groups.Count - 1 < idx)
            {
                return;
            }

            MoveTableGroup(tg, groups, idx - 1);

        }

        /// <summary>
        /// Opens a modal options dialog for the selected group, or for the selected row when no
        /// group is selected. Only the group case refreshes the tree and restores the selection
        /// afterward.
        /// </summary>
        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            TableGroup tg = _ctrl.TableGroupsTreeView.SelectedItem as TableGroup;

            if (tg != null)
            {
                ModalDialogHost dlg = new ModalDialogHost(true);

                // The dialog is owned by the window that holds the control, so it opens as a modal
                // child of that window.
                dlg.Owner = Window.GetWindow(_ctrl);
                dlg.Presenter = new TableGroupingOptionsPresenter(tg, _cmdMgr, dlg);
                dlg.ShowDialog();

                RefreshAvailableTableGroupsListView();

                if (_ctrl.TableGroupsTreeView.ItemContainerGenerator.ContainerFromItem(tg) is TreeViewItem)
                {
                    (_ctrl.TableGroupsTreeView.ItemContainerGenerator.ContainerFromItem(tg) as TreeViewItem).IsSelected = true;
                }

                return;
            }


            TableRow tr = _ctrl.TableGroupsTreeView.SelectedItem as TableRow;

            if (tr != null)
            {
                ModalDialogHost dlg = new ModalDialogHost(true);

                dlg.Owner = Window.GetWindow(_ctrl);
                dlg.Presenter = new TableGroupingOptionsPresenter(tr, _cmdMgr, dlg);
                dlg.ShowDialog();
            }

        }

        #region IModalDialogPresenter Members

        public Table RdlTable
        {
            get
            {
                return _RdlTable;
			}
		}

        /// <summary>
        /// The title binds straight to a resource string, so it does not change while the dialog is
        /// open.
        /// </summary>
        public BindingBase GetDialogTitleBinding()
        {
            return new Binding { Source = CommonResources.GetString("Designer.TableGroupControl.Title") }; ;
        }

        /// <summary>
        /// The dialog always reports that it returns, but it hands back no object; the edits live
        /// in the table itself.
        /// </summary>
        public bool IsReturning
        {
            get { return true; }
        }

        public object ObjectToBeReturned
        {
            get { return null; }
        }

        #endregion

        #region IControlPresenter Members

        public FrameworkElement View
        {
            get { return _ctrl; }
        }

        #endregion

        #region ICmdDrivenModalDialogPresenter Members

        /// <summary>
        /// Disposing here releases the collection views when the dialog is accepted; true lets the
        /// host close.
        /// </summary>
        public bool OKAction()
        {
            Dispose();
            return true;
        }

        #endregion

        #region IControlPresenter Members


        public void TryFocus()
        {
           //do nothing
        }

        /// <summary>
        /// Returns the same control as View.
        /// </summary>
        public FrameworkElement ViewAsFrameworkElement
        {
            get { return View; }
        }

        #endregion


        /// <summary>
        /// Per-group context menu: sorting entries from SortingContextMenuHelper, a separator, then
        /// commands that add a header row and a footer row.
        /// </summary>
        class TableGroupContextMenu : ContextMenu
        {

            private readonly TableGroup _TG;
            private readonly TableGroupingControlPresenter _Owner;


            public TableGroupContextMenu(TableGroupingControlPresenter owner, TableGroup tableGroup)
            {
                _Owner = owner;
                _TG = tableGroup;


                SortingContextMenuHelper.AddSortingItemsToContextMenu(tableGroup, this, _Owner._cmdMgr);

                this.Items.Add(new Separator());

                MenuItem addHeaderRow = new MenuItem();
                addHeaderRow.Header = CommonResources.GetString("Designer.TableGroupControl.AddHeaderRow");
                addHeaderRow.Click += this.AddHeaderRowClick;
                this.Items.Add(addHeaderRow);

                MenuItem addFooterRow = new MenuItem();
                addFooterRow.Header = CommonResources.GetString("Designer.TableGroupControl.AddFooterRow");
                addFooterRow.Click += this.AddFooterRowClick;
                this.Items.Add(addFooterRow);


            }

            void AddHeaderRowClick(object sender, RoutedEventArgs e)
            {

                // Inserting before index Count appends the new row after the group's existing
                // header rows.
                IUndoableCommand cmd = TableCommandFactory.CreateInsertGroupHeaderRowCommand(_TG, TableDefaults.RowSize,
                                                                                             _TG.Header.TableRows.Count,
                                                                                             InsertPosition.Before);
                _Owner._cmdMgr.DoCommand(cmd);


            }

            void AddFooterRowClick(object sender, RoutedEventArgs e)
            {

                // The footer row is likewise appended after the existing footer rows.
                IUndoableCommand cmd = TableCommandFactory.CreateInsertGroupFooterRowCommand(_TG, TableDefaults.RowSize, _TG.Footer.TableRows.Count, InsertPosition.Before);
                _Owner._cmdMgr.DoCommand(cmd);

            }
        }

		#region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set even when disposing is false, but cleanup of the views happens only on
        /// the disposing path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CleanupCore();
                }
            }
            _disposed = true;
        }

		#endregion
	}
}
