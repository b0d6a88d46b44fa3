/*
 * Modal dialog that edits one chart grouping through an IGroupingSortingAdaptor: its name, its
 * ordered list of grouping expressions and its label. The list is filled from the adaptor or by
 * dropping data fields onto it. Each row gets a context menu that calls back into the dialog to
 * edit or delete that row. OK validates the inputs and turns each changed value into an undoable
 * command, run through a private command manager and collected in ExecutedCommand for the caller.
 * Closing without a true DialogResult undoes every command run here and empties ExecutedCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using RDLReport = TorriRa.RDL.Report;
using RDLExpression = TorriRa.RDL.Expression;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk.Commands;

using TorriRa.UI.Controls;
using TorriRa.UI.GroupingSortingAdaptors;
using TorriRa.UI.ReportControls;

using TorriRa.RDL;
using System.Threading;

namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for GroupingSortingDialog.xaml
    /// </summary>
    public partial class GroupingSortingDialog : Window
    {
        private static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(GroupingSortingDialog));
        
        private RDL.Chart _RdlChart = null;
        private IGroupingSortingAdaptor _GroupingSortingAdaptor = null;

        /// <summary>
        /// Private to this dialog, so closing with cancel undoes exactly the commands issued here
        /// and nothing else.
        /// </summary>
        private ICommandManager _CommandManager = null;
        /// <summary>
        /// Accumulates every command run on OK; the caller reads it through ExecutedCommand after a
        /// true result.
        /// </summary>
        private CompositeCommand _ExecuteCommand = null;

        /// <summary>
        /// Field references in DataFieldFormat form, offered as the label combo box choices.
        /// </summary>
        private Collection<string> _DataSetFields;
        private ReportControl _ReportControl;

        /// <summary>
        /// Backs the expression list box; row i in the list shows item i here, which the
        /// context-menu wiring relies on.
        /// </summary>
        private ObservableCollection<GroupingExpressionDisplayElement> _groupingExps;
        private FieldBrowserControlPresenter _dataFieldPresenter;

        public GroupingSortingDialog(RDL.Chart rdlChart, IGroupingSortingAdaptor groupingSortingAdaptor, ReportControl reportControl)
        {
            // InitializeComponent must run first because it creates the named controls used below.
            this.InitializeComponent();            
            _ReportControl = reportControl;
            _RdlChart = rdlChart;
            _GroupingSortingAdaptor = groupingSortingAdaptor;
            _CommandManager = new UICommandManager();
            _ExecuteCommand = new CompositeCommand();
            _groupingExps = new ObservableCollection<GroupingExpressionDisplayElement>();

            this.Background = new System.Windows.Media.SolidColorBrush(Appearance.Styles.PropertyDialogBox_BackgroundColor);
                        
            _dataFieldPresenter = new FieldBrowserControlPresenter(dataFieldPicker, reportControl.UIEngine);
            this._dataFieldPresenter.FieldsCollection = new FieldsCollection();
            // Clear collection, it is a clone of the generic picker.
            this._dataFieldPresenter.FieldsCollection.Clear();

            // The picker offers only the chart's own dataset, looked up by DataSetName.
            SingleDatasetCategory category = new SingleDatasetCategory(this._RdlChart.OwnerReport.DataSets[this._RdlChart.DataSetName]);
            this._dataFieldPresenter.FieldsCollection.Add(category);

            // Handlers are attached before InitalizeDialogWithRDLValues sets ItemsSource, so the
            // generator status change for the initial rows already reaches the context-menu code.
            this.SubscribeEventHandlers();
            this.ConstructDataSetFields();
            this.InitalizeDialogWithRDLValues();
        }

        private void ConstructDataSetFields()
        {
            // A missing dataset leaves _DataSetFields empty rather than failing.
            DataSet dataSet = this._RdlChart.OwnerReport.DataSets[this._RdlChart.DataSetName];

            this._DataSetFields = new Collection<string>();

            if (dataSet != null)
            {
                foreach (RDL.Field field in dataSet.Fields)
                {
                    this._DataSetFields.Add(string.Format(CommonResources.GetString("Designer.Expression.DataFieldFormat"), field.DataField));
                }
            }
        }

        private void InitalizeDialogWithRDLValues()
        {
            IGroupingSortingAdaptor adaptor = this._GroupingSortingAdaptor;

            // No grouping yet means the dialog is creating one: it gets the adaptor's next display
            // name and starts with no expressions.
            if (adaptor.RdlGrouping == null)
            {
                this.txtGroupingName.Text = adaptor.NextGroupingDisplayName;
            }
            else
            {
                this.txtGroupingName.Text = adaptor.GroupingDisplayName;

                foreach (RDLExpression exp in adaptor.GroupingExpressions)
                {
                    this._groupingExps.Add(new GroupingExpressionDisplayElement(exp));
                }//foreach
            }

            this.lstGroupingExpressions.ItemsSource = this._groupingExps;

            this.cmbGroupingLabel.ItemsSource = this._DataSetFields;            
            // HandleOk compares this text with the adaptor's label to decide whether a label
            // command is needed.
            this.cmbGroupingLabel.Text = this._GroupingSortingAdaptor.GroupingLabel;
        }

        private void SubscribeEventHandlers()
        {
            this.lstGroupingExpressions.PreviewDrop += new DragEventHandler(HandleLstGroupingExpressionsPreviewDrop);
            this.lstGroupingExpressions.ItemContainerGenerator.StatusChanged += new EventHandler(HandleItemContainerGeneratorStatusChanged);

            this.btnLabelExpBuilder.Click += new RoutedEventHandler(this.HandleBuildGroupLabelExpression);
            this.Loaded += new RoutedEventHandler(HandleLoaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.HandleClosing);
            this._btnOk.Click += new RoutedEventHandler(this.HandleOk);
            this._btnClose.Click += new RoutedEventHandler(this.HandleClose);
            this.KeyDown += new System.Windows.Input.KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.HandlePreviewKeyDown);
        }//SubscribeEventHandlers

        private void UnSubscribeEventHandlers()
        {
        }

        public CompositeCommand ExecutedCommand
        {
            get
            {
                return this._ExecuteCommand;
            }//get
        }//ExecutedCommand

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The row template is taken from the window resources once the window has loaded.
            this.lstGroupingExpressions.ItemTemplate = this.Resources["GroupingExpTemplate"] as DataTemplate;
        }//HandleLoaded

        private void HandleBuildGroupLabelExpression(object sender, RoutedEventArgs e)
        {
            ExpressionEditorControl dialog = new ExpressionEditorControl(this.cmbGroupingLabel.Text, this._ReportControl.ExpressionList, this._RdlChart);            
            dialog.Owner = this;

            bool? dialogResult = dialog.ShowDialog();
            // Only an explicit OK in the editor replaces the label; cancel or close keeps the
            // current text.
            if (dialogResult.HasValue && dialogResult.Value)
            {                
                this.cmbGroupingLabel.Text = dialog.ExpressionString;                              
            }
        }//HandleBuildGroupLabelExpression


        private void HandleEditExpression(GroupingExpressionDisplayElement groupExp)
        {
            // LaunchExpressionEditor returns the unchanged input when the editor is cancelled, so
            // a cancel reaches the equality test below and changes nothing.
            string calculateStr = this.LaunchExpressionEditor(groupExp.ActualValue, this._RdlChart);
            if (calculateStr == null)
            {
                return;
            }

            // An identical result leaves the element in field mode; any difference, including a
            // hand edit of a field reference, turns it into a calculation.
            if (!calculateStr.Equals(groupExp.ActualValue, StringComparison.CurrentCulture))
            {
                groupExp.SetCalculation(calculateStr);
            }
        }//HandleEditExpression

        private void HandleDeleteExpression(GroupingExpressionDisplayElement groupExp)
        {
            // Removal touches only the backing collection; the adaptor is not changed until OK.
            this._groupingExps.Remove(groupExp);
        }//HandleDeleteExpression
        
        private void HandleItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // This runs for every status change; only a finished generation pass has containers to
            // decorate.
            if (this.lstGroupingExpressions.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            for (int i = 0; i < this._groupingExps.Count; i++)
            {
                // Containers can be null for rows not currently generated; those are skipped and
                // picked up on a later pass.
                ListBoxItem lstItem = this.lstGroupingExpressions.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (lstItem == null)
                {
                    continue;
                }

                // Rows that already have a menu keep it, so repeated passes after adds and removes
                // attach menus only to new containers.
                if (lstItem.ContextMenu != null)
                {
                    continue;
                }

                lstItem.ContextMenu = new GroupingExpressionContextMenu(this._groupingExps[i], this.HandleEditExpression, this.HandleDeleteExpression);
            }//for

        }//HandleItemContainerGeneratorStatusChanged

        private void HandleLstGroupingExpressionsPreviewDrop(object sender, DragEventArgs e)
        {
            // Only data in the designer's field drag-and-drop format is accepted; other drops are
            // ignored here.
            Field dataField = e.Data.GetData(UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
            if (dataField == null)
            {
                return;
            }

            // New fields are appended at the end; the same field can be added more than once.
            this._groupingExps.Add(new GroupingExpressionDisplayElement(dataField));
        }//HandleLstGroupingExpressionsPreviewDrop

        private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.UnSubscribeEventHandlers();

            // A null result means the window was closed without OK or Close, such as from the
            // title bar; it is treated like cancel.
            if (this.DialogResult == null)
            {
                // Undo runs until the manager has nothing left, reverting every command HandleOk
                // ran, including a new grouping added by an OK attempt that then failed
                // validation.
                while (this._CommandManager.CanUndo)
                {
                    this._CommandManager.Undo();
                }

                this._ExecuteCommand.Clear();
            }
            else
            {
                if (!this.DialogResult.Value)
                {
                    while (this._CommandManager.CanUndo)
                    {
                        this._CommandManager.Undo();
                    }
                    this._ExecuteCommand.Clear();                    
                }
            }//else

        }//HandleClosing

        /// <summary>
        /// Order matters: a new grouping is added first, then the name, expressions and name
        /// uniqueness are checked, and only after all checks pass are the rename, expression and
        /// label commands run. Any failed check returns without setting DialogResult, so the dialog
        /// stays open for correction.
        /// </summary>
        private void HandleOk(object sender, RoutedEventArgs e)
        {
            IUndoableCommand cmd;
            if (this._GroupingSortingAdaptor.RdlGrouping == null)
            {
                try
                {
                    // The grouping is created before validation, so a later failed check leaves it
                    // registered until closing decides whether to undo it. It goes through
                    // DoCommandNonExecute, unlike the later commands, which use DoCommand.
                    cmd = this._GroupingSortingAdaptor.CreateAddDynamicGroupingCommand(this._GroupingSortingAdaptor.NextGroupingName);
                    this._CommandManager.DoCommandNonExecute(cmd);
                    this._ExecuteCommand.Add(cmd);
                }
                catch(Exception exp)
                {
                    // Any failure creating the grouping is shown to the user and stops OK.
                    MessageBoxTools.ShowOKMessage(exp, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
            }

            if (string.IsNullOrEmpty(this.txtGroupingName.Text))
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.GroupingSortingDialog.Warn.GroupingNameEmpty"), MessageBoxTools.MessageBoxType.Warning);
                return;
            }

            if (this._groupingExps.Count < 1)
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.GroupingSortingDialog.Warn.GroupingExpAtLeast1"), MessageBoxTools.MessageBoxType.Warning);
                return;
            }

            // The uniqueness check is skipped when the name is unchanged, so keeping the current
            // name is never reported as in use.
            if (!string.Equals(this.txtGroupingName.Text, this._GroupingSortingAdaptor.GroupingDisplayName, StringComparison.CurrentCulture))
                {
                bool nameUsed = this._GroupingSortingAdaptor.IsNameUsed(this.txtGroupingName.Text).Value;                
                if (nameUsed)
                {
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.GroupingSortingDialog.Warn.GroupingNameInUse"), MessageBoxTools.MessageBoxType.Warning);
                    return;
                }
            }//if

            Collection<string> groupExp = new Collection<string>();
            foreach (GroupingExpressionDisplayElement groupItem in this._groupingExps)
            {
                // Each row must produce expression text. Rows keep their list order in groupExp,
                // which HaveGroupingExpressionChanged compares position by position.
                if (string.IsNullOrEmpty(groupItem.ActualValue))
                {
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.GroupingSortingDialog.Warn.GroupingExpIsNullEmpty"), MessageBoxTools.MessageBoxType.Warning);
                    return;
                }
                groupExp.Add(groupItem.ActualValue);
            }


            if (!string.Equals(this.txtGroupingName.Text, this._GroupingSortingAdaptor.GroupingDisplayName, StringComparison.CurrentCulture))
            {
                // Each change becomes its own command, run at once and added to the composite so
                // the caller receives them as one batch.
                cmd = this._GroupingSortingAdaptor.CreateGroupingDisplayNameChangeCommand(this.txtGroupingName.Text);
                this._CommandManager.DoCommand(cmd);
                this._ExecuteCommand.Add(cmd);
            }//if different

            if (this.HaveGroupingExpressionChanged(groupExp))
            {
                cmd = this._GroupingSortingAdaptor.CreateUpdateGroupingExpressionCommand(groupExp);
                this._CommandManager.DoCommand(cmd);
                this._ExecuteCommand.Add(cmd);
            }//if (this.HaveGroupingExpressionChanged(groupExp))            

            // This uses the UI culture's default comparison, unlike the culture-sensitive
            // string.Equals used for the name above.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(this.cmbGroupingLabel.Text, this._GroupingSortingAdaptor.GroupingLabel) != 0)
            {
                cmd = this._GroupingSortingAdaptor.CreateGroupingLabelChangeCommand(this.cmbGroupingLabel.Text);
                this._CommandManager.DoCommand(cmd);
                this._ExecuteCommand.Add(cmd);
            }

            // Setting DialogResult on the modal dialog closes it, and HandleClosing then keeps the
            // commands because the result is true.
            this.DialogResult = true;
        }//HandleOk

        private void HandleClose(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }//HandleClose

        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Escape acts like the Close button, so everything run here is undone on closing.
                this.HandleClose(sender, e);
            }
        }//HandleKeyDown

        private void HandlePreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Marking Enter as handled in the preview stage keeps it from reaching a focused
                // OK or Close button.
                if (this._btnOk.IsFocused || this._btnClose.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }//HandlePreviewKeyDown

        private string LaunchExpressionEditor(string expression, IReportLink expParent)
        {
            ExpressionEditorControl dialog = new ExpressionEditorControl(expression, this._ReportControl.ExpressionList, expParent);            
            dialog.Owner = this;

            bool? dialogResult = dialog.ShowDialog();
            // On cancel the original expression comes back unchanged, never null.
            if (dialogResult.HasValue && dialogResult.Value)
            {
            return dialog.ExpressionString;
        }

            return expression;
        }//LaunchExpressionEditor

        private bool HaveGroupingExpressionChanged(Collection<string> groupExp)
        {
            // A different count is a change without comparing items, e.g. two rows in the list
            // against three stored expressions.
            if (groupExp.Count != this._GroupingSortingAdaptor.GroupingExpressions.Count)
            {
                return true;
            }

            int count = groupExp.Count;
            for (int i = 0; i < count; i++)
            {
                // Items are compared by position with the ToString form of the stored expressions,
                // so reordering counts as a change: list [A, B] against stored [B, A] returns true
                // at i = 0.
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(groupExp[i], this._GroupingSortingAdaptor.GroupingExpressions[i].ToString()) != 0)
            {
                    return true;
                }//if
            }//for
            
            return false;
        }//HaveGroupingExpressionChanged

        #region nested class GroupingExpressionContextMenu


        /// <summary>
        /// Callbacks the row menu uses to hand its element back to the dialog's edit and delete
        /// handlers.
        /// </summary>
        internal delegate void EditGroupingExpressionDisplayDelegate(GroupingExpressionDisplayElement groupExp);
        internal delegate void DeleteGroupingExpressionDelegate(GroupingExpressionDisplayElement groupExp);

        /// <summary>
        /// Per-row menu built for one element; its Change to calculation and Delete items both pass
        /// _OwnerItem to the delegates the dialog supplies.
        /// </summary>
        internal class GroupingExpressionContextMenu : ReportContextMenus.GenericContextMenuBase<GroupingExpressionDisplayElement>
        {
            private readonly EditGroupingExpressionDisplayDelegate _editExpDelegate;
            private readonly DeleteGroupingExpressionDelegate _deleteExpDelegate;

            internal GroupingExpressionContextMenu(GroupingExpressionDisplayElement groupingExpression, EditGroupingExpressionDisplayDelegate editExpDelegate, DeleteGroupingExpressionDelegate deleteExpDelegate) :
                base(groupingExpression)
            {
                // The base constructor has already stored the element when these checks run; any
                // null argument throws ArgumentNullException.
                if (groupingExpression == null)
                {
                    throw new ArgumentNullException("expression");
                }

                if (editExpDelegate == null)
                {
                    throw new ArgumentNullException("editExpDelegate");
                }

                if (deleteExpDelegate == null)
                {
                    throw new ArgumentNullException("deleteExpDelegate");
                }

                this._editExpDelegate = editExpDelegate;
                this._deleteExpDelegate = deleteExpDelegate;

                MenuItem menuItem = null;

                menuItem = new MenuItem();
                menuItem.Header = CommonResources.GetString("Designer.Expression.ChangeToCalculation");
                menuItem.Click += new RoutedEventHandler(this.HandleChangeCalculationClick);
                this.Items.Add(menuItem);
                this.Items.Add(new Separator());

                menuItem = new MenuItem();
                menuItem.Header = CommonResources.GetString("Designer.Delete");
                menuItem.Click += new RoutedEventHandler(HandleDeleteClick);
                this.Items.Add(menuItem);
            }//construttor

            private void HandleChangeCalculationClick(object sender, RoutedEventArgs e)
            {
                this._editExpDelegate.Invoke(this._OwnerItem);
            }//HandleChangeCalculationClick

            private void HandleDeleteClick(object sender, RoutedEventArgs e)
            {
                this._deleteExpDelegate.Invoke(this._OwnerItem);
            }//HandleDeleteClick
        }//end of nested class GroupingExpressionContextMenu
        #endregion

        
    }//end of class GroupingSortingDialog
}
