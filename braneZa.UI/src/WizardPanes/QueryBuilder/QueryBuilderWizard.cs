/*
 * Runs the query builder as a modal window whose content is swapped between step objects.
 * InitPresenter must succeed first: it finds the owner's RDL report, creates the shared data and
 * the window, and hooks the window's Closing event. ShowQueryBuilderDialog then enters the data
 * source step and blocks, while steps move on by calling ChangeWizardState or end the run with
 * Close, which records the result returned once the window is gone. Each step entered is
 * remembered once for cleanup, and a close request is passed to whichever step is current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.RDL.DataAccess;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Drives the query builder window through its four steps (data source, tables, fields,
    /// dataset properties), which share one QueryBuilderStatefulData. Each step is created on first
    /// use and kept until the window closes.
    /// </summary>
    public class QueryBuilderWizard : IQueryBuilderPresenter
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(QueryBuilderWizard));

        private UIEngine _ownerUIEngine;
        private Report _parentReport;
        private QueryBuilderWizardWindow _wizardWindow;
        private QueryBuilderStatefulData _statefulData;
        private IQueryBuilderWizardState _currentState;
        /// <summary>
        /// Holds each step entered, listed once in the order first entered; ShowQueryBuilderDialog
        /// walks it after the window closes.
        /// </summary>
        private List<IQueryBuilderWizardState> _statesToCleanupAfterClose = new List<IQueryBuilderWizardState>();
        /// <summary>
        /// Only Close changes this, so closing the window with its own close box reports Canceled.
        /// </summary>
        private QueryBuilderResult _result = QueryBuilderResult.Canceled;
        /// <summary>
        /// Cleared after each dialog run because the shared data is disposed then; showing the
        /// dialog again needs a new InitPresenter, or ShowQueryBuilderDialog returns Error.
        /// </summary>
        private bool _isInitialized;

        private QueryBuilderWizardStateChooseDataSrc _stateChooseDataSrc;
        private QueryBuilderWizardStateChooseDataType _stateChooseDataType;
        private QueryBuilderWizardStateChooseDataField _stateChooseDataField;
        private QueryBuilderWizardStateSetProperties _stateSetProperties;

        public UIEngine OwnerUIEngine
        {
            get { return _ownerUIEngine; }
        }

        /// <summary>
        /// The report whose data sources are offered and that receives the new dataset.
        /// </summary>
        public Report ParentReport
        {
            get { return _parentReport; }
        }

        public IQueryBuilderWizardWindow WizardWindow
        {
            get { return _wizardWindow; }
        }

        public QueryBuilderStatefulData StatefulData
        {
            get { return _statefulData; }
        }

        public IQueryBuilderWizardState StateChooseDataSrc
        {
            // Built on first read and the same instance returned afterwards, so a step keeps its
            // pane and state when the user navigates back and forth.
            get { return _stateChooseDataSrc ?? (_stateChooseDataSrc = new QueryBuilderWizardStateChooseDataSrc(this)); }
        }

        public IQueryBuilderWizardState StateChooseDataType
        {
            get { return _stateChooseDataType ?? (_stateChooseDataType = new QueryBuilderWizardStateChooseDataType(this)); }
        }

        public IQueryBuilderWizardState StateChooseDataField
        {
            get { return _stateChooseDataField ?? (_stateChooseDataField = new QueryBuilderWizardStateChooseDataField(this)); }
        }

        public IQueryBuilderWizardState StateSetProperties
        {
            get { return _stateSetProperties ?? (_stateSetProperties = new QueryBuilderWizardStateSetProperties(this)); }
        }

        #region IQueryBuilderPresenter
        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public bool InitPresenter(UIEngine ownerEngine)
        {
            // Stored before the checks, so OwnerUIEngine is set even when initialization fails.
            _ownerUIEngine = ownerEngine;
            // The assignment inside the condition captures the report; each earlier link is tested
            // for null, so a missing one is logged and returns false instead of throwing.
            if (ownerEngine == null ||
                ownerEngine.DocumentControlPresenter == null ||
                ownerEngine.DocumentControlPresenter.ReportControl == null ||
                (_parentReport = ownerEngine.DocumentControlPresenter.ReportControl.RDLReport) == null)
            {
                Logger.Error("owner UI Engine does not seem to have a RDL report");
                return false;
            }

            _statefulData = new QueryBuilderStatefulData(this);
            _wizardWindow = new QueryBuilderWizardWindow();
            // Hooked once; the handler forwards each close request to the step current at that
            // moment.
            _wizardWindow.Closing += HandleWizardWindowClosing;
            ownerEngine.AssociateDialogToParentWindow(_wizardWindow);

            _isInitialized = true;
            return true;
        }

        /// <summary>
        /// Shows the first step and blocks until the window closes; every step entered is then
        /// cleaned up and the database resources of the shared data are released.
        /// </summary>
        public QueryBuilderResult ShowQueryBuilderDialog()
        {
            if (!_isInitialized)
            {
                return QueryBuilderResult.Error;
            }

            // Reset on each run, so a Finished result from an earlier run is not returned again.
            _result = QueryBuilderResult.Canceled;
            ChangeWizardState(StateChooseDataSrc);
            // Blocks until Close or the user closes the window; all step handlers run inside this
            // call.
            _wizardWindow.ShowDialog();

            // Cleanup runs for each step ever entered, not only the current one, and the shared
            // data is disposed after all of them.
            foreach (IQueryBuilderWizardState state in _statesToCleanupAfterClose)
            {
                state.CleanupAfterClose(this);
            }
            _statefulData.Dispose();
            _isInitialized = false;

            return _result;
        }

        public void Close(QueryBuilderResult result)
        {
            _result = result;
            _wizardWindow.Close();
        }
        #endregion

        /// <summary>
        /// Makes nextState current and enters it. A step that fails to enter stays shown with Next
        /// disabled, and the error is shown to the user.
        /// </summary>
        public void ChangeWizardState(IQueryBuilderWizardState nextState)
        {
            // The wait cursor covers entering the step, which may query the database; the finally
            // block puts the prior cursor back even when entering throws.
            Cursor oldCursor = _wizardWindow.Cursor;
            _wizardWindow.Cursor = Cursors.Wait;

            // Made current before entering, so a step that fails to enter still gets the window's
            // close requests.
            _currentState = nextState;
            // Navigating back to a step would otherwise list it twice for cleanup.
            if (!_statesToCleanupAfterClose.Contains(nextState))
            {
                _statesToCleanupAfterClose.Add(nextState);
            }

            try
            {
                nextState.EnterQueryBuilderWizardState(this);
            }
            catch (DataAccessException ex)
            {
                // Errors are shown and not rethrown, so the caller carries on and the failing step
                // stays current; database errors count as information, anything else as an error.
                Logger.Info(ex.Message);
                MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Information);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception caught when changing query builder state: " + ex.Message);
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
            finally
            {
                _wizardWindow.Cursor = oldCursor;
            }
        }

        private void HandleWizardWindowClosing(object sender, CancelEventArgs e)
        {
            // Null only until the first ChangeWizardState, which runs before the window is shown.
            if (_currentState != null)
            {
                _currentState.HandleWizardWindowClosing(this, sender, e);
            }
        }
    }
}
