/*
 * Lets a user build a report matrix by dropping data fields onto three lists (column groupings,
 * row groupings and values), picking a move, sort, drilldown or delete action from each list
 * item's context menu, and setting an intersection mode with a three-state check box. The control
 * never edits the report itself: every gesture is turned into an event carrying the dropped Field,
 * the affected item with a move direction, or the new mode, and subscribers apply the change. The
 * constructor sets the cell templates, hooks the drop handlers and hooks each list's container
 * generator, so a context menu is attached once the list's item containers exist. The nested menus
 * call back into the owner's private Fire methods, and the column and row menus hand the owner's
 * command manager to the sorting and drilldown helpers. Writing IntersectionMode changes the check
 * box, whose Checked, Unchecked or Indeterminate handler then raises ChangeIntersectionMode.
 */
namespace TorriRa.UI.Controls {
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using TorriRa.Common;
    using TorriRa.BusinessLayer;
    using TorriRa.RDL;
    using TorriRa.UI.Appearance;
    using TorriRa.UI.ReportContextMenus;

    /// <summary>
    /// The MatrixEditorControl provides a simple interface for constructing a matrix within a report.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class MatrixEditorControl : MatrixEditorControlBase, IMatrixEditorControl {
        /// <summary>
        /// Initializes a new instance of the MatrixEditorControl class.
        /// </summary>
        public MatrixEditorControl(ICommandManager cmdManager) : this(cmdManager, null) {
        }

        /// <summary>
        /// Initializes a new instance of the MatrixEditorControl class.
        /// </summary>
        public MatrixEditorControl(ICommandManager cmdManager, Brush backgroundBrush) {
            // Kept only so the column and row context menus can pass it to the sorting and
            // drilldown helpers through the CommandManager property.
            _CmdManager = cmdManager;

            // With a null brush the Background property is not touched, so the one-argument
            // constructor leaves it as the base class or style set it.
            if (backgroundBrush != null) {
                Background = backgroundBrush;
            }

            // Make MatrixEditor<T>  aware of it's datatemplate.
            GridView view;

            // Each list's View is cast to GridView and its first column gets its template, so this
            // throws if a list uses another view type or has no columns.
            view = (GridView) ColumnLabelsList.View;
            view.Columns[0].CellTemplate = DataTemplates.MatrixEditorDynamicColumnGroupingDataTemplate;

            view = (GridView) RowLabelsList.View;
            view.Columns[0].CellTemplate = DataTemplates.MatrixEditorDynamicRowGroupingDataTemplate;

            view = (GridView) ValuesList.View;
            view.Columns[0].CellTemplate = DataTemplates.MatrixEditorValueDataTemplate;

            // Register event handlers
            ColumnLabelsList.Drop += new DragEventHandler(ColumnLabelsList_Drop);
            // Each drop handler accepts only data stored under the data field format that holds a
            // Field, so drops of other data are ignored.
            RowLabelsList.Drop    += new DragEventHandler(RowLabelsList_Drop);

            ValuesList.Drop       += new DragEventHandler(ValuesList_Drop);


            // Turn on drag/drop down.
            ColumnLabelsList.AllowDrop = true;
            // Without AllowDrop, WPF does not raise Drop on these lists and the handlers above
            // never run.
            RowLabelsList.AllowDrop = true;
            ValuesList.AllowDrop = true;

            // generate the context menus for the items 
            ColumnLabelsList.ItemContainerGenerator.StatusChanged += delegate(object sender, EventArgs e) { ItemContainerGenerator_StatusChanged<ColumnGrouping>(ColumnLabelsList, this); };
            RowLabelsList.ItemContainerGenerator.StatusChanged += delegate(object sender, EventArgs e) { ItemContainerGenerator_StatusChanged<RowGrouping>(RowLabelsList, this); };
            ValuesList.ItemContainerGenerator.StatusChanged += delegate(object sender, EventArgs e) { ItemContainerGenerator_StatusChanged<MatrixCell>(ValuesList, this); };

            // Setup defaults
            IntersectionModeCtrl.IsChecked = false;

            // Register event handlers
            IntersectionModeCtrl.Checked += new RoutedEventHandler(IntersectionModeCtrl_Checked);
            IntersectionModeCtrl.Unchecked += new RoutedEventHandler(IntersectionModeCtrl_Unchecked);
            IntersectionModeCtrl.Indeterminate += new RoutedEventHandler(IntersectionModeCtrl_Indeterminate);
        }

        #region Event handlers
        public event MatrixEditorEventHandler<Field> AddReportFilter;

        /// <summary>
        /// Raised from the drop handler of the matching list with the dropped Field; nothing is
        /// raised when the drop carries no Field.
        /// </summary>
        public event MatrixEditorEventHandler<Field> AddColumnLabel;

        public event MatrixEditorEventHandler<Field> AddRowLabel;

        public event MatrixEditorEventHandler<Field> AddValue;

        /// <summary>
        /// Raised with the new mode whenever the box changes state, including changes made through
        /// the IntersectionMode setter.
        /// </summary>
        public event MatrixEditorEventHandler<MatrixEditorIntersectionType> ChangeIntersectionMode;
        
        /// <summary>
        /// Raised from the context menus with the item the menu was built for and the chosen
        /// direction; the subscriber does the reordering.
        /// </summary>
        public event MatrixEditorItemMoveEventHandler<ColumnGrouping> MoveColumnLabel;

        public event MatrixEditorItemMoveEventHandler<RowGrouping> MoveRowLabel;

        public event MatrixEditorItemMoveEventHandler<MatrixCell> MoveValue;

        /// <summary>
        /// Raised from the Delete item of the context menu with the item the menu belongs to.
        /// </summary>
        public event MatrixEditorEventHandler<ColumnGrouping> RemoveColumnLabel;

        public event MatrixEditorEventHandler<RowGrouping> RemoveRowLabel;

        public event MatrixEditorEventHandler<MatrixCell> RemoveValue;

        private void ReportFilterList_Drop(object sender, DragEventArgs e) {
            if (AddReportFilter != null) {
                Field field = e.Data.GetData(UI.UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
                
                if (field != null) {
                    AddReportFilter(this, field);
                }
            }
        }

        /// <summary>
        /// The subscriber check comes first, so the drag data is not read at all when nobody
        /// listens; the cast with "as" turns a payload of another type into null, which is then
        /// dropped silently.
        /// </summary>
        private void ColumnLabelsList_Drop(object sender, DragEventArgs e) {
            if (AddColumnLabel != null) {
                Field field = e.Data.GetData(UI.UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
                
                if (field != null) {
                    AddColumnLabel(this, field);
                }
            }
        }

        private void RowLabelsList_Drop(object sender, DragEventArgs e) {
            if (AddRowLabel != null) {
                Field field = e.Data.GetData(UI.UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
                
                if (field != null) {
                    AddRowLabel(this, field);
                }
            }
        }

        private void ValuesList_Drop(object sender, DragEventArgs e) {
            if (AddValue != null) {
                Field field = e.Data.GetData(UI.UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
                
                if (field != null) {
                    AddValue(this, field);
                }
            }
        }

        /// <summary>
        /// Checked means IsChecked is true, which IntersectionMode reports as Vertical.
        /// </summary>
        private void IntersectionModeCtrl_Checked(Object sender, RoutedEventArgs e) {
            if (ChangeIntersectionMode != null) {
                ChangeIntersectionMode(this, MatrixEditorIntersectionType.Vertical);
            }
        }

        /// <summary>
        /// Fires when IsChecked becomes null, as the IntersectionMode setter does for Mixed.
        /// </summary>
        private void IntersectionModeCtrl_Indeterminate(Object sender, RoutedEventArgs e) {
            if (ChangeIntersectionMode != null) {
                ChangeIntersectionMode(this, MatrixEditorIntersectionType.Mixed);
            }
        }

        private void IntersectionModeCtrl_Unchecked(Object sender, RoutedEventArgs e) {
            if (ChangeIntersectionMode != null) {
                ChangeIntersectionMode(this, MatrixEditorIntersectionType.Horizontal);
            }
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Chooses a template by the item's runtime type: a ColumnGrouping with DynamicColumns, a
        /// RowGrouping with DynamicRows, an RDLOneItemContainer or a Filter. A ColumnGrouping whose
        /// DynamicColumns is null matches none of these and falls through to the base selector.
        /// </summary>
        private class MatrixEditorDataTemplateSelector : DataTemplateSelector {
            /// <summary>
            /// The selector keeps no state, so a single shared instance serves every list.
            /// </summary>
            public static readonly DataTemplateSelector Instance = new MatrixEditorDataTemplateSelector();

            public override DataTemplate SelectTemplate(object item, DependencyObject container) {
                ColumnGrouping col;
                RowGrouping row;

                if (item is ColumnGrouping) {
                    col = (ColumnGrouping) item;

                    if ((col.DynamicColumns != null)) {
                        return DataTemplates.MatrixEditorDynamicColumnGroupingDataTemplate;
                    }
                }
                
                if (item is RowGrouping) {
                    row = (RowGrouping) item;

                    if ((row.DynamicRows != null)) {
                        return DataTemplates.MatrixEditorDynamicRowGroupingDataTemplate;
                    }
                }
                
                if (item is RDLOneItemContainer) {
                    return DataTemplates.MatrixEditorValueDataTemplate;
                }
                
                if (item is Filter) {
                    return DataTemplates.MatrixEditorFilterDataTemplate;
                }

                return base.SelectTemplate(item, container);
            }
        }

        /// <summary>
        /// Builds four move items, the sorting items, the drilldown items and Delete, with
        /// separators between the groups, for one column grouping; every action goes back through
        /// the owner control's Fire methods.
        /// </summary>
        private class ColumnContextMenu : GenericContextMenuBase<ColumnGrouping> {
            private readonly MatrixEditorControl _OwnerCtrl;

            internal ColumnContextMenu(ColumnGrouping columnGrouping, MatrixEditorControl owner)
                : base(columnGrouping) {
                // Only dynamic column groupings are accepted, because the sorting items are built
                // from DynamicColumns; the status-changed helper passes every ColumnGrouping in
                // the list without checking this.
                if (columnGrouping.DynamicColumns == null) {
                    throw new ArgumentException("columnGrouping");
                }

                if (owner == null) {
                    throw new ArgumentNullException("owner");
                }

                _OwnerCtrl = owner;

                MenuItem item;

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveUp");
                item.Click += new RoutedEventHandler(HandleMoveUp);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveDown");
                item.Click += new RoutedEventHandler(HandleMoveDown);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToBeginning");
                item.Click += new RoutedEventHandler(HandleMoveToBeginning);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToEnd");
                item.Click += new RoutedEventHandler(HandleMoveToEnd);
                Items.Add(item);

                Items.Add(new System.Windows.Controls.Separator());

                // Sorting applies to the grouping's DynamicColumns, and the items run commands
                // through the owner's command manager.
                SortingContextMenuHelper.AddSortingItemsToContextMenu(columnGrouping.DynamicColumns, this, _OwnerCtrl.CommandManager);

                Items.Add(new System.Windows.Controls.Separator());

                // Drilldown items get the whole grouping rather than only its DynamicColumns.
                ColumnDrilldownContextMenuHelper.AddDrilldownItemsToContextMenu(columnGrouping, this, _OwnerCtrl.CommandManager);

                Items.Add(new System.Windows.Controls.Separator());

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.Delete");
                item.Click += new RoutedEventHandler(HandleDelete);
                Items.Add(item);
            }

            private void HandleMoveDown(Object sender, RoutedEventArgs e) {
                FireMoveColumnLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveDown);
            }

            private void HandleMoveToEnd(Object sender, RoutedEventArgs e) {
                _OwnerCtrl.FireMoveColumnLabelEvent(_OwnerItem, MatrixEditorItemMoveType.MoveToEnd);
            }

            private void HandleMoveToBeginning(Object sender, RoutedEventArgs e) {
                FireMoveColumnLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveToBeginning);
            }

            private void HandleMoveUp(Object sender, RoutedEventArgs e) {
                FireMoveColumnLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveUp);
            }

            /// <summary>
            /// Event subscribers run synchronously inside the Fire call, so the wait cursor shows
            /// on this menu for their whole run and the previous cursor returns once they finish.
            /// </summary>
            private void FireMoveColumnLabelEventWithWaitCursor(MatrixEditorItemMoveType moveDirection) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireMoveColumnLabelEvent(_OwnerItem, moveDirection);
                Cursor = oldCursor;
            }

            /// <summary>
            /// Same wait-cursor pattern as the move actions, wrapped around the remove event.
            /// </summary>
            private void HandleDelete(Object sender, RoutedEventArgs e) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireRemoveColumnLabelEvent(_OwnerItem);
                Cursor = oldCursor;
            }
        }

        /// <summary>
        /// Mirrors ColumnContextMenu for row groupings, building sorting items from DynamicRows and
        /// using the row drilldown helper.
        /// </summary>
        private class RowContextMenu : GenericContextMenuBase<RowGrouping> {
            private readonly MatrixEditorControl _OwnerCtrl;

            internal RowContextMenu(RowGrouping rowGrouping, MatrixEditorControl owner)
                : base(rowGrouping) {
                // Only dynamic row groupings are accepted, because the sorting items are built
                // from DynamicRows.
                if (rowGrouping.DynamicRows == null) {
                    throw new ArgumentException("rowGrouping");
                }

                if (owner == null) {
                    throw new ArgumentNullException("owner");
                }

                _OwnerCtrl = owner;

                MenuItem item;

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveUp");
                item.Click += new RoutedEventHandler(HandleMoveUp);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveDown");
                item.Click += new RoutedEventHandler(HandleMoveDown);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToBeginning");
                item.Click += new RoutedEventHandler(HandleMoveToBeginning);
                Items.Add(item);


                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToEnd");
                item.Click += new RoutedEventHandler(HandleMoveToEnd);
                Items.Add(item);

                Items.Add(new System.Windows.Controls.Separator());

                SortingContextMenuHelper.AddSortingItemsToContextMenu(rowGrouping.DynamicRows, this, _OwnerCtrl.CommandManager);

                Items.Add(new Separator());

                RowDrilldownContextMenuHelper.AddDrilldownItemsToContextMenu(rowGrouping, this, _OwnerCtrl.CommandManager);

                Items.Add(new System.Windows.Controls.Separator());

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.Delete");
                item.Click += new RoutedEventHandler(HandleDelete);
                Items.Add(item);
            }

            private void HandleMoveUp(Object sender, RoutedEventArgs e) {
                FireMoveRowLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveUp);
            }

            private void HandleMoveDown(Object sender, RoutedEventArgs e) {
                FireMoveRowLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveDown);
            }

            private void HandleMoveToBeginning(Object sender, RoutedEventArgs e) {
                FireMoveRowLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveToBeginning);
            }

            private void HandleMoveToEnd(Object sender, RoutedEventArgs e) {
                FireMoveRowLabelEventWithWaitCursor(MatrixEditorItemMoveType.MoveToEnd);
            }

            private void FireMoveRowLabelEventWithWaitCursor(MatrixEditorItemMoveType moveDirection) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireMoveRowLabelEvent(_OwnerItem, moveDirection);
                Cursor = oldCursor;
            }

            private void HandleDelete(Object sender, RoutedEventArgs e) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireRemoveRowLabelEvent(_OwnerItem);
                Cursor = oldCursor;
            }
        }

        /// <summary>
        /// Value cells get only the move items and Delete, with no sorting or drilldown, and any
        /// non-null cell is accepted.
        /// </summary>
        private class ValueContextMenu : GenericContextMenuBase<MatrixCell> {
            private readonly MatrixEditorControl _OwnerCtrl;

            public ValueContextMenu(MatrixCell matrixCell, MatrixEditorControl owner)
                : base(matrixCell) {
                if (matrixCell == null) {
                    throw new ArgumentNullException("matrixCell");
                }

                if (owner == null) {
                    throw new ArgumentNullException("owner");
                }

                _OwnerCtrl = owner;

                MenuItem item;

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveUp");
                item.Click += new RoutedEventHandler(HandleMoveUp);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveDown");
                item.Click += new RoutedEventHandler(HandleMoveDown);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToBeginning");
                item.Click += new RoutedEventHandler(HandleMoveToBeginning);
                Items.Add(item);

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.MoveToEnd");
                item.Click += new RoutedEventHandler(HandleMoveToEnd);
                Items.Add(item);

                Items.Add(new System.Windows.Controls.Separator());

                item = new MenuItem();
                item.Header = CommonResources.GetString("Designer.Delete");
                item.Click += new RoutedEventHandler(HandleDelete);
                Items.Add(item);
            }

            private void HandleMoveUp(Object sender, RoutedEventArgs e) {
                FireMoveValueEventWithWaitCursor(MatrixEditorItemMoveType.MoveUp);
            }

            private void HandleMoveDown(Object sender, RoutedEventArgs e) {
                FireMoveValueEventWithWaitCursor(MatrixEditorItemMoveType.MoveDown);
            }

            private void HandleMoveToBeginning(Object sender, RoutedEventArgs e) {
                FireMoveValueEventWithWaitCursor(MatrixEditorItemMoveType.MoveToBeginning);
            }

            private void HandleMoveToEnd(Object sender, RoutedEventArgs e) {
                FireMoveValueEventWithWaitCursor(MatrixEditorItemMoveType.MoveToEnd);
            }

            /// <summary>
            /// Shows the wait cursor on this menu while MoveValue subscribers run, then restores
            /// the previous cursor.
            /// </summary>
            private void FireMoveValueEventWithWaitCursor(MatrixEditorItemMoveType moveDirection) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireMoveValueEvent(_OwnerItem, moveDirection);
                Cursor = oldCursor;
            }

            private void HandleDelete(Object sender, RoutedEventArgs e) {
                Cursor oldCursor = Cursor;
                Cursor = Cursors.Wait;
                _OwnerCtrl.FireRemoveValueEvent(_OwnerItem);
                Cursor = oldCursor;
            }
        }
        #endregion  // Helpers

        #region IMatrixEditorControl Members
        /// <summary>
        /// Assigning a new source makes the list regenerate its containers, which runs the
        /// status-changed helper again and attaches menus to the new items.
        /// </summary>
        public IEnumerable ColumnLabelsItemsSource {
            get { return ColumnLabelsList.ItemsSource; }
            set { ColumnLabelsList.ItemsSource = value; }
        }

        public IEnumerable RowLabelsItemsSource {
            get { return RowLabelsList.ItemsSource; }
            set { RowLabelsList.ItemsSource = value; }
        }

        public IEnumerable ValuesItemsSource {
            get { return ValuesList.ItemsSource; }
            set { ValuesList.ItemsSource = value; }
        }

        /// <summary>
        /// The field picker and data set picker are exposed directly so a caller can fill and
        /// observe them; this control only receives the fields they produce, through drops.
        /// </summary>
        public FieldBrowserControl DataFieldPickerCtrl {
            get { return DataFieldPicker; }
        }

        public ComboBox DataSetPickerCtrl {
            get { return DataSetPicker; }
        }

        /// <summary>
        /// The inverse of the check box handlers: null gives Mixed, false gives Horizontal and true
        /// gives Vertical.
        /// </summary>
        public MatrixEditorIntersectionType IntersectionMode {
            get {
                if (IntersectionModeCtrl.IsChecked == null) {
                    return MatrixEditorIntersectionType.Mixed;
                } else if (IntersectionModeCtrl.IsChecked == false) {
                    return MatrixEditorIntersectionType.Horizontal;
                } else  {
                    return MatrixEditorIntersectionType.Vertical;
                } 
            }

            set {
                // Comparing first avoids a needless assignment; a real change fires the matching
                // box event and so ChangeIntersectionMode. For example, with the box unchecked
                // (Horizontal), setting Vertical assigns true, Checked fires, and subscribers
                // receive Vertical. A value outside the three cases leaves the box as it is.
                if (value != IntersectionMode) {
                    switch (value) {
                        case MatrixEditorIntersectionType.Horizontal:
                            IntersectionModeCtrl.IsChecked = false;
                            break;

                        case MatrixEditorIntersectionType.Vertical:
                            IntersectionModeCtrl.IsChecked = true;
                            break;

                        case MatrixEditorIntersectionType.Mixed:
                            IntersectionModeCtrl.IsChecked = null;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Disabling the box stops the user from changing the mode but still lets code set it
        /// through IntersectionMode.
        /// </summary>
        public Boolean IsIntersectonModeChangeEnabled {
            get { return IntersectionModeCtrl.IsEnabled; }
            set { IntersectionModeCtrl.IsEnabled = value; }
        }

        #endregion


        #region Member data
        private ICommandManager  _CmdManager;

        /// <summary>
        /// Reference to the command manager.
        /// </summary>
        private ICommandManager  CommandManager {
            get { return _CmdManager; }
        }
        #endregion


        #region Event raisers


        /// <summary>
        /// Each raiser does nothing when the event has no subscribers; move events wrap the item
        /// and the direction in one argument object.
        /// </summary>
        private void FireMoveColumnLabelEvent(ColumnGrouping movedItem, MatrixEditorItemMoveType moveDirection) {
            if (MoveColumnLabel != null) {
                MoveColumnLabel(this, new MatrixEditorItemMoveEventArgs<ColumnGrouping>(movedItem, moveDirection));
            }
        }

        private void FireMoveRowLabelEvent(RowGrouping movedItem, MatrixEditorItemMoveType moveDirection) {
            if (MoveRowLabel != null) {
                MoveRowLabel(this, new MatrixEditorItemMoveEventArgs<RowGrouping>(movedItem, moveDirection));
            }
        }

        private void FireMoveValueEvent(MatrixCell movedItem, MatrixEditorItemMoveType moveDirection) {
            if (MoveValue != null) {
                MoveValue(this, new MatrixEditorItemMoveEventArgs<MatrixCell>(movedItem, moveDirection));
            }
        }

        /// <summary>
        /// Remove events pass the item itself, with no wrapper.
        /// </summary>
        private void FireRemoveColumnLabelEvent(ColumnGrouping removedItem) {
            if (RemoveColumnLabel != null) {
                RemoveColumnLabel(this, removedItem);
            }
        }

        private void FireRemoveRowLabelEvent(RowGrouping removedItem) {
            if (RemoveRowLabel != null) {
                RemoveRowLabel(this, removedItem);
            }
        }
        private void FireRemoveValueEvent(MatrixCell removedItem) {
            if (RemoveValue != null) {
                RemoveValue(this, removedItem);
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Only ContainersGenerated matters; at other stages containers may not exist yet.
        /// </summary>
        private static void ItemContainerGenerator_StatusChanged<T>(ListView list, MatrixEditorControl ctrl) where T : class {
            if (list.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) return;

            // A container can be null for an item the list has not realized, and such an item is
            // skipped for now. Items that are not of type T are also skipped. An existing menu is
            // kept, so each container gets at most one. For example, with three items and two
            // realized containers, only those two get menus on this pass.
            for (int i = 0; i < list.Items.Count; ++i) {
                ListViewItem item = list.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                T lItem = list.Items[i] as T;

                if (item != null && lItem != null && item.ContextMenu == null) {
                    item.ContextMenu = CreateItemContextMenu(lItem, ctrl);
                }
            }
        }

        /// <summary>
        /// Dispatches on the item's runtime type to the matching menu class; the only callers pass
        /// ColumnGrouping, RowGrouping or MatrixCell items, so the NotSupportedException branch is
        /// for any other type.
        /// </summary>
        private static ContextMenu CreateItemContextMenu<T>(T item, MatrixEditorControl ctrl) {
            if (item is ColumnGrouping) {
                return new ColumnContextMenu(item as ColumnGrouping, ctrl);
            } else if (item is RowGrouping) {
                return new RowContextMenu(item as RowGrouping, ctrl);
            } else if (item is MatrixCell) {
                return new ValueContextMenu(item as MatrixCell, ctrl);
            } else {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
