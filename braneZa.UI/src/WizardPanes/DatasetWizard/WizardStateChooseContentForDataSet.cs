/*
 * Shows a content selector for the data source supplied through IStateData and relays its field
 * selection, dataset name and filter change events to abstract hooks that derived steps implement.
 * The selector presenter is kept between visits and rebuilt only when the data source object
 * differs. Its events are unhooked and it is disposed when it is replaced or the wizard closes.
 * DatasetWizardData holds the values all dataset wizard steps share, and it serves the selected
 * data source as the one to choose content from.
 */
using System;
using System.Linq;
using System.Text;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.UI.WizardPanes.DatasetWizard;

namespace TorriRa.UI.WizardPanes.DatasetWizard
{
    internal abstract class WizardStateChooseContentForDataSet :
        WizardStateBase
    {
        /// <summary>
        /// The step needs only the data source to show; the wizard data object supplies it.
        /// </summary>
        internal interface IStateData
        {
            DataSource RdlDataSrcToChooseContentForDataSet { get; }
        }

        private IStateData _wizardData = null;
        /// <summary>
        /// Owned by this step and created in EnterWizardState; ClosePresenter releases it and sets
        /// it back to null.
        /// </summary>
        private DatasourceContentSelectorPresenter _presenter = null;


        public WizardStateChooseContentForDataSet(IWizardControl ownerWizard, IStateData wizardData)
            : base(ownerWizard)
        {
            this._wizardData = wizardData;
        }


        public override string LocalizedWizardStateTitle
        {
            get { return TorriRa.Common.CommonResources.GetString("UIControl.WizardPanes.WizardStateTitleChooseContentForDataSet"); }
        }


        protected IStateData WizardData
        {
            get { return _wizardData; }
        }


        #region implementation of WizardStateBase
        /// <summary>
        /// Re-entering with the same data source object reuses the presenter, so the user's field
        /// choices remain. A different object, compared by reference, replaces it.
        /// </summary>
        public override void EnterWizardState()
        {
            ShowWizardStateTitle();

            //If we already have a presenter but the datasource is different or there is no presenter then create one
            if (_presenter == null || !Object.ReferenceEquals(_presenter.DataSource, this._wizardData.RdlDataSrcToChooseContentForDataSet))
            {
                //If we already have a presenter then close it
                if (_presenter != null)
                    ClosePresenter();

                // Handlers are attached here, so the hooks only fire for the current presenter.
                _presenter = CreateAndInitPresenter();
            }

            // The view is set on every entry because other steps replace the window content while
            // this one is away.
            OwnerWizard.SetWizardWindowContent(_presenter.View, null);
        }


        /// <summary>
        /// Nothing is reset here; presenter replacement depends only on the data source check in
        /// EnterWizardState.
        /// </summary>
        public override void InvalidateStateData()
        {
        }


        public override void CleanupAfterClosed()
        {
            ClosePresenter();
        }
        #endregion


        protected DatasourceContentSelectorPresenter GetCurrentPresenter()
        {
            return _presenter;
        }

        /// <summary>
        /// The presenter is built from the data source stored in the shared data at the time the
        /// step is entered.
        /// </summary>
        private DatasourceContentSelectorPresenter CreateAndInitPresenter()
        {
            DatasourceContentSelectorPresenter presenter = new DatasourceContentSelectorPresenter(WizardData.RdlDataSrcToChooseContentForDataSet);
            presenter.SelectedFields.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(SelectedFields_CollectionChanged);
            presenter.DatasetNameChanged += new EventHandler(presenter_DatasetNameChanged);
            presenter.FilteredFieldsChanged += new EventHandler(presenter_FilteredFieldsChanged);
            return presenter;
        }

        /// <summary>
        /// Each relay passes the stored presenter rather than the sender, so hooks always receive
        /// the presenter this step owns.
        /// </summary>
        void presenter_FilteredFieldsChanged(object sender, EventArgs e)
        {
            OnFilteredFieldsChanged(_presenter, e);
        }

        void presenter_DatasetNameChanged(object sender, EventArgs e)
        {
            OnDatasetNameChanged(_presenter, e);
        }

        void SelectedFields_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnSelectedFieldsChanged(_presenter, e);
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal by target and
        /// method. The null guard makes a second call do nothing.
        /// </summary>
        private void ClosePresenter()
        {
            if (_presenter != null)
            {
                _presenter.SelectedFields.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(SelectedFields_CollectionChanged);
                _presenter.DatasetNameChanged -= new EventHandler(presenter_DatasetNameChanged);
                _presenter.FilteredFieldsChanged -= new EventHandler(presenter_FilteredFieldsChanged);
                _presenter.Dispose();
                _presenter = null;
            }
        }

        /// <summary>
        /// Derived steps use these hooks to update the navigation buttons and to mark later steps
        /// stale.
        /// </summary>
        protected abstract void OnSelectedFieldsChanged(DatasourceContentSelectorPresenter presenter, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);
        protected abstract void OnDatasetNameChanged(DatasourceContentSelectorPresenter presenter, EventArgs e);
        protected abstract void OnFilteredFieldsChanged(DatasourceContentSelectorPresenter presenter, EventArgs e);
    }

    /// <summary>
    /// Implements the data interfaces of all three steps, so the same object can be passed to each
    /// one.
    /// </summary>
    class DatasetWizardData :
        WizardStateChooseDataSrc.IStateData,
        WizardStateChooseContentForDataSet.IStateData,
        WizardStateTableJoinEditor.IStateData
    {
        private Report _rdlReport;
        private DataSource _selectedRdlDataSrc = null;
        private DataSet _newRdlDataSet = null;
        private String _datasetName = null;
        /// <summary>
        /// Built or refreshed by the content step and read by the join editor and the finish logic.
        /// </summary>
        private TorriRa.BusinessLayer.DataAccess.Sql.SqlBuilder _sqlBuilderForTableJoinEditor = null;

        public DatasetWizardData(Report rdlReport)
        {
            _rdlReport = rdlReport;
        }

        public Report RdlReportToChooseDataSrc
        {
            get { return _rdlReport; }
        }

        public DataSource SelectedRdlDataSrc
        {
            get { return _selectedRdlDataSrc; }
            //Called by the DataSource Selector
            set { _selectedRdlDataSrc = value; }
        }

        public DataSource RdlDataSrcToChooseContentForDataSet
        {
            //In the dataset wizard, choosing the datasource and chooseing the fields from it
            //are the same selection, so end up with the same implementation.
            get { return SelectedRdlDataSrc; }
        }

        public TorriRa.BusinessLayer.DataAccess.Sql.SqlBuilder SqlBuilderForTableJoinEditor
        {
            get { return _sqlBuilderForTableJoinEditor; }
            set { _sqlBuilderForTableJoinEditor = value; }
        }

        public String DatasetName
        {
            get { return _datasetName; }
            set { _datasetName = value; }
        }

        /// <summary>
        /// Set by the finish logic and cleared again if adding the dataset to the report fails.
        /// </summary>
        public DataSet NewRdlDataSet
        {
            get { return _newRdlDataSet; }
            set { _newRdlDataSet = value; }
        }
    }
}
