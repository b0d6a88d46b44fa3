/*
 * A modal WPF window that browses a report server catalog. It either picks a report to open or
 * chooses a folder and name under which to publish a given report. The constructor sets the mode,
 * the Loaded handler connects, and BuildTree fills a tree from one recursive catalog listing.
 * Selection, text and key handlers then enable Save or Open. OnOpen and OnSave record the choice
 * and close the window, and the overriding ShowDialog returns the resulting Report after
 * downloading it or uploading its RDL.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

using TorriRa.Common;
using TorriRa.UI.Appearance;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.Sdk.ReportService2005;
using System.Web.Services.Protocols;
using DataSource = TorriRa.Sdk.ReportService2005.DataSource;
using Visibility = System.Windows.Visibility;


namespace TorriRa.UI.Controls
{
    public partial class ReportServerBrowser : Window
    {
        #region Private Fields
        /// <summary>
        /// Catalog root. It is the path passed to ListChildren and the prefix stripped from each
        /// catalog path before splitting. It is also the root tree node's folder path, which gives
        /// that node the AbsolutePath "/".
        /// </summary>
        private static readonly string _reportPath = "/";
        /// <summary>
        /// Separator used to split catalog paths and to join a folder and a report name. Its first
        /// character is the one trimmed from a folder path before publishing.
        /// </summary>
        private static readonly string _pathSeperator = "/";
        /// <summary>
        /// Extension appended when a local data source reference becomes a file path, so "Sales"
        /// becomes folderPath + "Sales.rds".
        /// </summary>
        private static readonly string _remoteDataSourceExt = "rds";

        /// <summary>
        /// Report definition downloaded by OnOpen. ShowDialog builds the returned Report from it,
        /// so it is set only in open mode after a successful download.
        /// </summary>
        private XmlDocument _rdlDocument;
        /// <summary>
        /// Shared data source entries of the opened report, fetched together with the definition
        /// and later matched by name in ResolveDataReferences.
        /// </summary>
        private DataSource[] _dataSourceReferences;

        private ReportBrowserTreeItem _treeRootNode;
        private ReportingService2005 _reportService;
        private Report _publishReport;
        /// <summary>
        /// True when the window was constructed with a report to publish. The handlers use it to
        /// choose between the save path and the open path.
        /// </summary>
        private bool _publishFlag;
        /// <summary>
        /// Target folder for publishing, set by OnSave and read by ShowDialog. It may end with a
        /// separator, which ShowDialog trims unless the path is the root "/".
        /// </summary>
        private String _selectedReportPath = "";

        private static readonly ILogger LOGGER = LogManager.Instance.GetLogger(typeof(ReportServerBrowser));
        /// <summary>
        /// Catalog path of the report last opened or published, exposed through ReportID. It
        /// remains null unless an open or publish completes.
        /// </summary>
        private string _reportID;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// A non-null report puts the window in publish mode, and null puts it in open mode.
        /// InitializeComponent must run first because InitializeUI uses the named XAML elements.
        /// Connection work waits for Loaded, when this window exists to own the connection dialog.
        /// </summary>
        public ReportServerBrowser(Report publishReport)
        {
            InitializeComponent();
            InitializeUI(publishReport);
            this.Loaded += new RoutedEventHandler(HandleLoaded);
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Sets up mode-specific controls, colors, the root node and event wiring. It makes no
        /// server calls.
        /// </summary>
        private void InitializeUI(Report report)
        {
            // setup report publish panel
            if (report != null)
            {
                _publishFlag = true;
                _publishReport = report;
                // Publish mode shows the name entry, prefilled with the report's name, and hides
                // Open. TextChanged is wired only in this mode, because the name box matters only
                // when saving.
                ReportNamePanel.Visibility = Visibility.Visible;
                ReportNameBox.Text = report.Name;
                ReportNameBox.TextChanged += new TextChangedEventHandler(TextChanged);
                OpenButton.Visibility = Visibility.Hidden;
            }
            else
            {
                // Open mode hides Save. Open stays visible but disabled until a report node is
                // selected.
                SaveButton.Visibility = Visibility.Hidden;
            }

            // set the styles
            this.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
            txtReportServerPath.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);
            txtReportServerPath.Text = ReportServerConnectDialog.GetReportServerURL();

            // disable the buttons while waiting for the services to load
            OpenButton.IsEnabled = false;
            // Both buttons start disabled. BuildTree re-enables Save after a listing succeeds, and
            // SelectionChanged manages both buttons afterwards.
            SaveButton.IsEnabled = false;

            //setup the tree nodes
            _treeRootNode = new ReportBrowserTreeItem(_reportPath, "", ItemTypeEnum.Folder);
            // The root node uses path "/" and an empty name, so its AbsolutePath is "/". It is the
            // only node that exists before BuildTree runs, and its header comes from resources
            // rather than from the catalog.
            _treeRootNode.HeaderTemplate = DataTemplates.ReportServerFolderItemTemplate;
            _treeRootNode.Header = CommonResources.GetString(
                "Designer.ReportServerBrowser.RootNodeText");
            _treeRootNode.IsExpanded = true;
            ReportTree.Items.Add(_treeRootNode);
            _treeRootNode.Focus();

            //setup the button events
            btnConnect.Click += delegate(object sender, RoutedEventArgs args)
            {
                // The Connect button reopens the connection dialog, which rebuilds the tree when
                // it returns a service.
                OpenConnectionDialog();
            };
            btnClose.Click += new RoutedEventHandler(Handle_Close);
            ReportTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<Object>(SelectionChanged);

            // KeyDown handles Return and Escape. PreviewKeyDown runs first and marks Return as
            // handled when a button has focus, so KeyDown then ignores it.
            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);

            ReportNameBox.GotFocus += new RoutedEventHandler(ReportNameBox_GotFocus);
        }

        /// <summary>
        /// On first load, opens the connection dialog when no server URL is saved in settings.
        /// Otherwise it creates the web service proxy with the current Windows credentials and
        /// lists the catalog. The handler then removes itself, so later Loaded events do not
        /// reconnect.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(UI.Properties.Settings.Default.ReportServerURL))
            {
                OpenConnectionDialog();
            }
            else
            {
                _reportService = new ReportingService2005();
                _reportService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                _reportService.Url = ReportServerConnectDialog.GetReportServerURL();
                BuildTree();
            }

            this.Loaded -= new RoutedEventHandler(HandleLoaded);
        }

        /// <summary>
        /// Connects to the ReportServer and builds the reportServer tree structure
        /// </summary>
        private void BuildTree()
        {
            // Clearing first means a rebuild after reconnecting shows only the new listing.
            _treeRootNode.Items.Clear();
            txtReportServerPath.Text = ReportServerConnectDialog.GetReportServerURL();

            // Set the text of the text box to the Url of the ReportService2005.
            CatalogItem[] catalogItems = null;
            Cursor cur = Cursor;
            // The finally block restores the previous cursor on both success and failure.
            Cursor = Cursors.Wait;
            try
            {
                // Calling list children with Recurisive equal to true is the most efficient way
                // to extract all of the content from the report server
                catalogItems = _reportService.ListChildren(_reportPath, true);
            }
            catch (Exception ex)
            {
                // On failure the tree stays empty and Save stays disabled, because the method
                // returns before the enable step.
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Could not retrieve the report directory from the Report Server, error msg: " + ex.Message);
                }

                // Display the error message
                MessageBoxTools.ShowOKMessage(
                    CommonResources.GetString("Designer.ReportServerBrowser.Error.ConnectionFailedText"),
                    CommonResources.GetString("Designer.ReportServerBrowser.Error.ConnectionFailedCaption"),
                    MessageBoxTools.MessageBoxType.Error);

                return;
            }
            finally
            {
                Cursor = cur;
            }

            // store each catalogItem in the treeview
            if (catalogItems != null)
            {
                int count = catalogItems.Length;

                for (int i = 0; i < count; i++)
                {
                    // only show folders and reports
                    if (catalogItems[i].Type == ItemTypeEnum.Report ||
                        catalogItems[i].Type == ItemTypeEnum.Folder)
                    {
                        // remove root path and add report to tree
                        string[] pathElements = catalogItems[i].Path.Remove(0, _reportPath.Length).Split(_pathSeperator.ToCharArray());

                        // Only folders and reports are added. For example, "/Sales/Monthly" loses
                        // its leading "/" to become "Sales/Monthly" and splits into ["Sales",
                        // "Monthly"]. AddItemToTree then places node "Monthly" under node "Sales".
                        AddItemToTree(_treeRootNode.Items, pathElements, 0, catalogItems[i]);
                    }
                }
            }

            // enable save button.
            SaveButton.IsEnabled = true;

            // setFocus on root node
            _treeRootNode.Focus();
        }

        /// <summary>
        /// Consumes one path element per recursion level. It reuses a child whose header matches or
        /// creates a new one, so items in the same folder share that folder's node whatever order
        /// the listing returns them in. A node created on the way down keeps the default folder
        /// path "/" and type Unknown until its own catalog item reaches the last level and fills
        /// them.
        /// </summary>
        private void AddItemToTree(ItemCollection treeNodes, string[] pathElements, int currentTreeLevel, CatalogItem item)
        {
            // insertion into tree is recursive based on the path elements
            ReportBrowserTreeItem treeItem = null;
            // make sure there is not already a path added to the tree
            foreach (ReportBrowserTreeItem node in treeNodes)
            {
                // Headers are compared as text, ignoring case, so two catalog names differing only
                // in case map to one node.
                if (String.Compare(node.Header.ToString(), pathElements[currentTreeLevel], true) == 0)
                {
                    treeItem = node;
                    break;
                }
            }

            // create tree item
            if (treeItem == null)
            {
                treeItem = new ReportBrowserTreeItem();
                treeItem.Header = pathElements[currentTreeLevel];
                treeItem.HeaderTemplate = DataTemplates.ReportServerFolderItemTemplate;
                treeNodes.Add(treeItem);
            }

            // If path elements remain below this level, the method descends into this child's
            // items. Otherwise this node is the catalog item itself.
            if (currentTreeLevel + 1 < pathElements.Length)
            {
                AddItemToTree(treeItem.Items, pathElements, ++currentTreeLevel, item);
            }
            else
            {
                // The folder path is the catalog path minus the trailing name, keeping the
                // separator. For example, "/Sales/Monthly" with name "Monthly" gives "/Sales/", so
                // AbsolutePath rebuilds "/Sales/Monthly".
                treeItem.FolderPath = item.Path.Remove(item.Path.Length - item.Name.Length);
                treeItem.FileName = item.Name;
                treeItem.Type = item.Type;

                // Only report nodes get the report template and a double-click handler, which
                // saves or opens depending on the mode.
                if (item.Type == ItemTypeEnum.Report)
                {
                    treeItem.HeaderTemplate = DataTemplates.ReportServerReportItemTemplate;
                    treeItem.MouseDoubleClick += new MouseButtonEventHandler(OnReportDoubleClick);
                }
            }
        }

        /// <summary>
        /// Downloads the RDL bytes for a catalog path and parses them into an XmlDocument. Server
        /// and parse errors propagate to OnOpen, which reports them.
        /// </summary>
        private XmlDocument RetrieveReportDefinition(String path)
        {
            // Retrieve the report content, byte array.
            byte[] definition = _reportService.GetReportDefinition(path);

            // Load the definition into an Xml document
            MemoryStream stream = new MemoryStream(definition);
            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities referenced by
            // the downloaded definition.
            doc.XmlResolver = null;
            doc.Load(stream);

            return doc;
        }

        /// <summary>
        /// Yes sets a true dialog result and closes, which lets ShowDialog publish over the
        /// existing report. No leaves the window open for another choice.
        /// </summary>
        private void PromptConfirmationDialog(string name)
        {
            // ask the user to confirm overwriting the existing report
            MessageBoxResult result = MessageBoxTools.ShowYesNoMessage(
            String.Format(CommonResources.GetString("Designer.ReportServerBrowser.OverwriteConfirmationText"), name),
            CommonResources.GetString("Designer.ReportServerBrowser.Title"));

            // overwrite confirmed, close and save.
            if (result == MessageBoxResult.Yes)
            {
                DialogResult = true;
                Close();
            }

        }

        #endregion Private Methods

        #region Event Handlers
        /// <summary>
        /// Recomputes whether Save or Open is enabled for the newly selected node. Nothing happens
        /// until a service proxy exists.
        /// </summary>
        private void SelectionChanged(Object sender, RoutedEventArgs e)
        {
            // Services have been loaded successfully execute handler, otherwise do nothing
            if (!IsServiceLoaded)
                return;

            TreeView tree = sender as TreeView;

            if (tree == null)
                return;

            ReportBrowserTreeItem reportItem = tree.SelectedItem as ReportBrowserTreeItem;

            if (reportItem == null)
                return;

            if (_publishFlag)
            {
                // Save is disabled first, then re-enabled only for a report or folder with a
                // non-blank name. Nodes still of type Unknown leave it disabled.
                SaveButton.IsEnabled = false;

                //Set the previous name in the edit box and activate the save button
                if (reportItem.Type == ItemTypeEnum.Report)
                {
                    // Selecting a report copies its name into the name box, so saving targets that
                    // report and OnSave will ask before overwriting. Setting the text also raises
                    // TextChanged.
                    ReportNameBox.Text = reportItem.Header as String;

                    if (!ReportNameBox.Text.Trim().Equals(String.Empty) && ReportTree.SelectedItem != null)
                        SaveButton.IsEnabled = true;
                }
                //Activate the save button for a folder when a name is entered
                else if (reportItem.Type == ItemTypeEnum.Folder && !ReportNameBox.Text.Trim().Equals(String.Empty) && ReportTree.SelectedItem != null)
                {
                    SaveButton.IsEnabled = true;
                }
            }
            else
            {
                OpenButton.IsEnabled = false;

                // In open mode only report nodes enable Open, because folders cannot be opened.
                if (reportItem.Type == ItemTypeEnum.Report)
                {
                    OpenButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Keeps Save enabled only while the trimmed name is non-blank and a node is selected.
        /// Unlike SelectionChanged, it does not check the node type.
        /// </summary>
        void TextChanged(Object sender, RoutedEventArgs e)
        {
            // Services have been loaded successfully execute handler, otherwise do nothing
            if (!IsServiceLoaded)
                return;

            TextBox box = sender as TextBox;

            if (box != null)
            {
                if (box.Text.Trim().Equals(String.Empty) || ReportTree.SelectedItem == null)
                    SaveButton.IsEnabled = false;
                else
                    SaveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Trims surrounding whitespace from the text box that lost focus.
        /// </summary>
        void OnLostFocus(Object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;

            if (box != null)
            {
                box.Text = box.Text.Trim();
            }
        }

        void ReportNameBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets typing replace the whole name.
            ReportNameBox.SelectAll();
        }

        /// <summary>
        /// Double-clicking a report node acts like Return: it saves in publish mode and opens
        /// otherwise. Neither handler reads the null event args.
        /// </summary>
        private void OnReportDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_publishFlag)
            {
                OnSave(sender, null);
            }
            else
            {
                OnOpen(sender, null);
            }
        }

        /// <summary>
        /// Only a selected report proceeds. Both downloads happen while the window is still open,
        /// and ShowDialog later turns the stored document into a Report.
        /// </summary>
        private void OnOpen(object sender, RoutedEventArgs e)
        {
            ReportBrowserTreeItem item = ReportTree.SelectedItem as ReportBrowserTreeItem;
            if (item != null && item.Type == ItemTypeEnum.Report)
            {
                if (_reportService != null)
                {
                    try
                    {
                        // Retrieve the report definition and all data sources associated with the requested report
                        _rdlDocument = RetrieveReportDefinition(item.AbsolutePath);
                        _dataSourceReferences = _reportService.GetItemDataSources(item.AbsolutePath);
                        // A true DialogResult makes the base ShowDialog return true, which selects
                        // the open path in ShowDialog.
                        DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        // The error is logged, then classified by the code in the first child of
                        // the SOAP fault detail. "rsAccessDenied" gets a permission message, and
                        // any other failure gets a generic retrieval message.
                        if (LOGGER.IsErrorEnabled)
                        {
                            LOGGER.Error("Could not retrieve the report from Report Server: " + ex);
                        }

                        // Display the error message
                        if (ex is System.Web.Services.Protocols.SoapException &&
                            ((SoapException)ex).Detail.FirstChild.InnerText.Equals(
                                "rsAccessDenied"))
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.OpenPermissionDeniedText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.PermissionDeniedCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                        }
                        else
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.RetrieveReportText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.RetrieveReportCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                        }
                        // A false result makes ShowDialog return null, so a failed open closes the
                        // window without a report.
                        DialogResult = false;
                    }
                    Close();
                }
                else if (LOGGER.IsErrorEnabled)
                {
                    // With no proxy, only a log entry is written: the user sees no message and the
                    // window stays open.
                    LOGGER.Error("Could not connect to the Report Server");
                }
            }
        }

        /// <summary>
        /// Resolves the target folder from the selection: a folder node targets its own path, and a
        /// report node targets its containing folder. If a report with the trimmed name already
        /// sits in that folder (compared ignoring case), the user must confirm the overwrite.
        /// Otherwise the window closes with a true result. A blank name or no selection does
        /// nothing.
        /// </summary>
        private void OnSave(Object sender, RoutedEventArgs e)
        {
            ReportBrowserTreeItem item = ReportTree.SelectedItem as ReportBrowserTreeItem;

            if (item != null && !ReportNameBox.Text.Trim().Equals(String.Empty))
            {
                ItemCollection items;

                if (item.Type == ItemTypeEnum.Folder)
                {
                    items = item.Items;
                    // For example, selecting folder "Sales" gives "/Sales", and selecting the root
                    // gives "/".
                    _selectedReportPath = item.AbsolutePath;
                }
                else
                {
                    // A report node's FolderPath keeps its trailing separator, for example
                    // "/Sales/"; ShowDialog trims it later.
                    _selectedReportPath = item.FolderPath;
                    // The siblings of the selected report are searched for a name clash.
                    items = (item.Parent as TreeViewItem).Items;
                }

                bool reportInFolder = false;
                foreach (ReportBrowserTreeItem node in items)
                {
                    if (node.Type == ItemTypeEnum.Report && String.Compare(node.Header as String, ReportNameBox.Text.Trim(), true) == 0)
                    {
                        //if report exists, select report and prompt user to confirm overwrite
                        _selectedReportPath = node.FolderPath;
                        reportInFolder = true;
                        break;
                    }
                }

                if (reportInFolder)
                {
                    // Confirmation dialog
                    PromptConfirmationDialog(ReportNameBox.Text.Trim());
                }
                else
                {
                    DialogResult = true;
                    Close(); // just save
                }
            }
        }

        private void Handle_Close(Object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Return saves or opens by mode, and Escape closes. Both are ignored until a service proxy
        /// exists, and when an earlier handler has already handled the key.
        /// </summary>
        private void HandleKeyDown(Object sender, KeyEventArgs e)
        {
            // ignore single characters typed if treenode is focused
            if (e.Handled)
                return;

            // Services have been loaded successfully execute handler, otherwise do nothing
            if (!IsServiceLoaded)
                return;

            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (_publishFlag)
                {
                    OnSave(sender, null);
                }
                else
                {
                    OnOpen(sender, null);
                }
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Marks Return as handled when Close, Save or Open has focus, so HandleKeyDown does not
        /// also save or open.
        /// </summary>
        private void HandlePreviewKeyDown(Object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (btnClose.IsFocused || SaveButton.IsFocused || OpenButton.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion Event Handlers

        /// <summary>
        /// Shows the connection dialog centered over this window and passes it the current proxy. A
        /// returned service triggers a rebuild. A null return leaves the tree and buttons
        /// unchanged.
        /// </summary>
        private void OpenConnectionDialog()
        {
            ReportServerConnectDialog dialog = new ReportServerConnectDialog(_reportService, this);

            // Display a dialog box and get the Url from the user 
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ReportingService2005 newService = dialog.ShowDialog();

            if (newService != null)
            {
                // this is done so that open connection button does not change the field
                if (!IsServiceLoaded)
                    _reportService = newService;

                // Both buttons are disabled for the rebuild, and a successful listing re-enables
                // only Save.
                OpenButton.IsEnabled = false;
                SaveButton.IsEnabled = false;

                BuildTree();
            }
        }

        // <summary>
        // Override the ShowDialog method to get better control of the ReportParameter Editors
        // </summary>
        public new Report ShowDialog()
        {
            // Hides Window.ShowDialog so callers get a Report instead of a bool?. The result is
            // the opened report, the published report, or null on cancel or failure. Publishing
            // runs here, after the window has closed.
            bool? dialogResult = base.ShowDialog();

            if (dialogResult.HasValue && (bool)dialogResult)
            {
                // check if the dialog box is being used to publish a report
                if (_publishFlag)
                {
                    // convert the report to an xml document
                    MemoryStream writeStream = new MemoryStream();
                    // The report is serialized to RDL in memory. A null encoding makes
                    // XmlTextWriter write UTF-8, and Flush pushes buffered output into the stream
                    // before ToArray copies it.
                    XmlTextWriter xmlWriter = new XmlTextWriter(writeStream, null);
                    _publishReport.WriteRdl(xmlWriter);
                    xmlWriter.Flush();
                    // After the bytes are taken, a trailing separator is trimmed from the target
                    // folder unless it is the root, so "/Sales/" becomes "/Sales" while "/" stays.
                    byte[] definitionBytes = writeStream.ToArray();

                    // If path is not empty , copy path to save to the folder path   
                    if (_selectedReportPath.Length > 1 && _selectedReportPath[_selectedReportPath.Length - 1] == _pathSeperator.ToCharArray()[0])
                        _selectedReportPath = _selectedReportPath.Remove(_selectedReportPath.Length - 1);

                    try
                    {
                        // Check if the user has permissions to write to the server
                        String[] permissions = _reportService.GetPermissions(_selectedReportPath);

                        // These are the permissions the server reports for the target folder.
                        // "Create Report" is required to publish at all, while "Update Properties"
                        // only decides whether the description is copied afterwards.
                        bool hasCreateReport = false;
                        bool hasUpdate = false;
                        foreach (String permission in permissions)
                        {
                            if (permission.Equals("Create Report"))
                            {
                                hasCreateReport = true;
                            }
                            else if (permission.Equals("Update Properties"))
                            {
                                hasUpdate = true;
                            }
                        }
                        if (!hasCreateReport)
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.SavePermissionDeniedText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.PermissionDeniedCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                            // Without create permission the method returns null before any upload.
                            return null;
                        }

                        String reportName = ReportNameBox.Text.Trim();
                        // Building the full catalog path this way avoids a doubled separator: "/"
                        // with "Report1" gives "/Report1", and "/Sales" with "Report1" gives
                        // "/Sales/Report1".
                        String reportPath = _selectedReportPath.EndsWith(_pathSeperator)
                            ? _selectedReportPath + reportName
                            : _selectedReportPath + _pathSeperator + reportName;
                        // The overwrite argument is true, so an existing report with the same name
                        // is replaced; OnSave has already asked for confirmation in that case.
                        // Warnings do not stop publishing and are only logged.
                        Warning[] warnings = _reportService.CreateReport(reportName,
                                                       _selectedReportPath,
                                                       true,
                                                       definitionBytes,
                                                       null);

                        if (warnings != null)
                        {
                            LOGGER.Warn("Publish Report generated warnings:");
                            foreach (Warning warn in warnings)
                            {
                                LOGGER.Warn("  " + warn.Message);
                            }
                        }

                        if (hasUpdate)
                        {
                            // Copy over the description of the value
                            Property prop = new Property();
                            // The description is set on the new report through its full catalog
                            // path.
                            prop.Name = "Description";
                            prop.Value = _publishReport.Description;
                            _reportService.SetProperties(reportPath, new Property[] { prop });
                        }

                        // The returned report takes the published name, and ReportID takes the new
                        // catalog path.
                        _publishReport.Name = reportName;
                        _reportID = reportPath;

                        return _publishReport;
                    }
                    catch (Exception ex)
                    {
                        // Non-SOAP exceptions, and SOAP codes other than invalid name and access
                        // denied, show the generic publish error. After the catch, the method
                        // falls through to return null.
                        System.Web.Services.Protocols.SoapException se = ex as System.Web.Services.Protocols.SoapException;
                        if (se != null && se.Detail.FirstChild.InnerText.Equals("rsInvalidItemName"))
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.InvalidReportNameText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.InvalidReportNameCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                        }
                        else if (se != null && se.Detail.FirstChild.InnerText.Equals("rsAccessDenied"))
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.SavePermissionDeniedText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.PermissionDeniedCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                        }
                        else
                        {
                            MessageBoxTools.ShowOKMessage(
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.PublishReportText"),
                                CommonResources.GetString("Designer.ReportServerBrowser.Error.PublishReportCaption"),
                                MessageBoxTools.MessageBoxType.Error);
                        }

                        if (LOGGER.IsErrorEnabled)
                        {
                            LOGGER.Error("Publish Report failed", ex);
                        }
                    }

                }
                else //open the report
                {
                    // Open mode builds the Report from the downloaded document, passing its root
                    // element name. The name comes from the selected node's header, which is still
                    // the node OnOpen used because the window is closed.
                    Report report = BusinessLayer.SDK.CreateReport(_rdlDocument, _rdlDocument.DocumentElement.Name);
                    ReportBrowserTreeItem item = ReportTree.SelectedItem as ReportBrowserTreeItem;
                    report.Name = item.Header as String;
                    // ReportID becomes the catalog path. Shared data source references are then
                    // resolved through the server, using the entries downloaded by OnOpen.
                    _reportID = item.AbsolutePath;

                    // Resolve all remote report sources
                    ResolveDataReferences(report, _reportService, _dataSourceReferences);

                    return report;
                }
            }
            else
            {
                return null;
            }
            return null;
        }

        //
        // Access flag that determines if the ReportingService is available
        //
        public bool IsServiceLoaded
        {
            // True once a proxy exists; handlers use it to ignore input before a connection is
            // made. It does not mean the last listing succeeded.
            get
            {
                return _reportService != null;
            }
        }

        public string ReportID
        {
            get
            {
                return _reportID;
            }
        }

        /// <summary>
        /// Local-file mode: each reference is looked up as an .rds file relative to folderPath.
        /// </summary>
        public static void ResolveDataReferences(Report report, string folderPath)
        {
            ResolveDataReferences(report, folderPath, null, null);
        }

        /// <summary>
        /// Server mode: each reference is matched by name against the data source entries returned
        /// for the report.
        /// </summary>
        public static void ResolveDataReferences(Report report, ReportingService2005 reportServices, DataSource[] references)
        {
            ResolveDataReferences(report, null, reportServices, references);
        }

        /// <summary>
        /// For each data source with a reference, clears the reference so the source becomes
        /// embedded. It then fills the connection properties from the server or from an .rds file.
        /// Unresolved names are gathered into one message shown at the end. When the report is
        /// null, or neither a service nor a folder path is given, the method only logs and returns.
        /// </summary>
        private static void ResolveDataReferences(Report report, string folderPath, ReportingService2005 reportService, DataSource[] dataReferences)
        {
            if (report == null || (reportService == null && String.IsNullOrEmpty(folderPath)))
            {
                LOGGER.Error("Could not perform the ResolveDataResources function due to uninitialized parameters");
                return;
            }

            bool dataSourceNotFound = false;
            StringBuilder dsList = new StringBuilder();
            foreach (RDL.DataSource dataSource in report.DataSources)
            {
                // Check for export reference names and replaced with report server resource content
                string reference = dataSource.DataSourceReference;
                if (reference != null)
                {
                    // The reference is cleared before resolution, so it is gone even when
                    // resolution fails.
                    dataSource.DataSourceReference = null;

                    // A data source without ConnectionProperties has nothing to fill, so its name
                    // is added to the list.
                    if (dataSource.ConnectionProperties == null)
                    {
                        LOGGER.Fatal("Default ConnectionProperties object was expected to be created.");
                        dataSourceNotFound = true;
                        dsList.Append(" ");
                        dsList.Append(dataSource.Name);
                    }
                    else if (reportService != null)
                    {
                        bool sourceFound = false;
                        // Loop through all the references
                        foreach (DataSource dss in dataReferences)
                        {
                            DataSourceReference dsr = dss.Item as DataSourceReference;
                            // An entry matches when it is a shared reference and its name equals
                            // the data source name, ignoring case. The first match is used.
                            if (dsr != null && String.Compare(dataSource.Name, dss.Name, true) == 0) // names match
                            {
                                try
                                {
                                    // A valid Report Server reference is located
                                    DataSourceDefinition dsDefinition = reportService.GetDataSourceContents(dsr.Reference);
                                    // The server definition supplies the provider, the connection
                                    // string, the integrated security flag (true only for
                                    // Integrated credential retrieval) and the prompt.
                                    dataSource.ConnectionProperties.DataProvider = RDLUtil.ConvertToDataProvider(dsDefinition.Extension);
                                    dataSource.ConnectionProperties.ConnectString.SetSourceAndValidate(dsDefinition.ConnectString);
                                    dataSource.ConnectionProperties.IntegratedSecurity = dsDefinition.CredentialRetrieval == CredentialRetrievalEnum.Integrated;
                                    dataSource.ConnectionProperties.Prompt = dsDefinition.Prompt;
                                    sourceFound = true;
                                    break;
                                }
                                catch (Exception)
                                {
                                    // A failed lookup lists the name and stops searching. When no
                                    // entry matches at all, the flag is set without adding a name.
                                    dsList.Append(" ");
                                    dsList.Append(dataSource.Name);
                                    break;
                                }
                            }
                        }
                        if (!sourceFound)
                        {
                            LOGGER.Error("RemoteDataSource file could not be located on the Report Server.");
                            dataSourceNotFound = true;
                        }
                    }
                    else
                    {
                        // check if local file path if not append the absolute path + .rds(refernce extension) 
                        if (!reference.StartsWith(System.IO.Path.GetPathRoot(folderPath)))
                        {
                            // A reference not rooted on folderPath's drive is treated as a name
                            // relative to the folder. For example, folderPath "C:\Reports\" and
                            // reference "Sales" give "C:\Reports\Sales.rds". The folder path is
                            // joined as is, so it needs its trailing separator.
                            reference = String.Format("{0}{1}.{2}", folderPath, reference, _remoteDataSourceExt);
                        }

                        //Look for related report referenece file and replace it in the RDL document.    
                        try
                        {
                            // The file is read as XML with no resolver, and only the
                            // ConnectionProperties child of its root is used. Each of that
                            // element's four children is applied only when present; otherwise the
                            // current value is kept.
                            using (FileStream stream = new FileStream(reference, FileMode.Open, FileAccess.Read))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                doc.Load(stream);

                                // Find ConnectionProperties child node
                                XmlNode xmlConnectionProperties = doc.DocumentElement.SelectSingleNode("ConnectionProperties");

                                if (xmlConnectionProperties != null)
                                {
                                    // Find all children node
                                    XmlNode xmlExtension = xmlConnectionProperties.SelectSingleNode("Extension");
                                    XmlNode xmlConnectString = xmlConnectionProperties.SelectSingleNode("ConnectString");
                                    XmlNode xmlIS = xmlConnectionProperties.SelectSingleNode("IntegratedSecurity");
                                    XmlNode xmlPrompt = xmlConnectionProperties.SelectSingleNode("Prompt");

                                    if (xmlExtension != null)
                                    {
                                        dataSource.ConnectionProperties.DataProvider = RDLUtil.ConvertToDataProvider(xmlExtension.InnerText);
                                    }

                                    if (xmlConnectString != null)
                                    {
                                        dataSource.ConnectionProperties.ConnectString.SetSourceAndValidate(xmlConnectString.InnerText);
                                    }

                                    // this node will not be present if originally imported from the reportServer
                                    if (xmlIS != null)
                                    {
                                        // Integrated security is true only for the text "true", in
                                        // any case. Any other text sets it false.
                                        dataSource.ConnectionProperties.IntegratedSecurity = String.Compare(xmlIS.InnerText, "true", true) == 0;
                                    }

                                    // this node will not be present if originally imported from the reportServer
                                    if (xmlPrompt != null)
                                    {
                                        dataSource.ConnectionProperties.Prompt = xmlPrompt.InnerText;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An open or parse failure lists the reference with the folder prefix
                            // removed, so "C:\Reports\Sales.rds" shows as "Sales.rds".
                            LOGGER.Error("DataSourceReference could not be replaced because its target path does not exist. " + ex.Message);
                            dsList.Append(" ");
                            // The folder prefix, when present, is removed from the name shown to
                            // the user.
                            dsList.Append(reference.StartsWith(folderPath) ? reference.Substring(folderPath.Length) : reference);
                            dataSourceNotFound = true;
                        }
                    }
                }
            }

            if (dataSourceNotFound)
            {
                // The listed names follow the resource text, each preceded by a space, with a
                // closing period, for example " Sales Orders.".
                dsList.Append(".");
                MessageBoxTools.ShowOKMessage(
                    CommonResources.GetString("Designer.ReportServerBrowser.Error.SharedDataSourceNotFoundText") + dsList,
                    CommonResources.GetString("Designer.ReportServerBrowser.Error.SharedDataSourceNotFoundCaption"),
                    MessageBoxTools.MessageBoxType.Error);
            }
        }

        /// <summary>
        /// Tree node that carries a catalog location. For catalog items, FolderPath ends with a
        /// separator, so AbsolutePath is plain concatenation, as in "/Sales/" + "Monthly".
        /// </summary>
        class ReportBrowserTreeItem : TreeViewItem
        {
            string _folderPath;
            string _fileName;
            ItemTypeEnum _type;

            public ReportBrowserTreeItem()
            {
                // Defaults for nodes created as intermediate path elements. AddItemToTree
                // overwrites them when the node's own catalog item arrives.
                _folderPath = _pathSeperator;
                _fileName = "";
                _type = ItemTypeEnum.Unknown;
            }

            /// <summary>
            /// Used for the root node, which has path "/", an empty name and type Folder.
            /// </summary>
            public ReportBrowserTreeItem(String path, String name, ItemTypeEnum type)
            {
                _folderPath = path;
                _fileName = name;
                _type = type;
            }

            public string AbsolutePath { get { return FolderPath + FileName; } }

            public string FileName
            {
                get
                {
                    return _fileName;
                }

                set
                {
                    _fileName = value;
                }
            }

            public string FolderPath
            {
                get
                {
                    return _folderPath;
                }

                set
                {
                    _folderPath = value;
                }
            }

            public ItemTypeEnum Type
            {
                get
                {
                    return _type;
                }

                set
                {
                    _type = value;
                }
            }
        }
    }
}
