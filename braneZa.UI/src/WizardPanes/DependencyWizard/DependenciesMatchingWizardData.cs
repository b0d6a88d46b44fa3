/*
 * Holds the data shared by the dataset-matching and parameter-matching states. The target report
 * and the importing semantic element are fixed at construction, and the same element is returned
 * for both matching properties. The list of query parameter dependencies starts null and can be
 * set later.
 */
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.SemanticEngine;
using TorriRa.UI.Controls;

namespace TorriRa.UI.WizardPanes.DependencyWizard
{
    public class DependenciesMatchingWizardData : 
        WizardStateDatasetsMatching.IStateData, WizardStateParametersMatching.IStateData
    {
        #region fields
        private Report _reportToAddElements;

        private ISemanticElement _importingElement;
        private IList<Dependency> _queryParamsInDataSets;
        #endregion

        public DependenciesMatchingWizardData(Report reportToAddElements, ISemanticElement importingElement)
        {
            _reportToAddElements = reportToAddElements;
            _importingElement = importingElement;
        }

        #region wizard states data properties
        public Report RdlReportToAddElements { get { return _reportToAddElements;  } }
        public ISemanticElement SemanticElementForDatasetsMatching {  get { return _importingElement; } }

        public ISemanticElement SemanticElementForParametersMatching { get { return _importingElement; } }
        /// <summary>
        /// While this stays null, the parameters-matching state adds nothing to its presenter on
        /// entry.
        /// </summary>
        public IList<Dependency> QueryParamsInDataSets { 
            get { return _queryParamsInDataSets; }  
            set { _queryParamsInDataSets = value; } }        
        #endregion
    }
}
