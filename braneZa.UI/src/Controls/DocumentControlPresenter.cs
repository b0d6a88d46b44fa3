/*
 * Connects a report design surface (an IDocumentControl) to its UIEngine and keeps both in step
 * with the currently open report. BindToReport and NewReport create a ReportControl, attach it to
 * the surface, and subscribe to its selection, dataset, data source and command-manager events so
 * the ribbon follows the report. CloseReport undoes those subscriptions before clearing
 * _reportControl. Edits such as copy, cut, paste, delete, undo, redo, nudge, group and inserting
 * repository elements go through the report control's clipboard or command manager, so they can be
 * undone. The presenter also manages the engine's preview viewer (creation, paging, find, zoom,
 * print, disposal) and a reusable search window.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Documents;

using TorriRa.BusinessLayer;
using TorriRa.UI.Controls;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.Logging;

using TorriRa.RDL;
using Sdk = TorriRa.Sdk;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.Common;
using TorriRa.SemanticEngine;

using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using TorriRa.BusinessLayer.AddIn;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

using TorriRa.UI.InteractionLogic;
using System.Xml.XPath;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Viewer;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.UI.Templates;

using System.Drawing.Imaging;
using System.Data.SqlClient;
using TorriRa.UI.WizardPanes;
using TorriRa.UI.WizardPanes.DependencyWizard;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The DocumentControlPresenter requires a concrete instance of IDocumentControl and the UIEngine it works for.
    /// </summary>
    public class DocumentControlPresenter : ICommandPerformer
    {
        /// <summary>
        /// The design surface this presenter drives. Its Document is either the current
        /// ReportControl or null, and its key and command events are routed back into this class by
        /// the handlers the constructor attaches.
        /// </summary>
        private IDocumentControl _documentControlBrowser;
        /// <summary>
        /// Null whenever no report is open. IsReportLoaded only tests this field, so most public
        /// operations do nothing until BindToReport or NewReport assigns it, and CloseReport sets
        /// it back to null.
        /// </summary>
        private ReportControl _reportControl;
        /// <summary>
        /// The engine that owns this presenter. Ribbon, status bar, preview host and window
        /// management are all reached through it.
        /// </summary>
        private UIEngine _engine;
        /// <summary>
        /// The most recent report server browser dialog. It is replaced each time a report is
        /// opened from or published to the server.
        /// </summary>
        private ReportServerBrowser _reportServerViewer;
        /// <summary>
        /// The region that receives inserted repository items and images. A region click sets it.
        /// Code that needs it falls back to the body control when it is null, it moves back to the
        /// body when its page header or footer is removed, and CloseReport clears it.
        /// </summary>
        private ReportRegionBase _currentlyActiveRegion;
        /// <summary>
        /// A WinForms window hosting the WPF search dialog. It is built once in the constructor and
        /// is hidden rather than destroyed when the user closes it, so the same instance is reused
        /// for every search.
        /// </summary>
        private SingleControlHostForm _searchWindowHost;
        /// <summary>
        /// The search dialog inside _searchWindowHost. Its ResetSearch flag is set wherever the
        /// rendered output or page changes, so the next Find starts a fresh search instead of
        /// continuing the old one.
        /// </summary>
        private SearchDialog _searchDialog;

        /// <summary>
        /// One logger shared by all presenter instances.
        /// </summary>
        private static ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(DocumentControlPresenter));

        /// <summary>
        /// Detects when a report region is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event System.Windows.Input.MouseEventHandler ReportRegionClicked;

        /// <summary>
        /// Detects when a page header/footer is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event PropertyChangedEventHandler PageHeaderFooterChanged;
        /// <summary>
        /// Detects when a property (Name,DataElement Output...) is changed in page header/footers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event PropertyChangedEventHandler PropertyOnPageHeaderFooterChanged;

                
        /// <summary>
        /// Only wires events and builds the search window. No report is attached until BindToReport
        /// or NewReport is called.
        /// </summary>
        public DocumentControlPresenter(IDocumentControl documentControlBrowser, UIEngine engine)
        {
            _reportControl = null;

            _documentControlBrowser = documentControlBrowser;
            // Start with an empty surface, matching the null _reportControl set just above.
            _documentControlBrowser.Document = null;                      

            // Delete is handled directly by this presenter. Escape, copy, cut, paste, redo and
            // undo are forwarded to the engine instead of acting on the report control here.
            _documentControlBrowser.DeletePressed += new EventHandler(_documentControlBrowser_DeletePressed);
            _documentControlBrowser.EscapePressed += new EventHandler(_documentControlBrowser_EscapePressed);
            _documentControlBrowser.MouseEntered += new EventHandler(_documentControlBrowser_MouseEntered);
            _documentControlBrowser.NudgeKeyPressed += new EventHandler(_documentControlBrowser_NudgeKeyPressed);
            _documentControlBrowser.ExecuteCopyCommand += new EventHandler(_documentControlBrowser_ExecuteCopyCommand);
            _documentControlBrowser.ExecuteCutCommand += new EventHandler(_documentControlBrowser_ExecuteCutCommand);
            _documentControlBrowser.ExecutePasteCommand += new EventHandler(_documentControlBrowser_ExecutePasteCommand);
            _documentControlBrowser.ExecuteRedoCommand += new EventHandler(_documentControlBrowser_ExecuteRedoCommand);
            _documentControlBrowser.ExecuteUndoCommand += new EventHandler(_documentControlBrowser_ExecuteUndoCommand);
            // A change in the surface's size is reported to the engine as a body resize.
            _documentControlBrowser.DocumentControlSizeChanged += new EventHandler(_documentControlBrowser_DocumentControlSizeChanged);

            _engine = engine;

            // InitSearchDialogBox reads _engine.WinFormShellWindow to set the window owner, so it
            // must run after _engine is assigned.
            InitSearchDialogBox();
        }

        public bool IsReportLoaded
        {
            // The single test used throughout this class to decide whether report operations may
            // run.
            get { return _reportControl != null; }
        }

        public ReportControl ReportControl
        {
            get { return _reportControl; }
            // Setting this directly skips SubscribeToNotifyEvent and the surface's Document
            // assignment that BindToReport and NewReport perform.
            set { _reportControl = value; }
        }

        internal System.Windows.Controls.ScrollViewer ScrollViewer
        {
            get
            {
                // Returns null when the surface is not a FrameworkElement or when its direct
                // parent is not a ScrollViewer. Only the immediate logical parent is examined.
                FrameworkElement element = _documentControlBrowser as FrameworkElement;
                if (element == null)
                    return null;

                return element.Parent as ScrollViewer;
            }            
        }

        /// <summary>
        /// Helper method for inserting ISemanticElement into the current report instance
        /// </summary>
        /// <param name="repoReportItem">
        /// A ISemanticElement represents a non-native object defined within software design process.  The SemanticElement
        /// also transparently determines dependencies the element has on the report it's inserted within. 
        /// 
        /// Upon insertion, dependencies may exist to items defined within the report design, and in such cases, this graphical
        /// UI will prompt the user to match dependencies to inserted object appropriately.
        /// </param>
        public void AddRepoRdlItemToReport(ISemanticElement repoReportItem)
        {
            // Without a loaded report there is no body control or RDL report to insert into, so
            // the call is logged and ignored.
            if (!IsReportLoaded)
            {
                if (LOGGER.IsErrorEnabled)
                    LOGGER.Error("AddRepoRdlItemToReport() is called when report is not loaded");
                return;
            }
 
            if (repoReportItem != null)
            {
                // The default insertion point is stored in device-independent units and converted
                // to inches, its Y passed before its X. The last two values are null, so the
                // inserted element's own dimensions are used.
                Sdk.SizeAndPosition<double?> sizeAndPos = new Sdk.SizeAndPosition<double?>(LengthUnitConverter.ConvertDiToInch(UIEngine.ReportDefaultInsertionPoint.Y), LengthUnitConverter.ConvertDiToInch(UIEngine.ReportDefaultInsertionPoint.X), null, null);
   
                // If no region has been clicked yet, items go into the report body.
                if (_currentlyActiveRegion == null)
                    _currentlyActiveRegion = _reportControl.BodyControl;

                // Passes false for drag and drop, so no parameter label textbox is added. This
                // overload also resets each dependency's ReportToUse afterwards.
                AddReportItemForSemantic(_currentlyActiveRegion.RDLReportRegion, repoReportItem, sizeAndPos, false);
            }

            // Focus returns to the surface even when repoReportItem is null or nothing was
            // inserted.
            _documentControlBrowser.Refocus();
        }

        #region Report or RptControl Specific Functions

        public void ChangeChartType(ChartTypeElement type)
        {
            // Does not check IsReportLoaded, so it must only be called while a report is open.
            _reportControl.ChartType = type.Type;
            _reportControl.ChartSubtype = type.Subtype;
        }

        #region DataSource and DataSet related
        public void SetupDataSources()
        {
            // Existing data sources get the credentials handler here. Sources added later receive
            // it in notifyDataSources_CollectionChanged.
            foreach (DataSource DS in ReportControl.RDLReport.DataSources)
                DS.NeedLogonCredentials += new NeedLogonCredentialsEventHandler(ReportControl.DataAccessNeedCredentialsHandler);

            // The ribbon lists are cleared and rebuilt from the report, so calling this twice does
            // not leave duplicate ribbon entries.
            ClearDataSetDataSourceInRibbon();
            AddDataSetDataSourceToRibbon(ReportControl.RDLReport);
        }

        public void CleanUpDataSources()
        {
            // Removing with a freshly constructed delegate works because delegate equality
            // compares target and method. The same pattern is used for every unsubscribe in this
            // class.
            ClearDataSetDataSourceInRibbon();

            foreach (DataSource DS in ReportControl.RDLReport.DataSources)
                DS.NeedLogonCredentials -= new NeedLogonCredentialsEventHandler(ReportControl.DataAccessNeedCredentialsHandler);
        }

        #endregion        

        #region Insert, Remove, Copy, Cut, Paste

        //Engine Called Methods based on user toolbar activity
        public void CancelReportItemInsertion()
        {
            // Leaves any insertion mode set by SelectReportObjectType and returns the cursor to
            // plain selection.
            if (IsReportLoaded)
                _reportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;
        }

        /// <summary>
        /// Close Search dialog if opened
        /// </summary>
        public void CloseSearchDialog()
        {
            //if the window is opened close it
            if (_searchDialog.ParentHostWindow.Visible == true)
            {
                // Setting ResetSearch before closing means that reopening the dialog starts a new
                // search rather than calling FindNext on old results. The window's FormClosing
                // handler decides whether the window is hidden or closed.
                _searchDialog.ResetSearch = true;
                _searchDialog.ParentHostWindow.Close();
            }
        }

        public void Copy()
        {
            // Copy, Cut and Delete all pass the whole current selection to the clipboard manager.
            // They do nothing when no report is loaded.
            if(IsReportLoaded)
                _reportControl.ClipBoardManager.Copy(_reportControl.SelectionManager.SelectedItems);
        }

        public void Cut()
        {
            if(IsReportLoaded)
                _reportControl.ClipBoardManager.Cut(_reportControl.SelectionManager.SelectedItems);
        }

        /// <summary>
        /// Called by UIEngine
        /// </summary>
        public void Delete()
        {
            if (IsReportLoaded)
                _reportControl.ClipBoardManager.Delete(_reportControl.SelectionManager.SelectedItems);
        }

        /// <summary>
        /// Called by UIEngine, while deleting the selected composite control without deleting its children
        /// </summary>
        public void DeleteContainerControl()
        {
            if (IsReportLoaded)
            {
                // Acts on the single SelectedElement only. False keeps the container's children in
                // the report while removing the container itself.
                _reportControl.ClipBoardManager.Delete(_reportControl.SelectionManager.SelectedElement, false);
            }  
        }


        public void DrawImage(BusinessLayer.Report.ImageSource type)
        {
            // Uses the same fallback as AddRepoRdlItemToReport, but dereferences _reportControl
            // without an IsReportLoaded check.
            if (_currentlyActiveRegion == null)
                _currentlyActiveRegion = _reportControl.BodyControl;

            // The image preparer decides how the chosen image source is created inside the active
            // region.
            _reportControl.ImageControlPreparer.CreateImage(type, _currentlyActiveRegion);
        }

        #region Document Control Events

        void _documentControlBrowser_DeletePressed(object sender, EventArgs e)
        {
            Delete();
        }

        void _documentControlBrowser_EscapePressed(object sender, EventArgs e)
        {
            // Escape goes through the engine, whose CancelReportItemInsertion reaches this
            // presenter's cursor reset.
            _engine.CancelReportItemInsertion();
        }

        void _documentControlBrowser_ExecuteCopyCommand(object sender, EventArgs e)
        {   
            _engine.Copy();     
        }

        void _documentControlBrowser_ExecuteCutCommand(object sender, EventArgs e)
        {         
            _engine.Cut();
        }

        void _documentControlBrowser_ExecutePasteCommand(object sender, EventArgs e)
        {    
            _engine.Paste();
        }

        void _documentControlBrowser_ExecuteRedoCommand(object sender, EventArgs e)
        {
            _engine.Redo();
        }

        void _documentControlBrowser_ExecuteUndoCommand(object sender, EventArgs e)
        {
            _engine.Undo();
        }        

        void _documentControlBrowser_MouseEntered(object sender, EventArgs e)
        {
            // Refocus happens only for the engine currently active, so moving the mouse over the
            // surface of a background window does not take focus from the active one.
            if (_engine == UIEngine.ActiveEngine)
            {
                _documentControlBrowser.Refocus();
            }
        }

        void _documentControlBrowser_NudgeKeyPressed(object sender, EventArgs e)
        {
            // Nudge events arrive as plain EventArgs. Any other argument type is ignored.
            MoveDirectionEventArgs mde = e as MoveDirectionEventArgs;
            if (mde != null && ReportControl.SelectionManager != null)
            {
                IUndoableCommand moveCommand = null;
                // With one selected item the single-element overload is used. With several, a
                // composite of per-item moves is built. With none, moveCommand stays null and
                // nothing runs.
                if (ReportControl.SelectionManager.SelectedItems.Count == 1)
                    moveCommand = CreateMoveCommandForReportItem(ReportControl.SelectionManager.SelectedElement, mde.MoveDirection);
                else if (ReportControl.SelectionManager.SelectedItems.Count > 1)
                    moveCommand = CreateMoveCommandForReportItem(ReportControl.SelectionManager.SelectedItems, mde.MoveDirection);

                if (moveCommand != null)
                {
                    // Running through DoCommand puts the whole nudge on the undo stack as one
                    // step, even when several items moved.
                    GetCommandManager().DoCommand(moveCommand);
                }
            }
        }

        private void _documentControlBrowser_DocumentControlSizeChanged(object sender, EventArgs e)
        {
            // The engine alone decides how a resize of the surface is applied.
            _engine.BodyResized();
        }

        #endregion

        #endregion

        #region Report view

        /// <summary>
        /// It will be called for Report preview tab pressed
        /// </summary>
        /// <param name="enabled">
        /// If <code>true</code> then create report viewer if does not exist.
        /// If <code>false</code> then hide the viewer.</param>
        public void EnableReportPreview(bool enabled)
        { 
            // Set by the catch below so that a failure while enabling still runs the teardown
            // branch, releasing any viewer that was already installed.
            bool errorOccured = false;      

            if (enabled)
            {
                try
                {
                    //quick switch to report pane
                    if (_engine.RibbonControlPresenter.DisplayMode == Constants.RibbonControlDisplayMode.ReportPreview ||
                        _engine.DocumentControlHost.ReportView != null)
                    {
                        // When already in preview mode or a viewer already exists, the display is
                        // switched back without building a new viewer. The rendered state and
                        // parameters are kept this way.
                        _engine.QuickSwitchDisplayMode(Constants.RibbonControlDisplayMode.ReportPreview);
                        return;
                    }

                    //construct the report viewer
                    ReportViewerHost viewer = new ReportViewerHost(_engine, _reportControl.RDLReport);
                    // The viewer is only installed in the host when the report has no cascading
                    // parameters. Otherwise an error is shown and the display stays in designer
                    // mode.
                    if (!viewer.HasCascadingParameters)
                    {
                        _engine.DocumentControlHost.ReportView = viewer;
                        // Paired with the removal in the teardown below and in CloseReport. It
                        // forwards page count and current page changes to the status bar and
                        // engine.
                        _engine.DocumentControlHost.ReportView.PropertyChanged += new PropertyChangedEventHandler(ReportView_PropertyChanged);

                        //switch display mode to report preview
                        _engine.ChangeDisplayMode(Constants.RibbonControlDisplayMode.ReportPreview);

                        // The parameters pane is enabled and opened only when the report has
                        // parameters the user can see.
                        if (viewer.HasVisibleParameters)
                        {
                            _engine.RibbonControlPresenter.ReportPreviewParametersPaneEnabled = true;
                            _engine.ViewReportPreviewParametersControl(true);
                        }
                        else
                        {
                            _engine.RibbonControlPresenter.ReportPreviewParametersPaneEnabled = false;
                        }   
                        
                        ///clear selection to resolve OSIII-7729
                        _reportControl.SelectionManager.SelectedItems.Clear();
                    }
                    else
                    {
                        //cascading parameters are not supported, then error dialog will be popped up                        
                        System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("ReportViewerHost.CascadeParametersErrorMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }          
                }
                catch (Exception exp)
                {
                    // Any exception while building or switching to the viewer is logged and shown
                    // to the user. The flag then makes the code below tear down a half-built
                    // preview.
                    LOGGER.Error("preview failed", exp);

                    //error message dialog                    
                    string message = string.Format(CommonResources.GetString("ReportViewerHost.UnableToPreview"), exp.Message);
                    System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, message, CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                    errorOccured = true;
                }
            }
            
            //otherwise, hide the report viewer
            if (!enabled || errorOccured == true)
            {
                // Teardown order: close the search window, close the parameters pane, switch back
                // to designer mode, detach the page handler, reset and dispose the viewer, then
                // null it. Every preview method checks ReportView for null, so clearing it marks
                // preview as closed.
                if (_engine.DocumentControlHost.ReportView != null)
                {
                    //close search dialog
                    CloseSearchDialog();
                    
                    //close report preview ribbon
                    _engine.CloseReportPreviewParametersControl();

                    //reset title bar
                    _engine.ChangeDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
                    
                    //stop handling the changed event
                    _engine.DocumentControlHost.ReportView.PropertyChanged -= new PropertyChangedEventHandler(ReportView_PropertyChanged);

                    //release memory resource of PDFs occupied
                    _engine.DocumentControlHost.ReportView.ViewerReset();
                        
                    //release the resource of viewer
                    _engine.DocumentControlHost.ReportView.Dispose();
                    // Once this is null, a later EnableReportPreview(true) builds a new viewer
                    // instead of taking the quick-switch path.
                    _engine.DocumentControlHost.ReportView = null;

                    //switch to "Dataset" ribbon bar if it is opening before
                    if (_engine.IsDatasetControlShowing)
                        _engine.ViewDatasetsControl();
                }
            }
        }

        public void CollapseDocumentMap(bool collapseDocumentMap)
        {
            // Accesses ReportView without a null check, so it only applies while a preview is
            // open.
            _engine.DocumentControlHost.ReportView.Viewer.DocumentMapCollapsed = collapseDocumentMap;
        }

        private void ReportView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TotalPages and CurrentPage are relayed. Every other property name from the
            // viewer is ignored.
            if (e.PropertyName.Equals("TotalPages"))
            {
                _engine.StatusControlPresenter.UpdateTotalPages(_engine.DocumentControlHost.ReportView.TotalPages);
            }
            else if (e.PropertyName.Equals("CurrentPage"))
            {
                _engine.UpdateCurrentPage(_engine.DocumentControlHost.ReportView.CurrentPage);
            }
        }

        /// <summary>
        /// Find a string in report
        /// </summary>
        /// <param name="searchString"></param>
        /// <param name="newSearch"></param>
        /// <returns></returns>
        public int Find(string searchString, bool newSearch)
        {
            // Returns the viewer's page result, or 0 when no preview exists or one of the caught
            // exceptions occurs. A new search starts from the viewer's current page. Otherwise
            // FindNext continues from the last match.
            int foundPage = 0;

            if (_engine.DocumentControlHost.ReportView != null)
            {
                try
                {
                    //if the searchString is different with the previous one, then do a new search otherwise do continuous search
                    if (newSearch == true)
                    {
                        //new search action
                        foundPage = _engine.DocumentControlHost.ReportView.Viewer.Find(searchString,
                            _engine.DocumentControlHost.ReportView.Viewer.CurrentPage);
                    }
                    else
                    {
                        //continuous search action
                        foundPage = _engine.DocumentControlHost.ReportView.Viewer.FindNext();
                    }
                }
                catch (Microsoft.Reporting.WinForms.MissingReportSourceException ex)
                {
                    if (LOGGER.IsErrorEnabled)
                        LOGGER.Error("Find() failed due to MissingReportSourceException. " + ex.Message);
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // After an out-of-range failure, the next Find from the dialog is made a new
                    // search instead of another FindNext.
                    if (LOGGER.IsErrorEnabled)
                        LOGGER.Error("Find() failed due to ArgumentOutOfRangeException. " + ex.Message);
                   
                    //set flag to notify the a new search is taking
                    _searchDialog.ResetSearch = true;
                }
                catch (NullReferenceException)//this exception occur if reportViewer not rendered report
                {
                    //This case give user a error message to ask them refresh the page again
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.DocumentControlPresenter.HeaderFooterSearchError"), MessageBoxTools.MessageBoxType.Error);
                }
            }

            return foundPage;
        }

        #endregion

        /// <summary>
        /// Set the focus to the document
        /// </summary>
        public void Focus()
        {
            _documentControlBrowser.Refocus();
        }

        public void Group()
        {
            // Only selected controls that wrap an RDL report item are grouped. Other selected
            // elements are skipped.
            List<RDL.ReportItem> repItems = new List<RDL.ReportItem>();
            foreach (FrameworkElement element in _reportControl.SelectionManager.SelectedItems)
            {
                if (element is IRdlReportItemControl)
                    repItems.Add((element as IRdlReportItemControl).RdlReportItem);
            }

            // With nothing groupable, no command is created.
            if (repItems.Count > 0)
            {
                IUndoableCommand command = null;
                // When the selection lies inside a specific region, the rectangle container is
                // created in that region. Otherwise the overload without a region is used.
                if (_reportControl.SelectionManager.SelectedItemsRegion != null)
                    command = AddContainerCommand<RDL.Rectangle>.CreateCommand(repItems, _reportControl.RDLReport, _reportControl.SelectionManager.SelectedItemsRegion.RDLReportRegion);
                else
                    command = AddContainerCommand<RDL.Rectangle>.CreateCommand(repItems, _reportControl.RDLReport);

                // DoCommand makes grouping a single undoable step.
                if (command != null)
                    _reportControl.GetCommandManager().DoCommand(command);
            }
        }

        private void InitSearchDialogBox()
        {
            // The WPF SearchDialog is placed in an ElementHost so it can live inside a WinForms
            // form, and it gets this presenter so it can call Find.
            _searchDialog = new SearchDialog(this);
            ElementHost elementHost = new ElementHost();
            elementHost.Child = _searchDialog;
            elementHost.Dock = DockStyle.Fill;
            elementHost.AutoSize = true;

            _searchWindowHost = new SingleControlHostForm(elementHost);            
            // The cast yields null if the shell window is not a Form.
            // ShowSearchDialogForReportPreview assigns the owner again in that case.
            _searchWindowHost.Owner = _engine.WinFormShellWindow as Form;
            _searchWindowHost.ShowInTaskbar = false;                       
            // The window is a fixed 345 by 100 pixel tool window without minimize or maximize,
            // shown outside the taskbar.
            _searchWindowHost.Size = new System.Drawing.Size(345, 100);
            _searchWindowHost.MinimizeBox = false;
            _searchWindowHost.MaximizeBox = false;
            _searchWindowHost.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            _searchWindowHost.Text = CommonResources.GetString("UIControl.SearchDialog.Title");
            // This handler hides the window on user close instead of disposing it, so the single
            // instance built here survives the whole session.
            _searchWindowHost.FormClosing += new FormClosingEventHandler(_searchWindowHost_FormClosing);

            // The back reference lets the dialog and CloseSearchDialog check Visible and close the
            // hosting window.
            _searchDialog.ParentHostWindow = _searchWindowHost;
        }

        public void Paste()
        {
            // Paste only works in designer view, so pasting while the preview is shown does
            // nothing.
            if (IsReportLoaded && _engine.RibbonControlPresenter.DisplayMode == Constants.RibbonControlDisplayMode.DesignerView)
                _reportControl.ClipBoardManager.Paste();
        }

        public void Redo()
        {
            // Two gates must both pass. One is the ribbon's RedoEnabled flag, which
            // CommandManager_PropertyChanged keeps in line with CanRedo. The other is the
            // control's own IsRedoAllowed.
            if (!_engine.RibbonControlPresenter.RedoEnabled)
                return;

            if (_reportControl != null && _reportControl.IsRedoAllowed)
            {
                ICommandManager comManger = _reportControl.GetCommandManager();
                comManger.Redo();
            }
        }

        /// <summary>
        /// Refresh Page Navigation Buttons state in report preview tab
        /// </summary>
        public void RefreshPageNavigationButtons(int pageNumber)
        {
            //refresh 'current page' status
            _engine.UpdateCurrentPage(pageNumber);

            //reset find dialog if the new report would be rendered
            _searchDialog.ResetSearch = true;

            //this case comes here when report viewer is rendered again
            if (pageNumber == 1)
            {
                // Page 1 is reached after each new render. First and Previous are disabled, and
                // Next and Last depend on the page count. For example, 1 of 5 enables Next and
                // Last, while 1 of 1 disables all four buttons.
                _engine.RibbonControlPresenter.ReportPreviewFirstPageEnabled = false;
                _engine.RibbonControlPresenter.ReportPreviewPreviousPageEnabled = false;

                if (_engine.DocumentControlHost.ReportView.TotalPages > 1)
                {
                    _engine.RibbonControlPresenter.ReportPreviewNextPageEnabled = true;
                    _engine.RibbonControlPresenter.ReportPreviewLastPageEnabled = true;
                }
                else
                {
                    _engine.RibbonControlPresenter.ReportPreviewNextPageEnabled = false;
                    _engine.RibbonControlPresenter.ReportPreviewLastPageEnabled = false;

                    //status control buttons do not change, since the total pages is still 0
                }
            }
            else if (pageNumber < _engine.DocumentControlHost.ReportView.TotalPages && _engine.DocumentControlHost.ReportView.TotalPages > 1)
            {
                // A page inside the report, such as 3 of 5, enables all four navigation buttons.
                _engine.RibbonControlPresenter.ReportPreviewFirstPageEnabled = true;
                _engine.RibbonControlPresenter.ReportPreviewPreviousPageEnabled = true;

                _engine.RibbonControlPresenter.ReportPreviewNextPageEnabled = true;
                _engine.RibbonControlPresenter.ReportPreviewLastPageEnabled = true;
            }
            else if (pageNumber >= _engine.DocumentControlHost.ReportView.TotalPages)
            {
                // At or past the last page, such as 5 of 5, only First and Previous remain
                // enabled.
                _engine.RibbonControlPresenter.ReportPreviewFirstPageEnabled = true;
                _engine.RibbonControlPresenter.ReportPreviewPreviousPageEnabled = true;

                _engine.RibbonControlPresenter.ReportPreviewNextPageEnabled = false;
                _engine.RibbonControlPresenter.ReportPreviewLastPageEnabled = false;
            }
        }

        public void RemoveRectangle()
        {
            // Only a selected element that wraps an RDL item can have its container removed. The
            // factory may return null, in which case nothing happens.
            if (_reportControl.SelectionManager.SelectedElement is IRdlReportItemControl)
            {
                IUndoableCommand command = RemoveContainerCommand.CreateCommand((_reportControl.SelectionManager.SelectedElement as IRdlReportItemControl).RdlReportItem);
                if (command!=null)
                    _reportControl.GetCommandManager().DoCommand(command);
            }
        }

        public void SelectReportObjectType(ReportItemType type)
        {
            if (IsReportLoaded)
            {
                // Each item type maps to its insertion cursor. A type without a case here leaves
                // the cursor mode unchanged.
                switch (type)
                {
                    case ReportItemType.Chart:
                        _reportControl.CursorMode = ReportControl.CursorModes.ChartInsert;
                        break;
                    case ReportItemType.DatabaseImage:
                        _reportControl.CursorMode = ReportControl.CursorModes.DatabaseImageInsert;
                        break;
                    case ReportItemType.EmbeddedImage:
                        _reportControl.CursorMode = ReportControl.CursorModes.EmbeddedImageInsert;
                        break;
                    case ReportItemType.ExternalImage:
                        _reportControl.CursorMode = ReportControl.CursorModes.ExternalImageInsert;
                        break;
                    case ReportItemType.Line:
                        _reportControl.CursorMode = ReportControl.CursorModes.LineInsert;
                        break;
                    case ReportItemType.List:
                        _reportControl.CursorMode = ReportControl.CursorModes.ListInsert;
                        break;
                    case ReportItemType.Matrix:
                        _reportControl.CursorMode = ReportControl.CursorModes.MatrixInsert;
                        break;
                    case ReportItemType.Rectangle:
                        _reportControl.CursorMode = ReportControl.CursorModes.RectangleInsert;
                        break;
                    case ReportItemType.Table:
                        _reportControl.CursorMode = ReportControl.CursorModes.TableInsert;
                        break;
                    case ReportItemType.TextBox:
                        _reportControl.CursorMode = ReportControl.CursorModes.TextBoxInsert;
                        break;
                }
            }
        }

        public void Undo()
        {
            // Same two gates as Redo: the ribbon's UndoEnabled flag, kept in line with CanUndo,
            // and the control's IsUndoAllowed.
            if (!_engine.RibbonControlPresenter.UndoEnabled)
                return;

            if (_reportControl != null && _reportControl.IsUndoAllowed)
            {
                ICommandManager comManger = _reportControl.GetCommandManager();
                comManger.Undo();
            }
        }

        #endregion

        #region Report Open and Close Related
        //Sets the underlying report object on the control, also wire up the control events and halt cursor mode
        public void BindToReport(RDL.Report report, bool isReportPublished, string reportID)
        {            
            
            //prevent user from trying to make changes to a different instance of the report
            if (IsReportLoaded && _engine != null)
            {
                // A presenter holds one report at a time, so a second report is handed to the
                // engine to open in another window instead of replacing the current one.
                _engine.SpawnNewWindow(report, isReportPublished, reportID);
                return;
            }

            //check for warnings if there are any warnings for this report
            if (report.Warning.Count > 0)
            {
                // The message lists a title, one formatted line per warning, a blank line and a
                // prompt to continue. Answering No closes the engine and leaves nothing bound.
                StringBuilder warningMessage = new StringBuilder();
                warningMessage.AppendLine(CommonResources.GetString("Designer.OpenReportWarning.ListTitle"));
               
                foreach (string item in report.Warning)
                {
                    warningMessage.AppendLine(string.Format(CommonResources.GetString("Designer.OpenReportWarning.WarningFormat"), item));                    
                }

                warningMessage.AppendLine();
                warningMessage.AppendLine(CommonResources.GetString("Designer.OpenReportWarning.Continue"));

                MessageBoxResult opt = MessageBoxTools.ShowYesNoMessage(warningMessage.ToString(), CommonResources.GetString("Designer.OpenReportWarning.Title"));
                if (opt == MessageBoxResult.No)
                {
                    _engine.Close();
                    return;
                }
            }
            
            //save the report id into the collection of opened reports
            _engine.AddReportToReportsOpenedCollection(reportID);

            //set up the report instance
            _reportControl = new ReportControl(report, _engine);
            // The surface is given the control only after its constructor finishes, for the same
            // reason stated in NewReport.
            _documentControlBrowser.Document = _reportControl;

            //subscribe everything
            SubscribeToNotifyEvent();           

            // Runs after SubscribeToNotifyEvent. It attaches credentials handlers to the data
            // sources already present and rebuilds the ribbon's data source and dataset lists.
            SetupDataSources();

            //create the fields collection
            _engine.FieldBrowserControlPresenter.FieldsCollection = new FieldsCollection(_reportControl.RDLReport.DataSets, _reportControl.RDLReport.ReportParameters);

            //notify the engine the report has been open
            if (_engine != null)
            {
                _engine.ReportLoaded(report.Name);
                if (isReportPublished)
                {
                    // Reports bound as published are switched to unrestricted access in the
                    // ribbon.
                    _engine.RibbonControlPresenter.ChangeReportAccessType(Constants.ReportAccessType.Unrestricted);
                }
            }

            //if the report is created from a template
            if (!report.AddInId.Equals(Guid.Empty))
            {
                // A non-empty AddInId means the report came from an add-in template, so that
                // add-in's ribbon controls are loaded.
                IAddIn addIn = BusinessLayer.SDK.GetAddInEngineManager().GetAddIn(report.AddInId);
                if (addIn == null)
                {
                    //if the Add-In is missing
                    if (LOGGER.IsWarnEnabled)
                    {
                        // Both the log entry and the message box sit inside the IsWarnEnabled
                        // check. The report still opens, without the add-in ribbon.
                        LOGGER.Warn(CommonResources.GetString("Designer.AddIn.FailToLocateReportAddIn"));
                        MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.AddIn.FailToLocateReportAddIn"),
                            MessageBoxTools.MessageBoxType.Warning);
                    }
                }
                else
                {
                    // Any exception while building the add-in controls is only logged as a
                    // warning. The report stays open without that ribbon bar.
                    try
                    {
                        //initialize the AddIn ribbon bar
                        _engine.RibbonControlPresenter.InitializeAddInRibbonBar(addIn.Name, addIn.GetAddInControls(report));
                    }
                    catch
                    {
                        if (LOGGER.IsWarnEnabled)
                        {
                            LOGGER.Warn(CommonResources.GetString("Designer.AddIn.FailToLoadReportAddInControls"));
                        }
                    }
                }
            }
            
            //if the report is dirty we set that information here
            if (report.OpenAsDirty)
                GetCommandManager().ClearAndSetDirty();
        }

        //Called when UIEngine is called and eventually, undelying report loads up
        public void CloseReport()
        {
            if (IsReportLoaded)
            {
                // Unsubscribing and data source cleanup dereference _reportControl, so they run
                // only while a report is loaded and before the field is cleared below.
                UnsubscribeToNotifyEvent();                
                CleanUpDataSources();

                //Unsubscribe to events, reset things
                _reportControl.SizeAndPositionDialogClose();
            }

            //clear fields collection
            if (_engine.FieldBrowserControlPresenter.FieldsCollection != null)
            {
                // The field browser's collection is emptied but not replaced. BindToReport and
                // NewReport assign a new one.
                _engine.FieldBrowserControlPresenter.FieldsCollection.Clear();
            }

            //sanity
            _currentlyActiveRegion = null;

            // From here on IsReportLoaded is false and the surface shows nothing.
            _reportControl = null;
            _documentControlBrowser.Document = null;

            //close and release report viewer
            if (_engine.DocumentControlHost.ReportView != null)
            {
                //close search dialog
                CloseSearchDialog();

                //close report preview ribbon
                _engine.CloseReportPreviewParametersControl();

                //reset title bar
                _engine.ChangeDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
                
                //stop handling the changed event
                _engine.DocumentControlHost.ReportView.PropertyChanged -= new PropertyChangedEventHandler(ReportView_PropertyChanged);

                //release memory resource of PDFs occupied
                _engine.DocumentControlHost.ReportView.ViewerReset(); 

                //release the resource of viewer
                _engine.DocumentControlHost.ReportView.Dispose();
                // Same teardown sequence as in EnableReportPreview, so closing a report also
                // closes its preview.
                _engine.DocumentControlHost.ReportView = null;
            }

            // The add-in ribbon bar is removed whether or not the report used one.
            _engine.RibbonControlPresenter.RemoveAddInRibbonBar();
        }

        public void NewReport()
        {
            _reportControl = new ReportControl(_engine);
            // Must set the report control after its instantiated, the selection manager for the report control
            // is not instantiated until the report control constructor is finished running. Setting the report control
            // before its fully realized in this particular call stack will result in null references to the selection
            // manager.
            _documentControlBrowser.Document = _reportControl; 
            // Unlike BindToReport, SetupDataSources is not called here. The ribbon lists are not
            // rebuilt, and only data sources added later receive the credentials handler through
            // the collection-changed event.
            SubscribeToNotifyEvent();
            _engine.FieldBrowserControlPresenter.FieldsCollection = new FieldsCollection(_reportControl.RDLReport.DataSets, _reportControl.RDLReport.ReportParameters);
        }

        public void OpenFileFromReportServer()
        {
            // doopen report from report server 
            string reportID = string.Empty;
            // Passing null here, while PublishToReportServer passes the current report, chooses
            // how the browser is used.
            _reportServerViewer = new ReportServerBrowser(null);
            if (_reportServerViewer != null)
            {
                _engine.AssociateDialogToParentWindow(_reportServerViewer);
                try
                {
                    RDL.Report report = _reportServerViewer.ShowDialog();
                    // A null result leaves the current state unchanged.
                    if (report != null)
                    {
                        reportID = _reportServerViewer.ReportID;
                        //check to see if the same report is opened...
                        Form frm = UIEngine.IsReportAlreadyOpened(reportID) as Form;
                        //if the report is not opened before
                        if (frm == null)
                        {
                            BindToReport(report, false, reportID);
                        }
                        else if(frm.IsDisposed || frm.Disposing)
                        {
                            _engine.RemoveReportFromReportsOpenedCollection(reportID);
                            BindToReport(report, false, reportID);
                        }                            
                        else
                        {
                            try
                            {                       
                                frm.Activate();
                            }
                            catch
                            {
                                _engine.RemoveReportFromReportsOpenedCollection(reportID);
                                BindToReport(report, false, reportID);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the dialog and from BindToReport both end up in this one
                    // unable-to-open message.
                    string message = string.Format(CommonResources.GetString("Designer.Error.UnableToOpenReport"), e.Message);
                    MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        public void OpenReportFile(string fileName)
        {
            // A path that does not exist is ignored silently, with no message.
            if (File.Exists(fileName) == true)
            {
                try
                {
                    // The report's name is taken from the file name without its extension.
                    RDL.Report rdlReport = BusinessLayer.SDK.CreateReportFromFilename(fileName, System.IO.Path.GetFileNameWithoutExtension(fileName));                    
                    // This strips the file name and keeps the folder with its trailing separator.
                    // For example, reports\sales.rdl becomes reports\. Data references in the
                    // report are resolved relative to that folder.
                    string residingFilePath = fileName.Substring(0, fileName.Length - System.IO.Path.GetFileName(fileName).Length);
                    ReportServerBrowser.ResolveDataReferences(rdlReport, residingFilePath);
                    
                    // For file-based reports, the full path serves as the report ID in the
                    // opened-reports bookkeeping.
                    BindToReport(rdlReport, false, fileName);
                }
                catch (Exception e)
                {
                    string message = string.Format(CommonResources.GetString("Designer.Error.UnableToOpenReport"), e.Message);
                    MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        public void OpenTemplateReport(RDL.Report rdlReport, bool isReportPublished, string reportID)
        {
            // A null template report is ignored.
            if (rdlReport != null)
            {
                BindToReport(rdlReport, isReportPublished, reportID);
            }
        }

        public void OpenReportRDLText(string rdlText, bool isReportPublished, string reportID)
        {
            
            // An empty string is skipped. The report is created with an empty name.
            if (rdlText != string.Empty)
            {
                try
                {
                    RDL.Report rdlReport = BusinessLayer.SDK.CreateReport(rdlText, string.Empty);
                    BindToReport(rdlReport, isReportPublished, reportID);
                }
                catch (Exception e)
                {
                    string message = string.Format(CommonResources.GetString("Designer.Error.UnableToOpenReport"), e.Message);
                    MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        #endregion

        #region Save Related

        //Saves the report to the library's Report Store
        public void SaveReportToLibrary()
        {
            if (IsReportLoaded)
            {
                try
                {
                    // Always asks for a name, even if the report already has one. Nothing is saved
                    // unless the dialog returns true.
                    ReportNameDialog d = new ReportNameDialog(_reportControl);
                    _engine.AssociateDialogToParentWindow(d);
                    d.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    bool? result = d.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        ReportDocument rdlDoc = new ReportDocument(_reportControl.RDLReport);
                        // After saving, the command manager is marked clean so the report no
                        // longer counts as modified. The engine's report ID becomes the report's
                        // ObjectId.
                        rdlDoc.SaveAs(_reportControl.RDLReport.Name, SaveType.None);
                        ReportControl.GetCommandManager().SetClean();
                        _engine.ChangeReportID(_reportControl.RDLReport.ObjectId.ToString());
                    }
                }
                catch (Exception e)
                {
                    //error message box
                    string message = string.Format(CommonResources.GetString("Designer.Error.UnableToSaveReportToLibrary"), e.Message);
                    MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        /// <summary>
        /// Save report into repository or library
        /// </summary>
        public bool SaveReport(SaveType publishFlag)
        {
            // Returns true only after a successful save. It returns false when no report is
            // loaded, when the name prompt is cancelled, or when saving throws, in which case a
            // message is shown first.
            bool bSuccess = false;

            try
            {
                // EnsureReportNameOkForStorage prompts for a name only when the report has no
                // user-specified name yet.
                if (IsReportLoaded && EnsureReportNameOkForStorage(_reportControl))
                {
                    ReportDocument rdlDoc = new ReportDocument(_reportControl.RDLReport);
                    rdlDoc.Save(publishFlag);
                    ReportControl.GetCommandManager().SetClean();
                    // An empty engine ReportID means the report had never been stored, so the
                    // newly assigned ObjectId is registered as an opened report.
                    if (_engine.ReportID.Equals(string.Empty))
                    {
                        _engine.AddReportToReportsOpenedCollection(_reportControl.RDLReport.ObjectId.ToString());
                    }
                    bSuccess = true;
                }
            }
            catch(Exception e)
            {
                //error message box
                string message = String.Format(CommonResources.GetString("Designer.Error.UnableToSaveReportToLibrary"), e.Message);
                MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                return false;
            }

            return bSuccess;
        }

        public void SaveReportAs(string fileName)
        {
            if (IsReportLoaded && fileName != null)
            {
                try
                {
                    // Writes the RDL XML straight to the given file. With a null encoding,
                    // XmlTextWriter writes UTF-8 and omits the encoding attribute.
                    using (XmlTextWriter xw = new XmlTextWriter(fileName, null))
                    {
                        // The report name is changed to match the file name before writing, so the
                        // saved RDL carries the new name.
                        _reportControl.RDLReport.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        _reportControl.RDLReport.WriteRdl(xw);
                        ReportControl.GetCommandManager().SetClean();
                    }
                    // The file path becomes the report ID. This happens only after the writer has
                    // been disposed without an exception.
                    _engine.ChangeReportID(fileName);
                }
                catch (Exception e)
                {
                    string message = String.Format(CommonResources.GetString("Designer.Error.UnableToSaveReport"), e.Message);
                    MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        

        //Saves the report and publishes it for Server to pickup
        //File -> Publish
        public void PublishToReportServer()
        {
            if (IsReportLoaded)
            {
                // The browser is given the current report to publish. A non-null result means
                // publishing succeeded, so the report ID is updated and the report marked clean.
                _reportServerViewer = new ReportServerBrowser(_reportControl.RDLReport);
                if (_reportServerViewer != null)
                {
                    _engine.AssociateDialogToParentWindow(_reportServerViewer);
                    try
                    {
                        RDL.Report report = _reportServerViewer.ShowDialog();
                        if (report != null)
                        {
                            _engine.ChangeReportID(_reportServerViewer.ReportID);
                            ReportControl.GetCommandManager().SetClean();
                        }
                    }
                    catch (Exception e)
                    {
                        string message = string.Format(CommonResources.GetString("Designer.Error.UnableToSaveReport"), e.Message);
                        MessageBoxTools.ShowOKMessage(message, MessageBoxTools.MessageBoxType.Error);
                    }
                }
            }
        }                

        #endregion

        #region ReportPageHeaderFooter

        public void AddFooter()
        {
            if (IsReportLoaded)
            {
                AddReportPageFooterCommand err = new AddReportPageFooterCommand(_reportControl.RDLReport);
                // The footer is added through DoCommand, so it can be undone. The
                // print-on-first-page and last-page flags are then set directly on the new footer
                // once its control exists.
                _reportControl.GetCommandManager().DoCommand(err);
                if (_reportControl.PageFooter != null)
                {
                    _reportControl.PageFooter.RDLPageHeaderFooter.PrintOnFirstPage = true;
                    _reportControl.PageFooter.RDLPageHeaderFooter.PrintOnLastPage = true;
                }
            }
        }

        public void AddHeader()
        {
            if (IsReportLoaded)
            {
                AddReportPageHeaderCommand cmd = new AddReportPageHeaderCommand(_reportControl.RDLReport);
                // Mirrors AddFooter for the page header.
                _reportControl.GetCommandManager().DoCommand(cmd);
                if (_reportControl.PageHeader != null)
                {
                    _reportControl.PageHeader.RDLPageHeaderFooter.PrintOnFirstPage = true;
                    _reportControl.PageHeader.RDLPageHeaderFooter.PrintOnLastPage = true;
                }
            }
        }

        //Triggered from UIEngine, not subscribing to PageHeaderFooter's internal event system
        public void FooterHeightChange(double newHeight)
        {
            if (IsReportLoaded)
            {
                // Does nothing without a footer control. The height is compared in inches.
                PageHeaderFooterControl ctr = _reportControl.PageFooter;
                if (ctr != null)
                {
                    // The requested height is compared with the stored height rounded to
                    // UIDecimalAccuracy. If the accuracy were 2, a stored 1.2345 rounds to 1.23,
                    // so a request of 1.23 is ignored. This keeps a value echoed back by
                    // SetFooterHeight from producing a second resize command.
                    PageFooter rptObj = (ctr.RDLPageHeaderFooter as PageFooter);

                    //fix OSIII-2789, avoid two commands in quick succession
                    if (newHeight != Math.Round(rptObj.Height.Inches, Constants.UIDecimalAccuracy))
                    {
                        IUndoableCommand command = null;

                        // The resize logic may adjust the request or reject it. A rejection is
                        // logged with its reason and no command is run. Otherwise the resulting
                        // command is run through the undo stack.
                        IReportItemCtrlResizeResult result = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(ctr, null, newHeight);
                        if (result != null)
                        {
                            if (result.IsInvalidOperation)
                            {
                                LOGGER.Error(result.AdjustmentReason);
                            }
                            else
                            {
                                command = result.CreateCommandFromResult();
                                if (command != null)
                                    _reportControl.GetCommandManager().DoCommand(command);
                            }
                        }

                        // The engine is given the footer's real height after the resize, which may
                        // differ from newHeight when the request was adjusted or rejected.
                        _engine.SetFooterHeight(rptObj.Height.Inches);
                    }                    
                }
            }
        }

        //Triggered from UIEngine, not subscribing to PageHeaderFooter's internal event system
        public void HeaderHeightChange(double newHeight)
        {
            if (IsReportLoaded)
            {
                // Same flow as FooterHeightChange, applied to the page header and reported back
                // through SetHeaderHeight.
                PageHeaderFooterControl ctr = _reportControl.PageHeader;
                if (ctr != null)
                {
                    PageHeader rptObj = (ctr.RDLPageHeaderFooter as PageHeader);

                    //fix OSIII-2789, avoid two commands in quick succession
                    if (newHeight != Math.Round(rptObj.Height.Inches, Constants.UIDecimalAccuracy))
                    {
                        IUndoableCommand command = null;

                        IReportItemCtrlResizeResult result = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(ctr, null, newHeight);
                        if (result != null)
                        {
                            if (result.IsInvalidOperation)
                            {
                                LOGGER.Error(result.AdjustmentReason);
                            }
                            else
                            {
                                command = result.CreateCommandFromResult();
                                if (command != null)
                                    _reportControl.GetCommandManager().DoCommand(command);
                            }
                        }

                        _engine.SetHeaderHeight(rptObj.Height.Inches);
                    }                    
                }
            }
        }

        public void RemoveFooter()
        {
            if (IsReportLoaded)
            {
                RemoveReportPageFooterCommand err = new RemoveReportPageFooterCommand(_reportControl.RDLReport);
                // Removal goes through the command manager, so it can be undone. A region click or
                // the PageHeaderFooterChanged handler moves the active region off the removed
                // footer.
                _reportControl.GetCommandManager().DoCommand(err);
            }
        }

        public void RemoveHeader()
        {
            if (IsReportLoaded)
            {
                RemoveReportPageHeaderCommand cmd = new RemoveReportPageHeaderCommand(_reportControl.RDLReport);
                _reportControl.GetCommandManager().DoCommand(cmd);
            }
        }

        public void PrintFooterFirstPageChange(bool enable)
        {
            // These four setters change the RDL flag directly, without a command. They are ignored
            // when the header or footer does not exist.
            if (IsReportLoaded && _reportControl.RDLReport.PageFooter != null)
                _reportControl.RDLReport.PageFooter.PrintOnFirstPage = enable;
        }

        public void PrintFooterLastPageChange(bool enable)
        {
            if (IsReportLoaded && _reportControl.RDLReport.PageFooter != null)
                _reportControl.RDLReport.PageFooter.PrintOnLastPage = enable;
        }

        public void PrintHeaderFirstPageChange(bool enable)
        {
            if (IsReportLoaded && _reportControl.RDLReport.PageHeader != null)
                _reportControl.RDLReport.PageHeader.PrintOnFirstPage = enable;
        }

        public void PrintHeaderLastPageChange(bool enable)
        {
            if (IsReportLoaded && _reportControl.RDLReport.PageHeader != null)
                _reportControl.RDLReport.PageHeader.PrintOnLastPage = enable;
        }

        #region Report Preview Flipping Between Pages

        internal void ChangeReportPreviewPage(Constants.PageNavigation direction)
        {
            // Stays 0 for Next and Previous, so UpdateCurrentPage is only called here for First
            // and Last.
            int pageNo = 0;

            if (_engine.DocumentControlHost.ReportView != null)
            {
                switch (direction)
                {
                    case Constants.PageNavigation.FirstPage:
                        // The chained assignment sets the viewer's page and copies the same value
                        // into pageNo.
                        pageNo = _engine.DocumentControlHost.ReportView.Viewer.CurrentPage = 1;
                        break;
                    case Constants.PageNavigation.LastPage:
                        pageNo = _engine.DocumentControlHost.ReportView.Viewer.CurrentPage = _engine.DocumentControlHost.ReportView.TotalPages;
                        break;
                    case Constants.PageNavigation.NextPage:
                        _engine.DocumentControlHost.ReportView.Viewer.CurrentPage += 1;
                        break;
                    case Constants.PageNavigation.PreviousPage:
                        {
                            // Previous stops at page 1.
                            if (_engine.DocumentControlHost.ReportView.Viewer.CurrentPage > 1)
                                _engine.DocumentControlHost.ReportView.Viewer.CurrentPage -= 1;
                            break;
                        }
                }

                //reset find dialog if the new report would be rendered
                _searchDialog.ResetSearch = true;
            }

            //refresh the status text
            if (pageNo > 0)
                _engine.UpdateCurrentPage(pageNo);
        }

        internal bool ChangeReportPreviewPage(int pageNumber)
        {
            bool pageChanged = false;
            
            // Returns true and moves the viewer when a preview exists and the page is within the
            // count. For example, page 5 of a 4-page report returns false and leaves the page
            // unchanged.
            if (_engine.DocumentControlHost.ReportView != null && pageNumber <= _engine.DocumentControlHost.ReportView.TotalPages)
            {
                pageChanged = true;
                _engine.DocumentControlHost.ReportView.Viewer.CurrentPage = pageNumber;
            }         

            return pageChanged;
        }

        #endregion

        #region Report Preview related

        /// <summary>
        /// Switch the report preview between print layout and normal layout
        /// </summary>
        internal void DisplayPrintPreviewForReportPreview(bool displayPreview)
        {
            if (_engine.DocumentControlHost.ReportView != null)
            {
                // Switching layouts needs every parameter filled in and a rendered report.
                // Otherwise only the empty-parameters message is shown.
                if (_engine.DocumentControlHost.ReportView.CheckForEmptyParameters() == false && _engine.DocumentControlHost.ReportView.ReportRendered == true)
                {
                    // The ribbon is updated before switching. Find is disabled while print layout
                    // is shown.
                    _engine.RibbonControlPresenter.ReportPreviewPrintPreviewChecked = displayPreview;
                    _engine.RibbonControlPresenter.ReportPreviewFindEnabled = !displayPreview;

                    if (displayPreview == true)
                    {
                        try
                        {
                            _engine.DocumentControlHost.ReportView.Viewer.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);

                            // In print layout the page navigation buttons are disabled and the
                            // status bar shows 0 total pages. The open search window is closed.
                            _engine.RibbonControlPresenter.ReportPreviewNextPageEnabled = false;
                            _engine.RibbonControlPresenter.ReportPreviewLastPageEnabled = false;
                            _engine.RibbonControlPresenter.ReportPreviewPreviousPageEnabled = false;
                            _engine.RibbonControlPresenter.ReportPreviewFirstPageEnabled = false;
                            _engine.StatusControlPresenter.UpdateTotalPages(0);

                            //close all opened dialog
                            CloseSearchDialog();
                        }
                        catch (Microsoft.Reporting.WinForms.LocalProcessingException ex)
                        {
                            if (LOGGER.IsErrorEnabled)
                                LOGGER.Error(string.Format("DisplayPrintPreviewForReportPreview() failed with a LocalProcessingException: {0}", ex.Message));

                            // On failure the two ribbon flags set above are reverted, so the
                            // ribbon again matches normal layout.
                            _engine.RibbonControlPresenter.ReportPreviewPrintPreviewChecked = false;
                            _engine.RibbonControlPresenter.ReportPreviewFindEnabled = true;

                            //in case that the operation is failure, then show the error dialog                        
                            System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("ReportViewerHost.PrintPreviewErrorMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                        catch (Microsoft.Reporting.WinForms.MissingReportSourceException ex)
                        {
                            if (LOGGER.IsErrorEnabled)
                                LOGGER.Error("DisplayPrintPreviewForReportPreview() failed due to MissingReportSourceException. " + ex.Message);

                            _engine.RibbonControlPresenter.ReportPreviewPrintPreviewChecked = false;
                            _engine.RibbonControlPresenter.ReportPreviewFindEnabled = true;

                            //in case of empty parameters occured then information message will be popup
                            System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("UIControl.DocumentControlPresenter.PrintPreviewEmptyParametersMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        } 
                    }
                    else
                    {
                        // Going back to normal layout returns to the first page when there are
                        // several, restores the page count in the status bar and refreshes the
                        // viewer.
                        _engine.DocumentControlHost.ReportView.Viewer.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.Normal);

                        if(_engine.DocumentControlHost.ReportView.TotalPages > 1)
                            ChangeReportPreviewPage(Constants.PageNavigation.FirstPage);

                        _engine.StatusControlPresenter.UpdateTotalPages(_engine.DocumentControlHost.ReportView.TotalPages);
                        _engine.DocumentControlHost.ReportView.Viewer.RefreshReport();
                    }
                }
                else
                {
                    //in case of empty parameters occured then information message will be popup
                    System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("UIControl.DocumentControlPresenter.PrintPreviewEmptyParametersMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                    
                }         
            }
        }

        /// <summary>
        /// Fit report content into the report viewer
        /// </summary>
        internal void FitReportPreviewToWindow()
        {
            if (_engine.DocumentControlHost.ReportView != null)
            {
                // Fits the whole page. ShowZoomDialogForReportPreview instead treats PageWidth as
                // its fit-to-window mode.
                _engine.DocumentControlHost.ReportView.Viewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.FullPage;
            }
        }

        /// <summary>
        /// Print the previewed report
        /// </summary>
        internal void PrintReportPreview()
        {
            if (_engine.DocumentControlHost.ReportView != null)
            {
                // Same gate as print layout: parameters filled and report rendered, otherwise the
                // empty-parameters message.
                if (_engine.DocumentControlHost.ReportView.CheckForEmptyParameters() == false && _engine.DocumentControlHost.ReportView.ReportRendered == true)
                {
                    try
                    {
                        // An InvalidOperationException from the print dialog is reported with the
                        // empty-parameters message. A Win32Exception is reported as a print
                        // failure naming the report.
                        _engine.DocumentControlHost.ReportView.Viewer.PrintDialog();
                    }
                    catch (InvalidOperationException exp)
                    {
                        if (LOGGER.IsErrorEnabled)
                            LOGGER.Error(string.Format("PrintReportPreview() failed with a InvalidOperationException: {0}", exp.Message));

                        //in case of empty parameters occured then information message will be popup
                        System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("UIControl.DocumentControlPresenter.PrintEmptyParametersMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    catch (System.ComponentModel.Win32Exception exp)
                    {
                        if (LOGGER.IsErrorEnabled)
                            LOGGER.Error("PrintReportPreview() failed", exp);

                        //catching Win32 error and displaying a message box to the user.                        
                        System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.FormatString("UIControl.DocumentControlPresenter.PrintFailure", ReportControl.RDLReport.DisplayName, exp.Message), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    //in case of empty parameters occured then information message will be popup
                    System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, CommonResources.GetString("UIControl.DocumentControlPresenter.PrintEmptyParametersMessage"), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }          
            }
        }

        /// <summary>
        /// Refresh the rendered PDF file
        /// </summary>
        /// <param name="fullRefresh">
        /// <code>true</code> Re-render the PDF file from report server
        /// <code>false</code> It will not re-render the PDF, if the previous rendering is no errors, then just refresh the rendered PDF preview.
        /// </param>
        internal bool RefreshReportPreview(bool fullRefresh)
        {
            // Returns true when the refresh reported an error, and false when it did not or when
            // no preview is open.
            bool errorOccured=false;

            if (_engine.DocumentControlHost.ReportView != null)
            {
                //close search dialog
                CloseSearchDialog();

                //If user hit refresh button or renew parameters, it should do smartreflush action [OSIII-8135]
                if (fullRefresh == true)
                {
                    // A full refresh re-renders through RefreshReportView. Otherwise
                    // SmartRefreshReportView is used.
                    errorOccured = _engine.DocumentControlHost.ReportView.RefreshReportView();
                }
                else
                {
                    errorOccured = _engine.DocumentControlHost.ReportView.SmartRefreshReportView();
                }
            }

            return errorOccured;
        }

        internal void ReportPreviewPageSetup()
        {
        }

        internal void ShowSearchDialogForReportPreview()
        {
            if (_engine.DocumentControlHost.ReportView != null)
            {
                // Sets the owner again if the constructor could not, for example when the shell
                // window was not yet a Form.
                if(_searchWindowHost.Owner == null)
                    _searchWindowHost.Owner = _engine.WinFormShellWindow as Form;

                // The window is modeless. A visible window only gets focus, and a hidden one is
                // shown again.
                if (_searchWindowHost.Visible)
                {
                    //Just refocus
                    _searchWindowHost.Focus();
                }
                else
                {
                    _searchWindowHost.Show();
                }
            }
        }

        internal void ShowZoomDialogForReportPreview()
        {
            if (_engine.DocumentControlHost.ReportView != null)
            {
                //Check whether the zoom mode of viewer is the fit mode
                bool fitInWindow = false;
                // The dialog's fit option is shown as checked only when the viewer is in PageWidth
                // mode.
                if (_engine.DocumentControlHost.ReportView.Viewer.ZoomMode == Microsoft.Reporting.WinForms.ZoomMode.PageWidth)
                {
                    fitInWindow = true;
                }

                ZoomDialog zoomDlg = new ZoomDialog(_engine.DocumentControlHost.ReportView.Viewer.ZoomPercent, fitInWindow);
                _engine.AssociateDialogToParentWindow(zoomDlg);
                bool? result = zoomDlg.ShowDialog();
                if (result.HasValue && result.Value == true)
                {                    
                    // Fit to window selects PageWidth. Otherwise Percent mode is set with the
                    // dialog's value, parsed from its string form, so a Zoom of 150 becomes
                    // ZoomPercent 150.
                    if (zoomDlg.FitToWindow == true)
                        _engine.DocumentControlHost.ReportView.Viewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
                    else
                    {
                        _engine.DocumentControlHost.ReportView.Viewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                        _engine.DocumentControlHost.ReportView.Viewer.ZoomPercent = int.Parse(zoomDlg.Zoom.ToString());
                    }                       
                }                
            }
        }

        #endregion        
        #endregion

        #region SubscribeEventHandlers
        private void notifyItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //CHECK WHICH SELECTION MANAGER IS CHANGED 
           SelectionManager smanager = sender as SelectionManager;

           // Only selection manager notifications are handled. Other senders are ignored.
           if (smanager != null)
           {
               if (e.PropertyName.Equals(SelectionManager.selectionChangedEventArgs.PropertyName))
               {
                   // Exactly one selected item gets its own ribbon. Zero or several selected items
                   // reset the ribbon with null.
                   if (smanager.SelectedItems.Count == 1)
                   {
                       FrameworkElement item = smanager.SelectedElement;
                       _engine.ChangeRibbon(item);
                   }
                   else
                   {
                       _engine.ChangeRibbon(null);
                   }
               }
               else if (e.PropertyName.Equals(SelectionManager.selectionContainerChangedEventArgs.PropertyName))
               {
                   // When the selected container's first selected child wraps an RDL item, that
                   // child drives the container ribbon. Otherwise null is passed. A container that
                   // does not expose selectable children changes nothing.
                   IControlWithSelectableChildren compControl = smanager.SelectedContainerElement as IControlWithSelectableChildren;
                   if (compControl != null)
                   {
                       if (compControl.SelectedItems.Count > 0 && compControl.SelectedItems[0] is IRdlReportItemControl)
                       {
                           _engine.ChangeRibbonContainerItem(compControl.SelectedItems[0] as FrameworkElement);
                       }
                       else
                       {
                           _engine.ChangeRibbonContainerItem(null);
                       }
                   }
               }
           }
        }

        private void notifyDataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataSources dataSources = sender as DataSources;

            if (dataSources == null)
                return;

            // Add puts each new source on the ribbon and attaches the credentials handler. Remove
            // reverses both. Other actions such as Reset, Replace and Move are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DataSource ds in e.NewItems)
                    {                        
                        _engine.AddDataSourceToRibbon(ds); 
                        DataSource property = ds;
                        property.NeedLogonCredentials += new NeedLogonCredentialsEventHandler(ReportControl.DataAccessNeedCredentialsHandler);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataSource ds in e.OldItems)
                    {
                        _engine.RemoveDataSourceFromRibbon(ds);
                        DataSource property = ds;
                        property.NeedLogonCredentials -= new NeedLogonCredentialsEventHandler(ReportControl.DataAccessNeedCredentialsHandler);
                    }
                    break;
            }
        }

        private void notifyDataSets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataSets dataSets = sender as DataSets;

            if ( dataSets == null)
                return;

            // Datasets need no credentials handler, so only the ribbon entries are added or
            // removed. Actions other than Add and Remove are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DataSet ds in e.NewItems)
                    {
                        _engine.AddDataSetToRibbon(ds);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataSet ds in e.OldItems)
                    {
                        _engine.RemoveDataSetFromRibbon(ds);
                    }
                    break;
            }
        }
        
        private void AddDataSetDataSourceToRibbon(RDL.Report report)
        {
            // Called only after ClearDataSetDataSourceInRibbon, so the ribbon lists match the
            // report exactly.
            foreach (DataSource ds in report.DataSources)
            {
                _engine.AddDataSourceToRibbon(ds);
            }

            foreach (DataSet ds in report.DataSets)
            {
                _engine.AddDataSetToRibbon(ds);
            }
        }

        private void ClearDataSetDataSourceInRibbon()
        {
            _engine.ClearDataSourceFromRibbon();
            _engine.ClearDataSetFromRibbon();
        }          

        private IUndoableCommand CreateMoveCommandForReportItem(FrameworkElement frameworkElement, Constants.ReportItemMoveDirection direction)
        {
            // Returns null, so no move happens, when the element is not an RDL item, when it is a
            // grid with only some of its children selected, or when it is a textbox in text input
            // mode.
            IRdlReportItemControl rdlItem = frameworkElement as IRdlReportItemControl;

            IUndoableCommand command = null;

            if (rdlItem != null)
            {   
                // A grid with all or none of its children selected moves as a whole. A partial
                // child selection stops the nudge here.
                GridControl gcRdlItem = rdlItem as GridControl;                
                //Check whether the selected object is composite control and if its not selecting all of its child
                if ((gcRdlItem != null && (gcRdlItem.IsAllChildrenSelected || gcRdlItem.SelectedItems.Count == 0)) || gcRdlItem == null)
                {
                    //Check whether the selected object is Textbox and the operation mode is "EDIT"
                    if (!(rdlItem is TextboxControl && (rdlItem as TextboxControl).TextboxOperationMode == TextboxControl.TextboxOperationModeType.TextInput))
                    {
                        IReportItemCtrlMoveResult result;
                        switch (direction)
                        {
                            // Up and Down shift Top, and Left and Right shift Left, by
                            // NudgeModifier inches. The move logic may adjust the final position.
                            // Any other direction value is treated as Up.
                            case Constants.ReportItemMoveDirection.Up:
                                result = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(rdlItem, rdlItem.RdlReportItem.Top.Inches - Constants.NudgeModifier, rdlItem.RdlReportItem.Left.Inches);
                                break;
                            case Constants.ReportItemMoveDirection.Down:
                                result = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(rdlItem, rdlItem.RdlReportItem.Top.Inches + Constants.NudgeModifier, rdlItem.RdlReportItem.Left.Inches);
                                break;
                            case Constants.ReportItemMoveDirection.Left:
                                result = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(rdlItem, rdlItem.RdlReportItem.Top.Inches, rdlItem.RdlReportItem.Left.Inches - Constants.NudgeModifier);
                                break;
                            case Constants.ReportItemMoveDirection.Right:
                                result = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(rdlItem, rdlItem.RdlReportItem.Top.Inches, rdlItem.RdlReportItem.Left.Inches + Constants.NudgeModifier);
                                break;
                            default:
                                result = InteractionLogicFacade.AdjustMoveResultUsingMoveLogicForDirectInput(rdlItem, rdlItem.RdlReportItem.Top.Inches - Constants.NudgeModifier, rdlItem.RdlReportItem.Left.Inches);
                                break;
                        }

                        // Builds the undoable move from the adjusted result. The caller decides
                        // whether to run it.
                        command = result.CreateCommandFromResult();
                    }                                        
                }            
            }                         

            return command;
        }

        private IUndoableCommand CreateMoveCommandForReportItem(IList<FrameworkElement> frameworkElementList, Constants.ReportItemMoveDirection direction)
        {
            // The composite is created only when at least one element yields a move. If none do,
            // null is returned and the caller runs nothing.
            CompositeCommand command = null;

            foreach (FrameworkElement element in frameworkElementList)
            {
                IUndoableCommand moveCommand = CreateMoveCommandForReportItem(element, direction);
                if (moveCommand != null)
                {
                    if (command == null)
                        command = new CompositeCommand();
                    
                    command.Add(moveCommand);
                }
            }

            return command;
        }        

        private void SubscribeToNotifyEvent()
        {
            // Every subscription here has a matching removal in UnsubscribeToNotifyEvent, which
            // CloseReport calls while _reportControl still refers to the same control.
            _reportControl.SelectionManager.PropertyChanged += new PropertyChangedEventHandler(notifyItem_PropertyChanged);
            _reportControl.RDLReport.DataSets.CollectionChanged += new NotifyCollectionChangedEventHandler(notifyDataSets_CollectionChanged);
            _reportControl.RDLReport.DataSources.CollectionChanged += new NotifyCollectionChangedEventHandler(notifyDataSources_CollectionChanged);
            
            // Track undo/redo availability of the command manager
            ICommandManager commandManager = _reportControl.GetCommandManager();
            // Keeps the ribbon's undo and redo flags, which gate Undo() and Redo(), in line with
            // the command manager.
            if (commandManager != null)
                commandManager.PropertyChanged += new PropertyChangedEventHandler(CommandManager_PropertyChanged);
            
            //subscribe to highlevel report changes
            if (_engine != null)
            {
                // Top-level report property changes go straight to the engine. The ribbon is reset
                // to the no-selection state.
                _reportControl.RDLReport.PropertyChanged += new PropertyChangedEventHandler(_engine.RDLReport_PropertyChanged);
                _engine.ChangeRibbon(null);
            }
            //subscribe to report regions clicked event
            _reportControl.ReportRegionClicked += new System.Windows.Input.MouseEventHandler(ReportControl_ReportRegionClicked);
            // Region clicks and header or footer changes are passed through handlers that first
            // update _currentlyActiveRegion and then raise this presenter's own events.
            _reportControl.PageHeaderFooterChanged += new PropertyChangedEventHandler(ReportControl_PageHeaderFooterChanged);
            _reportControl.PropertyOnPageHeaderFooterChanged += new PropertyChangedEventHandler(ReportControl_PropertyOnPageHeaderFooterChanged);
        }

        private void UnsubscribeToNotifyEvent()
        {
            _reportControl.SelectionManager.PropertyChanged -= new PropertyChangedEventHandler(notifyItem_PropertyChanged);
            _reportControl.RDLReport.DataSets.CollectionChanged -= new NotifyCollectionChangedEventHandler(notifyDataSets_CollectionChanged);
            _reportControl.RDLReport.DataSources.CollectionChanged -= new NotifyCollectionChangedEventHandler(notifyDataSources_CollectionChanged);

            ICommandManager commandManager = _reportControl.GetCommandManager();
            if (commandManager != null)
                commandManager.PropertyChanged -= new PropertyChangedEventHandler(CommandManager_PropertyChanged);

            //unsubscribe from highlevel report changes
            if (_engine != null)
            {
                // Removing the engine handler and resetting the ribbon mirrors the subscribe step,
                // so a closed report leaves no ribbon selection behind.
                _reportControl.RDLReport.PropertyChanged -= new PropertyChangedEventHandler(_engine.RDLReport_PropertyChanged);
                _engine.ChangeRibbon(null);
            }

            _reportControl.ReportRegionClicked -= new System.Windows.Input.MouseEventHandler(ReportControl_ReportRegionClicked);
            _reportControl.PageHeaderFooterChanged -= new PropertyChangedEventHandler(ReportControl_PageHeaderFooterChanged);
            _reportControl.PropertyOnPageHeaderFooterChanged -= new PropertyChangedEventHandler(ReportControl_PropertyOnPageHeaderFooterChanged);
        }

        private void CommandManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both checks read the manager's current values, so each notification updates only the
            // flag it names.
            ICommandManager commandManager = _reportControl.GetCommandManager();

            if (e.PropertyName.Equals("CanUndo"))
            {   
                _engine.RibbonControlPresenter.UndoEnabled = commandManager.CanUndo;
            }

            if (e.PropertyName.Equals("CanRedo"))
            {
                _engine.RibbonControlPresenter.RedoEnabled = commandManager.CanRedo;
            }
        }
        #endregion

        #region Utility Functions        
        private bool EnsureReportNameOkForStorage(ReportControl reportControl)
        {
            bool hasUserSpecifiedName = _reportControl.HasUserSpecifiedReportName;

            bool shouldOperationContinue = true;

            // Only reports without a user-specified name trigger the prompt. Comparing with true
            // treats a dialog closed without a result the same as cancel.
            if (!hasUserSpecifiedName)
            {
                //prompt the user to specify a name if this is a new report.
                ReportNameDialog d = new ReportNameDialog(_reportControl);
                _engine.AssociateDialogToParentWindow(d);
                d.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? result = d.ShowDialog();
                shouldOperationContinue = (result == true);
            }

            return shouldOperationContinue;
        }

        private void ReportControl_ReportRegionClicked(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A clicked region becomes the insertion target. Clicks from other senders still
            // propagate but do not change the target.
            if (!ReferenceEquals(sender, _currentlyActiveRegion) && sender is ReportRegionBase)
                _currentlyActiveRegion = sender as ReportRegionBase;

            if (ReportRegionClicked != null)
                ReportRegionClicked(sender, e); //propagate event
        }

        private void ReportControl_PageHeaderFooterChanged(object sender, PropertyChangedEventArgs e)
        {
            RDL.Report isReport = sender as RDL.Report;
            if (isReport != null && _currentlyActiveRegion != null)
            {
                // When the header or footer containing the active region has been removed,
                // insertion falls back to the body so later inserts never target a missing region.
                if (isReport.PageHeader == null && _currentlyActiveRegion.RDLReportRegion is PageHeader)
                    _currentlyActiveRegion = _reportControl.BodyControl;
                else if (isReport.PageFooter == null && _currentlyActiveRegion.RDLReportRegion is PageFooter)
                    _currentlyActiveRegion = _reportControl.BodyControl;
            }
            if (PageHeaderFooterChanged != null)
                PageHeaderFooterChanged(sender, e);
        }

        private void ReportControl_PropertyOnPageHeaderFooterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwarded unchanged to listeners on this presenter.
            if (PropertyOnPageHeaderFooterChanged != null)
                PropertyOnPageHeaderFooterChanged(sender, e);
        }
        #endregion

        #region Semantic Logic

        /// <summary>
        ///     AddReportItemForSemantic adds a new ISemanticElement to an object that implaments IReportItemContainer, like table, matrix, list, etc.. 
        /// </summary>
        /// <param name="rdlParent"> targeted report item location, which will contain the new semantic element </param>
        /// <param name="reportElement"> the new semantic element </param>
        /// <param name="sizeAndPos"> the ISemanticItem's total size and position </param>
        /// <param name="dragNDropInitiated"> some special handling for overall drag and drop system, this is to avoid re-inserting dependencies as in drag and drop all dependencies are already included and processed </param>
        internal void AddReportItemForSemantic(IReportItemContainer rdlParent, ISemanticElement reportElement, Sdk.SizeAndPosition<double?> sizeAndPos, bool dragNDropInitiated)
        {
            // This overload always resets the dependencies' ReportToUse when it finishes.
            AddReportItemForSemantic(rdlParent, reportElement, sizeAndPos, true, dragNDropInitiated);
        }

        internal void AddReportItemForSemantic(IReportItemContainer rdlParent, ISemanticElement reportElement, Sdk.SizeAndPosition<double?> sizeAndPos, bool resetAlternateElementSettings, bool dragNDropInitiated)
        {
            // Does nothing without a loaded report.
            if (!IsReportLoaded)
                return;
            // Set when the user cancels the dependency prompt or does not finish the matching
            // wizard. In that case nothing is inserted.
            bool dependenciesRefreshRejected = false;

            // Collects the region resize, the element insertion and the optional parameter label.
            // These are registered as one undo step at the end.
            CompositeCommand compositeCommand = new CompositeCommand();

            // Non-null only when the target region must grow to fit the element and the user
            // agreed to that.
            CompositeCommand fittingCommand = null;

            double expectedHeight = 0;
            double expectedWidth = 0;
            bool hasAttemptedRdlRetrieval = false;

            IRdlReportRegion parentRegion = rdlParent as IRdlReportRegion;
            // A rectangle that depends on a dataset is refused in a page header or footer. A
            // warning is shown and nothing changes.
            if (parentRegion is PageHeaderOrFooter && UIEngine.IsRdlObjectType(reportElement.RepositoryObject.Type, Sdk.Constants.RdlObjectType.Rectangle))
            {                    
                if (SemanticTools.HasDependencyOnDataset(reportElement) == true)
                {
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.PageHeaderFooter.Error.RectHasDatasetDependencies.Text"), CommonResources.GetString("Designer.Error.UnableToAddObject.Title"), MessageBoxTools.MessageBoxType.Warning);
                    return;
                }
            }

            // The fit check runs only when the parent is a region and both top and left are known.
            // Otherwise insertion proceeds without resizing.
            if (parentRegion != null && sizeAndPos.Top.HasValue && sizeAndPos.Left.HasValue)
            {
                #region Check for Reportitem fit and prompt user.
                
                
                ReportItemMetadata rdlMetadata = reportElement.MetaData.SemanticProperties as ReportItemMetadata;

                if (rdlMetadata != null)
                {
                    RDLSize rdlLength = new RDLSize();

                    // Height and width are parsed from the metadata's RDL size strings into
                    // inches. A missing dimension stays 0.
                    if (rdlMetadata.RDLHeight != null)
                    {
                        rdlLength.FromString(rdlMetadata.RDLHeight);
                        expectedHeight = rdlLength.Inches;
                    }

                    if (rdlMetadata.RDLWidth != null)
                    {
                        rdlLength.FromString(rdlMetadata.RDLWidth);
                        expectedWidth = rdlLength.Inches;
                    }
                    hasAttemptedRdlRetrieval = true;
                }
                else if (reportElement.RepositoryObject.Type.Equals(string.Format("RDL.{0}", "ReportParameter")))
                {
                    // A report parameter is sized only for drag and drop, where it is later given
                    // a label textbox of this measured size.
                    if (dragNDropInitiated == true)
                    {
                        //Display the parameter text as label for TreeView [OSIII-10960]
                        string paramText = string.Format(CommonResources.GetString("UIControl.ParameterRDLFormat"), reportElement.Name);
                        SizeF rect = CommonTools.MeasureString(paramText);

                        // The label's measured height gets 10 device-independent units of padding,
                        // for example 15 becomes 25, before conversion to inches.
                        expectedHeight = LengthUnitConverter.ConvertDiToInch(rect.Height + 10); //This is for the borker padding
                        expectedWidth = LengthUnitConverter.ConvertDiToInch(rect.Width);
                        hasAttemptedRdlRetrieval = true;
                    }
                }
                else if (UIEngine.IsRdlObjectType(reportElement.RepositoryObject.Type, Sdk.Constants.RdlObjectType.Image))
                {
                    // An image is sized from its decoded base64 ImageData, with pixel dimensions
                    // treated as device-independent units. A missing node or undecodable data
                    // aborts with an error before anything changes.
                    XmlDocument docImage = new XmlDocument();
                    docImage.LoadXml(reportElement.RepositoryObject.XmlData);    
                    XmlNode dataNode = docImage.DocumentElement.SelectSingleNode("ImageData");
                    if (dataNode != null)
                    {
                        try
                        {
                            System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(dataNode.InnerText)));
                            expectedHeight = LengthUnitConverter.ConvertDiToInch(image.Height);
                            expectedWidth = LengthUnitConverter.ConvertDiToInch(image.Width);
                            hasAttemptedRdlRetrieval = true; 
                        }
                        catch
                        {
                            //The selected image cannot be showed, then error message will be popup
                            MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Image.InvalidImageFile"), CommonResources.GetString("Designer.Image.InvalidImageFileTitle"), MessageBoxTools.MessageBoxType.Error);
                            return;
                        }
                    }
                    else
                    {
                        //The selected image cannot be showed, then error message will be popup
                        MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Image.InvalidImageFile"), CommonResources.GetString("Designer.Image.InvalidImageFileTitle"), MessageBoxTools.MessageBoxType.Error);
                        return;
                    }
                }

                if(hasAttemptedRdlRetrieval)
                {
                    // A non-null result means the region must be resized to fit. Nothing is
                    // inserted unless the user answers Yes. The resize command is not executed yet
                    // at this point.
                    fittingCommand = RegionResizingLogic.CheckRegionForRdlObjectFit(ReportControl.RDLReport, parentRegion, expectedHeight, expectedWidth, sizeAndPos.Top.Value, sizeAndPos.Left.Value);

                    if (fittingCommand != null)
                    {
                        MessageBoxResult selection = MessageBoxTools.ShowYesNoMessage(CommonResources.GetString("Designer.Warn.DropObjectDoesNotFit.Text"), CommonResources.GetString("Designer.Warn.DropObjectDoesNotFit.Title"));

                        if (selection != MessageBoxResult.Yes)
                            return;
                    }
                }
                else
                {
                    // No size could be determined for this element type, so the fit check is
                    // skipped and only logged.
                    if (LOGGER.IsErrorEnabled)
                        LOGGER.Error("Expected top, left parameters for the AddReportItemForSemantic function are missing.  Unable to determine if region resize is necessary");
                }

                #endregion 

            }

            IDictionary<BusinessLayer.Report.ReportElementType, IList<Dependency>> availableDependencies = null;

            try
            {
                // A SemanticException while finding matching dependencies aborts the insertion
                // with its message.
                availableDependencies = DependenciesMatchingControlPresenter.GetMatchingDependencies(reportElement, _reportControl.RDLReport);
            }
            catch (SemanticException e)
            {
                MessageBoxTools.ShowOKMessage(e.Message, MessageBoxTools.MessageBoxType.Error);
                return;
            }
            // if the element has external dependencies (not inter element only) then we need to handle dependency matching...
            if (availableDependencies != null)
            {   
                DependenciesImportPromptControlPresenter dialogPrompt = new DependenciesImportPromptControlPresenter(reportElement, _engine);
                // The prompt appears only when the element depends on datasets or parameters.
                // Cancel rejects the import. ChooseMatching opens the matching wizard, and
                // anything other than Finished rejects the import. Any other result continues
                // directly.
                if (dialogPrompt.DependedDatasetsCount > 0 || dialogPrompt.DependedParametersCount > 0)
                {
                    //If the old element is located in differenet report and has dependency relation
                    //we will prompt the user whether they want the dependent parameters already existed in 
                    //current report are used, or will redo the importing dependency operation
                    DependenciesImportPromptControlPresenter.CreateDialog(dialogPrompt).ShowDialog();
                    if (dialogPrompt.Result == null)//user cancel
                    {
                        dependenciesRefreshRejected = true;//flag this importing as upcoming(interrupted) for any side effects, called by the parent of this method call...
                    }
                    else if (dialogPrompt.Result.Value == DependenciesImportPromptControlPresenter.ResultType.ChooseMatching)//users what match, prompt a new wiz
                    {
                        SetReportToUseInDependencies(reportElement, _reportControl.RDLReport); //This is mas important since the matching wiz-interface should have a report to use to lookup available or matching dependencies and to display the needed report..etc
                        IWizardControl dependenciesMatchingWizard = new TorriRa.UI.WizardPanes.DependencyWizard.DependenciesMatchingWizardControl(_engine, ReportControl.RDLReport, reportElement, availableDependencies);
                        WizardResult result = dependenciesMatchingWizard.EnterWizard();//modal..
                        if (result != WizardResult.Finished)
                            dependenciesRefreshRejected = true;//flag this importing as upcoming(interrupted) for any side effects, called by the parent of this method call...
                    }
                }
            }

            // On rejection nothing is inserted, but the ReportToUse reset below still runs.
            if (!dependenciesRefreshRejected)
            {
                try
                {
                    ////check for any fits, if so compose them as well into a composite command
                    if(fittingCommand != null)
                    {
                        // The resize runs before the insertion. If it fails, the failure is logged
                        // and the insertion still proceeds without the resize.
                        if(fittingCommand.Execute() == true)
                        {
                            compositeCommand.Add(fittingCommand);
                        }
                        else
                        {
                            if (LOGGER.IsErrorEnabled)
                                LOGGER.Error("Resizing of the Region has failed!");
                        }
                    }
                    
                    // The element is added through a composite command that is already applied
                    // when it returns. The undo manager later records it without running it again.
                    CompositeCommand semanticElementInsertionCommand = SemanticTools.AddSemanticElementToReport(_reportControl.RDLReport, rdlParent, reportElement, sizeAndPos);
                    compositeCommand.Add(semanticElementInsertionCommand);
                }
                catch (Exception e)
                {
                    // Any failure rolls back whatever has been added to the composite so far,
                    // including an executed resize, and shows the error.
                    compositeCommand.Unexecute();
                    MessageBoxTools.ShowOKMessage(e.Message, MessageBoxTools.MessageBoxType.Error);
                    return;
                }
                
                //add parameter text as lable for TreeView [OSIII-10960]
                if (reportElement.RepositoryObject.Type.Equals(string.Format("RDL.{0}", "ReportParameter")) && dragNDropInitiated == true)
                {
                    // For a dragged parameter, a label textbox is added at the same top and left
                    // with the measured size and padding.
                    string paramText = string.Format(CommonResources.GetString("UIControl.ParameterRDLFormat"), reportElement.Name);
                    SizeF rect = CommonTools.MeasureString(paramText);

                    try
                    {
                        IUndoableCommand addTextboxCommand = ReportItemCommandFactory.Instance.CreateAddTextboxCommand(
                            rdlParent, paramText, sizeAndPos.Top.Value, sizeAndPos.Left.Value,
                            LengthUnitConverter.ConvertDiToInch(rect.Height + 10), LengthUnitConverter.ConvertDiToInch(rect.Width));

                        //this is required since textbox is not in repositoryItems collection and we need to first try execute it and then append it to current command-prior to undo
                        if (addTextboxCommand.Execute())
                            compositeCommand.Add(addTextboxCommand);
                        else
                        {
                            // If the textbox fails to execute or throws, the whole insertion is
                            // rolled back, so no parameter is left without its label.
                            compositeCommand.Unexecute();
                            return;
                        }
                    }
                    catch (Exception exp)
                    {
                        compositeCommand.Unexecute();
                        MessageBoxTools.ShowOKMessage(exp, MessageBoxTools.MessageBoxType.Error);
                        return;
                    }
                }

                // Records the already-executed composite as one undo step without executing it a
                // second time.
                _reportControl.GetCommandManager().DoCommandNonExecute(compositeCommand);
            }

            // Clears the report reference set for the matching wizard, so the element's
            // dependencies no longer point at this report.
            if (resetAlternateElementSettings)
                SetReportToUseInDependencies(reportElement, null);
        }

        private static void SetReportToUseInDependencies(ISemanticElement importingElement, RDL.Report reportToUse)
        {
            // Every dependency of the element is pointed at the same report, or at none when null
            // is passed.
            foreach (Dependency dependency in importingElement.MetaData.Dependencies)
            {
                dependency.ReportToUse = reportToUse;
            }
        }

        private static void _searchWindowHost_FormClosing(object sender, FormClosingEventArgs e)
        {
            SingleControlHostForm ruleWindow = sender as SingleControlHostForm;

            // A close by the user is cancelled and the window hidden, so the single search window
            // and its dialog are reused. Other close reasons let the form close.
            if (ruleWindow != null && e.CloseReason == CloseReason.UserClosing)
            {
                //keep the search window alive when the user closes it, just hide it
                e.Cancel = true;

                ruleWindow.Hide();
            }
        }
        
        #endregion

        public ICommandManager GetCommandManager()
        {
            // ReportControl is null when no report is loaded, so this must only be called while a
            // report is open.
            return ReportControl.GetCommandManager();
        }
    }
}
