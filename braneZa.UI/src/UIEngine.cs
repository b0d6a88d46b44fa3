/*
 * Connects one WinForms shell form to the presenters of its designer window and forwards the
 * window's commands to them, mostly one call each. The constructor creates the presenters in a
 * fixed order, forwards three document events, puts the window into a closed-report state, and
 * registers the engine in a static list. It also keeps a static reference to the most recently
 * activated engine. Static members look up report ids across all windows, sort repository type
 * strings into RDL kinds, and keep at most one contact list and one library browser window open.
 * Closing a shell tears down its presenters and unregisters the engine. When the last window
 * closes, the shared windows close and the message loop ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Navigation;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.Sdk;
using TorriRa.SemanticEngine;
using TorriRa.UI.Controls;
using TorriRa.UI.Properties;
using TorriRa.UI.Temporary;

using WinForm = System.Windows.Forms;

namespace TorriRa.UI
{
    /// <summary>
    /// Root of the designer. One engine drives one shell window: it owns the presenters of the
    /// document, the ribbon, the status bar, the field browser and the preview parameters, and
    /// passes the shell's commands on to them. The contact list and the library browser are
    /// shared by all windows, so their state is static.
    /// </summary>
    public class UIEngine
    {
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(UIEngine));

        /// <summary>
        /// Every open designer window's engine, in the order the windows were opened.
        /// </summary>
        private static readonly List<UIEngine> _engines = new List<UIEngine>();

        private static Window _contactListWindow;
        private static Window _browserWindow;

        /// <summary>
        /// Each call registers a named clipboard format, so that drag sources and drop targets in
        /// any designer window agree on what kind of data is being dragged.
        /// </summary>
        public static readonly DataFormat DataFieldDrapAndDropFormat = DataFormats.GetDataFormat("TorriRa.UI.DataField");
        public static readonly DataFormat DataFieldToFilterDragAndDropFormat = DataFormats.GetDataFormat("TorriRa.UI.DataFieldToFilter");
        public static readonly DataFormat RdlReportItemDragAndDropFormat = DataFormats.GetDataFormat("TorriRa.UI.RdlReportItem");
        public static readonly DataFormat RdlLibraryBrowserDragAndDropFormat = DataFormats.GetDataFormat("TorriRa.UI.RdlLibraryBrowserItem");

        /// <summary>
        /// Where an item added from the library lands in the active region, in device independent
        /// units from the region's top left corner.
        /// </summary>
        public static readonly Point ReportDefaultInsertionPoint = new Point(0, 0);

        /// <summary>
        /// Owner ids of the contacts known to this session; the library browser filters by them.
        /// </summary>
        public static readonly ObservableCollection<Guid> Contacts = new ObservableCollection<Guid>();

        /// <summary>
        /// These are raised with a null sender and empty arguments, just after a shared window is
        /// shown or has closed. Every subscriber therefore hears the same change, whichever window
        /// caused it.
        /// </summary>
        public static event EventHandler ShowingContactList;
        public static event EventHandler ClosingContactList;
        public static event EventHandler ShowingBrowser;
        public static event EventHandler ClosingBrowser;

        /// <summary>
        /// Builds a complete designer window (shell, parts and engine) and shows it. The start
        /// sets it, so that a report can be opened in a window of its own.
        /// </summary>
        public static Func<UIEngine> WindowFactory { get; set; }

        private readonly DesignerShellForm _shell;
        private readonly DocumentControlHost _documentControlHost;
        private readonly DocumentControlPresenter _documentControlPresenter;
        private readonly RibbonControlPresenter _ribbonControlPresenter;
        private readonly StatusControlPresenter _statusControlPresenter;
        private readonly FieldBrowserControlPresenter _fieldBrowserControlPresenter;
        private readonly ReportPreviewParametersControlPresenter _reportPreviewParametersPresenter;
        /// <summary>
        /// The pane controls are stored as UIElement casts of the interfaces, because the shell
        /// shows and hides panes by element. An implementation that is not a UIElement leaves the
        /// field null.
        /// </summary>
        private readonly UIElement _fieldBrowserControl;
        private readonly UIElement _reportPreviewParametersControl;

        /// <summary>
        /// An empty value means the report has no id. Every id comparison in this class ignores
        /// case.
        /// </summary>
        private string _reportID = string.Empty;
        /// <summary>
        /// This records whether the user wants the datasets pane open. It survives preview mode, so
        /// ChangeDisplayMode can bring the pane back on return to design view.
        /// </summary>
        private bool _isDatasetControlShowing;

        /// <summary>
        /// These three events re-raise the document presenter's events with the original sender and
        /// arguments.
        /// </summary>
        public event System.Windows.Input.MouseEventHandler ReportRegionClicked;
        public event PropertyChangedEventHandler PageHeaderFooterChanged;
        public event PropertyChangedEventHandler PropertyOnPageHeaderFooterChanged;

        public UIEngine(DesignerShellForm shell, DocumentControlHost documentControlHost, IRibbonControl ribbonControl,
            IStatusControl statusControl, IFieldBrowserControl fieldBrowserControl,
            IReportPreviewParametersControl reportPreviewParametersControl)
        {
            _shell = shell;
            _documentControlHost = documentControlHost;
            _fieldBrowserControl = fieldBrowserControl as UIElement;
            _reportPreviewParametersControl = reportPreviewParametersControl as UIElement;

            // The document presenter comes first: the ribbon presenter reads it when its display
            // mode changes.
            _documentControlPresenter = new DocumentControlPresenter(documentControlHost.HostedDocumentControl, this);
            // The null check runs at the moment the event is raised, so handlers attached after
            // construction still receive it.
            _documentControlPresenter.ReportRegionClicked += (sender, e) => { if (ReportRegionClicked != null) ReportRegionClicked(sender, e); };
            _documentControlPresenter.PageHeaderFooterChanged += (sender, e) => { if (PageHeaderFooterChanged != null) PageHeaderFooterChanged(sender, e); };
            _documentControlPresenter.PropertyOnPageHeaderFooterChanged += (sender, e) => { if (PropertyOnPageHeaderFooterChanged != null) PropertyOnPageHeaderFooterChanged(sender, e); };

            _ribbonControlPresenter = new RibbonControlPresenter(ribbonControl, this);
            _statusControlPresenter = new StatusControlPresenter(statusControl, this);
            _fieldBrowserControlPresenter = new FieldBrowserControlPresenter(fieldBrowserControl, this);
            _reportPreviewParametersPresenter = new ReportPreviewParametersControlPresenter(reportPreviewParametersControl, this);

            // The window starts in the closed-report state: the ribbon has nothing loaded, the
            // status bar is reset, both panes are hidden, and the title has no report name.
            _ribbonControlPresenter.IsReportLoaded = false;
            _statusControlPresenter.InitializeReportCloseState();
            _shell.ShowPane(_fieldBrowserControl, false);
            _shell.ShowPane(_reportPreviewParametersControl, false);
            UpdateTitle();

            // Activation updates the static ActiveEngine. CreateToolWindow reads it to choose the
            // owner of a shared window.
            _shell.Activated += (sender, e) => ActiveEngine = this;
            _shell.FormClosed += HandleShellClosed;
            // The engine is registered and made active at once, so a new window counts as active
            // before its first Activated event arrives.
            _engines.Add(this);
            ActiveEngine = this;
        }

        #region Engine-wide

        /// <summary>
        /// The engine of the designer window that was activated last.
        /// </summary>
        public static UIEngine ActiveEngine { get; private set; }

        public static bool IsContactListControlShowing
        {
            get { return _contactListWindow != null; }
        }

        public static bool IsBrowseControlShowing
        {
            get { return _browserWindow != null; }
        }

        /// <summary>
        /// Returns the window holding the report, or null when no window holds it.
        /// </summary>
        public static WinForm.IWin32Window IsReportAlreadyOpened(string reportID)
        {
            // A null or empty id never matches. A report with no id is therefore never treated as
            // open elsewhere, even though every window without a report also holds the empty id.
            if (string.IsNullOrEmpty(reportID))
                return null;

            // The search runs in opening order, and the first match wins. Case is ignored, so
            // "C:\R.rdl" matches "c:\r.rdl".
            foreach (UIEngine engine in _engines)
            {
                if (string.Equals(engine._reportID, reportID, StringComparison.OrdinalIgnoreCase))
                    return engine._shell;
            }
            return null;
        }

        public static void OpenReportInNewWindow(string rdlText, bool isReportPublished, string reportID)
        {
            // CreateWindow throws InvalidOperationException when no WindowFactory has been set.
            UIEngine engine = CreateWindow();
            engine.OpenReportRDLText(rdlText, isReportPublished, reportID);
        }

        /// <summary>
        /// Repository types read "RDL.&lt;type name&gt;", e.g. "RDL.Rectangle".
        /// </summary>
        public static bool IsRdlObjectType(string repositoryType, Constants.RdlObjectType rdlType)
        {
            // The prefix is required here: for the Rectangle type, "rdl.rectangle" gives true but
            // a bare "Rectangle" gives false. The enum member's name supplies the text after the
            // dot.
            return repositoryType != null &&
                string.Equals(repositoryType, "RDL." + rdlType.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Items that are drawn on the report body.
        /// </summary>
        public static bool IsReportItem(string repositoryType)
        {
            // A null type becomes the empty string and matches no case, so the method returns
            // false.
            string name = RdlTypeName(repositoryType);
            switch (name)
            {
                case "chart":
                case "image":
                case "line":
                case "list":
                case "matrix":
                case "rectangle":
                case "subreport":
                case "table":
                case "textbox":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Data definitions that a report holds but does not draw.
        /// </summary>
        public static bool IsReportDataItem(string repositoryType)
        {
            string name = RdlTypeName(repositoryType);
            return name == "dataset" || name == "datasource";
        }

        /// <summary>
        /// A page header or footer holds no data region: only text boxes, images, lines and
        /// rectangles, and data sets whose dependencies allow it.
        /// </summary>
        public static bool IsValidDropItemForPageHeaderFooter(string repositoryType)
        {
            // The names accepted here are the four drawn items (textbox, image, line and
            // rectangle) plus dataset.
            string name = RdlTypeName(repositoryType);
            switch (name)
            {
                case "textbox":
                case "image":
                case "line":
                case "rectangle":
                case "dataset":
                    return true;
            }
            return false;
        }

        private static string RdlTypeName(string repositoryType)
        {
            if (repositoryType == null)
                return string.Empty;
            // The prefix is optional and case is ignored: "RDL.Chart" and "Chart" both give
            // "chart". This is looser than IsRdlObjectType.
            string name = repositoryType.ToLowerInvariant();
            return name.StartsWith("rdl.") ? name.Substring(4) : name;
        }

        public static void ViewContactListControl()
        {
            // Only one contact list exists across all windows. A second call brings the open one
            // to the front instead of creating another.
            if (_contactListWindow == null)
            {
                _contactListWindow = CreateToolWindow(new ContactListControl(), CommonResources.GetString("RibbonControl.ContactList"));
                // The Closed handler clears the static field so that the next call creates a fresh
                // window, and then raises ClosingContactList. It runs however the window closes,
                // including through UnviewContactListControl.
                _contactListWindow.Closed += (sender, e) =>
                {
                    _contactListWindow = null;
                    if (ClosingContactList != null)
                        ClosingContactList(null, EventArgs.Empty);
                };
                // ShowingContactList is raised after Show, so by then IsContactListControlShowing
                // already returns true.
                _contactListWindow.Show();
                if (ShowingContactList != null)
                    ShowingContactList(null, EventArgs.Empty);
            }
            else
            {
                _contactListWindow.Activate();
            }
        }

        public static void UnviewContactListControl()
        {
            // If nothing is open, this does nothing. All cleanup is left to the Closed handler.
            if (_contactListWindow != null)
                _contactListWindow.Close();
        }

        private static Window CreateToolWindow(UIElement content, string title)
        {
            // The result is a non-modal tool window of 300 by 500 device-independent units that
            // does not appear in the taskbar.
            Window window = new Window();
            window.Content = content;
            window.Title = title;
            window.Width = 300;
            window.Height = 500;
            window.ShowInTaskbar = false;
            // The owner is the shell that is active at creation time, and later activation of
            // another window does not change it. With no engine at all, the window has no owner.
            if (ActiveEngine != null)
                ActiveEngine.AssociateDialogToParentWindow(window);
            return window;
        }

        private static UIEngine CreateWindow()
        {
            if (WindowFactory == null)
                throw new InvalidOperationException("No designer window factory has been set.");
            return WindowFactory();
        }

        #endregion

        #region Parts

        public DocumentControlHost DocumentControlHost
        {
            get { return _documentControlHost; }
        }

        public DocumentControlPresenter DocumentControlPresenter
        {
            get { return _documentControlPresenter; }
        }

        public RibbonControlPresenter RibbonControlPresenter
        {
            get { return _ribbonControlPresenter; }
        }

        public StatusControlPresenter StatusControlPresenter
        {
            get { return _statusControlPresenter; }
        }

        public FieldBrowserControlPresenter FieldBrowserControlPresenter
        {
            get { return _fieldBrowserControlPresenter; }
        }

        public ReportPreviewParametersControlPresenter ReportPreviewParametersPresenter
        {
            get { return _reportPreviewParametersPresenter; }
        }

        public WinForm.IWin32Window WinFormShellWindow
        {
            get { return _shell; }
        }

        public IntPtr WinFormShellOwnerHandle
        {
            // Reading Control.Handle creates the form's native window if it does not exist yet.
            get { return _shell.Handle; }
        }

        /// <summary>
        /// The id of the report in this window: its file name, repository id or server path.
        /// Empty for a report that was never saved.
        /// </summary>
        public string ReportID
        {
            get { return _reportID; }
        }

        public bool IsDatasetControlShowing
        {
            get { return _isDatasetControlShowing; }
        }

        /// <summary>
        /// Makes the shell window the owner of a WPF dialog, so it opens modal over the designer.
        /// </summary>
        public void AssociateDialogToParentWindow(Window dialog)
        {
            if (dialog == null)
                return;
            // WindowInteropHelper makes the WinForms shell the Win32 owner of the WPF window, and
            // CenterOwner then centres the window over that owner. The owner must be set before
            // the window is shown, which is why NewReportFromDialog calls this method before
            // ShowDialog.
            WindowInteropHelper helper = new WindowInteropHelper(dialog);
            helper.Owner = _shell.Handle;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        #endregion

        #region Report open, save and close

        public bool IsReportLoaded()
        {
            return _documentControlPresenter.IsReportLoaded;
        }

        /// <summary>
        /// A window holds one report: when this one already has a report, the new one opens in a
        /// window of its own.
        /// </summary>
        public void NewReport()
        {
            // The call is repeated on the new window's engine, and that engine creates the report
            // in its own window.
            if (IsReportLoaded())
            {
                CreateWindow().NewReport();
                return;
            }
            _documentControlPresenter.NewReport();
            // The steps run in order: create the report, set up its data sources, clear the id
            // because the report is not saved yet, then run ReportLoaded. ReportLoaded switches to
            // design view and puts the report's name in the title.
            _documentControlPresenter.SetupDataSources();
            _reportID = string.Empty;
            ReportLoaded(_documentControlPresenter.ReportControl.RDLReport.Name);
        }

        public void NewReportFromDialog()
        {
            // The dialog is a page hosted in a navigation window, with the back and forward
            // controls hidden. The dialog gets the window so it can navigate inside it.
            NavigationWindow window = new NavigationWindow();
            window.ShowsNavigationUI = false;
            window.Title = CommonResources.GetString("RibbonControl.ApplicationTitle");
            CreateNewReportDialog dialog = new CreateNewReportDialog(window, this);
            window.Navigate(dialog);
            AssociateDialogToParentWindow(window);
            // ShowDialog returns a nullable bool. Only an explicit true together with a chosen
            // report opens anything, so cancelling or closing the window does nothing.
            if (window.ShowDialog() == true && dialog.ReportToLoad != null)
            {
                OpenTemplateReport(dialog.ReportToLoad);
            }
        }

        public void OpenTemplateReport(RDL.Report report)
        {
            // The template is opened with an empty id, so it counts as unsaved and
            // IsReportAlreadyOpened never matches it.
            _documentControlPresenter.OpenTemplateReport(report, false, string.Empty);
        }

        public void OpenReportFile(string fileName)
        {
            // The file name serves as the report id. If any window, including this one, already
            // holds that file, that window is activated instead of opening a second copy.
            WinForm.Form opened = IsReportAlreadyOpened(fileName) as WinForm.Form;
            if (opened != null)
            {
                opened.Activate();
                return;
            }
            _documentControlPresenter.OpenReportFile(fileName);
        }

        public void OpenReportRDLText(string rdlText, bool isReportPublished, string reportID)
        {
            // The same check is made against the id passed in. A null or empty id never matches,
            // so such a report is always opened.
            WinForm.Form opened = IsReportAlreadyOpened(reportID) as WinForm.Form;
            if (opened != null)
            {
                opened.Activate();
                return;
            }
            _documentControlPresenter.OpenReportRDLText(rdlText, isReportPublished, reportID);
        }

        public void OpenFileFromReportServer()
        {
            _documentControlPresenter.OpenFileFromReportServer();
        }

        /// <summary>
        /// Opens the report in a new designer window, because this one holds a report already.
        /// </summary>
        public void SpawnNewWindow(RDL.Report report, bool isReportPublished, string reportID)
        {
            // The new window binds the report directly, without the already-open check that
            // OpenReportRDLText makes.
            CreateWindow().DocumentControlPresenter.BindToReport(report, isReportPublished, reportID);
        }

        public void AddRepoRdlItemToReport(ISemanticElement repoReportItem)
        {
            _documentControlPresenter.AddRepoRdlItemToReport(repoReportItem);
        }

        /// <summary>
        /// Called by the document presenter once a report is bound to the document.
        /// </summary>
        public void ReportLoaded(string reportName)
        {
            // The ribbon loads first, then the display mode changes, and the title updates last.
            // At that point IsReportLoaded is true, so the title carries the report's display
            // name.
            _ribbonControlPresenter.LoadReport();
            ChangeDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
            UpdateTitle();
        }

        public bool SaveReport(SaveType saveType)
        {
            // The title is updated whether or not the save succeeded. The presenter's result is
            // passed back unchanged.
            bool saved = _documentControlPresenter.SaveReport(saveType);
            UpdateTitle();
            return saved;
        }

        public void SaveReportAs(string fileName)
        {
            _documentControlPresenter.SaveReportAs(fileName);
            UpdateTitle();
        }

        public void SaveAsReportToLibrary()
        {
            _documentControlPresenter.SaveReportToLibrary();
            UpdateTitle();
        }

        public void PublishToReportServer()
        {
            _documentControlPresenter.PublishToReportServer();
        }

        public void AddReportToReportsOpenedCollection(string reportID)
        {
            // Null is stored as empty, so later comparisons never meet a null id.
            _reportID = reportID ?? string.Empty;
        }

        public void RemoveReportFromReportsOpenedCollection(string reportID)
        {
            // If this engine holds the id, only this engine's id is cleared. Otherwise every other
            // engine holding it is cleared. For example, after removing "a.rdl" from window B
            // while window A holds it, A's id becomes empty.
            if (string.Equals(_reportID, reportID, StringComparison.OrdinalIgnoreCase))
            {
                _reportID = string.Empty;
                return;
            }
            foreach (UIEngine engine in _engines)
            {
                if (string.Equals(engine._reportID, reportID, StringComparison.OrdinalIgnoreCase))
                    engine._reportID = string.Empty;
            }
        }

        public void ChangeReportID(string newReportID)
        {
            _reportID = newReportID ?? string.Empty;
            UpdateTitle();
        }

        /// <summary>
        /// Closes this designer window together with its report.
        /// </summary>
        public void Close()
        {
            // The teardown happens in HandleShellClosed, which runs once the form raises
            // FormClosed.
            _shell.Close();
        }

        /// <summary>
        /// Closes every designer window, which ends the program.
        /// </summary>
        public void Exit()
        {
            // The list is copied first, because each shell that closes removes its engine from the
            // list, and that would break a loop over the live list.
            foreach (UIEngine engine in _engines.ToArray())
                engine.Close();
        }

        private void HandleShellClosed(object sender, WinForm.FormClosedEventArgs e)
        {
            // The report is closed and every presenter returns to its closed state. The id is
            // cleared so that IsReportAlreadyOpened no longer finds this window.
            _documentControlPresenter.CloseReport();
            _ribbonControlPresenter.UnloadReport();
            _statusControlPresenter.InitializeReportCloseState();
            _fieldBrowserControlPresenter.Close();
            _reportID = string.Empty;

            // The replacement active engine is the most recently opened of the remaining windows,
            // not the one activated most recently. It is null once no windows remain.
            _engines.Remove(this);
            if (ActiveEngine == this)
                ActiveEngine = _engines.Count > 0 ? _engines[_engines.Count - 1] : null;

            // When the last window goes, the shared tool windows close, which raises their closing
            // events, and ExitThread ends the message loop on this thread.
            if (_engines.Count == 0)
            {
                UnviewContactListControl();
                if (_browserWindow != null)
                    _browserWindow.Close();
                WinForm.Application.ExitThread();
            }
        }

        public void RDLReport_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties appear in the title, so other changes do not touch it.
            if (e.PropertyName == "Name" || e.PropertyName == "DisplayName")
                UpdateTitle();
        }

        private void UpdateTitle()
        {
            // For a report with the display name "Sales" in preview mode, the title reads "Sales -
            // " plus the application title, followed by the preview text in square brackets.
            string title = CommonResources.GetString("RibbonControl.ApplicationTitle");
            if (IsReportLoaded())
                title = _documentControlPresenter.ReportControl.RDLReport.DisplayName + " - " + title;
            if (_ribbonControlPresenter != null && _ribbonControlPresenter.DisplayMode == Constants.RibbonControlDisplayMode.ReportPreview)
                title = title + " [" + CommonResources.GetString("RibbonControl.ReportPreview") + "]";
            _shell.Text = title;
        }

        #endregion

        #region Editing

        /// <summary>
        /// Each editing command is passed unchanged to the document presenter. The chart type and
        /// data source dialogs are opened by the ribbon presenter.
        /// </summary>
        public void CancelReportItemInsertion() { _documentControlPresenter.CancelReportItemInsertion(); }
        public void Copy() { _documentControlPresenter.Copy(); }
        public void Cut() { _documentControlPresenter.Cut(); }
        public void Paste() { _documentControlPresenter.Paste(); }
        public void Delete() { _documentControlPresenter.Delete(); }
        public void DeleteContainerControl() { _documentControlPresenter.DeleteContainerControl(); }
        public void Undo() { _documentControlPresenter.Undo(); }
        public void Redo() { _documentControlPresenter.Redo(); }
        public void Group() { _documentControlPresenter.Group(); }
        public void RemoveRectangle() { _documentControlPresenter.RemoveRectangle(); }
        public void DrawImage(ImageSource type) { _documentControlPresenter.DrawImage(type); }
        public void SelectReportObjectType(ReportItemType type) { _documentControlPresenter.SelectReportObjectType(type); }
        public void ChangeChartType(ChartTypeElement type) { _documentControlPresenter.ChangeChartType(type); }
        public void LaunchChangeChartTypeDialog() { _ribbonControlPresenter.LaunchChangeChartTypeDialog(); }
        public void LaunchChangeDataSourceDialog() { _ribbonControlPresenter.LaunchChangeDataSourceDialog(); }

        public void AddHeader() { _documentControlPresenter.AddHeader(); }
        public void AddFooter() { _documentControlPresenter.AddFooter(); }
        public void RemoveHeader() { _documentControlPresenter.RemoveHeader(); }
        public void RemoveFooter() { _documentControlPresenter.RemoveFooter(); }
        public void HeaderHeightChange(double newHeight) { _documentControlPresenter.HeaderHeightChange(newHeight); }
        public void FooterHeightChange(double newHeight) { _documentControlPresenter.FooterHeightChange(newHeight); }
        /// <summary>
        /// These two go the other way from HeaderHeightChange and FooterHeightChange: they carry a
        /// height to the ribbon, while those carry one to the document.
        /// </summary>
        public void SetHeaderHeight(double height) { _ribbonControlPresenter.SetHeaderHeight(height); }
        public void SetFooterHeight(double height) { _ribbonControlPresenter.SetFooterHeight(height); }
        public void PrintHeaderFirstPageChange(bool enable) { _documentControlPresenter.PrintHeaderFirstPageChange(enable); }
        public void PrintHeaderLastPageChange(bool enable) { _documentControlPresenter.PrintHeaderLastPageChange(enable); }
        public void PrintFooterFirstPageChange(bool enable) { _documentControlPresenter.PrintFooterFirstPageChange(enable); }
        public void PrintFooterLastPageChange(bool enable) { _documentControlPresenter.PrintFooterLastPageChange(enable); }

        /// <summary>
        /// The selection moved: the ribbon follows the single selected item, or resets on null.
        /// </summary>
        public void ChangeRibbon(FrameworkElement item)
        {
            _ribbonControlPresenter.SelectObject(item);
        }

        public void ChangeRibbonContainerItem(FrameworkElement item)
        {
            _ribbonControlPresenter.SelectContainerObject(item);
        }

        public void AddDataSourceToRibbon(RDL.DataSource dataSource) { _ribbonControlPresenter.AddDataSourceToRibbon(dataSource); }
        public void RemoveDataSourceFromRibbon(RDL.DataSource dataSource) { _ribbonControlPresenter.RemoveDataSourceFromRibbon(dataSource); }
        public void ClearDataSourceFromRibbon() { _ribbonControlPresenter.ClearDataSourceFromRibbon(); }
        public void AddDataSetToRibbon(RDL.DataSet dataSet) { _ribbonControlPresenter.AddDataSetToRibbon(dataSet); }
        public void RemoveDataSetFromRibbon(RDL.DataSet dataSet) { _ribbonControlPresenter.RemoveDataSetFromRibbon(dataSet); }
        public void ClearDataSetFromRibbon() { _ribbonControlPresenter.ClearDataSetFromRibbon(); }

        /// <summary>
        /// The design surface was resized: the host lays the document out again at its size.
        /// </summary>
        public void BodyResized()
        {
            _shell.PerformLayout();
        }

        public void ImportAddIn(string packagePath)
        {
            // The package is handed to the SDK's add-in manager, and any exception from the import
            // reaches the caller.
            SDK.GetAddInEngineManager().ImportAddInFromPackage(packagePath);
        }

        /// <summary>
        /// Opens the support page; a failure is shown to the user, as the about box does.
        /// </summary>
        public void LaunchHelp()
        {
            try
            {
                // Process.Start on a URL opens it with the system's default handler. Any
                // exception, such as a missing handler, is shown in an error message box instead
                // of being thrown.
                Process.Start(Settings.Default.SupportURL);
            }
            catch (Exception ex)
            {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
        }

        #endregion

        #region Panes

        public void ToggleDatasetPaneDisplay(bool show)
        {
            if (show)
                ViewDatasetsControl();
            else
                UnviewDatasetsControl();
        }

        public void ViewDatasetsControl()
        {
            // The flag and the ribbon check are set even during preview. The pane itself appears
            // only in design view, and ChangeDisplayMode shows it on the way back.
            _isDatasetControlShowing = true;
            _ribbonControlPresenter.DatasetPaneChecked = true;
            // Preview shows the parameters in the same place, so the datasets wait until design view.
            if (_ribbonControlPresenter.DisplayMode == Constants.RibbonControlDisplayMode.DesignerView)
                _shell.ShowPane(_fieldBrowserControl, true);
        }

        private void UnviewDatasetsControl()
        {
            _isDatasetControlShowing = false;
            _ribbonControlPresenter.DatasetPaneChecked = false;
            // Unlike showing, hiding takes effect at once, whatever the display mode.
            _shell.ShowPane(_fieldBrowserControl, false);
        }

        /// <summary>
        /// Shows the library browser, shared by every window. Throws RepositoryException when the
        /// repository cannot be reached.
        /// </summary>
        public void BrowseLocalRepository()
        {
            // Only one browser exists across all windows, and a repeated call brings it to the
            // front.
            if (_browserWindow != null)
            {
                _browserWindow.Activate();
                return;
            }

            LibraryBrowserControl browser = new LibraryBrowserControl();
            new LibraryBrowserControlPresenter(browser);
            _browserWindow = CreateToolWindow(browser, CommonResources.GetString("RibbonControl.RepositoryBrowser"));
            // The Closed handler clears the static field before raising ClosingBrowser, so
            // subscribers see IsBrowseControlShowing as false.
            _browserWindow.Closed += (sender, e) =>
            {
                _browserWindow = null;
                if (ClosingBrowser != null)
                    ClosingBrowser(null, EventArgs.Empty);
            };
            _browserWindow.Show();
            if (ShowingBrowser != null)
                ShowingBrowser(null, EventArgs.Empty);
        }

        public void UnviewBrowseControl()
        {
            // If a browser is open, closing it runs the Closed handler. If none is open, only the
            // ribbon's check box is cleared.
            if (_browserWindow != null)
                _browserWindow.Close();
            else
                _ribbonControlPresenter.RepositoryBrowserPaneChecked = false;
        }

        #endregion

        #region Report preview

        /// <summary>
        /// Switches between the layout and the preview of the report.
        /// </summary>
        public void ChangeViewMode(bool preview)
        {
            _documentControlPresenter.EnableReportPreview(preview);
        }

        /// <summary>
        /// Sets the mode of the ribbon, the status bar and the document host together.
        /// </summary>
        public void ChangeDisplayMode(Constants.RibbonControlDisplayMode mode)
        {
            // The ribbon's mode is set first, because the pane logic and UpdateTitle at the end
            // both read DisplayMode from it.
            _ribbonControlPresenter.DisplayMode = mode;
            _ribbonControlPresenter.ReportPreviewTabVisible = mode == Constants.RibbonControlDisplayMode.ReportPreview;
            _statusControlPresenter.ChangeStatusDisplayView(mode);
            _documentControlHost.ChangeDisplayMode(mode);

            // Preview hides the field browser without clearing the dataset flag, so returning to
            // design view shows it again only if the user had it open.
            if (mode == Constants.RibbonControlDisplayMode.ReportPreview)
            {
                _shell.ShowPane(_fieldBrowserControl, false);
            }
            else
            {
                if (_isDatasetControlShowing)
                    _shell.ShowPane(_fieldBrowserControl, true);
            }
            UpdateTitle();
        }

        /// <summary>
        /// Flips between design view and an existing preview without building the preview again.
        /// </summary>
        public void QuickSwitchDisplayMode(Constants.RibbonControlDisplayMode mode)
        {
            // A quick switch to preview needs a preview that already exists. Without a ReportView
            // the call does nothing.
            if (mode == Constants.RibbonControlDisplayMode.ReportPreview && _documentControlHost.ReportView == null)
                return;

            ChangeDisplayMode(mode);
            if (mode == Constants.RibbonControlDisplayMode.ReportPreview)
            {
                // In preview, the parameters pane follows the ribbon's check box. In design view
                // it is hidden, and the check box keeps its value for the next preview.
                ViewReportPreviewParametersControl(_ribbonControlPresenter.ReportPreviewParametersPaneChecked);
            }
            else
            {
                _shell.ShowPane(_reportPreviewParametersControl, false);
            }
        }

        public void ViewReportPreviewParametersControl(bool show)
        {
            // The ribbon's check box and the pane's visibility are always set together, so they
            // stay in step.
            _ribbonControlPresenter.ReportPreviewParametersPaneChecked = show;
            _shell.ShowPane(_reportPreviewParametersControl, show);
        }

        public void ToggleReportPreviewParameterPaneDisplay(bool show)
        {
            ViewReportPreviewParametersControl(show);
        }

        public void CloseReportPreviewParametersControl()
        {
            ViewReportPreviewParametersControl(false);
            // Besides hiding the pane, this disables its ribbon toggle.
            _ribbonControlPresenter.ReportPreviewParametersPaneEnabled = false;
        }

        public void UpdateCurrentPage(int currentPage)
        {
            // The ribbon and the status bar both receive the new page number.
            _ribbonControlPresenter.UpdateCurrentPage(currentPage);
            _statusControlPresenter.UpdateCurrentPage(currentPage);
        }

        /// <summary>
        /// The preview finished or restarted rendering: its commands are usable only on a
        /// rendered report.
        /// </summary>
        public void EnableReportRenderedState(bool rendered)
        {
            // Every preview command follows the rendered flag except Refresh, which stays enabled
            // in both states.
            _ribbonControlPresenter.ReportPreviewPrintEnabled = rendered;
            _ribbonControlPresenter.ReportPreviewPrintPreviewEnabled = rendered;
            _ribbonControlPresenter.ReportPreviewFindEnabled = rendered;
            _ribbonControlPresenter.ReportPreviewZoomEnabled = rendered;
            _ribbonControlPresenter.ReportPreviewFitToWindowEnabled = rendered;
            _ribbonControlPresenter.CurrentPageTextBoxEnabled = rendered;
            _ribbonControlPresenter.ReportPreviewRefreshEnabled = true;
            // The document map needs three things: a rendered report, a view, and a view that
            // reports DocumentMapEnabled.
            _ribbonControlPresenter.ReportPreviewDocumentMapEnabled =
                rendered && _documentControlHost.ReportView != null && _documentControlHost.ReportView.DocumentMapEnabled;

            // After a render, the status bar gets the page count and the navigation buttons are
            // worked out from the view's current page. Otherwise all four navigation buttons are
            // disabled.
            if (rendered && _documentControlHost.ReportView != null)
            {
                _statusControlPresenter.UpdateTotalPages(_documentControlHost.ReportView.TotalPages);
                _documentControlPresenter.RefreshPageNavigationButtons(_documentControlHost.ReportView.CurrentPage);
            }
            else
            {
                _ribbonControlPresenter.ReportPreviewFirstPageEnabled = false;
                _ribbonControlPresenter.ReportPreviewPreviousPageEnabled = false;
                _ribbonControlPresenter.ReportPreviewNextPageEnabled = false;
                _ribbonControlPresenter.ReportPreviewLastPageEnabled = false;
            }
        }

        public void ChangeReportPreviewPage(Constants.PageNavigation direction) { _documentControlPresenter.ChangeReportPreviewPage(direction); }
        /// <summary>
        /// The page-number overload returns the presenter's result, while the direction overload
        /// returns nothing.
        /// </summary>
        public bool ChangeReportPreviewPage(int pageNumber) { return _documentControlPresenter.ChangeReportPreviewPage(pageNumber); }
        public void DisplayPrintPreviewForReportPreview(bool displayPreview) { _documentControlPresenter.DisplayPrintPreviewForReportPreview(displayPreview); }
        public void FitReportPreviewToWindow() { _documentControlPresenter.FitReportPreviewToWindow(); }
        public void PrintReportPreview() { _documentControlPresenter.PrintReportPreview(); }
        public bool RefreshReportPreview(bool reset) { return _documentControlPresenter.RefreshReportPreview(reset); }
        public void ReportPreviewPageSetup() { _documentControlPresenter.ReportPreviewPageSetup(); }
        public void ShowSearchDialogForReportPreview() { _documentControlPresenter.ShowSearchDialogForReportPreview(); }
        public void ShowZoomDialogForReportPreview() { _documentControlPresenter.ShowZoomDialogForReportPreview(); }

        #endregion
    }
}
