using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.OleDb;
using System.Data;
using System.Threading;
using TorriRa.UI.Appearance;
using TorriRa.UI.ReportControls;
using TorriRa.RDL;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.BusinessLayer.Report;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for DataSetDialog.xaml
    /// </summary>
    public partial class DataSetDialog : Window
    {
        #region Fields

        private ReportControl _report;
        private ICommandManager _cmdManager;
        private string _changedDataSetLabel = string.Empty;
        private RDL.DataSet _existingDataSet = null;

        #endregion

        #region Initialization

        #region Constructors
		/// <summary>
        /// Dialog constructor for a new dataset
        /// </summary>
        /// <param name="report"></param>
        public DataSetDialog(ReportControl report)
            : this(report, report.GetCommandManager())
        { 
        }

        /// <summary>
        /// Dialog constructor for a new dataset
        /// </summary>
        /// <param name="report"></param>
        /// <param name="cmdManager"></param>
        public DataSetDialog(ReportControl report, ICommandManager cmdManager)
		{
			this.InitializeComponent();

            _report = report;
            _cmdManager = cmdManager;
            _existingDataSet = null;

            this.Background = new SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
            // This is the default name for a new dataset; the duplicate check in HandleOk still
            // applies to it.
            this.txtDataSetLabel.Text = "Dataset";

            InitializeDataSourceComboBox();
            SubscribeEventHandlers();
        }

        /// <summary>
        /// Constructor for existing datasets
        /// </summary>
        /// <param name="report"></param>
        /// <param name="dataSetName"></param>
        public DataSetDialog(ReportControl report, string dataSetName)
            : this(report, report.GetCommandManager(), dataSetName)
        { 
        }

        /// <summary>
        /// Constructor for existing datasets
        /// </summary>
        /// <param name="report"></param>
        /// <param name="cmdManager"></param>
        /// <param name="dataSetName"></param>
        public DataSetDialog(ReportControl report, ICommandManager cmdManager, string dataSetName)
		{
			this.InitializeComponent();

            _report = report;
            _cmdManager = cmdManager;
            // A name not found leaves _existingDataSet null, so the dialog then behaves as a
            // new-dataset dialog, but without the default name and with Delete hidden.
            _existingDataSet = _report.RDLReport.DataSets[dataSetName];

            this.Background = new SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

            InitializeDataSourceComboBox();
            SubscribeEventHandlers();

            if (_existingDataSet != null)
            {
                InitializeDialogForDataSet(_existingDataSet);
                btnDelete.Visibility = Visibility.Visible;
                btnDelete.IsEnabled = true;
            }
        }

        private void InitializeDataSourceComboBox()
        {
            // The combo box is bound directly to the report's DataSources collection and shows
            // each item's Name.
            cmbDataSource.ItemsSource = _report.RDLReport.DataSources;
        }

        /// <summary>
        /// Set the dialog controls based on the given DataSet.
        /// </summary>
        /// <param name="dataSet"></param>
        private void InitializeDialogForDataSet(RDL.DataSet dataSet)
        {
            txtDataSetLabel.Text = dataSet.DisplayName;

            if (dataSet.Query != null)
            {
                // Text of query text
                txtQueryString.Text = dataSet.Query.CommandText.Source;

                // Set the DataSource from the query
                for (int i = 0; i < cmbDataSource.Items.Count; i++)
                {
                    RDL.DataSource dataSource = (RDL.DataSource)cmbDataSource.Items[i];
                    // The first data source whose name matches under the UI culture is selected;
                    // if none matches, the selection is left unchanged.
                    if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(dataSource.Name, dataSet.Query.DataSourceName) == 0)
                    {
                        cmbDataSource.SelectedIndex = i;
                        break;
                    }
                }                
            }
        }

        /// <summary>
        /// Subscribes for the different events.
        /// </summary>
        private void SubscribeEventHandlers()
        {
            this.btnOk.Click += new RoutedEventHandler(HandleOk);
            this.btnDelete.Click += new RoutedEventHandler(HandleDelete);
            this.btnClose.Click += new RoutedEventHandler(HandleClose);
            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
        }
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// DataSetLabel, that might change from the ctor argument
        /// </summary>
        public string ChangedDataSetLabel
        {
            get { return _changedDataSetLabel; }
        }
        #endregion

        #region Event Handling : Ok/Close
        /// <summary>
        /// Handles OK events. This method calls the appropriate handler for new or existing DataSets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOk(object sender, RoutedEventArgs e)
        {
            if (_existingDataSet == null)
            {
                // For a new dataset, any name already in use is rejected before anything is
                // created.
                if (_report.RDLReport.IsNameUsed(IdentifiableKeyType.Name, IdentifiableElementType.DataSet, this.txtDataSetLabel.Text) == true)
                {
                    MessageBoxTools.ShowOKMessage(
                        string.Format(CommonResources.GetString("UIControl.DataSourceDialog.DuplicateConnectionNameDetected"), this.txtDataSetLabel.Text),
                        MessageBoxTools.MessageBoxType.Warning);
                    return;
                }
                
                HandleOkForNewDataSet();
            }
            else
            {
                // For an existing dataset, the duplicate check runs only when the name changed, so
                // keeping its own name is not reported as a duplicate.
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSet.DisplayName, this.txtDataSetLabel.Text) != 0)
                {
                    // Scan for duplicated connection names
                    if (_report.RDLReport.IsNameUsed(IdentifiableKeyType.Name, IdentifiableElementType.DataSet, this.txtDataSetLabel.Text) == true)
                    {
                        MessageBoxTools.ShowOKMessage(
                            string.Format(CommonResources.GetString("UIControl.DataSourceDialog.DuplicateConnectionNameDetected"), this.txtDataSetLabel.Text),
                            MessageBoxTools.MessageBoxType.Warning);
                        return;
                    }
                }
                
                HandleOkForExistingDataSet();
            }
        }

        /// <summary>
        /// While cancel as response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleClose(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
		    this.Close();
        }

        /// <summary>
        /// Reset DialogResult to false on Escape key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Escape goes through HandleClose, so it closes the dialog with DialogResult false in
            // the same way as the Close button.
            if (e.Key == Key.Escape)
            {
                HandleClose(sender, e);
            }
        }

        /// <summary>
        /// Swallows the return key while one of the dialog buttons has the focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return is swallowed only while a dialog button has focus. In a text box it still
            // reaches the IsDefault OK button, or inserts a new line in the query box, which
            // accepts returns.
            if (e.Key == Key.Return && (this.btnOk.IsFocused || this.btnClose.IsFocused || this.btnDelete.IsFocused))
            {
                // Since we may open a messagebox and handling return again will auto close the box
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets called when the user hits the delete button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDelete(object sender, RoutedEventArgs e)
        {
			if(_existingDataSet != null)
			{
                //Confirm if the user really wants to delete the dataset.
                if (DeleteDataSet(string.Format(CommonResources.GetString("Designer.DataSetDialog.DeleteConfirmationText"), _existingDataSet.DisplayName)) == true)
                {
                    // DialogResult is set only when the delete succeeded; otherwise the dialog
                    // stays open.
                    this.DialogResult = true;
                }
			}
			else
			{
				// This case should never be entered since the Delete button should not be visible
				// for DataSets that do not exist. 
				this.DialogResult = false;
			}
        }
        #endregion

        #region Ok/Close Handler
        /// <summary>
        /// Handles the ok events for a new DataSet
        /// </summary>
        private void HandleOkForNewDataSet()
        {
            // Only the exact empty string counts as missing here; a name of spaces passes this
            // check.
            if (this.txtDataSetLabel.Text.Equals(string.Empty) == false)
            {
                // The combo box text is checked, but SelectedValue is cast below; if that value is
                // not a DataSource, the exception is caught and shown.
                if (this.cmbDataSource.Text.Equals(string.Empty) == false)
                {
                    try
                    {
                        // Create the DataSet
                        RDL.DataSet newDataSet = ReportItemFactory.CreateDataSet(string.Empty, 
                            this.txtDataSetLabel.Text, 
                            ((RDL.DataSource)this.cmbDataSource.SelectedValue).Name, 
                            txtQueryString.Text, 
                            CommandType.Text);

                        _cmdManager.DoCommand(DataSetCommandFactory.CreateAddDataSetCommand(_report.RDLReport, newDataSet));

                        // DoCommand gives no result here, so membership in DataSets is the only
                        // sign that the add went through; if it is missing, the dialog closes with
                        // false.
                        if (_report.RDLReport.DataSets.Contains(newDataSet) == false)
                        {
                            // DataSet addition got cancelled
                            this.DialogResult = false;
                            return ;
                        }
                        
                        // The dataset has already been added at this point, so an empty query adds
                        // it first and then offers its removal; answering No keeps the dataset and
                        // leaves the dialog open.
                        if (txtQueryString.Text.Equals(string.Empty) == true)
                        {
                            // The added DataSet is the one to be offered for deletion
                            _existingDataSet = newDataSet;

                            //Confirm if the user really wants to delete the dataset.
                            if (DeleteDataSet(string.Format(CommonResources.GetString("Designer.DataSetDialog.EmptyQuery"), _existingDataSet.DisplayName)) == true)
                            {
                                this.DialogResult = true;
                            }
                            
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                        return;
                    }
                }
                else
                {
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.DataSetDialog.NoDataSource"), MessageBoxTools.MessageBoxType.Error);
                    return;
                }
            }
            else
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.DataSetDialog.DataSetNameNotSet"), MessageBoxTools.MessageBoxType.Error);
                return;
            }
            // Reached only after a successful add, so the dialog closes with true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Handles the Ok event for an existing DataSet
        /// </summary>
        private void HandleOkForExistingDataSet()
        {
            string changedQuery = null;
            string changedDataSource = null;
            // This assumes the existing dataset has a Query; InitializeDialogForDataSet allows
            // Query to be null, but this method does not.
            if (txtQueryString.Text.Equals(_existingDataSet.Query.CommandText.Source) == false)
            {
                // A query of only whitespace counts as empty and leads to the delete offer instead
                // of a change command. An unchanged query is never checked here, even when it is
                // blank.
                if (string.IsNullOrEmpty(txtQueryString.Text) == false
                    && string.IsNullOrEmpty(txtQueryString.Text.Trim()) == false)
                {
                    changedQuery = txtQueryString.Text;
                }
                else
                {
                    // The new query string is empty. So offer to delete the dataset
                    //Confirm if the user really wants to delete the dataset.
                    if (DeleteDataSet(string.Format(CommonResources.GetString("Designer.DataSetDialog.EmptyQuery"), _existingDataSet.DisplayName)) == true)
                    {
                        this.DialogResult = true;
                    }
                    return;
                }
            }
            // The comparison uses the current UI culture's CompareInfo with default options, so
            // the outcome follows that culture's string rules.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSet.Query.DataSourceName,
                ((RDL.DataSource)this.cmbDataSource.SelectedValue).Name) != 0)
            {
                // DataSource has changed
                changedDataSource = ((RDL.DataSource)this.cmbDataSource.SelectedValue).Name;
            }
            IUndoableCommand undoCommand = null;

            // Figure out the appropriate command
            if (changedQuery != null && changedDataSource != null)
            {
                undoCommand = DataSetCommandFactory.CreateChangeCommand(_existingDataSet, changedDataSource, changedQuery);
            }
            else if (changedQuery != null)
            {
                undoCommand = DataSetCommandFactory.CreateChangeCommandTextSourceCommand(_existingDataSet, changedQuery);
            }
            else if (changedDataSource != null)
            {
                undoCommand = DataSetCommandFactory.CreateChangeDataSourceCommand(_existingDataSet, changedDataSource);
            }

            // DisplayName is last to handle
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSet.DisplayName, this.txtDataSetLabel.Text) != 0)
            {
                // Changed so additional command
                IUndoableCommand labelCommand = DataSetCommandFactory.CreateChangeDisplayNameCommand(_existingDataSet, this.txtDataSetLabel.Text);

                // A null label command leaves any query/data source command as it is, so the
                // rename is dropped without a message.
                if (labelCommand != null)
                {
                    if (undoCommand != null)
                    {
                        // The label change is added before the query/data source change, so it
                        // runs first within the composite command.
                        CompositeCommand compositeCommand = new CompositeCommand(2);
                        compositeCommand.Add(labelCommand);
                        compositeCommand.Add(undoCommand);
                        undoCommand = compositeCommand;
                    }
                    else
                    {
                        undoCommand = labelCommand;
                    }
                }
            }

            if (undoCommand != null)
            {
                try
                {
                    // The command is executed here and then recorded with DoCommandNonExecute, so
                    // it runs once and its result can be checked before it goes on the undo stack.
                    if (undoCommand.Execute() == true)
                    {
                        // Only a command whose Execute returned true is recorded; a failed or
                        // aborted command never reaches the command manager.
                        _cmdManager.DoCommandNonExecute(undoCommand);
                        // The label is read back from the dataset after execution, so it reflects
                        // the value the command actually set.
                        _changedDataSetLabel = _existingDataSet.DisplayName;
                        this.DialogResult = true;
                    }
                    else
                    {
                        //Execution failed/command aborted. Restore view to old state.
                        InitializeDialogForDataSet(_existingDataSet);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
                    InitializeDialogForDataSet(_existingDataSet);
                }
            }
            else
            {
                // No changed values
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Asks for confirmation and removes the existing DataSet
        /// </summary>
        /// <param name="warningMessage"></param>
        /// <returns>true if the DataSet was removed</returns>
        private bool DeleteDataSet(string warningMessage)
        {
            bool deleted = false;
            //Confirm if the user really wants to delete the dataset.
            System.Windows.MessageBoxResult answer = MessageBoxTools.ShowYesNoMessage(warningMessage,
                CommonResources.GetString("Designer.DeleteConfirmationTitle"));

            if (answer == System.Windows.MessageBoxResult.Yes)
            {
                IUndoableCommand undoCommand = DataSetCommandFactory.CreateRemoveDataSetCommand(_existingDataSet);

                // A null remove command counts as not deleted and shows no message.
                if (undoCommand != null)
                {                    
                    _cmdManager.DoCommand(undoCommand);

                    // Deletion is judged by whether the dataset is gone from DataSets afterwards,
                    // because DoCommand gives no result; a command that was cancelled therefore
                    // returns false.
                    deleted = !_report.RDLReport.DataSets.Contains(_existingDataSet);
                }
            }

            return deleted;
        }
        #endregion
	}
}
