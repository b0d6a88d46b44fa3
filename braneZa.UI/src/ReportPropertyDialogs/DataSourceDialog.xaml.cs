/*
 * Lets the user create a new report data source, or edit or delete an existing one, for SQL Server
 * and OLE DB providers. Both constructors build a scratch DataSource in InitializeBaseOnProvider,
 * and the control handlers keep writing the server, provider, credentials and prompt into it; an
 * existing data source is only read until OK is pressed. Picking a server or changing credentials
 * sets _requireRefreshDBList, and the database list is then fetched again through the provider's
 * schema provider on mouse down, on the refresh button, or on OK. HandleOk either adds a new
 * DataSource with AddDataSourceCommand or gathers only the changed properties into one
 * CompositeCommand. HandleDelete removes the data source with RemoveDataSourceCommand, and every
 * command goes through the ICommandManager.
 */
namespace TorriRa.UI.ReportPropertyDialogs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using TorriRa.Sdk.Commands;
    using TorriRa.BusinessLayer;
    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.BusinessLayer.DataAccess.Schema;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.Common;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using TorriRa.RDL.DataAccess;
    using TorriRa.UI.Controls;
    using TorriRa.UI.Templates;
    using TorriRa.UI.Appearance;
    using DataRow = System.Data.DataRow;
    using Visibility = System.Windows.Visibility;

/// <summary>
/// Interaction logic for DataSourceDialog.xaml
/// </summary>
public partial class DataSourceDialog : Window
{
    internal static readonly ILogger LOGGER = SDK.GetLogger(typeof(DataSourceDialog));
    /// <summary>
    /// Kept as the first entry of the server list: InitializeBaseOnProvider seeds it when servers
    /// can be enumerated, and HandleBtnRefreshSource_Click puts it back at index 0 after every
    /// refresh.
    /// </summary>
    private const string _defaultServerName = @"localhost\SQLExpress";

    private Report _parentRdlReport;
    /// <summary>
    /// The data source being edited, null on the new-data-source path; HandleOk, HandleDelete and
    /// the password logic tell the two modes apart by this null.
    /// </summary>
    private DataSource _existingDataSource;
    /// <summary>
    /// Scratch data source named "temp", rebuilt by InitializeBaseOnProvider; handlers write the
    /// server, user, password, provider and prompt into it, and HandleOk copies its provider and
    /// connection string into the new data source or into change commands.
    /// </summary>
    private DataSource _dataSource;
    /// <summary>
    /// OLE DB provider requested for a new data source; it preselects the provider list entry and
    /// feeds the window title. It is empty for SQL and on the edit path.
    /// </summary>
    private string _oledbProviderToCreate;
    /// <summary>
    /// Every add, change and remove of a data source is sent through this manager instead of
    /// changing the report directly.
    /// </summary>
    private ICommandManager _cmdManager;
    /// <summary>
    /// True once the server or the credentials have changed since the database list was last
    /// fetched. GetDataTablesForServer clears it only on success, and the mouse-down and OK
    /// handlers fetch again only while it is set.
    /// </summary>
    private bool _requireRefreshDBList;
    /// <summary>
    /// Stays false until the password box changes; while it is false on the edit path, the stored
    /// password of the existing data source is used instead of the masked text shown in the box.
    /// </summary>
    private bool _userEditPassword;

    #region Constructor (New Data Source)

        /// <summary>
        /// New data source with no preselected OLE DB provider and its own UICommandManager.
        /// </summary>
        public DataSourceDialog(Report parentRdlReport, DataProviderType type) : this(parentRdlReport, type, string.Empty, new UICommandManager())
        {
        }

        /// <summary>
        /// Default name picked in the new-data-source constructor; HandleOk passes it as the second
        /// argument of CreateDataSource.
        /// </summary>
        private string _dataSourceName = "";
        /// <summary>
        /// Database name to select again after the list has been fetched; only
        /// SetUIDatabaseUIByName sets it, when an existing data source is loaded.
        /// </summary>
        private string _dataBaseName = "";
        /// <summary>
        /// Stays empty unless an edit is confirmed; it then holds the existing data source's
        /// display name as read after the commands ran.
        /// </summary>
        private string _changedDataSourceDisplayName = string.Empty;
        private DataAccessEngine _dataEngine = SDK.GetDataAccessEngine ();

        /// <summary>
        /// Builds the dialog for a new data source of the given provider type. A null command
        /// manager throws ArgumentNullException before any field is set.
        /// </summary>
        public DataSourceDialog(Report parentRdlReport, DataProviderType type, string oledbProvider, ICommandManager cmdManager)
        {
            InitializeComponent();
            if (cmdManager == null)
            {
                throw new ArgumentNullException("cmdManager");
            }
            _cmdManager = cmdManager;

            _parentRdlReport = parentRdlReport;
            _existingDataSource = null;
            _oledbProviderToCreate = oledbProvider;

            this.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

            // Handlers are attached before InitializeBaseOnProvider, so setting the provider
            // list's SelectedIndex there (OLE DB) already runs HandleProviderListSelectionChange
            // and copies that provider into the fresh scratch data source.
            SubscribeEventHandlers(type);

            InitializeBaseOnProvider(type);


            // When the OLE DB provider name is empty, neither branch sets Title, and the window
            // keeps the title it got from InitializeComponent.
            if (type == DataProviderType.SQL)
            {
                Title = CommonResources.GetString("Designer.DataSourceDialog.Title.CreateSQLDataSource");
            }
            else if (type == DataProviderType.OLEDB && !string.IsNullOrEmpty(_oledbProviderToCreate))
            {
                Title = string.Format(CommonResources.GetString("Designer.DataSourceDialog.Title.CreateOLEDBProviderDataSoureFormat"), 
                    _dataSource.DbDataProvider.GetProviderSourceDescription(_oledbProviderToCreate));
            }

            // DefaultName receives a localized base name with "1" appended; the result names the
            // scratch data source and fills the name box, and it is kept in _dataSourceName for
            // HandleOk.
            _dataSourceName = ParentRdlReport.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.DataSource, CommonResources.GetString("Designer.Connection") + "1");
            _dataSource.DisplayName = _dataSourceName;
            this.txtDataSourceLabel.Text = _dataSourceName;
        }
    #endregion

    #region Constructor (Existing Data Source)

        /// <summary>
        /// Edits the named data source of the report with its own UICommandManager.
        /// </summary>
        public DataSourceDialog(Report parentRdlReport, string dataSourceName)
            : this(parentRdlReport, dataSourceName, new UICommandManager())
        {
        }

        /// <summary>
        /// Loads the named data source from the report's DataSources and picks the title from the
        /// factory type of its provider: SqlClientFactory or OleDbFactory.
        /// </summary>
        public DataSourceDialog(Report parentRdlReport, string dataSourceName, ICommandManager cmdManager)
        {
            InitializeComponent();

            if (cmdManager == null)
            {
                throw new ArgumentNullException("cmdManager");
            }
            _cmdManager = cmdManager;

            _parentRdlReport = parentRdlReport;
            _existingDataSource = parentRdlReport.DataSources[dataSourceName];
            this.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
            if (_existingDataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory)
            {
                    Title = CommonResources.GetString("Designer.DataSourceDialog.Title.EditSQLDataSource");
            }
            else if (_existingDataSource.DbDataProvider.Factory is System.Data.OleDb.OleDbFactory)
            {
                    Title = string.Format(CommonResources.GetString("Designer.DataSourceDialog.Title.EditOLEDBProviderDataSoureFormat"),
                        _existingDataSource.DbDataProvider.GetProviderSourceDescription(_existingDataSource.ConnectionProperties.ConnectionStringHelper.Provider));
            }
            // Handlers are attached before the controls are filled, so the radio, text, password
            // and server assignments below already run their handlers;
            // InitializeDialogWithDataSource undoes the password flag afterwards.
            this.SubscribeEventHandlers(_existingDataSource.CurrentConnectionProperties.DataProvider);

            if (_existingDataSource != null)
            {
                if (_existingDataSource.CurrentConnectionProperties != null)
                {
                    // A scratch data source of the same provider type is built here; the existing
                    // one supplies only the control values.
                    this.InitializeBaseOnProvider(_existingDataSource.CurrentConnectionProperties.DataProvider);
                }
                this.InitializeDialogWithDataSource(_existingDataSource);

                // The Delete button and an enabled OK button exist only on the edit path.
                btnDelete.Visibility = Visibility.Visible;
                btnDelete.IsEnabled = true;
                btnOk.IsEnabled = true;
            }
        }
    #endregion

        /// <summary>
        /// Set UI resources and layout base on the characteristics of the datasource's provider   
        /// </summary>
        /// <param name="type"></param>
        private void InitializeBaseOnProvider(DataProviderType type)
        {
            // Both lists start unbound, so on SQL without server enumeration the server combo
            // stays without items.
            cmbServerName.ItemsSource = null;
            cmbDatabaseName.ItemsSource = null;

            // The scratch data source gets the name "temp" and the connection string ";". When it
            // raises NeedLogonCredentials, the logon dialog opens over this window.
            _dataSource = ReportItemFactory.CreateDataSource("temp", string.Empty, type, ";");
            _dataSource.NeedLogonCredentials += new NeedLogonCredentialsEventHandler (_dataSource_NeedLogonCredentials);

            if (type == DataProviderType.SQL)
            {
                // The SQL and OLE DB branches both remove providerTab from the tab control and
                // collapse the connection tab's header.
                mainTabControl.Items.Remove(providerTab);
                this.connectionTab.Visibility = Visibility.Collapsed;
                btnRefreshSource.Visibility = Visibility.Visible;
                // The server list is seeded with the default server only when the provider can
                // enumerate servers; otherwise the combo and the refresh button are disabled and
                // the combo keeps no item source.
                if (this._dataSource.DbDataProvider.CanEnumerateServers)
                {
                    List<string> serverData = new List<string>();
                    serverData.Add(_defaultServerName);
                    cmbServerName.ItemsSource = serverData;
                }
                this.cmbServerName.IsEnabled = this._dataSource.DbDataProvider.CanEnumerateServers;
                this.btnRefreshSource.IsEnabled = this._dataSource.DbDataProvider.CanEnumerateServers;                
            }
            else if (type == DataProviderType.OLEDB)
            {
                mainTabControl.Items.Remove(providerTab);
                this.connectionTab.Visibility = Visibility.Collapsed;
                btnRefreshSource.Visibility = Visibility.Hidden;
                grpBoxDatabase.Visibility = Visibility.Collapsed;
                // An empty list rather than null, so SetUIServerNameUIByName can insert a stored
                // server name at index 0.
                cmbServerName.ItemsSource = new List<string>();
                DataTable dt = this._dataSource.DbDataProvider.GetProviderSources();
                // The list box shows the rows of the provider-sources table in table order.
                // HandleProviderListSelectionChange and HandleOk query that table again and index
                // its rows by SelectedIndex, so both rely on the order staying the same.
                providersListBox.ItemsSource = ((IListSource)dt).GetList();
                // The edit path preselects the stored provider; the new path, where
                // _existingDataSource is still null, preselects the requested one.
                if (this._existingDataSource != null && !string.IsNullOrEmpty(this._existingDataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider))
                {
                    providersListBox.SelectedIndex = this._dataSource.DbDataProvider.GetProviderIndex(this._existingDataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider);
                }
                else
                {
                    providersListBox.SelectedIndex = this._dataSource.DbDataProvider.GetProviderIndex(_oledbProviderToCreate);
                }

                this.cmbServerName.IsEnabled = this._dataSource.DbDataProvider.CanEnumerateServers;
                this.btnRefreshSource.IsEnabled = this._dataSource.DbDataProvider.CanEnumerateServers;                
            }
        }

        /// <summary>
        /// Fills the controls from an existing data source. A non-empty Prompt takes precedence
        /// over integrated security, which takes precedence over a specific user; radNoCredential
        /// is never checked here. When the connection string helper is null, the server, database
        /// and user stay empty.
        /// </summary>
        private void InitializeDialogWithDataSource(DataSource dataSource)
        {
            
            txtDataSourceLabel.Text = dataSource.DisplayName;

            string serverName = string.Empty;
            string databaseName = string.Empty;
            string userName = string.Empty;
            if (dataSource.CurrentConnectionProperties.ConnectionStringHelper != null)
            {
                databaseName = dataSource.CurrentConnectionProperties.ConnectionStringHelper.Database;
                serverName = dataSource.CurrentConnectionProperties.ConnectionStringHelper.Server;
                userName = dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName;
            }

            ConnectionProperties cp = dataSource.CurrentConnectionProperties;
            
            if (!string.IsNullOrEmpty(cp.Prompt))
            {
                radPrompt.IsChecked = true;
                txtPromptString.Text = cp.Prompt;
            }
            else
                if (cp.IntegratedSecurity)
                {
                    radWindowIntegrated.IsChecked = true;
                }
                else
                {
                    radSpecificUser.IsChecked = true;
                    // Checking radSpecificUser has already run GroupLogin_Checked, which enabled
                    // these boxes and flagged a database refresh.
                    txtUserName.Text = userName.ToString();
                    if (dataSource.CurrentConnectionProperties.ConnectionStringHelper != null)
                    {
                            //Do NOT show real password;
                            txtPasswordBox.Password = Constants.MaskedPassword;
                            // Setting the masked password just ran
                            // HandleTxtPasswordBox_PasswordChanged, which set this flag to true.
                            // Resetting it keeps the stored password in use until the user
                            // actually types one.
                            _userEditPassword = false;
                    }
                }

            // The server is set before the database. Selecting the server runs
            // cmbServerName_SelectionChanged, which clears the database selection and sets
            // _requireRefreshDBList; SetUIDatabaseUIByName then shows the stored name again.
            // Because the flag stays true, the first click on the database combo fetches the real
            // list and selects _dataBaseName in it.
            if (dataSource.DbDataProvider != null)
            {
                if (!string.IsNullOrEmpty(serverName))
                {
                    SetUIServerNameUIByName(serverName.ToString());
                }

                if (!string.IsNullOrEmpty(databaseName))
                {
                    SetUIDatabaseUIByName(databaseName.ToString());
                }
            }
        }

        /// <summary>
        /// Attaches all control handlers. GotFocus bubbles up from every child, so
        /// Dialog_SomethingChanged checks the OK button again whenever focus moves inside the
        /// window. Only OLE DB gets the provider list and Next button handlers, and only SQL gets
        /// the database selection handler.
        /// </summary>
        private void SubscribeEventHandlers(DataProviderType type)
        {
            this.GotFocus += new RoutedEventHandler(this.Dialog_SomethingChanged);
            
            this.radNoCredential.Checked += new RoutedEventHandler(this.GroupLogin_Checked);
            this.radPrompt.Checked += new RoutedEventHandler(this.GroupLogin_Checked);
            this.radSpecificUser.Checked += new RoutedEventHandler(this.GroupLogin_Checked);
            this.radWindowIntegrated.Checked += new RoutedEventHandler(this.GroupLogin_Checked);

            this.cmbServerName.SelectionChanged += new SelectionChangedEventHandler(this.cmbServerName_SelectionChanged);
            this.cmbServerName.PreviewKeyUp += new KeyEventHandler(this.cmbServerName_PreviewKeyUp);
            this.cmbServerName.DropDownOpened += new EventHandler(this.cmbServerName_DropDownOpened);

            this.txtPasswordBox.PasswordChanged += new RoutedEventHandler(this.HandleTxtPasswordBox_PasswordChanged);
            this.txtUserName.TextChanged += new TextChangedEventHandler(this.HandleTxtLogin_TextChanged);

            this.cmbDatabaseName.PreviewMouseDown += new MouseButtonEventHandler(this.CmbDataBaseName_MouseEvent);

            this.btnRefreshSource.Click += new RoutedEventHandler(this.HandleBtnRefreshSource_Click);
            this.btnRefreshDatabases.Click += new RoutedEventHandler(this.HandleBtnRefreshDatabases_Click);
            this.btnOk.Click += new RoutedEventHandler(this.HandleOk);
            this.btnClose.Click += new RoutedEventHandler(this.HandleClose);
            this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(this.HandlePreviewKeyDown);
            this.btnDelete.Click += new RoutedEventHandler(this.HandleDelete);

            if (type == DataProviderType.OLEDB)
            {
                this.providersListBox.SelectionChanged += new SelectionChangedEventHandler(this.HandleProviderListSelectionChange);
                this.providerNextButton.Click += new RoutedEventHandler(this.HandleProviderNextButtonClick);
            }
            else if (type == DataProviderType.SQL)
            {
                this.cmbDatabaseName.SelectionChanged += new SelectionChangedEventHandler(this.CmbDatabaseName_SelectionChanged);
            }
        }

        public string ChangedDataSourceDisplayName
        {
            get { return _changedDataSourceDisplayName; }
        }

        #region private methods

            /// <summary>
            /// Copies the current server and credential choice into the scratch data source, then
            /// lists its databases into the combo. The copy is skipped for ODBC factories and for
            /// any factory other than SqlClient and OleDb.
            /// </summary>
            private void GetDataTablesForServer(string serverName)
            {
                try
                {
                    if (!(_dataSource.DbDataProvider.Factory is System.Data.Odbc.OdbcFactory))
                    {
                        if (_dataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory ||
                            _dataSource.DbDataProvider.Factory is System.Data.OleDb.OleDbFactory)
                        {
                            _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Server = serverName;
                            // A null IsChecked counts as not integrated.
                            _dataSource.CurrentConnectionProperties.IntegratedSecurity = radWindowIntegrated.IsChecked.HasValue && radWindowIntegrated.IsChecked.Value;
                            if (radSpecificUser.IsChecked.HasValue)
                            {
                                if (radSpecificUser.IsChecked.Value)
                                {
                                    _dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName = txtUserName.Text;
                                    // if no data source (new data source) or if data source password was changed, use new password
                                    if (_existingDataSource != null && _userEditPassword == false)
                                    {
                                        _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password = _existingDataSource.CurrentConnectionProperties.ConnectionStringHelper.Password;
                                    }
                                    else
                                    {
                                        _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password = txtPasswordBox.Password;
                                    }
                                }
                            }
                        }
                    }

                    // Each row contributes its "database_name" value. The names are sorted with
                    // List.Sort's default culture-aware string comparison before binding.
                    SchemaProvider schemaProvider = _dataSource.DbDataProvider.GetSchemaProvider();
                    DataTable serverDatabases = schemaProvider.GetDatabases();
                    List<string> serverData = new List<string>();
                    foreach (DataRow dr in serverDatabases.Rows)
                    {
                        serverData.Add(dr["database_name"].ToString());
                    }
                    serverData.Sort();
                    this.cmbDatabaseName.ItemsSource = serverData;

                    // The earlier database is selected again by culture-aware comparison with
                    // _dataBaseName. An empty result leaves the OK button as it was and selects
                    // nothing.
                    if (serverData.Count > 0)
                    {
                        for (int i = 0; i < cmbDatabaseName.Items.Count; i++)
                        {
                            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(cmbDatabaseName.Items[i].ToString(), _dataBaseName) == 0)
                            {
                                cmbDatabaseName.SelectedIndex = i;
                                break;
                            }
                        }
                        btnOk.IsEnabled = true;
                    }
                    // The flag is cleared only after a successful fetch, so a failure leaves it
                    // set and the next click or OK tries again.
                    _requireRefreshDBList = false;
                }
                catch (DataAccessException dae)
                {
                    // Data access errors are shown to the user; any other exception is only logged
                    // as a warning.
                    MessageBoxTools.ShowOKMessage(dae, MessageBoxTools.MessageBoxType.Information, this);
                }
                catch (Exception e)
                {
                    LOGGER.Warn("GetDataTablesForServer", e);
                }
            }
            /// <summary>
            /// Raised by the scratch data source when it needs a logon. Every attempt after the
            /// first shows an authentication-failed message, then a modal logon dialog opens for
            /// the data source in the args; the attempt is cancelled when the presenter returns
            /// false.
            /// </summary>
            private void _dataSource_NeedLogonCredentials(object sender, NeedCredentialsEventArgs args)
            {
                if (!args.IsFirstAttempt)
                {
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.DBLogon.AuthenticationFailedMessage"),
                        CommonResources.GetString("UIControl.DBLogon.AuthenticationFailedTitle"), MessageBoxTools.MessageBoxType.Error, this);
                }

                ModalDialogHost host = new ModalDialogHost (true, DbLogonControlPresenter.CreateInstance(args.DataSource));
                UIEngine.ActiveEngine.AssociateDialogToParentWindow(host);
                host.ShowDialog();

                args.Cancel = !(bool)host.Presenter.ObjectToBeReturned;
            }

            /// <summary>
            /// When the drop-down opens and the typed text differs from the selected item, the text
            /// is replaced by that item, so the list and the box agree again.
            /// </summary>
            private void cmbServerName_DropDownOpened(object sender, EventArgs e)
            {
                if (cmbServerName.SelectedIndex != -1)
                {
                    if (cmbServerName.Text != cmbServerName.SelectedItem.ToString())
                    {
                        cmbServerName.Text = cmbServerName.SelectedItem.ToString();
                    }
                }
            }

            /// <summary>
            /// After each key in the editable server box, a typed text that no longer matches the
            /// selected item clears the database selection and flags a refresh. This is skipped
            /// only when no database is selected and a refresh is already pending. For example,
            /// typing "server2" while "localhost\SQLExpress" is selected clears the selection. The
            /// database combo and its refresh button are enabled exactly when the text is
            /// non-empty.
            /// </summary>
            private void cmbServerName_PreviewKeyUp(object sender, KeyEventArgs e)
            {
                if (cmbDatabaseName.SelectedIndex != -1 || _requireRefreshDBList == false)
                {
                    if (cmbServerName.SelectedItem == null || !cmbServerName.Text.Equals(cmbServerName.SelectedItem.ToString(), StringComparison.CurrentCulture))
                    {
                        cmbDatabaseName.SelectedIndex = -1;
                        _requireRefreshDBList = true;
                    }
                }
                cmbDatabaseName.IsEnabled = !string.IsNullOrEmpty(cmbServerName.Text);
                btnRefreshDatabases.IsEnabled = !string.IsNullOrEmpty(cmbServerName.Text);                
            }

            /// <summary>
            /// A different server means the old database list is stale. Its selection is cleared
            /// and a fetch is flagged, and the database controls are enabled.
            /// </summary>
            private void cmbServerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                cmbDatabaseName.SelectedIndex = -1;
                _requireRefreshDBList = true;
                cmbDatabaseName.IsEnabled = true;
                btnRefreshDatabases.IsEnabled = true;
            }

            /// <summary>
            /// Queries the provider-sources table again and takes the "Sources_Name" column of the
            /// row at the selected index. This relies on the list box showing the table in the same
            /// order; HandleOk later overwrites this value with GetProvider's result.
            /// </summary>
            private void HandleProviderListSelectionChange(object sender, RoutedEventArgs e)
            {
                DataTable dt = _dataSource.DbDataProvider.GetProviderSources();
                string provider = (string)dt.Rows[providersListBox.SelectedIndex]["Sources_Name"];
                _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider = provider;
            }

            /// <summary>
            /// Moves from the provider tab to the connection settings.
            /// </summary>
            private void HandleProviderNextButtonClick(object sender, RoutedEventArgs e)
            {
                mainTabControl.SelectedItem = connectionTab;
            }

            /// <summary>
            /// Runs on every focus change. For SQL, OK is enabled only when the database combo is
            /// enabled and holds a non-empty selection; focus reaching the Delete button is
            /// ignored, leaving OK as it was. OLE DB always enables OK, and other factories leave
            /// it unchanged.
            /// </summary>
            private void Dialog_SomethingChanged(object sender, RoutedEventArgs e)
            {
                if (_dataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory)
                {
                    if (Object.ReferenceEquals(e.OriginalSource, btnDelete))
                    {
                        return;
                    }
                    bool dataSourceIsReady = cmbDatabaseName.IsEnabled
                        && cmbDatabaseName.SelectedItem != null
                        && !cmbDatabaseName.SelectedItem.ToString().Equals(string.Empty);

                    if (btnOk.IsEnabled != dataSourceIsReady)
                    {
                        btnOk.IsEnabled = dataSourceIsReady;
                    }
                }
                else if (_dataSource.DbDataProvider.Factory is System.Data.OleDb.OleDbFactory)
                {
                    btnOk.IsEnabled = true;
                }
            }

            /// <summary>
            /// Enables only the inputs that belong to the checked credential mode and writes the
            /// matching Prompt into the scratch data source. The final branch also handles
            /// radWindowIntegrated. Every switch clears the database selection and flags a refresh,
            /// because GetDataTablesForServer sends the chosen credentials.
            /// </summary>
            private void GroupLogin_Checked(object sender, RoutedEventArgs e)
            {
                RadioButton rb = sender as RadioButton;
                if (rb == null)
                {
                    return;
                }

                if (rb.Equals(radSpecificUser))
                {
                    txtUserName.IsEnabled = true;
                    txtPasswordBox.IsEnabled = true;
                    txtPromptString.IsEnabled = false;
                    this._dataSource.ConnectionProperties.Prompt = string.Empty;
                }
                else if (rb.Equals(radPrompt))
                {
                    txtUserName.IsEnabled = false;
                    txtPasswordBox.IsEnabled = false;
                    txtPromptString.IsEnabled = true;
                    this._dataSource.ConnectionProperties.Prompt = txtPromptString.Text;
                }
                else  //radNoCredential         
                {
                    txtUserName.IsEnabled = false;
                    txtPasswordBox.IsEnabled = false;
                    txtPromptString.IsEnabled = false;
                    this._dataSource.ConnectionProperties.Prompt = string.Empty;
                }

                cmbDatabaseName.SelectedIndex = -1;
                this._requireRefreshDBList = true;
            }

            /// <summary>
            /// Runs on mouse down, before the drop-down opens. The list is fetched only while a
            /// refresh is pending and the drop-down is closed, so a click that closes it does not
            /// query again. The finally block restores the cursor even if the fetch throws.
            /// </summary>
            private void CmbDataBaseName_MouseEvent(object sender, MouseButtonEventArgs e)
            {
                Cursor = Cursors.Wait;
                try
                {
                    if (_requireRefreshDBList && !cmbDatabaseName.IsDropDownOpen)
                    {
                        GetDataTablesForServer(cmbServerName.Text);
                    }
                }
                finally
                {
                    Cursor = null;
                }
            }

            /// <summary>
            /// Attached only for SQL; OK is enabled exactly when a database is selected.
            /// </summary>
            private void CmbDatabaseName_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                btnOk.IsEnabled = !(cmbDatabaseName.SelectedIndex == -1);
            }

            /// <summary>
            /// Lists the servers when the provider can enumerate them; a null result is treated as
            /// an empty list. The default server is removed, the rest sorted, and the default put
            /// back in front. For example, {"B", default, "A"} becomes {default, "A", "B"}, and an
            /// empty result leaves only the default.
            /// </summary>
            private void HandleBtnRefreshSource_Click(object sender, RoutedEventArgs e)
            {
                if (_dataSource.DbDataProvider.CanEnumerateServers)
                {
                    Cursor oldcursor = this.Cursor;
                    this.Cursor = Cursors.Wait;

                    List<string> serverData = _dataSource.DbDataProvider.GetServers();

                    this.Cursor = oldcursor;

                    if (serverData == null)
                    {
                        serverData = new List<string>();
                    }
                    serverData.Remove(_defaultServerName);
                    serverData.Sort();
                    serverData.Insert(0, _defaultServerName);

                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.DebugFormat("Populating with {0} servers", serverData.Count);
                    }
                    cmbServerName.ItemsSource = serverData;
                }
            }

            /// <summary>
            /// Fetches the databases whenever the server box has text, whether or not a refresh is
            /// pending.
            /// </summary>
            private void HandleBtnRefreshDatabases_Click(object sender, RoutedEventArgs e)
            {
                if (!string.IsNullOrEmpty(cmbServerName.Text))
                {
                    GetDataTablesForServer(cmbServerName.Text);
                }
            }

            /// <summary>
            /// Selects the whole text of a TextBox sender; other senders are ignored.
            /// </summary>
            private void HighlightAll(object sender, RoutedEventArgs e)
            {
                TextBox text = sender as TextBox;
                if (text != null)
                {
                    text.SelectAll();
                }
            }

            /// <summary>
            /// Names that are blank after trimming are not copied, so the scratch data source keeps
            /// the last non-blank name; HandleOk reads the name box itself.
            /// </summary>
            private void HandleDatasourceNameTextChanged(object sender, RoutedEventArgs e)
            {
                if (!txtDataSourceLabel.Text.Trim().Equals(string.Empty))
                {
                    _dataSource.DisplayName = txtDataSourceLabel.Text;
                }
            }

            /// <summary>
            /// Keeps the scratch prompt in step with the prompt box.
            /// </summary>
            private void HandlePromptStringTextChanged(object sender, RoutedEventArgs e)
            {
                if (txtPromptString.Text != null)
                {
                    _dataSource.CurrentConnectionProperties.Prompt = txtPromptString.Text;
                }
            }

            /// <summary>
            /// Fetches the databases first for SQL when a refresh is pending, then copies the
            /// provider and server (OLE DB) or the database (SQL) into the scratch data source. A
            /// new data source is checked for a duplicate name, then for a blank one, and added
            /// from the scratch provider and connection string. An edit applies only the properties
            /// that differ from the existing data source.
            /// </summary>
            private void HandleOk(object sender, RoutedEventArgs e)
            {
                if (_dataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory
                    && _requireRefreshDBList && !cmbDatabaseName.IsDropDownOpen)
                {
                    GetDataTablesForServer(cmbServerName.Text);
                }
                if (!(_dataSource.DbDataProvider.Factory is System.Data.Odbc.OdbcFactory))
                {
                    if (_dataSource.DbDataProvider.Factory is System.Data.OleDb.OleDbFactory)
                    {
                        DataTable data = _dataSource.DbDataProvider.GetProviderSources();
                        // The provider is taken from GetProvider on the selected row, and the
                        // server from the typed text, because an OLE DB server may not be in the
                        // list.
                        string provider = _dataSource.DbDataProvider.GetProvider(data.Rows[providersListBox.SelectedIndex]);
                        _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider = provider;

                        _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Server = cmbServerName.Text;
                    }
                    else if (_dataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory)
                    {
                        // SelectionBoxItem is what the combo currently shows.
                        string dbName = cmbDatabaseName.SelectionBoxItem.ToString();

                        _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Database = dbName;
                    }
                }

                if (_existingDataSource == null)
                {
                    // The duplicate name check runs before the blank name check on this path;
                    // either failure returns and leaves the dialog open.
                    if (ParentRdlReport.IsNameUsed(IdentifiableKeyType.Name, IdentifiableElementType.DataSource, txtDataSourceLabel.Text))
                    {
                        MessageBoxTools.ShowOKMessage(CommonResources.FormatString("UIControl.DataSourceDialog.DuplicateConnectionNameDetected",
                            txtDataSourceLabel.Text), MessageBoxTools.MessageBoxType.Warning, this);

                        return;
                    }
                    if (!txtDataSourceLabel.Text.Trim().Equals(string.Empty))
                    {
                        try
                        {
                            // Brings the user name and password into the scratch connection string
                            // before ConnectString.Source is read.
                            EnsureConnectionStringHasLatestInfo ();
                            DataSource datasource = ReportItemFactory.CreateDataSource(txtDataSourceLabel.Text, _dataSourceName,
                                        _dataSource.ConnectionProperties.DataProvider,
                                        _dataSource.ConnectionProperties.ConnectString.Source);

                            // Integrated security and the prompt are set on the new data source
                            // itself; the prompt is set only when radPrompt is checked.
                            datasource.ConnectionProperties.IntegratedSecurity = this.radWindowIntegrated.IsChecked.HasValue && this.radWindowIntegrated.IsChecked.Value;
                            if (radPrompt.IsChecked.HasValue)
                            {
                                if (radPrompt.IsChecked.Value)
                                {
                                    datasource.ConnectionProperties.Prompt = txtPromptString.Text;
                                }
                            }

                            _cmdManager.DoCommand(new Sdk.Commands.AddDataSourceCommand(_parentRdlReport, datasource));

                            // The dialog closes only if the command really added the data source;
                            // otherwise it stays open without a message.
                            if (_parentRdlReport.DataSources.Contains(datasource))
                            {
                                DialogResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error, this);
                        }
                    }
                    else
                    {
                        MessageBoxTools.ShowOKMessage (CommonResources.GetString("UIControl.DataSourceDialog.DataSourceNameNotSet"), MessageBoxTools.MessageBoxType.Warning, this);
                        return;
                    }
                }
                else
                {
                    if (txtDataSourceLabel.Text.Trim().Equals(string.Empty))
                    {
                        MessageBoxTools.ShowOKMessage (CommonResources.GetString("UIControl.DataSourceDialog.DataSourceNameNotSet"), MessageBoxTools.MessageBoxType.Warning, this);
                        return;
                    }
                    // Names are compared with the current UI culture. An unchanged name skips the
                    // duplicate check, which would otherwise find the data source's own name in
                    // use.
                    if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSource.DisplayName, txtDataSourceLabel.Text) != 0)
                    {
                        if (ParentRdlReport.IsNameUsed(IdentifiableKeyType.Name, IdentifiableElementType.DataSource, txtDataSourceLabel.Text))
                        {
                            MessageBoxTools.ShowOKMessage(CommonResources.FormatString(
                                "UIControl.DataSourceDialog.DuplicateConnectionNameDetected", txtDataSourceLabel.Text),
                                MessageBoxTools.MessageBoxType.Warning, this);

                            return;
                        }
                    }


                    try
                    {
                        EnsureConnectionStringHasLatestInfo ();
                        CompositeCommand cc = new CompositeCommand(5);
                        if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSource.DisplayName, txtDataSourceLabel.Text) != 0)
                        {
                            cc.Add(new DataSourceDisplayNameChangeCommand(_existingDataSource, txtDataSourceLabel.Text));
                        }

                        // Each of the following checks adds a command only when the property
                        // differs. With no difference at all, no command is run, but the dialog
                        // still closes with a true result.
                        if (_existingDataSource.ConnectionProperties.DataProvider != _dataSource.DbDataProvider.ProviderName)
                        {
                            cc.Add(new DataSourceDataProviderChangeCommand(_existingDataSource, _dataSource.DbDataProvider.ProviderName));
                        }

                        // Connection strings are compared with the current UI culture, so only a
                        // real change produces DataSourceConnectionStringChangeCommand.
                        if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSource.ConnectionProperties.ConnectString.Source, _dataSource.ConnectionProperties.ConnectString.Source) != 0)
                        {
                            cc.Add (new DataSourceConnectionStringChangeCommand(_existingDataSource, _dataSource.ConnectionProperties.ConnectString.Source));
                        }

                        // With radPrompt checked, a changed prompt text is saved. With it
                        // unchecked, an existing prompt is cleared: for example, switching from a
                        // prompt to integrated security stores an empty prompt.
                        if (this.radPrompt.IsChecked.HasValue)
                        {
                            if (this.radPrompt.IsChecked.Value
                                && Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_existingDataSource.ConnectionProperties.Prompt, txtPromptString.Text) != 0)
                            {
                                cc.Add(new DataSourcePromptChangeCommand(_existingDataSource, txtPromptString.Text));
                            }
                        }
                        if (this.radPrompt.IsChecked.HasValue)
                        {
                            if (!this.radPrompt.IsChecked.Value
                                && !string.IsNullOrEmpty(_existingDataSource.ConnectionProperties.Prompt)
                                )
                            {
                                cc.Add(new DataSourcePromptChangeCommand(_existingDataSource, string.Empty));
                            }
                        }

                        // A null IsChecked leaves the stored integrated-security value alone.
                        if (this.radWindowIntegrated.IsChecked.HasValue)
                        {
                            if (_existingDataSource.ConnectionProperties.IntegratedSecurity!= this.radWindowIntegrated.IsChecked.Value)
                            {
                                cc.Add(new DataSourceIntegratedSecurityChangeCommand(_existingDataSource,
                                    this.radWindowIntegrated.IsChecked.Value));
                            }
                        }

                        // All collected changes go to the command manager as one CompositeCommand.
                        if (cc.Count > 0)
                        {
                            _cmdManager.DoCommand(cc);
                        }

                        // Read after the commands ran, so the property reports the new name after
                        // a rename.
                        _changedDataSourceDisplayName = _existingDataSource.DisplayName;

                        DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error, this);
                    }
                }
            }

            /// <summary>
            /// Setting DialogResult on a window shown with ShowDialog already closes it.
            /// </summary>
            private void HandleClose(object sender, RoutedEventArgs e)
            {
                DialogResult = false;
                Close();
            }

            private void HandleKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Escape)
                {
                    HandleClose(sender, e);
                }
            }

            /// <summary>
            /// Enter is marked handled while OK, Close or Delete has focus, so the key does not
            /// reach the focused button.
            /// </summary>
            private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Return)
                {
                    if (btnOk.IsFocused || btnClose.IsFocused || btnDelete.IsFocused)
                    {
                        e.Handled = true;
                    }
                }
            }

            /// <summary>
            /// Asks for confirmation, then removes the existing data source through the command
            /// manager and closes with a true result. On the new-data-source path, Delete just
            /// closes with a false result.
            /// </summary>
            private void HandleDelete(object sender, RoutedEventArgs e)
            {
                if (_existingDataSource != null)
                {
                    try
                    {
                        MessageBoxResult boxResult = MessageBoxTools.ShowYesNoMessage(
                            string.Format (CommonResources.GetString("Designer.DataSourceDialog.DeleteConfirmationText"), 
                            _existingDataSource.DisplayName),
                            CommonResources.GetString("Designer.DeleteConfirmationTitle"));
                        if (boxResult == MessageBoxResult.Yes)
                        {
                            _cmdManager.DoCommand(new RemoveDataSourceCommand(ParentRdlReport, _existingDataSource));
                            DialogResult = true;
                        }
                    }
                    catch (Exception ee)
                    {
                        // The error text is a localized message followed directly by the
                        // exception's message.
                        MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.DataSourceDialog.CannotDeleteDataSource")
                                    + ee.Message, MessageBoxTools.MessageBoxType.Error, this);
                    }
                }
                else
                {
                    DialogResult = false;
                }
            }

            /// <summary>
            /// Any password change drops the database list and flags a refresh when a server is
            /// set. It also marks the password as user-entered, so the box's content replaces the
            /// stored password.
            /// </summary>
            private void HandleTxtPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
            {
                if (!string.IsNullOrEmpty(cmbServerName.Text))
                {
                    ResetComboDatabaseName(true);
                }
                _userEditPassword = true;
            }

            /// <summary>
            /// A changed user name likewise makes the fetched database list stale.
            /// </summary>
            private void HandleTxtLogin_TextChanged(object sender, EventArgs e)
            {
                if (!string.IsNullOrEmpty(cmbServerName.Text))
                {
                    ResetComboDatabaseName(true);
                }
            }

        #endregion

        #region private properties

            private Report ParentRdlReport
            {
                get { return _parentRdlReport; }
            }

        #endregion
        #region private methods
            /// <summary>
            /// Shows only the stored database name, so the combo shows a value without querying the
            /// server. The name is kept in _dataBaseName so it can be selected again after a real
            /// fetch, and OK is enabled.
            /// </summary>
            private void SetUIDatabaseUIByName(string dbName)
            {
                List<string> dbNames = new List<string>();
                dbNames.Add(dbName);
                cmbDatabaseName.ItemsSource = dbNames;
                cmbDatabaseName.SelectedIndex = 0;
                _dataBaseName = dbName;
                btnOk.IsEnabled = true;
            }

            /// <summary>
            /// Selects the server that matches under culture-aware comparison. When none matches
            /// and the list is an IList&lt;string&gt;, the name is inserted at the top and
            /// selected: for example, [default] becomes ["server2", default] with index 0. When
            /// there is no item source (SQL without enumeration), nothing is selected.
            /// </summary>
            private void SetUIServerNameUIByName(string serverName)
            {
                for (int i = 0; i < cmbServerName.Items.Count; i++)
                {
                    if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(cmbServerName.Items[i].ToString(), serverName) == 0)
                    {
                        cmbServerName.SelectedIndex = i;
                        break;
                    }
                }
                if (cmbServerName.SelectedIndex < 0)
                {
                    IList<string> items = cmbServerName.ItemsSource as IList<string>;
                    if (items != null)
                    {
                        items.Insert(0, serverName);
                        cmbServerName.SelectedIndex = 0;
                    }
                }
            }

            /// <summary>
            /// Unbinds the database list and flags a fetch; the argument both enables and disables
            /// the combo and its refresh button, and the callers shown pass true.
            /// </summary>
            private void ResetComboDatabaseName(bool enableDisable)
            {
                cmbDatabaseName.ItemsSource = null;
                this._requireRefreshDBList = true;
                cmbDatabaseName.IsEnabled = enableDisable;
                btnRefreshDatabases.IsEnabled =  enableDisable;                
            }

            /// <summary>
            /// Applies only in specific-user mode and copies the user name, then the password, into
            /// the scratch connection string just before HandleOk reads it. The password follows
            /// the same rule as GetDataTablesForServer: on the edit path, while the box is
            /// untouched, the stored password is reused; otherwise the box's content is used. Each
            /// value is written only when it differs under a culture-sensitive comparison.
            /// </summary>
            private void EnsureConnectionStringHasLatestInfo()
            {
                if (this.radSpecificUser.IsChecked != null)
                {
                    if (this.radSpecificUser.IsChecked.Value)
                    {
                        if (!_dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName.Equals(txtUserName.Text, StringComparison.CurrentCulture))
                        {
                            _dataSource.CurrentConnectionProperties.ConnectionStringHelper.UserName = txtUserName.Text;
                        }
                        if (_existingDataSource != null && _userEditPassword == false)
                        {
                            _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password = _existingDataSource.CurrentConnectionProperties.ConnectionStringHelper.Password;

                        }
                        else
                        {
                            if (!_dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password.Equals(txtPasswordBox.Password, StringComparison.CurrentCulture))
                            {
                                _dataSource.CurrentConnectionProperties.ConnectionStringHelper.Password = txtPasswordBox.Password;
                            }
                        }
                    }
                }            
            }
        #endregion

    }
}
