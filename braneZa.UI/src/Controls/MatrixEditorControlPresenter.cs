/*
 * Connects a matrix editing view to an RDL matrix and turns each view event into undoable commands
 * run through one command manager. View events include adding, moving and removing row labels,
 * column labels and values, picking a data set, and switching the intersection mode. The
 * constructor selects or resynchronises the data set, trims empty groupings, binds filtered label
 * lists, creates the intersection implementation that owns the values list, and only then attaches
 * the view handlers. Value edits go to that implementation, which is replaced when the
 * intersection mode changes, while row and column label edits are built here. A DataSetName change
 * on the matrix, including one from undo, reselects the picker, and Dispose, which OKAction calls,
 * unbinds everything.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Templates;
using TorriRa.Logging;
using TorriRa.RDL;
using static TorriRa.Sdk.Constants;
using TorriRa.Sdk.Commands;
using TorriRa.Common;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.ReportControls;
using TorriRa.Sdk;
using TorriRa.UI.Controls.Internals;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Provides Presentation Logic for MatrixEditorControl
    /// </summary>
    public class MatrixEditorControlPresenter : IModalDialogPresenter, IControlPresenter, ICmdDrivenModalDialogPresenter, IDisposable
    {
        #region Data Members
        private const int TextBoxHeightPadding = 8;
        private const int TextBoxWidthPadding = 0;
        /// <summary>
        /// Set by Dispose(bool) so that CleanupCore runs on the first Dispose call only; later
        /// calls find it true and do nothing.
        /// </summary>
        private bool _disposed = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Convenience method to create a dialog for matrix editor
        /// </summary>
        public static Window CreateMatrixEditorDialog(Report ownerRdlReport, UIEngine ownerUIEngine, ICommandManager cmdManager)
        {
            // Each dialog gets its own wizard command manager. The presenter issues every edit
            // through it, while the caller's cmdManager is passed only to the host together with
            // it.
            IWizardCommandManager wizardCmdMgr = new WizardCommandManager();
            CmdDrivenModalDialogHost dialogHost = new CmdDrivenModalDialogHost(wizardCmdMgr, cmdManager);
            // The presenter built here goes through the Report constructor, so a new default
            // matrix is created for the report before the editor is wired up.
            dialogHost.Init(new MatrixEditorControlPresenter(ownerRdlReport, ownerUIEngine, wizardCmdMgr), CommonResources.GetString("UIControl.MatrixEditorControl.Title"));
            // The host is tied to the owner's parent window before it is returned, so the caller
            // only has to show it.
            ownerUIEngine.AssociateDialogToParentWindow(dialogHost);
            return dialogHost;
        }

        /// <summary>
        /// Convenience method to create a dialog for matrix editor
        /// </summary>
        public static Window CreateMatrixEditorDialog(Matrix rdlMatrix, UIEngine ownerUIEngine, ICommandManager cmdManager)
        {
            // Same setup as the report overload, but the presenter edits the given existing matrix
            // instead of creating a default one.
            IWizardCommandManager wizardCmdMgr = new WizardCommandManager();
            CmdDrivenModalDialogHost dialogHost = new CmdDrivenModalDialogHost(wizardCmdMgr, cmdManager);
            dialogHost.Init(new MatrixEditorControlPresenter(rdlMatrix, ownerUIEngine, wizardCmdMgr), CommonResources.GetString("UIControl.MatrixEditorControl.Title"));
            ownerUIEngine.AssociateDialogToParentWindow(dialogHost);
            return dialogHost;
        }

        /// <summary>
        /// Creates an RDL Matrix and initializes the presenter
        /// </summary>
        /// <param name="ownerRdlReport">RDL report that will own the new matrix</param>
        /// <param name="ownerUIEngine">UIEngine for Matrix creation</param>
        public MatrixEditorControlPresenter(Report ownerRdlReport, UIEngine ownerUIEngine, ICommandManager cmdManager)
            : this(MatrixControl.CreateDefaultRdlMatrix(ownerRdlReport, cmdManager), ownerUIEngine, cmdManager)
        {
        }

        /// <summary>
        /// Initializes the Matrix editor control presenter
        /// </summary>
        /// <param name="rdlMatrix">RDL Matrix object that will be manipulated by the MatrixEditorController</param>
        /// <param name="ownerUIEngine">UIEngine for Matrix editing</param>
        public MatrixEditorControlPresenter(Matrix rdlMatrix, UIEngine ownerUIEngine, ICommandManager cmdManager)
            : this(rdlMatrix, ownerUIEngine, cmdManager, new MatrixEditorControl(cmdManager))
        { }

        /// <summary>
        /// Initializes the Matrix editor control presenter
        /// </summary>
        /// <param name="rdlMatrix">RDL Matrix object that will be manipulated by the MatrixEditorController</param>
        /// <param name="ownerUIEngine">UIEngine for Matrix editing</param>
        /// <param name="backgroundBrush">Background brush</param>
        public MatrixEditorControlPresenter(Matrix rdlMatrix, UIEngine ownerUIEngine, ICommandManager cmdManager, System.Windows.Media.Brush backgroundBrush)
            : this(rdlMatrix, ownerUIEngine, cmdManager, new MatrixEditorControl(cmdManager, backgroundBrush))
        { }

        /// <summary>
        /// Initializes the Matrix editor control presenter
        /// </summary>
        /// <param name="rdlMatrix">RDL Matrix object that will be manipulated by the MatrixEditorController</param>
        /// <param name="ownerUIEngine">UIEngine for Matrix editing</param>
        public MatrixEditorControlPresenter(Matrix rdlMatrix, UIEngine ownerUIEngine, ICommandManager cmdManager, IMatrixEditorControl view)
        {
            // These fields are assigned first because ViewAsIMatrixEditorControl and
            // OwnerRdlReport, used in every later step, read _View and _RdlMatrix.
            this._RdlMatrix = rdlMatrix;
            this._OwnerUIEngine = ownerUIEngine;
            this._CmdMgr = cmdManager;
            this._View = view;
            // The field browser wraps the view's field picker. Its collection starts empty and is
            // filled only by DataSetPicker_SelectionChanged from the picked data set.
            this._DataFieldPresenter = new FieldBrowserControlPresenter(ViewAsIMatrixEditorControl.DataFieldPickerCtrl, this._OwnerUIEngine);
            this._DataFieldPresenter.FieldsCollection = new FieldsCollection();

            // The handler is attached before the picker is bound and before ResyncDataSetName runs
            // below, so every selection the picker makes from here on rebuilds the field list.
            ViewAsIMatrixEditorControl.DataSetPickerCtrl.SelectionChanged += new SelectionChangedEventHandler(DataSetPicker_SelectionChanged);
            ViewAsIMatrixEditorControl.DataSetPickerCtrl.ItemsSource = this.OwnerRdlReport.DataSets;

            //Remove empty column and row groupings
            MatrixEditorUtils.RemoveEmptyColumnGroupings(this._RdlMatrix, this._CmdMgr);
            // Both cleanups run before the label views and the intersection implementation are
            // built, so those see the trimmed grouping structure.
            MatrixEditorUtils.RemoveEmptyRowGroupings(this._RdlMatrix, this._CmdMgr);

            // Subscribed before the default data set is applied below, so a DataSetName change
            // raised by that command reaches ResyncDataSetName and the picker follows it.
            this._RdlMatrix.PropertyChanged += RdlMatrix_PropertyChanged;
            if (string.IsNullOrEmpty(this._RdlMatrix.DataSetName))
            {
                // With no data sets the matrix keeps an empty name and the picker stays
                // unselected. With several, the first in the report's list is taken.
                if (this.OwnerRdlReport.DataSets.Count > 0)
                {
                    // The name is set through a command rather than by selecting the picker, so
                    // the change goes through the command manager like every other edit.
                    DataSet ds = this.OwnerRdlReport.DataSets[0];
                    DataSetNameChangeCommand cmd = new DataSetNameChangeCommand(this._RdlMatrix, ds.Name);
                    _CmdMgr.DoCommand(cmd);
                }
            }
            else
            {
                // An existing name is only mirrored into the picker. If no data set has that name,
                // the picker stays unselected and the field list stays empty.
                ResyncDataSetName();
            }
            // The label lists show only groupings that pass the non-empty-text dynamic filters.
            // They are DisposableListCollectionView instances so that CleanupCore can find and
            // dispose them through the view's item sources.
            ICollectionView collView = new DisposableListCollectionView(this._RdlMatrix.ColumnGroupings);
            collView.Filter = new Predicate<object>(MatrixEditorUtils.IsNonEmptyTextDynamicColumnGrouping);
            ViewAsIMatrixEditorControl.ColumnLabelsItemsSource = collView;
            // The variable is reused for the row list, because the view now holds the column list.
            collView = new DisposableListCollectionView(this._RdlMatrix.RowGroupings);
            collView.Filter = new Predicate<object>(MatrixEditorUtils.IsNonEmptyTextDynamicRowGrouping);
            ViewAsIMatrixEditorControl.RowLabelsItemsSource = collView;

            // CreateImpl picks the implementation that fits the matrix. That implementation owns
            // the values list, and its SetupViewValuesItemSrc must follow creation and every
            // replacement.
            this._intersectionImpl = MatrixEditorIntersectionImpl.CreateImpl(this._RdlMatrix, ViewAsIMatrixEditorControl, this._CmdMgr);
            this._intersectionImpl.SetupViewValuesItemSrc();

            // The view starts in the mode the current implementation reports. Switching modes is
            // offered for every type except Mixed.
            ViewAsIMatrixEditorControl.IntersectionMode = _intersectionImpl.IntersectionType;
            ViewAsIMatrixEditorControl.IsIntersectonModeChangeEnabled = 
                (this._intersectionImpl.IntersectionType != MatrixEditorIntersectionType.Mixed);

            // Handlers are attached last, after the label lists and the intersection
            // implementation exist, because the handlers use both.
            ViewAsIMatrixEditorControl.AddColumnLabel += new MatrixEditorEventHandler<Field>(View_AddColumnLabel);
            ViewAsIMatrixEditorControl.AddRowLabel += new MatrixEditorEventHandler<Field>(View_AddRowLabel);
            ViewAsIMatrixEditorControl.AddValue += new MatrixEditorEventHandler<Field>(View_AddValue);

            // Move events carry the item and a direction. The row and column handlers below turn
            // each direction into a target index.
            ViewAsIMatrixEditorControl.MoveColumnLabel
                += new MatrixEditorItemMoveEventHandler<ColumnGrouping>(View_MoveColumnLabel);
            ViewAsIMatrixEditorControl.MoveRowLabel 
                += new MatrixEditorItemMoveEventHandler<RowGrouping>(View_MoveRowLabel);
            ViewAsIMatrixEditorControl.MoveValue
                += new MatrixEditorItemMoveEventHandler<MatrixCell>(View_MoveValue);

            // Remove events pass the grouping or cell itself. The label handlers decide between
            // deleting it and blanking it.
            ViewAsIMatrixEditorControl.RemoveColumnLabel += new MatrixEditorEventHandler<ColumnGrouping>(View_RemoveColumnLabel);
            ViewAsIMatrixEditorControl.RemoveRowLabel += new MatrixEditorEventHandler<RowGrouping>(View_RemoveRowLabel);
            ViewAsIMatrixEditorControl.RemoveValue += new MatrixEditorEventHandler<MatrixCell>(View_RemoveValue);

            // A mode change replaces _intersectionImpl, so every value handler works on whichever
            // implementation is current at the time of the event.
            ViewAsIMatrixEditorControl.ChangeIntersectionMode 
                += new MatrixEditorEventHandler<MatrixEditorIntersectionType>(View_ChangeIntersectionMode);       
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// IMatrixEditorControl view
        /// </summary>
        public IMatrixEditorControl ViewAsIMatrixEditorControl
        {
            // Returns the view given at construction, which is the same object that View and
            // ViewAsFrameworkElement expose as a Control.
            get { return this._View; }
        }

        /// <summary>
        /// Rdl Matrix object 
        /// </summary>
        public Matrix RdlMatrix
        {
            // Returns the matrix being edited. In the Report constructor path this is the matrix
            // created there.
            get { return this._RdlMatrix; }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// RDL Report associated with the matrix
        /// </summary>
        private Report OwnerRdlReport
        {
            // The report is reached through the matrix, so the data set list and the default names
            // always come from the report that owns the edited matrix.
            get { return this.RdlMatrix.OwnerReport; }
        }
        #endregion

        #region Event Handlers
        void RdlMatrix_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DataSetName is handled. The same path runs when an undo or redo changes the
            // name, keeping the picker in step with the matrix.
            switch (e.PropertyName)
            {
                case "DataSetName":
                    {
                        ResyncDataSetName();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Syncs the combo box value to the DataSet associated with the Matrix
        /// The value can be set to an unexpected value if a DataSet is deleted due to command unrolling
        /// </summary>
        private void ResyncDataSetName()
        {
            // The picker items are compared by name with a culture-aware, case-sensitive
            // comparison, and the first match wins.
            string dataSetName = this.RdlMatrix.DataSetName;
            foreach (DataSet ds in this.ViewAsIMatrixEditorControl.DataSetPickerCtrl.Items)
            {
                // If no item matches, SelectedItem is left as it was, so the picker can keep
                // showing a data set the matrix no longer names.
                if (string.Compare(ds.Name, dataSetName, StringComparison.CurrentCulture) == 0)
                {
                    // When this changes the selection, DataSetPicker_SelectionChanged runs, but
                    // because the names already match it only rebuilds the field list and issues
                    // no command.
                    ViewAsIMatrixEditorControl.DataSetPickerCtrl.SelectedItem = ds;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs for user picks and for programmatic selection too, including ResyncDataSetName and
        /// unbinding the picker in CleanupCore. The field list is rebuilt from the selected data
        /// set. With no selection it stays empty and no command is issued. A selection also writes
        /// the data set name to the matrix as an undoable command when it differs from the current one.
        /// </summary>
        void DataSetPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first so that fields from the previous data set never remain, including when
            // the selection becomes null.
            this._DataFieldPresenter.FieldsCollection.Clear();
            DataSet ds = ViewAsIMatrixEditorControl.DataSetPickerCtrl.SelectedItem as DataSet;
            if (ds != null)
            {
                // The field browser then lists only the fields of the newly selected data set.
                this._DataFieldPresenter.FieldsCollection.Add(new SingleDatasetCategory(ds));
                // This guard stops a loop: the command's name change comes back through
                // ResyncDataSetName, which selects the same item, so no second command is issued
                // and no extra undo entry appears.
                if (string.Compare(ds.Name, this.RdlMatrix.DataSetName, StringComparison.CurrentCulture) != 0)
                {
                    IUndoableCommand cmd = new DataSetNameChangeCommand(this._RdlMatrix, ds.Name);
                    this._CmdMgr.DoCommand(cmd);
                }
            }
        }

        private void View_ChangeIntersectionMode(IMatrixEditorControl sender, MatrixEditorIntersectionType newIntersectionMode)
        {
            // A wait cursor is shown while the implementation is rebuilt, and the previous cursor
            // is restored afterwards whether or not the rebuild succeeded.
            System.Windows.Input.Cursor saveCursor = View.Cursor;
            View.Cursor = System.Windows.Input.Cursors.Wait;
            // The old implementation unbinds its values list before it is replaced, so the view is
            // never bound to two sources.
            this._intersectionImpl.CleanupViewValuesItemsSrc();
            try
            {
                // If creation throws, the assignment never happens and the old implementation
                // stays current. The error is logged and shown, and the old implementation is
                // rebound below.
                this._intersectionImpl = _intersectionImpl.CreateImplForNewIntersectionMode(newIntersectionMode);
            }
            catch (Exception ex)
            {
                Logger.Error("ViewAsIMatrixEditorControl_ChangeIntersectionMode() exception caught when creating new impl: " + ex.Message);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
            View.Cursor = saveCursor;
            // This rebinds the values list for whichever implementation is current now, the new
            // one on success or the old one after a failure.
            this._intersectionImpl.SetupViewValuesItemSrc();
            return;
        }

        /// <summary>
        /// How a field becomes a value depends on the current intersection mode, so the choice is
        /// left to the implementation.
        /// </summary>
        private void View_AddValue(IMatrixEditorControl sender, Field dataField)
        {
            this._intersectionImpl.AddValue(dataField);
            return;
        }

        private void View_AddRowLabel(IMatrixEditorControl sender, Field dataField)
        {
            // Get the new label text
            string fieldExpr = RDLUtil.GetDefaultFieldExpression(dataField, this._RdlMatrix.RowGroupings);
            // Make sure the label is no more that a specific width
            string size = MatrixDefaults.ColumnSize;
            // Filled by the search below. Only the grouping it returns is used afterwards.
            int outerMostEmptyTextboxGroupIdx = -1;

            IUndoableCommand rowLabelCmd = null;
            // Try to find a row that has a blank textbox
            RowGrouping rowGrouping = null;
            // An outer dynamic row grouping with blank text is reused instead of adding a new
            // level. Its text, display name and group expression are set together as one composite
            // command, so a single undo reverts all three.
            if (MatrixEditorUtils.FindOuterMostEmptyTextDynamicRowGrouping(this._RdlMatrix.RowGroupings, out rowGrouping, out outerMostEmptyTextboxGroupIdx) == true)
            {
                Textbox textBox = (Textbox)rowGrouping.DynamicRows.ReportItem;
                
                CompositeCommand tmpRowLabelCmd = new CompositeCommand(3);
                IUndoableCommand textCommand  = TextChangeCommand.CreateCommand(textBox, fieldExpr);
                // The text change is added only when CreateCommand returns one. The display name
                // and expression commands are always added.
                if (textCommand != null)
                {
                    tmpRowLabelCmd.Add(textCommand);
                }
                // The display name is a report-wide default derived from the field name, generated
                // through the owner report.
                tmpRowLabelCmd.Add(new DisplayNameChangeCommand(rowGrouping.DynamicRows.Grouping,
                        this._RdlMatrix.OwnerReport.DefaultName(IdentifiableKeyType.DisplayName, IdentifiableElementType.Grouping, dataField.Name)));
                tmpRowLabelCmd.Add(new UpdateGroupingExpressionCommand(rowGrouping.DynamicRows.Grouping.GroupExpressions, fieldExpr));
                rowLabelCmd = tmpRowLabelCmd;
            }
            else
            {
                // insert new dynamic group command
                TorriRa.RDL.Expression expr = ExpressionFactory.CreateExpression(fieldExpr);
                // We need to determine the correct location to insert.  We will insert as the first child
                // of the inner most dynamic row grouping.  If none exist, we will insert at the top
                int targetIndex = MatrixEditorUtils.GetInnerMostDynamicRowGroupingIndex(this._RdlMatrix.RowGroupings);
                InsertPosition pos = InsertPosition.After;
                if (targetIndex < 0)
                {
                    targetIndex = 0;
                    pos = InsertPosition.Before;
                }
                rowLabelCmd = new InsertDynamicRowGroupingCommand(this._RdlMatrix, dataField.Name, expr, size, targetIndex, pos);
            }

            // Whichever command was built runs as one entry in the command manager.
            this._CmdMgr.DoCommand(rowLabelCmd);
            // Now the impl can clean up any empty row groupings 
            MatrixEditorUtils.RemoveEmptyRowGroupings(this.RdlMatrix, this._CmdMgr);
            // The reused grouping's text changed without the collection changing, so the filtered
            // list must re-run its filter to show it.
            RefreshRowLabelsList();
            return;
        }

        /// <summary>
        /// Mirrors View_AddRowLabel on the column structures: an outer blank dynamic column
        /// grouping is reused, otherwise a new one is inserted after the innermost dynamic column
        /// grouping, or before index 0 when none exist.
        /// </summary>
        private void View_AddColumnLabel(IMatrixEditorControl sender, Field dataField)
        {
            // Get the new label text
            string fieldExpr = RDLUtil.GetDefaultFieldExpression(dataField, this._RdlMatrix.ColumnGroupings);
            // Make sure the label is no more that a specific width
            string size = MatrixDefaults.RowSize;
            int outerMostEmptyTextboxGroupIdx = -1;

            IUndoableCommand columnLabelCmd = null;
            // Try to find a column that has a blank textbox
            ColumnGrouping colGrouping = null;
            // Reusing a blank grouping sets its text, display name and group expression in one
            // composite command, so undo restores them together.
            if (MatrixEditorUtils.FindOuterMostEmptyTextDynamicColumnGrouping(this._RdlMatrix.ColumnGroupings, out colGrouping, out outerMostEmptyTextboxGroupIdx) == true)
            {
                Textbox textBox = (Textbox)colGrouping.DynamicColumns.ReportItem;

                CompositeCommand tmpColumnLabelCmd = new CompositeCommand(3);
                IUndoableCommand textCommand = TextChangeCommand.CreateCommand(textBox, fieldExpr);
                if (textCommand != null)
                {
                    tmpColumnLabelCmd.Add(textCommand);
                }
                tmpColumnLabelCmd.Add(new DisplayNameChangeCommand(colGrouping.DynamicColumns.Grouping,
                        this._RdlMatrix.OwnerReport.DefaultName(IdentifiableKeyType.DisplayName, IdentifiableElementType.Grouping, dataField.Name)));
                tmpColumnLabelCmd.Add(new UpdateGroupingExpressionCommand(colGrouping.DynamicColumns.Grouping.GroupExpressions, fieldExpr));
                columnLabelCmd = tmpColumnLabelCmd;
            }
            else
            {
                // insert new dynamic column grouping command
                TorriRa.RDL.Expression expr = ExpressionFactory.CreateExpression(fieldExpr);
                // We need to determine the correct location to insert.  We will insert as the first child
                // of the inner most dynamic column grouping.  If none exist, we will insert at the top
                int targetIndex = MatrixEditorUtils.GetInnerMostDynamicColumnGroupingIndex(this._RdlMatrix.ColumnGroupings);
                // Example: with the innermost dynamic column grouping at index 2, the new grouping
                // goes after index 2. With none, it goes before index 0.
                InsertPosition pos = InsertPosition.After;
                if (targetIndex < 0)
                {
                    targetIndex = 0;
                    pos = InsertPosition.Before;
                }
                columnLabelCmd = new InsertDynamicColumnGroupingCommand(this._RdlMatrix, dataField.Name, expr, size, targetIndex, pos);
            }

            // After the command runs, empty column groupings are trimmed and the filtered list is
            // refreshed, for the same reasons as on the row side.
            this._CmdMgr.DoCommand(columnLabelCmd);
            // Now the impl can clean up any empty column groupings 
            MatrixEditorUtils.RemoveEmptyColumnGroupings(this.RdlMatrix, this._CmdMgr);
            RefreshColumnLabelsList();
            return;
        }

        /// <summary>
        /// Builds a default expression for the field against the matrix filters and adds an
        /// equality filter with a fixed literal value as one undoable command.
        /// </summary>
        private void View_AddReportFilter(IMatrixEditorControl sender, Field dataField)
        {
            string reportFilter = RDLUtil.GetDefaultFieldExpression(dataField, this._RdlMatrix.Filters);
            IUndoableCommand reportFilterCmd = new AddFilterCommand(this._RdlMatrix.Filters, reportFilter, FilterOperator.Equal, "MyFilterValue");
            this._CmdMgr.DoCommand(reportFilterCmd);
        }

        /// <summary>
        /// Update the column group structure appropriately
        /// </summary>
        private void View_MoveColumnLabel(IMatrixEditorControl sender, MatrixEditorItemMoveEventArgs<ColumnGrouping> eventArgs)
        {
            // Each direction maps to one handler. An unknown direction is logged and changes
            // nothing.
            switch (eventArgs.MoveDirection)
            {
                case MatrixEditorItemMoveType.MoveDown:
                    {
                        HandleMoveColumnGroupingDown(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveToBeginning:
                    {
                        HandleMoveColumnGroupingToBeginning(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveToEnd:
                    {
                        HandleMoveColumnGroupingToEnd(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveUp:
                    {
                        HandleMoveColumnGroupingUp(eventArgs.ItemToMove);
                        break;
                    }
                default:
                    {
                        Logger.Error("View_MoveColumnLabel() unhandled move type: " + eventArgs.MoveDirection.ToString());
                        break;
                    }
            }
        }

        private void HandleMoveColumnGroupingDown(ColumnGrouping itemToMove)
        {
            // A grouping moves down only while it lies before the innermost dynamic grouping, so
            // the innermost one and anything after it stay where they are.
            int innerMostIdx = MatrixEditorUtils.GetInnerMostDynamicColumnGroupingIndex(this._RdlMatrix.ColumnGroupings);
            int currIdx = this._RdlMatrix.ColumnGroupings.IndexOf(itemToMove);
            if (innerMostIdx > currIdx)
            {
                // Drilldown is turned off on the item and its current neighbours before the move.
                // The next grouping is included only when it is not the innermost one.
                MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx - 1]);
                }
                // Example: with [G0,G1,G2] and the innermost at 2, moving G0 also clears G1, but
                // moving G1 leaves G2 alone because 2 > 2 is false.
                if (innerMostIdx > currIdx + 1)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx + 1]);
                }
                MoveColumnGroupingCore(itemToMove, currIdx + 1);
            }
            return;
        }

        private void HandleMoveColumnGroupingToEnd(ColumnGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.ColumnGroupings.IndexOf(itemToMove);
            int innerMostIdx = MatrixEditorUtils.GetInnerMostDynamicColumnGroupingIndex(this._RdlMatrix.ColumnGroupings);
            // Same bounds as a move down, but the target is the index the innermost dynamic
            // grouping had before the item was removed.
            if (innerMostIdx > currIdx)
            {
                MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx - 1]);
                }
                MoveColumnGroupingCore(itemToMove, innerMostIdx);
            }
            return;
        }

        private void HandleMoveColumnGroupingToBeginning(ColumnGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.ColumnGroupings.IndexOf(itemToMove);
            // A grouping already at index 0 cannot move to the beginning, so nothing happens for
            // it.
            if (currIdx > 0)
            {
                MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx - 1]);
                }
                MoveColumnGroupingCore(itemToMove, 0);
            }
            return;
        }

        private void HandleMoveColumnGroupingUp(ColumnGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.ColumnGroupings.IndexOf(itemToMove);
            // Moving up changes the item's neighbours on both sides of its new position, so the
            // groupings at currIdx - 1 and currIdx - 2 have drilldown turned off too.
            if (currIdx > 0)
            {
                MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx - 1]);;
                }
                if (currIdx > 1)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.ColumnGroupings[currIdx - 2]); ;
                }
                // Example: in [G0,G1,G2], moving G2 clears drilldown on G2, G1 and G0, then places
                // G2 before index 1, giving [G0,G2,G1].
                MoveColumnGroupingCore(itemToMove, currIdx - 1);
            }
            return;
        }

        private void MoveColumnGroupingCore(ColumnGrouping itemToMove, int endIdx)
        {
            // Remove and insert form one composite, so a move is a single undo step.
            CompositeCommand cmd = new CompositeCommand(2);
            cmd.Add(RemoveColumnGroupingCommand.CreateCommand(itemToMove));
            // The insert is added after the remove, so endIdx counts positions in the list without
            // the moved item. Moving G0 down in [G0,G1,G2] removes it to give [G1,G2], and
            // inserting before index 1 gives [G1,G0,G2].
            cmd.Add(new InsertColumnGroupingCommand(this._RdlMatrix, itemToMove, endIdx, InsertPosition.Before));
            this._CmdMgr.DoCommand(cmd);
            return;
        }

        /// <summary>
        /// Update the row group structure appropriately
        /// </summary>
        private void View_MoveRowLabel(IMatrixEditorControl sender, MatrixEditorItemMoveEventArgs<RowGrouping> eventArgs)
        {
            // Row moves follow the same direction mapping as columns, using the row drilldown
            // helper and row commands.
            switch (eventArgs.MoveDirection)
            {
                case MatrixEditorItemMoveType.MoveDown:
                    {
                        HandleMoveRowGroupingDown(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveToBeginning:
                    {
                        HandleMoveRowGroupingToBeginning(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveToEnd:
                    {
                        HandleMoveRowGroupingToEnd(eventArgs.ItemToMove);
                        break;
                    }
                case MatrixEditorItemMoveType.MoveUp:
                    {
                        HandleMoveRowGroupingUp(eventArgs.ItemToMove);
                        break;
                    }
                default:
                    {
                        Logger.Error("View_MoveRowLabel() unhandled move type: " + eventArgs.MoveDirection.ToString());
                        break;
                    }
            }
        }

        private void HandleMoveRowGroupingUp(RowGrouping itemToMove)
        {
            // Same rule as the column move up: a move is possible only from index 1 onwards, and
            // drilldown is cleared on the item and up to two groupings before it.
            int currIdx = this._RdlMatrix.RowGroupings.IndexOf(itemToMove);
            if (currIdx > 0)
            {
                MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx - 1]);
                }
                if (currIdx > 1)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx - 2]); ;
                }
                MoveRowGroupingCore(itemToMove, currIdx - 1);
            }
            return;
        }

        private void HandleMoveRowGroupingDown(RowGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.RowGroupings.IndexOf(itemToMove);
            int innerMostDynamicRowGroupIdx = MatrixEditorUtils.GetInnerMostDynamicRowGroupingIndex(this._RdlMatrix.RowGroupings);

            // A row grouping can move down only while it lies before the innermost dynamic row
            // grouping. The next grouping loses drilldown only when it is not that innermost one.
            if (innerMostDynamicRowGroupIdx > currIdx)
            {
                MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx - 1]);
                }
                if (innerMostDynamicRowGroupIdx > currIdx + 1)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx + 1]);
                }
                MoveRowGroupingCore(itemToMove, currIdx + 1);
            }
            return;
        }

        private void HandleMoveRowGroupingToBeginning(RowGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.RowGroupings.IndexOf(itemToMove);
            // A row grouping already at index 0 is left unchanged.
            if (currIdx > 0)
            {
                MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx - 1]);
                }
                MoveRowGroupingCore(itemToMove, 0);
            }
            return;
        }

        private void HandleMoveRowGroupingToEnd(RowGrouping itemToMove)
        {
            int currIdx = this._RdlMatrix.RowGroupings.IndexOf(itemToMove);
            int innerMostDynamicRowGroupIdx = MatrixEditorUtils.GetInnerMostDynamicRowGroupingIndex(this._RdlMatrix.RowGroupings);
            // The target is the innermost dynamic row grouping's index from before the removal,
            // and the move happens only when the item lies before it.
            if (innerMostDynamicRowGroupIdx > currIdx)
            {
                MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToMove);
                if (currIdx > 0)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, this._RdlMatrix.RowGroupings[currIdx - 1]);
                }
                MoveRowGroupingCore(itemToMove, innerMostDynamicRowGroupIdx);
            }
            return;
        }

        private void MoveRowGroupingCore(RowGrouping itemToMove, int endIdx)
        {
            // Remove and insert run as one composite, so endIdx is read against the list without
            // the moved row grouping, and undo reverts the whole move.
            CompositeCommand cmd = new CompositeCommand(2);
            cmd.Add(RemoveRowGroupingCommand.CreateCommand(itemToMove));
            cmd.Add(new InsertRowGroupingCommand(this._RdlMatrix, itemToMove, endIdx, InsertPosition.Before));
            this._CmdMgr.DoCommand(cmd);
            return;
        }

        private void View_MoveValue(IMatrixEditorControl sender, MatrixEditorItemMoveEventArgs<MatrixCell> eventArgs)
        {
            // Value ordering depends on the intersection mode, so the direction and cell go to the
            // current implementation unchanged.
            this._intersectionImpl.MoveValue(eventArgs.MoveDirection, eventArgs.ItemToMove);
        }

        private void View_RemoveColumnLabel(IMatrixEditorControl sender, ColumnGrouping itemToRemove)
        {
            // The grouping's parent collection decides the path: with several groupings the item
            // is deleted, but the last one is kept and only blanked.
            ColumnGroupings columnGrouping = itemToRemove.ParentElement as ColumnGroupings;
            if (columnGrouping.Count > 1)
            {
                // this could hose up drilldowns
                int toBeRemovedIdx = columnGrouping.IndexOf(itemToRemove);
                // Disable drilldowns for grouping
                MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToRemove);
                // The grouping before the removed one loses drilldown too, because its neighbour
                // is about to change.
                if (toBeRemovedIdx > 0)
                {
                    MatrixColumnDrilldownHelper.DisableDrilldown(this._CmdMgr, columnGrouping[toBeRemovedIdx - 1]);
                }
                IUndoableCommand cmd = RemoveColumnGroupingCommand.CreateCommand(itemToRemove);
                this._CmdMgr.DoCommand(cmd);
            }
            else
            {
                // For the last grouping, nothing happens unless its report item is a Textbox.
                Textbox textBox = itemToRemove.DynamicColumns.ReportItem as Textbox;
                if (textBox != null)
                {                   
                    IUndoableCommand textChangeCmd = TextChangeCommand.CreateCommand(textBox, string.Empty);
                    // A non-dynamic grouping only has its text cleared, as a single command, and
                    // the method returns without touching grouping data.
                    if (MatrixEditorUtils.IsDynamicColumnGrouping(itemToRemove) == false)
                    {
                        this._CmdMgr.DoCommand(textChangeCmd);
                        return;
                    }
                    // For a dynamic grouping, the text, the display name, reset to a default built
                    // from the matrix name, and the group expression, cleared, are reset together
                    // in one undoable composite.
                    CompositeCommand compCmd = new CompositeCommand(3);
                    compCmd.Add(textChangeCmd);

                    compCmd.Add(new DisplayNameChangeCommand(itemToRemove.DynamicColumns.Grouping, itemToRemove.OwnerReport.DefaultGroupingName(IdentifiableKeyType.DisplayName, GroupingElementType.Grouping, this._RdlMatrix.Name)));
                    compCmd.Add(new UpdateGroupingExpressionCommand(itemToRemove.DynamicColumns.Grouping.GroupExpressions, string.Empty));
                    this._CmdMgr.DoCommand(compCmd);
                    // The blanked grouping now fails the non-empty-text filter, so the list must
                    // be refreshed to hide it.
                    RefreshColumnLabelsList();
                }
            } 
        }

        private void View_RemoveRowLabel(IMatrixEditorControl sender, RowGrouping itemToRemove)
        {
            // Mirrors View_RemoveColumnLabel: with several row groupings the item is deleted,
            // otherwise the last one is blanked through the same text, display name and expression
            // commands.
            RowGroupings rowGrouping = itemToRemove.ParentElement as RowGroupings;
            if (rowGrouping.Count > 1)
            {
                // this could hose up drilldowns
                int toBeRemovedIdx = rowGrouping.IndexOf(itemToRemove);
                // Disable drilldowns for grouping
                MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, itemToRemove);
                // The grouping before the removed one loses drilldown as well, as on the column
                // side.
                if (toBeRemovedIdx > 0)
                {
                    MatrixRowDrilldownHelper.DisableDrilldown(this._CmdMgr, rowGrouping[toBeRemovedIdx - 1]);
                }
                IUndoableCommand cmd = RemoveRowGroupingCommand.CreateCommand(itemToRemove);
                this._CmdMgr.DoCommand(cmd);
            } 
            else
            {
                Textbox textBox = itemToRemove.DynamicRows.ReportItem as Textbox;
                if (textBox != null)
                {                   
                    IUndoableCommand textChangeCmd = TextChangeCommand.CreateCommand(textBox, string.Empty);
                    // A non-dynamic last row grouping only has its text cleared.
                    if (MatrixEditorUtils.IsDynamicRowGrouping(itemToRemove) == false)
                    {
                        this._CmdMgr.DoCommand(textChangeCmd);
                        return;
                    }
                    CompositeCommand compCmd = new CompositeCommand(3);
                    compCmd.Add(textChangeCmd);

                    compCmd.Add(new DisplayNameChangeCommand(itemToRemove.DynamicRows.Grouping, itemToRemove.OwnerReport.DefaultGroupingName(IdentifiableKeyType.DisplayName, GroupingElementType.Grouping, this._RdlMatrix.Name)));
                    compCmd.Add(new UpdateGroupingExpressionCommand(itemToRemove.DynamicRows.Grouping.GroupExpressions, string.Empty));
                    this._CmdMgr.DoCommand(compCmd);
                    // Refreshing re-runs the row filter so that the blanked grouping disappears
                    // from the row labels.
                    RefreshRowLabelsList();
                }
            } 
        }

        private void View_RemoveValue(IMatrixEditorControl sender, MatrixCell itemToRemove)
        {
            // Removing a value is handled by the current intersection implementation, whatever the
            // mode.
            this._intersectionImpl.RemoveValue(itemToRemove);
            return;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Performs the actual cleanup of the matrix editor
        /// </summary>
        private void CleanupCore()
        {
            // The label lists are found through the view's item sources, so a source that is not a
            // DisposableListCollectionView is skipped rather than disposed.
            DisposableListCollectionView collectionView = this.ViewAsIMatrixEditorControl.ColumnLabelsItemsSource as DisposableListCollectionView;
            if (collectionView != null)
            {
                collectionView.Dispose();
            }
            collectionView = this.ViewAsIMatrixEditorControl.RowLabelsItemsSource as DisposableListCollectionView;
            if (collectionView != null)
            {
                collectionView.Dispose();
            }
            // The intersection implementation unbinds its own values source before the view's
            // sources are set to null below.
            if (this._intersectionImpl != null)
            {
                this._intersectionImpl.CleanupViewValuesItemsSrc();
            }
            ViewAsIMatrixEditorControl.ColumnLabelsItemsSource = null;
            ViewAsIMatrixEditorControl.RowLabelsItemsSource = null;
            ViewAsIMatrixEditorControl.ValuesItemsSource = null;
            // Unbinding the picker clears its selection, and the resulting selection change
            // empties the field list without issuing a command.
            ViewAsIMatrixEditorControl.DataSetPickerCtrl.ItemsSource = null;

            this._DataFieldPresenter.Close();
            // Detaching from the matrix keeps later DataSetName changes, for example from undo
            // after the dialog closes, from reaching this presenter and its view.
            this._RdlMatrix.PropertyChanged -= RdlMatrix_PropertyChanged;
        }

        /// <summary>
        /// Simple method to refresh the row labels item source because we may add or remove rows
        /// </summary>
        private void RefreshRowLabelsList()
        {
            // Refresh re-runs the filter. It is needed because a label's text can change without
            // any change to the groupings collection. After cleanup the source is null and nothing
            // happens.
            ICollectionView collView = this.ViewAsIMatrixEditorControl.RowLabelsItemsSource as ICollectionView;
            if (collView != null)
            {
                collView.Refresh();
            }
        }

        /// <summary>
        /// Simple method to refresh the column labels item source because we may add or remove columns
        /// </summary>
        private void RefreshColumnLabelsList()
        {
            // Same as the row refresh, applied to the column label list.
            ICollectionView collView = this.ViewAsIMatrixEditorControl.ColumnLabelsItemsSource as ICollectionView;
            if (collView != null)
            {
                collView.Refresh();
            }
        }

        private void RefreshValuesList()
        {
            // The values list belongs to the current intersection implementation, so refreshing it
            // is left to that implementation.
            this._intersectionImpl.RefreshViewValuesList();
            return;
        }
        #endregion

        #region IModalDialogPresenter Members
        public BindingBase GetDialogTitleBinding()
        {
            // The binding's source is a string looked up once from resources, and with no path the
            // title binds to that string itself.
            return new Binding() { Source = CommonResources.GetString("Designer.MatrixEditorControlPresenter.Title") };
        }

        /// <summary>
        /// Since this is a master-detail dialog
        /// </summary>
        public bool IsReturning
        {
            // Always true for this presenter.
            get { return true; }
        }

        /// <summary>
        /// Since this is a master-detail dialog we don't care about making the return
        /// the same type as the caller provided
        /// </summary>
        public object ObjectToBeReturned
        {
            // Always null. Edits reach the matrix through commands rather than through a returned
            // object.
            get { return null; }
        }

        /// <summary>
        /// Return the view control
        /// </summary>
        public System.Windows.FrameworkElement View
        {
            // The view is cast with 'as', so this is null when the view is not a WPF Control.
            get { return this._View as System.Windows.Controls.Control; ; }
        }

        /// <summary>
        /// This will get called when the dialog needs to close
        /// and OK was clicked.
        /// </summary>
        /// <returns>AOK means proceed with action</returns>
        public bool OKAction()
        {
            // Cleanup happens on the OK path, so after OK the presenter is unbound from the view,
            // the picker and the matrix.
            Dispose();
            // Never cancel OK click because any changes are already committed to the DOM
            return true;
        }

        /// <summary>
        /// In this dialog no particular window should get focus
        /// because the dialogs main window already has it
        /// </summary>
        public void TryFocus()
        {
        }
        #endregion

        #region IPresenter Members

        public FrameworkElement ViewAsFrameworkElement
        {
            // Returns the same object as View.
            get { return View; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Implement Dispose to allow the caller to cleanup
        /// and avoid WPF memory leaks
        /// </summary>
        public void Dispose()
        {
            // The public entry point. Cleanup itself happens in Dispose(bool) and runs only on the
            // first call.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only the first call with disposing true runs CleanupCore. The flag is set on every
            // call, so later calls skip the cleanup.
            if (this._disposed == false)
            {
                if (disposing)
                {
                    CleanupCore();
                }
            }
            this._disposed = true;
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Static, so all presenters share one logger.
        /// </summary>
        private static ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(MatrixEditorControlPresenter));

        /// <summary>
        /// This is the only non-readonly field in the class, because View_ChangeIntersectionMode
        /// replaces it.
        /// </summary>
        private MatrixEditorIntersectionImpl _intersectionImpl;
        private readonly Matrix _RdlMatrix;
        private readonly UIEngine _OwnerUIEngine;
        private readonly IMatrixEditorControl _View;
        /// <summary>
        /// Created in the constructor around the view's field picker and closed in CleanupCore.
        /// </summary>
        private readonly FieldBrowserControlPresenter _DataFieldPresenter;
        /// <summary>
        /// Every edit from this presenter goes through this manager. When the presenter is built by
        /// CreateMatrixEditorDialog it is the per-dialog wizard command manager.
        /// </summary>
        private readonly ICommandManager _CmdMgr;
        #endregion
    }
}
