using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorriRa.UI.WizardPanes;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.SemanticEngine;
using TorriRa.Common;
using TorriRa.UI.WizardPanes.DependencyWizard;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.UI.Controls;

namespace TorriRa.UI.WizardPanes.DependencyWizard
{
	/// <summary>
	/// Resolves missing datasets and then parameters when importing an element. It tracks how many
	/// parameter dependencies are still unresolved to decide between Next and Finish.
	/// </summary>
	public class DependenciesMatchingWizardControl : WizardControlBase
	{
		private DependenciesMatchingWizardData _wizardData;
		private int _datasetTypeDependencyCount;
		private int _parameterTypeDependencyCount;
		private WizardStateDatasetsMatching _stateDatasetsMatching;
		private WizardStateParametersMatching _stateParametersMatching;

		public DependenciesMatchingWizardControl(UIEngine ownerUIEngine, Report reportToAddElements, ISemanticElement importingElement, IDictionary<ReportElementType, IList<Dependency>> map)
			: base(ownerUIEngine)
		{
			_wizardData = new DependenciesMatchingWizardData(reportToAddElements, importingElement);

			if (map.ContainsKey(ReportElementType.ReportParameter))
			{
				_parameterTypeDependencyCount = map[ReportElementType.ReportParameter].Count;
			}
			else
			{
				_parameterTypeDependencyCount = 0;
			}
			if (map.ContainsKey(ReportElementType.DataSet))
			{
				_datasetTypeDependencyCount = map[ReportElementType.DataSet].Count;

				// Every dataset dependency's query parameters are counted at construction.
				foreach (Dependency dataSetDependency in map[ReportElementType.DataSet])
				{
					_parameterTypeDependencyCount += LoadQueryParametersForNextState(dataSetDependency.OriginalElement, false);
				}
			}
			else
			{
				_datasetTypeDependencyCount = 0;
			}
		}

		/// <summary>
		/// If the total datasetTypeDependencyCount == 0, it represents that user is simply trying to export Tablix/Chart/DataRegion to
		/// the existing report, and does not have dataset-based dependency chain.
		/// </summary>
		public int DatasetTypeDependencyCount
		{
			get { return _datasetTypeDependencyCount; }
		}

		/// <summary>
		/// If the total parameterTypeDependencyCount == 0, it represents that user's current report structure does not meet 
		/// (at least) the minimum prerequisite requirements for saving a Tablix/Chart/DataRegion to the report.
		/// </summary>
		public int ParameterTypeDependencyCount
		{
			get { return _parameterTypeDependencyCount; }
		}

		protected DependenciesMatchingWizardData WizardData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _wizardData;
			}
		}

		public override string LocalizedWizardName
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return CommonResources.GetString("UIControl.WizardPanes.DependenciesMatchingWizardName"); }
		}

		protected override void OnWizardWindowClosed()
		{
			if (_stateDatasetsMatching != null)
			{
				_stateDatasetsMatching.MatchSelectionChanged -= DataSet_MatchSelectionChanged;
			}
			base.OnWizardWindowClosed();
		}

		public WizardStateDatasetsMatching WizardStateDatasetsMatching
		{
			get
			{
				if (_stateDatasetsMatching == null)
				{
					_stateDatasetsMatching = DependenciesMatchingWizardStateFactory.CreateStateDatasetsMatching(this, WizardData);
					_stateDatasetsMatching.MatchSelectionChanged += DataSet_MatchSelectionChanged;
				}
				return _stateDatasetsMatching;
			}
		}

		private void DataSet_MatchSelectionChanged(object sender, EventArgs e)
		{
			// Only changes raised by a DependencyUIWrapper are handled. Other senders are ignored.
			DependencyUIWrapper currentSelection = sender as DependencyUIWrapper;
			if (currentSelection != null)
			{
				//Every time the selection is changed, we need add/remove corresponding query parameters strarting with @.
				//1) If the DependencyUIWrapper is using alternate element, then need to remove query parameters -- subtract its number from dependency count
				//2) If the DependencyUIWrapper is using the original conflicting element, then need to add query parameters -- adding its number back.
				//3) Otherwise, it should be no op.

				//First retrieving all unprocessed parameter-based dependencies
				int currentSelParamCount = LoadQueryParametersForNextState(currentSelection.UnderlyingSemanticDependency.OriginalElement, currentSelection.IsUsingAlternateElement);
				//For all of original matches, check second level of dependencies, if any of the query parameters are using alternative
				if (currentSelection.IsUsingAlternateElement)
				{
					// Choosing an alternate dataset has taken its query parameters off the cached
					// list; their count comes off the pending total.
					_parameterTypeDependencyCount -= currentSelParamCount;
				}
				else
				{
					// Adding the count back assumes the selection moved back from an alternate.
					// Repeated events on the same wizard would count it again.
					_parameterTypeDependencyCount += currentSelParamCount;
				}
				
				//After we update the unloaded query parameter dependency, we should enable/disable next/finish button
				CurrentWizardState.OwnerWizard.WizardWindow.IsNavigateNextEnabled = ParameterTypeDependencyCount > 0;
				CurrentWizardState.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = ParameterTypeDependencyCount == 0;
			}
		}

		/// <summary>
		/// Returns the number of unresolved report parameter dependencies for the element, or 0. As
		/// a side effect it adds them to QueryParamsInDataSets when there are any, or takes them off
		/// it when an alternate is used instead of the element.
		/// </summary>
		internal int LoadQueryParametersForNextState(ISemanticElement element, bool isUsingAlternateElement)
		{
			//Try to find all unprocessed parameter dependencies here
			IDictionary<ReportElementType, IList<Dependency>> map = null;
			try
			{
				map = DependenciesMatchingControlPresenter.GetMatchingDependencies(element, _wizardData.RdlReportToAddElements);
			}
			catch (SemanticException)
			{
				//Do nothing for now, just need to model backward integration
			}
			if (map != null && map.ContainsKey(ReportElementType.ReportParameter) && map[ReportElementType.ReportParameter].Count > 0)
			{
				// The other datasets' parameters stay in the list.
				IList<Dependency> queryParams = this.WizardData.QueryParamsInDataSets ?? new List<Dependency>();
				this.WizardData.QueryParamsInDataSets = isUsingAlternateElement
					? queryParams.Except(map[ReportElementType.ReportParameter]).ToList()
					: queryParams.Union(map[ReportElementType.ReportParameter]).ToList();
				return map[ReportElementType.ReportParameter].Count;
			}
			return 0;
		}

		public WizardStateParametersMatching WizardStateParametersMatching
		{
			get
			{
				return _stateParametersMatching ?? (_stateParametersMatching = DependenciesMatchingWizardStateFactory.CreateStateParametersMatching(this, WizardData));
			}
		}

		protected override void OnEnteringWizard()
		{
			// Opening the wizard with nothing to resolve is treated as a programming error.
			if (DatasetTypeDependencyCount <= 0 && ParameterTypeDependencyCount <= 0)
			{
				//Should not be happening, but just to be safe
				throw new Exception("The selected item has no dependencies...");
			}
		}

		/// <summary>
		/// Dataset matching comes first when present. Parameter matching follows from it.
		/// </summary>
		protected override void EnterFirstStateOnStart()
		{
			if (DatasetTypeDependencyCount > 0)
			{
				//If the element in question directly has dependencies on dataset, we move to data set matching pane
				ChangeWizardState(this.WizardStateDatasetsMatching);
			}
			else
			{
				//If the element in question does not have any dependencies on dataset, it can be either:
				//1. only has unprocessed query parameters, which we move to query parameters matching pane,
				//2. or it works just fine, and does not have any dependencies at all.
				ChangeWizardState(this.WizardStateParametersMatching);
			}
		}
	}
}
