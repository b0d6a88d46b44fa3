/*
 * Runs a three-step wizard that adds a new dataset to a report: choose a data source, choose its
 * fields and a dataset name, then edit the table joins. The three nested step classes are created
 * lazily by the owner's properties and all share one DatasetWizardData made from the report.
 * Finishing from the content step or from the join editor ends in HandleNavigateFinishImpl. It
 * turns the shared SqlBuilder into query text, warns about cross joins or joins on mismatched
 * field types, then adds one report parameter per query parameter and the dataset itself through
 * the wizard command manager. On close, the wizard command manager is reconciled with the main
 * one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.Sdk.Commands;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.BusinessLayer;
using TorriRa.UI.Controls;
using TorriRa.Common;
using System.Windows.Controls;
using System.Windows;
using TorriRa.UI.WizardPanes.DatasetWizard;
using Parameter = TorriRa.BusinessLayer.DataAccess.Sql.Parameter;

namespace TorriRa.UI.WizardPanes.DatasetWizard
{
    class DatasetWizardControl : WizardControlBase
    {
        #region embedded classes that control wizard states
        /// <summary>
        /// First step. Next is enabled only while a data source is selected, and Finish stays
        /// disabled here.
        /// </summary>
        class DatasetWizardStateChooseDataSrc : WizardStateChooseDataSrc
        {
            public DatasetWizardStateChooseDataSrc(DatasetWizardControl ownerWizard, DatasetWizardData wizardData, ICommandManager cmdManager)
                : base(ownerWizard, wizardData, cmdManager)
            {
            }

            protected DatasetWizardControl OwnerDatasetWizard { get { return (DatasetWizardControl)this.OwnerWizard; } }

            public override void EnterWizardState()
            {
                base.EnterWizardState();
                OwnerWizard.WizardWindow.IsNavigateFinishEnabled = false;
                UpdateIsNavigateNextEnabled();
            }

            public override void HandleWizardNavigateNext()
            {
                // Readiness is checked again when Next is pressed, because the button may have
                // stayed enabled while the selection changed. The button is turned off instead of
                // moving on.
                if (!IsNavigateNextReady())
                {
                    OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                    return;
                }
                base.HandleWizardNavigateNext();
                this.ChangeStateWithAutoInvalidate(OwnerDatasetWizard.WizardStateChooseContentForDataSet);
            }

            protected override void OnDataSrcSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs eventArgs)
            {
                UpdateIsNavigateNextEnabled();
            }

            private void UpdateIsNavigateNextEnabled()
            {
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = IsNavigateNextReady();
            }

            private bool IsNavigateNextReady()
            {
                // Presenter can still be null before the base state has built its view, so the
                // null test comes first.
                return (Presenter != null) && (Presenter.SelectedDataSource != null);
            }
        }

        /// <summary>
        /// Second step, where fields and a dataset name are picked. It decides how the shared
        /// SqlBuilder is built, reused or refreshed before the join editor is shown.
        /// </summary>
        class DatasetWizardStateChooseContentForDataSet : WizardStateChooseContentForDataSet
        {
            public DatasetWizardStateChooseContentForDataSet(DatasetWizardControl ownerWizard, DatasetWizardData wizardData)
                : base(ownerWizard, wizardData)
            {
                // Starts true, so an existing builder gets its tables and parameters rebuilt on
                // Next. The flag is set again whenever the selected fields change and after
                // Finish.
                ShouldInvalidateNextState = true;
            }

            protected DatasetWizardControl OwnerDatasetWizard { get { return (DatasetWizardControl)this.OwnerWizard; } }

            public override void EnterWizardState()
            {
                base.EnterWizardState();
                OwnerWizard.WizardWindow.IsNavigateFinishEnabled = false;
                UpdateIsNavigateNextAndFinishEnabled();
            }

            public override void HandleWizardNavigateNext()
            {
                // The wait cursor is shown while the builder is set up, and the cached cursor is
                // put back on both the ready and not-ready paths.
                System.Windows.Input.Cursor cachedCursor = OwnerWizard.WizardWindow.Cursor;
                OwnerWizard.WizardWindow.Cursor = System.Windows.Input.Cursors.Wait;
                if (!IsNavigateNextReady())
                {
                    OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                }
                else
                {
                    base.HandleWizardNavigateNext();
                    // The name must be copied before leaving, because the join editor step throws
                    // if DatasetName is null on entry.
                    OwnerDatasetWizard.WizardData.DatasetName = GetCurrentPresenter().DatasetName;

                    // There are four outcomes. With no builder yet, a new one is made. If the
                    // selection changed, tables and parameters are rebuilt with true. If only the
                    // filters changed, they are rebuilt with false. Otherwise the builder is
                    // reused untouched. For example, going back and changing only a filter takes
                    // the third branch.
                    if (OwnerDatasetWizard.WizardData.SqlBuilderForTableJoinEditor == null)
                    {
                        OwnerDatasetWizard.WizardData.SqlBuilderForTableJoinEditor = GetCurrentPresenter().SetupSqlBuilder(true);
                        _filteredFieldsChanged = false;
                    }
                    else if (ShouldInvalidateNextState)
                    {
                        GetCurrentPresenter().SetupSqlBuilderTablesAndParameters(OwnerDatasetWizard.WizardData.SqlBuilderForTableJoinEditor, true);
                        _filteredFieldsChanged = false;
                    }
                    else if (_filteredFieldsChanged)
                    {
                        GetCurrentPresenter().SetupSqlBuilderTablesAndParameters(OwnerDatasetWizard.WizardData.SqlBuilderForTableJoinEditor, false);
                        _filteredFieldsChanged = false;
                    }

                    this.ChangeStateWithAutoInvalidate(OwnerDatasetWizard.WizardStateTableJoinEditor);
                }
                OwnerWizard.WizardWindow.Cursor = cachedCursor;
            }

            /// <summary>
            /// Set by the filter-change hook and cleared each time the builder is created or
            /// refreshed, so one filter edit causes at most one refresh.
            /// </summary>
            private bool _filteredFieldsChanged = false;

            public override void HandleWizardNavigateFinish()
            {
                if (!IsNavigateFinishReady())
                {
                    OwnerWizard.WizardWindow.IsNavigateFinishEnabled = false;
                    return;
                }
                // Finishing here skips the join editor entirely.
                System.Windows.Input.Cursor cachedCursor = OwnerWizard.WizardWindow.Cursor;
                OwnerWizard.WizardWindow.Cursor = System.Windows.Input.Cursors.Wait;
                base.HandleWizardNavigateFinish();
                OwnerDatasetWizard.WizardData.DatasetName = GetCurrentPresenter().DatasetName;
                // Marks the join editor state as stale in case the wizard stays open, for instance
                // when the finish is cancelled.
                ShouldInvalidateNextState = true;
                //set the new SqlBuilder on the wizard.Data
                OwnerDatasetWizard.WizardData.SqlBuilderForTableJoinEditor = GetCurrentPresenter().SetupSqlBuilder(false);
                //get out of dodge since the chooser has already done the work
                OwnerDatasetWizard.HandleNavigateFinishImpl(this.GetCurrentPresenter().IsStoredProcedureSelected);
                OwnerWizard.WizardWindow.Cursor = cachedCursor;
            
            }

            /// <summary>
            /// Any change to the selected fields makes the next step's builder stale and updates
            /// both buttons.
            /// </summary>
            protected override void OnSelectedFieldsChanged(DatasourceContentSelectorPresenter presenter, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                UpdateIsNavigateNextAndFinishEnabled();
                ShouldInvalidateNextState = true;
            }

            protected override void OnDatasetNameChanged(DatasourceContentSelectorPresenter presenter, EventArgs e)
            {
                UpdateIsNavigateNextAndFinishEnabled();
            }

            /// <summary>
            /// Only records the change; buttons are not affected, and the refresh happens on the
            /// next Next.
            /// </summary>
            protected override void OnFilteredFieldsChanged(DatasourceContentSelectorPresenter presenter, EventArgs e)
            {
                _filteredFieldsChanged = true;
            }

            private void UpdateIsNavigateNextAndFinishEnabled()
            {
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = IsNavigateNextReady();
                OwnerWizard.WizardWindow.IsNavigateFinishEnabled = IsNavigateFinishReady();
            }

            /// <summary>
            /// Next requires at least one selected field, no stored procedure, and a non-blank
            /// name. The Trim test rejects names of only spaces, e.g. "  " passes the first name
            /// check but fails the second. A stored procedure can only be finished from this step.
            /// </summary>
            private bool IsNavigateNextReady()
            {
                return GetCurrentPresenter() != null
                    && GetCurrentPresenter().SelectedFields.Count > 0
                    && !GetCurrentPresenter().IsStoredProcedureSelected
                    && !string.IsNullOrEmpty(GetCurrentPresenter().DatasetName)
                    && !string.IsNullOrEmpty(GetCurrentPresenter().DatasetName.Trim());
            }

            /// <summary>
            /// Finish has the same field and name rules but allows stored procedures, and it also
            /// needs the selection to sit on a single intermediate node.
            /// </summary>
            private bool IsNavigateFinishReady()
            {
                return GetCurrentPresenter() != null
                    && GetCurrentPresenter().SelectedFields.Count > 0
                    && !string.IsNullOrEmpty(GetCurrentPresenter().DatasetName)
                    && !string.IsNullOrEmpty(GetCurrentPresenter().DatasetName.Trim())
                    && GetCurrentPresenter().IsSelectionOnSingleIntermediateNode();
            }

        }

        /// <summary>
        /// Last step, where the table joins are edited; only Finish is available.
        /// </summary>
        class DatasetWizardStateTableJoinEditor : WizardStateTableJoinEditor
        {
            public DatasetWizardStateTableJoinEditor(DatasetWizardControl ownerWizard, DatasetWizardData wizardData)
                : base(ownerWizard, wizardData)
            {
            }

            protected DatasetWizardControl OwnerDatasetWizard { get { return (DatasetWizardControl)this.OwnerWizard; } }

            public override void EnterWizardState()
            {
                // DatasetName is set by the content step on Next, so a null value means that step
                // was not completed.
                if (OwnerDatasetWizard.WizardData.DatasetName == null)
                    throw new ArgumentNullException("OwnerDatasetWizard.WizardData.DataSetName");
                base.EnterWizardState();
                OwnerWizard.WizardWindow.IsNavigateFinishEnabled = true;
                OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;            }

            public override void HandleWizardNavigateBack()
            {
                TableJoinEditorPresenter presenter = GetCurrentPresenter();
                // If the presenter cannot commit its relations, the user stays on this step; back
                // passes true and finish passes false.
                if (presenter != null && !presenter.CommitAllRelations(true))
                    return;

                base.HandleWizardNavigateBack();
            }

            public override void HandleWizardNavigateFinish()
            {
                TableJoinEditorPresenter presenter = GetCurrentPresenter();
                if (presenter != null && !presenter.CommitAllRelations(false))
                    return;

                // Queries built in the join editor are always text commands, so false is passed
                // for stored procedure.
                OwnerDatasetWizard.HandleNavigateFinishImpl(false);
            }
        }
        #endregion


        #region member fields
        /// <summary>
        /// Created on first use by the WizardCommandManager property; every report change the
        /// wizard makes goes through it.
        /// </summary>
        private IWizardCommandManager _wizardCmdManager = null;
        /// <summary>
        /// Handed to the close-time helper together with the wizard command manager; it is not
        /// null-checked.
        /// </summary>
        private ICommandManager _mainCmdManager;
        private DatasetWizardData _wizardData;
        //these things are global (across the life of the wizard)
        //so we room temporarily for them
        private DatasetWizardStateChooseDataSrc _stateChooseDataSrc;
        /// <summary>
        /// Each step object is created once and reused, so its presenter and flags survive back and
        /// forward navigation.
        /// </summary>
        private DatasetWizardStateChooseContentForDataSet _stateChooseContentForDataSet;
        private DatasetWizardStateTableJoinEditor _stateTableJoinEditor;
        #endregion


        #region constructors
        /// <summary>
        /// Takes the report and its command manager from the UI engine's current report control.
        /// </summary>
        public DatasetWizardControl(UIEngine ownerUIEngine)
            :
            this(
                ownerUIEngine,
                ownerUIEngine.DocumentControlPresenter.ReportControl.RDLReport,
                ownerUIEngine.DocumentControlPresenter.ReportControl.GetCommandManager()
            )
        {
        }


        public DatasetWizardControl(
            UIEngine ownerUIEngine, 
            Report ownerReport,
            ICommandManager mainCmdManager)
            :
            base(ownerUIEngine)
        {
            // Only the engine and report are required; a null command manager is stored as given.
            if (ownerUIEngine == null)
                throw new ArgumentNullException("ownerUIEngine");
            if (ownerReport == null)
                throw new ArgumentNullException("ownerReport");
            // One data object is shared by all three steps for the life of the wizard.
            _wizardData = new DatasetWizardData(ownerReport);
            _mainCmdManager = mainCmdManager;
        }
        #endregion


        public override string LocalizedWizardName
        {
            get { return CommonResources.GetString("UIControl.WizardPanes.DatasetWizardName"); }
        }


        /// <summary>
        /// Stays null unless the wizard closed with Finished, even if a dataset object was built
        /// during a failed finish.
        /// </summary>
        public DataSet NewDataSet
        {
            get
            {
                if (this.Result != WizardResult.Finished)
                    return null;

                return this.WizardData.NewRdlDataSet;
            }
        }


        #region private and internal properties
        internal IWizardCommandManager WizardCommandManager
        {
            get
            {
                if (_wizardCmdManager == null)
                    _wizardCmdManager = new WizardCommandManager();
                return _wizardCmdManager;
            }
        }


        internal DatasetWizardData WizardData
        {
            get { return _wizardData; }
        }


        /// <summary>
        /// These properties return the base step types, but the objects are the nested dataset
        /// versions that hold the navigation rules.
        /// </summary>
        internal WizardStateChooseDataSrc WizardStateChooseDataSrc
        {
            get
            {
                if (_stateChooseDataSrc == null)
                    _stateChooseDataSrc = new DatasetWizardStateChooseDataSrc(this, this.WizardData, this.WizardCommandManager);
                return _stateChooseDataSrc;
            }
        }


        internal WizardStateChooseContentForDataSet WizardStateChooseContentForDataSet
        {
            get
            {
                if (_stateChooseContentForDataSet == null)
                    _stateChooseContentForDataSet = new DatasetWizardStateChooseContentForDataSet(this, this.WizardData);
                return _stateChooseContentForDataSet;
            }
        }


        internal WizardStateTableJoinEditor WizardStateTableJoinEditor
        {
            get
            {
                if (_stateTableJoinEditor == null)
                    _stateTableJoinEditor = new DatasetWizardStateTableJoinEditor(this, this.WizardData);
                return _stateTableJoinEditor;
            }
        }
        #endregion


        #region actually driving the wizard
        protected override void EnterFirstStateOnStart()
        {
            // The milestone is placed before the first step, so commands issued while finishing
            // come after it in the wizard command manager.
            this.WizardCommandManager.AddMilestone();
            ChangeWizardState(WizardStateChooseDataSrc);
        }


        protected override void OnWizardWindowClosed()
        {
            // The result and both command managers go to a shared helper before base cleanup runs.
            WizardStateUtils.HandleCommandManagersOnWizardClosed(this.Result, this.WizardCommandManager, _mainCmdManager);
            base.OnWizardWindowClosed();
        }


        /// <summary>
        /// Shared finish path for both steps. It builds the SQL, lets the user back out of
        /// questionable joins, creates the dataset and its report parameters, and closes the wizard
        /// as Finished. It returns true only if the dataset really ended up in the report.
        /// </summary>
        private bool HandleNavigateFinishImpl(bool storedProc)
        {
            String finalSql;
            try
            {
                // Producing the query text can throw. The message is shown and the wizard stays
                // open.
                finalSql = WizardData.SqlBuilderForTableJoinEditor.ToString();
            }
            catch (Exception ex)
            {
                MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Error);
                return false;
            }

            String message;
            // The OK/Cancel prompt appears only when bad joins were found; OK goes on with the
            // same SQL and Cancel returns to the wizard.
            if (DiscoverInvalidJoins(out message) && 
                MessageBoxTools.ShowOKCancelMessage(message, MessageBoxTools.MessageBoxType.Information) == MessageBoxResult.Cancel)
            {
                return false;
            }

            // The dataset name is used for both the name and the display name, and the command
            // type follows the storedProc flag.
            WizardData.NewRdlDataSet = ReportItemFactory.CreateDataSet(WizardData.DatasetName, WizardData.DatasetName, WizardData.RdlDataSrcToChooseContentForDataSet.Name, finalSql, storedProc ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text);
            Report rdlReport = WizardData.RdlDataSrcToChooseContentForDataSet.OwnerReport;

            foreach (Parameter parameter in WizardData.SqlBuilderForTableJoinEditor.Parameters)
            {
                // The display name is formatted from the table and parameter names, then passed
                // through DefaultName so it does not clash with existing report parameters.
                String paramDisplayName = String.Format(CommonResources.GetString("Designer.Dataset.DefaultQueryParamNameFmt"), parameter.Field.Table.Name, parameter.Name);
                paramDisplayName = rdlReport.DefaultName(IdentifiableKeyType.DisplayName, IdentifiableElementType.ReportParameter, paramDisplayName);

                // The parameter takes the field's type when it maps to a report data type, and
                // falls back to String otherwise.
                DataType? possibleType = RDLUtil.ConvertToDataType(parameter.Field.FieldType.FullName);
                ReportParameter newParam = new ReportParameter(rdlReport, rdlReport.ReportParameters, rdlReport.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.ReportParameter), possibleType == null ? DataType.String : possibleType.Value);
                newParam.DisplayName = paramDisplayName;
                newParam.Prompt = parameter.Name;
                // A parameter that carries a value gets that value, as a string, as both its
                // default and its chosen value.
                if (parameter is IHasParameterValue)
                {
                    IHasParameterValue hasParamVal = parameter as IHasParameterValue;
                    String val = Convert.ToString(hasParamVal.Parameter.Value);
                    newParam.AddDefaultValueValue(val);
                    newParam.ChosenValue.Add(val);
                }
                WizardCommandManager.DoCommand(new AddReportParameterCommand(rdlReport, newParam, true));

                // Links the query parameter's database name to the new report parameter through an
                // expression, e.g. a parameter named P1 gives "=Parameters!P1.Value".
                this.WizardData.NewRdlDataSet.Query.QueryParameters.Add(parameter.DBName, "=Parameters!" + newParam.Name + ".Value");
            }

            WizardCommandManager.DoCommand(new AddDataSetCommand(rdlReport, WizardData.NewRdlDataSet));
            //if things worked close the wizard
            if (rdlReport.DataSets.Contains(WizardData.NewRdlDataSet))
            {
                CloseWizard(WizardResult.Finished);
                return true;
            }
            // A failed add clears the dataset so NewDataSet cannot return it, and the wizard stays
            // open.
            WizardData.NewRdlDataSet = null;
            return false;
        }

      
        /// <summary>
        /// Returns true and builds a user message when the joins look wrong. A cross join is
        /// reported for several tables with an empty relation list, for any CrossJoin relation, or
        /// for any table left out of every relation. Field type mismatches are reported for each
        /// link pair. If Relations is null, nothing is reported.
        /// </summary>
        private bool DiscoverInvalidJoins(out String errorMessage)
        {
            errorMessage = null;
            bool badRelsFound = false;
            bool crossJoin = false;
            StringBuilder sb = new StringBuilder();

            if (WizardData.SqlBuilderForTableJoinEditor.Tables != null && WizardData.SqlBuilderForTableJoinEditor.Tables.Count > 1 &&
                WizardData.SqlBuilderForTableJoinEditor.Relations != null && WizardData.SqlBuilderForTableJoinEditor.Relations.Count == 0)
            {
                crossJoin = true;
            }
            else if (WizardData.SqlBuilderForTableJoinEditor.Relations != null && WizardData.SqlBuilderForTableJoinEditor.Relations.Count > 0)
            {
                // Used as a set of table keys (alias if any, else name); the values are unused.
                Dictionary<String, Object> relationDictionary = new Dictionary<string, object>();
                String fmt = CommonResources.GetString("UIControls.Error.WizardPanes.DatasetWizard.InvalidJoinDetailMessage");
                foreach (TableRelation rel in WizardData.SqlBuilderForTableJoinEditor.Relations)
                {
                    foreach (LinkPair pair in rel.Links)
                    {
                        // The two sides of a link are compared by field type, and each mismatching
                        // pair adds one detail line.
                        if (pair.FromField.FieldType != pair.ToField.FieldType)
                        {
                            // Format arguments are the from table, join type, to table, from field
                            // and to field.
                            sb.AppendFormat(fmt, pair.FromField.Table.HasAlias ? pair.FromField.Table.Alias : pair.FromField.Table.Name, rel.JoinType, pair.ToField.Table.HasAlias ? pair.ToField.Table.Alias : pair.ToField.Table.Name, pair.FromField.Name, pair.ToField.Name);
                            sb.AppendLine();
                            badRelsFound = true;
                        }
                    }

                    if (rel.JoinType == JoinType.CrossJoin)
                        crossJoin = true;

                    // Collects every table a relation touches. For example, tables A, B and C with
                    // one relation A-B give 2 keys for 3 tables, so C counts as cross joined.
                    relationDictionary[rel.FromTable.HasAlias ? rel.FromTable.Alias : rel.FromTable.Name] = null;
                    relationDictionary[rel.ToTable.HasAlias ? rel.ToTable.Alias : rel.ToTable.Name] = null;
                }
                //if there are tables that don't have join relationship between them then we have multiple end parts of the tree
                if (relationDictionary.Count < WizardData.SqlBuilderForTableJoinEditor.Tables.Count)
                    crossJoin = true;
            }
            // The message lists the cross join text, then the mismatch details, and always ends
            // with the choice text shown in the OK/Cancel prompt.
            if (crossJoin || badRelsFound)
            {
                StringBuilder msgSb = new StringBuilder();
                if (crossJoin)
                {
                    msgSb.AppendLine(CommonResources.GetString("UIControls.Error.WizardPanes.DatasetWizard.CrossJoinMessage"));
                    msgSb.AppendLine();
                }
                if (badRelsFound)
                {
                    msgSb.AppendLine(CommonResources.GetString("UIControls.Error.WizardPanes.DatasetWizard.InvalidJoinMessage"));
                    msgSb.AppendLine(sb.ToString());
                }

                msgSb.Append(CommonResources.GetString("UIControls.Error.WizardPanes.DatasetWizard.InvalidJoinMessageChoice"));

                errorMessage = msgSb.ToString();
            }

            return badRelsFound || crossJoin;
        }
        #endregion
    }
}
