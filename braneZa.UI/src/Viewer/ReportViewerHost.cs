/*
 * Hosts a local-mode report viewer that previews an RDL report. The report object is serialized
 * into an in-memory RDL stream, its parameters are split into visible and non-visible collections,
 * and its datasets are fetched on a thread-pool worker before rendering. Control starts when the
 * handle is created, which calls ViewReport; that checks the parameters, starts the progress timer
 * and queues AsyncSerializeReportAndLoadDatasets. The worker fills LocalReport.DataSources, then
 * marshals DisplayReport onto the UI thread to set parameters and refresh. Viewer events then
 * drive the page numbers, the loading label and the status bar. _DisposeLock, _cancelled and
 * _reportException are shared by the worker, the UI thread and Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using ReportParameter = Microsoft.Reporting.WinForms.ReportParameter;
using TorriRa.Logging;
using RDL = TorriRa.RDL;
using SDK = TorriRa.BusinessLayer.SDK;
using System.ComponentModel;
using TorriRa.RDL;
using TorriRa.RDL.DataAccess;
using TorriRa.UI.Properties;
using System.Xml;

namespace TorriRa.UI.Viewer
{
    public partial class ReportViewerHost : UserControl, INotifyPropertyChanged
    {
        static readonly ILogger LOGGER = SDK.GetLogger("ReportViewerHost");
        private int _currentPage;
        private readonly UIEngine _uiEngine;
        private readonly RDL.Report _RdlReport;
        /// <summary>
        /// Holds the serialized RDL currently loaded into the viewer. LoadReportDefinition replaces
        /// it on each call, and it is locked while being written because Dispose locks it before
        /// disposing it.
        /// </summary>
        private Stream _RdlStream;
        private int _totalPages;
        /// <summary>
        /// Visible parameters come from the preview parameters presenter, and non-visible ones are
        /// filled by ReportProcessor.LoadReportParameters. Both are passed by ref, so that call may
        /// replace either collection.
        /// </summary>
        private VisibleParameters _VisibleParameters;
        private ObservableCollection<VisibleParameter> _NonVisibleParameters;
        private bool _reportRendered = false;
        /// <summary>
        /// Set by SetReportParameters or the ReportError handler and cleared by ViewReport. The
        /// worker rethrows it after DisplayReport returns, so the error reaches the worker's catch
        /// block.
        /// </summary>
        private Exception _reportException = null;
        /// <summary>
        /// Dispose takes this lock around CancelRendering and base.Dispose, so the worker's
        /// IsDisposed checks and its viewer access under the lock cannot overlap disposal.
        /// </summary>
        private readonly object _DisposeLock = new object();
        /// <summary>
        /// Amount added to the status progress bar on each timer tick.
        /// </summary>
        private int _renderingProgressIncrement = 5;
        /// <summary>
        /// Set by CancelLoadDatasets and cleared by ViewReport. The worker checks it after all
        /// dataset fetches finish and, when it is set, drops their results.
        /// </summary>
        private bool _cancelled = false;

        /// <summary>
        /// Parameter collections are loaded after ResetReportViewer. Rendering itself waits for
        /// HandleCreated, which calls ViewReport.
        /// </summary>
        public ReportViewerHost(UIEngine uiEngine, RDL.Report rdlReport)
        {
            _uiEngine = uiEngine;
            _RdlReport = rdlReport;
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.AutoSize = true;
            _VisibleParameters = uiEngine.ReportPreviewParametersPresenter.ParametersCollection;
            _NonVisibleParameters = new ObservableCollection<VisibleParameter>();
            ResetReportViewer();
            ReportProcessor.LoadReportParameters(_RdlReport, ref _VisibleParameters, ref _NonVisibleParameters);
            // it is best to have the report viewer fully created first in order to avoid the Load with invalid connection
            this.HandleCreated += new EventHandler(_reportViewer_HandleCreated);
        }

        /// <summary>
        /// Puts the viewer into local processing with hyperlinks and external images enabled, and
        /// runs report code in the current app domain with the executing assembly's evidence. Reset
        /// also drops data sources that were added earlier.
        /// </summary>
        private void ResetReportViewer()
        {
            _reportViewer.Reset();
            _reportViewer.ProcessingMode = ProcessingMode.Local;
            _reportViewer.LocalReport.EnableHyperlinks = true;
            _reportViewer.LocalReport.EnableExternalImages = true;
            _reportViewer.LocalReport.ExecuteReportInCurrentAppDomain(Assembly.GetExecutingAssembly().Evidence);
            _reportViewer.AutoSize = true;
        }

        #region PropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            // Raises PropertyChanged only when the value changes, so navigating again to the same
            // page sends no notification.
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CurrentPage"));
                    }
                }
            }
        }

        internal RDL.Report RdlReport
        {
            get
            {
                return _RdlReport;
            }
        }

        public ReportViewer Viewer
        {
            get
            {
                return _reportViewer;
            }
        }

        public int TotalPages
        {
            get
            {
                return _totalPages;
            }
            set
            {
                if (_totalPages != value)
                {
                    _totalPages = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("TotalPages"));
                    }
                }
            }
        }

        #region HasParameters

        public VisibleParameters VisibleParameters
        {
            get
            {
                return _VisibleParameters;
            }
            set
            {
                if (_VisibleParameters != value)
                {
                    _VisibleParameters = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("VisibleParameters"));
                    }
                }
            }
        }

        public bool HasVisibleParameters
        {
            get
            {
                return _RdlReport != null && _VisibleParameters.Count > 0;
            }
        }

        /// <summary>
        /// Scans the visible parameters, then the non-visible ones, and stops at the first
        /// cascading one. A true result blocks rendering in ViewReport and skips dataset loading in
        /// the worker.
        /// </summary>
        public bool HasCascadingParameters
        {
            get
            {
                foreach (VisibleParameter rptParm in _VisibleParameters)
                    if (rptParm.isCascading)
                        return true;
                foreach (VisibleParameter rptParm in _NonVisibleParameters)
                    if (rptParm.isCascading)
                        return true;
                return false;
            }
        }

        #endregion

        public bool ReportRendered
        {
            get
            {
                return _reportRendered;
            }

            // Every assignment is forwarded to the UI engine, even when the value is unchanged,
            // and it raises no PropertyChanged.
            set
            {
                _reportRendered = value;
                _uiEngine.EnableReportRenderedState(value);
            }
        }

        public bool DocumentMapEnabled
        {
            get
            {
                // False when no report is set; otherwise it depends on whether the report has an
                // item label.
                return _RdlReport != null && _RdlReport.HasItemLabel();
            }
        }
        #endregion

        /// <summary>
        /// Cancels pending dataset fetches, clears the viewer and stops the progress bar.
        /// StopProgressBar also marks the report as rendered.
        /// </summary>
        internal void ViewerReset()
        {
            CancelLoadDatasets();
            _reportViewer.Reset();
            StopProgressBar();
        }

        /// <summary>
        /// Shows the blank panel, with its prompt to set all parameters, when any visible parameter
        /// is empty; otherwise it hides the panel.
        /// </summary>
        internal bool CheckForEmptyParameters()
        {
            bool emptyParameters = ReportProcessor.CheckForEmptyParameters(_VisibleParameters);
            _blankPanel.Visible = emptyParameters;
            return emptyParameters;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from the worker. The definition is reloaded and the
        /// parameters recomputed before they are set. RefreshReport then starts rendering, and a
        /// failure is logged and shown with HandleError as the callback.
        /// </summary>
        private void DisplayReport(object state)
        {
            LOGGER.Debug("Displaying Report");
            LoadReportDefinition();
            ReportProcessor.LoadReportParameters(_RdlReport, ref _VisibleParameters, ref _NonVisibleParameters);   // recompute total cascades available
            SetReportParameters();
            try
            {
                _reportViewer.RefreshReport();
            }
            catch (System.Exception ex)
            {
                LOGGER.Error("Unable to preview report", ex);
                MessageBoxTools.ShowOKMessageAndExecuteCallBack(ex, MessageBoxTools.MessageBoxType.Error, this, new WaitCallback(HandleError), new object[] { ex });
            }

            // The page count is read whether or not the refresh threw.
            TotalPages = _reportViewer.LocalReport.GetTotalPages();
        }

        /// <summary>
        /// Serializes the RDL report into a fresh memory stream and loads that stream as the
        /// viewer's local report definition. The previous stream is disposed first.
        /// </summary>
        private void LoadReportDefinition()
        {
            if (_RdlStream != null)
            {
                _RdlStream.Dispose();
                _RdlStream = null;
            }

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("Serializing Report: " + _RdlReport.Name);

            _RdlStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(_RdlStream, null);
            // The lock matches the one in Dispose. Rewinding to position 0 lets
            // LoadReportDefinition read the RDL from its start.
            lock (_RdlStream)
            {
                _RdlReport.WriteRdl(writer);
                writer.Flush();
                _RdlStream.Position = 0;
            }
            _reportViewer.LocalReport.LoadReportDefinition(_RdlStream);
            _reportViewer.LocalReport.DisplayName = _RdlReport.DisplayName;
        }

        /// <summary>
        /// Builds viewer parameters from the chosen values of both collections, converting each
        /// value to a string. A parameter with no chosen values gets an empty array.
        /// </summary>
        private void SetReportParameters()
        {
            List<ReportParameter> rptParms = new List<ReportParameter>();
            List<string> rptNonVisibleParmPrompts = new List<string>();

            foreach (VisibleParameter rptParm in _VisibleParameters)
            {
                string[] vals = new string[rptParm.Parameter.ChosenValue.Count];
                for (int i = 0; i < rptParm.Parameter.ChosenValue.Count; i++)
                    vals[i] = rptParm.Parameter.ChosenValue[i].ToString();
                rptParms.Add(new ReportParameter(rptParm.Parameter.Name, vals));
            }


            // Non-visible parameters are still passed, with Visible set to false. Each one's
            // prompt is saved before it is replaced.
            foreach (VisibleParameter rptParm in _NonVisibleParameters)
            {
                rptNonVisibleParmPrompts.Add(rptParm.Parameter.Prompt);
                rptParm.Parameter.Prompt = "ReportViewer bug workaround";
                string[] vals = new string[rptParm.Parameter.ChosenValue.Count];
                rptParm.Parameter.ChosenValue.CopyTo(vals);
                // create report even though the parameter is visible = false 
                // resolves the report viewer control bug where values persistent issue
                ReportParameter reportParameter = new ReportParameter(rptParm.Parameter.Name, vals);
                reportParameter.Visible = false;
                rptParms.Add(reportParameter);
            }

            // The definition is serialized again while the replacement prompts are in place. Each
            // saved prompt is then restored in the same iteration order, so the n-th saved prompt
            // returns to the n-th parameter.
            if (_NonVisibleParameters.Count > 0)
            {
                LoadReportDefinition();
                int i = 0;
                foreach (VisibleParameter rptParm in _NonVisibleParameters)
                    rptParm.Parameter.Prompt = rptNonVisibleParmPrompts[i++];
            }

            if (rptParms.Count > 0)
            {
                try
                {
                    _reportViewer.LocalReport.SetParameters(rptParms);
                }
                catch (Exception ex)
                {
                    // Unwraps at most two levels: ex→A→B stores B, ex→A stores A, and ex alone
                    // stores ex. The worker throws the stored exception after DisplayReport.
                    Exception innerEx = ex;
                    if (ex.InnerException != null)
                    {
                        innerEx = ex.InnerException;
                        if (ex.InnerException.InnerException != null)
                            innerEx = ex.InnerException.InnerException;
                    }

                    _reportException = innerEx;
                }
            }
        }

        /// <summary>
        /// _cancelled is set before the cancel calls, so the worker discards the fetched results
        /// once WaitAll returns instead of adding them.
        /// </summary>
        private void CancelLoadDatasets()
        {
            _cancelled = true;
            foreach (TorriRa.RDL.DataSet rptDataset in _RdlReport.DataSets)
                rptDataset.CancelGetData();
        }

        /// <summary>
        /// Runs on a thread-pool worker queued by ViewReport, and resolves chosen values first.
        /// When no parameter cascades and the report has datasets, used datasets are fetched in
        /// parallel and added using their first table, while unused ones get an empty table.
        /// DisplayReport is then invoked on the UI thread. Any error ends in the catch, which shows
        /// a message unless the control was disposed.
        /// </summary>
        private void AsyncSerializeReportAndLoadDatasets(object state)
        {
            try
            {

                // before anything resolve all the dependencies of parameters

                ReportProcessor.ResolveParameterChosenValue(_VisibleParameters);
                ReportProcessor.ResolveParameterChosenValue(_NonVisibleParameters);

                if (!HasCascadingParameters && _RdlReport.DataSets.Count > 0)
                {
                    // first have to load the used datasets and then the unused
                    // to make sure that Dataset!DataItem will have the latest values rendering properly
                    // this is done since the unused is really the dummy
                    
                    IList<TorriRa.RDL.DataSet> usedDatasets = new List<TorriRa.RDL.DataSet>(_RdlReport.DataSets.Count);
                    IList<TorriRa.RDL.DataSet> unusedDatasets = new List<TorriRa.RDL.DataSet>(_RdlReport.DataSets.Count);
                    
                    foreach (TorriRa.RDL.DataSet rptDataset in _RdlReport.DataSets)
                    {
                        if (rptDataset.IsDataSetUsed())
                            usedDatasets.Add(rptDataset);
                        else
                            unusedDatasets.Add(rptDataset);
                    }

                    if(usedDatasets.Count > 0) {
                        // Splits 50 progress points over the used datasets with integer division;
                        // for example, 3 datasets give 16 each. The value is handed to
                        // BeginGetData as its state object.
                        object progressIncrement = (99 - 49) / usedDatasets.Count;
                        lock (_DisposeLock)
                        {
                            if (IsDisposed)
                                return;
                            // Data sources are cleared under the lock and only if the control is
                            // not disposed, because Dispose may run on the UI thread meanwhile.
                            _reportViewer.LocalReport.DataSources.Clear();
                        }
                        WaitHandle[] handles = new WaitHandle[usedDatasets.Count];
                        IAsyncResult[] results = new IAsyncResult[usedDatasets.Count];
                        int idx = 0;
                        foreach (TorriRa.RDL.DataSet rptDataset in usedDatasets)
                        {
                            if (LOGGER.IsInfoEnabled)
                                LOGGER.Info("Loading Report Dataset: " + rptDataset.Name);

                            results[idx] = rptDataset.BeginGetData(HandleDatasetLoaded, progressIncrement);
                            handles[idx] = results[idx].AsyncWaitHandle;
                            ++idx;
                        }

                        // Blocks until every fetch has completed. Results are collected only after
                        // this, in the same order as the handles.
                        WaitHandle.WaitAll(handles);

                        if (_cancelled)
                            return;

                        idx = 0;
                        lock (_DisposeLock)
                        {
                            if (IsDisposed)
                                return;

                            foreach (TorriRa.RDL.DataSet rptDataset in usedDatasets)
                            {
                                // results[idx] matches the order of usedDatasets because both
                                // loops walk the same list. A null dataset aborts loading with a
                                // DataAccessException, which the catch below reports.
                                System.Data.DataSet dataset = rptDataset.EndGetData(results[idx]);
                                if (dataset == null)
                                    throw new RDL.DataAccess.DataAccessException("Designer.ErrorRetrievingDataset", new object[] { rptDataset.Name });

                                _reportViewer.LocalReport.DataSources.Add(new ReportDataSource(rptDataset.Name, dataset.Tables[0]));
                                ++idx;
                            }
                        }
                    }

                    // finally the dummy datasets to make Microsoft.ReportViewer.WinForms.LocalReport happy
                    foreach (TorriRa.RDL.DataSet rptDataset in unusedDatasets)
                    {
                        // Invariant culture keeps the empty table independent of the machine's
                        // locale.
                        System.Data.DataTable dt = new DataTable();
                        dt.Locale = CultureInfo.InvariantCulture;
                        _reportViewer.LocalReport.DataSources.Add(new ReportDataSource(rptDataset.Name, dt));
                    }
                }
                lock (_DisposeLock)
                {
                    if (IsDisposed)
                        return;
                    // Invoke blocks until DisplayReport finishes on the UI thread, so any error
                    // stored while setting parameters is already in _reportException when it is
                    // checked below.
                    Invoke(new WaitCallback(DisplayReport), new object[] { state });
                }
                if (_reportException != null)
                    throw _reportException;
            }
            catch (Exception ex)
            {
                // If the control was disposed, the worker ends quietly; otherwise the error is
                // logged and shown with HandleError as the callback.
                lock (_DisposeLock)
                {
                    if (IsDisposed)
                        return;
                }
                LOGGER.Error("unable to get/resolve data", ex);
                MessageBoxTools.ShowOKMessageAndExecuteCallBack(ex, MessageBoxTools.MessageBoxType.Error, this, new WaitCallback(HandleError), new object[] { ex });
            }
        }

        private void HandleDatasetLoaded(IAsyncResult result)
        {

        }

        /// <summary>
        /// Closes the report preview. When the argument is an RDLException, it also clears the
        /// selected value and selected values of every editable parameter in the presenter's
        /// collection.
        /// </summary>
        private void HandleError(object obj)
        {
            _uiEngine.RibbonControlPresenter.CloseReportPreview();

            if (obj is TorriRa.RDL.RDLException)
            {
                foreach (VisibleParameter vp in _uiEngine.ReportPreviewParametersPresenter.ParametersCollection)
                {
                    if (vp.EditableField)
                    {
                        vp.SelectedValue = null;
                        if (vp.SelectedValues != null)
                        {
                            vp.SelectedValues.Clear();
                        }
                    }
                }
            }
        }

        private void IncrementProgress(object obj)
        {
            // Adds the given amount, converted to int, to the status progress bar; a null argument
            // does nothing.
            if (obj != null)
                _uiEngine.StatusControlPresenter.IncrementProgressBar(Convert.ToInt32(obj));
        }

        /// <summary>
        /// Manually renders the report.
        /// </summary>
        private bool ViewReport()
        {
            // Returns false only when a cascading parameter exists. Empty parameters return true
            // after enabling the display button. The normal path returns true as soon as the
            // worker is queued, before data loading or rendering finish.
            _reportException = null;
            ReportRendered = false;
            _reportRenderInProgressCtrl.Visible = false;
            LoadReportDefinition();
            ReportProcessor.LoadReportParameters(_RdlReport, ref _VisibleParameters, ref _NonVisibleParameters);   // recompute total cascades available
            // Rendering goes ahead only when every visible parameter has a value and none
            // cascades. The timer is started only if it is not already running, and _cancelled is
            // cleared before the worker is queued.
            if (!CheckForEmptyParameters() && !HasCascadingParameters)
            {
                _uiEngine.StatusControlPresenter.ProgressBarReset();
                _reportRenderInProgressCtrl.Visible = true;
                _reportRenderInProgressCtrl.BringToFront();
                if (!progressTimer.Enabled)
                    progressTimer.Start();
                _cancelled = false;
                ThreadPool.QueueUserWorkItem(AsyncSerializeReportAndLoadDatasets);
            }
            else
            {
                if (HasCascadingParameters)
                    return false;
                _uiEngine.ReportPreviewParametersPresenter.DisplayReportButtonEnabled = true;
            }
            return true;
        }

        /// <summary>
        /// Smart renders the report but not reloading the report definition
        /// </summary>
        internal bool SmartRefreshReportView()
        {
            // have to reset the report viewer otherwise it keeps on linking already created datasources
            ResetReportViewer();
            return ViewReport();
        }

        /// <summary>
        /// Refresh the report datasets and renders the report
        /// </summary>
        internal bool RefreshReportView()
        {
            // have to reset the report viewer otherwise it keeps on linking already created datasources
            ResetReportViewer();
            // Clears every dataset's HasLatestData flag before rendering, which
            // SmartRefreshReportView does not do.
            DumpDatasetCaches();
            return ViewReport();
        }

        internal void DumpDatasetCaches()
        {
            foreach (TorriRa.RDL.DataSet rptDataset in _RdlReport.DataSets)
            {
                rptDataset.HasLatestData = false;
            }
        }

        /// <summary>
        /// Stops the timer, resets and hides the status bar, and marks the report rendered, which
        /// also notifies the UI engine.
        /// </summary>
        private void StopProgressBar()
        {
            progressTimer.Stop();
            _uiEngine.StatusControlPresenter.ProgressBarReset();
            _uiEngine.StatusControlPresenter.ProgressBarHide();
            ReportRendered = true;
        }

        #region Event Handlers

        private void _reportViewer_Drillthrough(object sender, DrillthroughEventArgs e)
        {
            e.Cancel = true; // do not implement the drillthrough action
        }

        private void _reportViewer_HandleCreated(object sender, System.EventArgs e)
        {
            ViewReport();
        }

        private void _reportViewer_PageNavigation(object sender, PageNavigationEventArgs e)
        {
            // Copies the viewer's new page into CurrentPage, which raises PropertyChanged.
            if (CurrentPage != e.NewPage)
            {
                CurrentPage = e.NewPage;
            }
        }

        private void _reportViewer_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            // Swaps the loading label for the viewer, copies the page number and page count from
            // the viewer, then stops the progress display.
            _reportRenderInProgressCtrl.Visible = false;
            _reportViewer.Visible = true;
            CurrentPage = _reportViewer.CurrentPage;
            TotalPages = _reportViewer.LocalReport.GetTotalPages();
            StopProgressBar();
        }

        private void _reportViewer_RenderingBegin(object sender, CancelEventArgs e)
        {
            // The reverse of RenderingComplete: it hides the viewer behind the loading label and
            // starts the timer if it is not already running.
            ReportRendered = false;
            _reportViewer.Visible = false;
            _reportRenderInProgressCtrl.Visible = true;
            _reportRenderInProgressCtrl.BringToFront();
            if (!progressTimer.Enabled)
                progressTimer.Start();
        }

        private void _reportViewer_ReportError(object sender, ReportErrorEventArgs e)
        {
            if (e.Exception != null)
            {
                // Uses the same two-level unwrapping as SetReportParameters, and stores the result
                // for the worker to rethrow.
                Exception innerEx = e.Exception;
                if (e.Exception.InnerException != null)
                {
                    innerEx = e.Exception.InnerException;
                    if (e.Exception.InnerException.InnerException != null)
                        innerEx = e.Exception.InnerException.InnerException;
                }

                _reportException = innerEx;
            }
        }

        private void progressTimer_Tick(object sender, EventArgs e)
        {
            // Cycles the bar: at or above the maximum it resets, otherwise it adds 5. With a
            // maximum of 100 and a value of 95, the next tick reaches 100 and the tick after that
            // resets.
            if (_uiEngine.StatusControlPresenter.ProgressBarGetCurrentValue() >= _uiEngine.StatusControlPresenter.ProgressBarGetMaximumValue())
            {
                _uiEngine.StatusControlPresenter.ProgressBarReset();
            }
            else
            {
                _uiEngine.StatusControlPresenter.IncrementProgressBar(_renderingProgressIncrement);
            }
        }

        #endregion
    }
}
