using TorriRa.RDL;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    /// <summary>
    /// The wizard data used when adding a matrix into the open report; the matrix counterpart of
    /// TableWizardData.
    /// </summary>
    public class MatrixWizardData : MatrixReportWizardData,
                                    WizardStateChooseDataSetFromReport.IStateData
    {
        private DataSet _selectedRdlDataSetFromReport;

        public MatrixWizardData(Report reportToAddMatrix)
            : base(reportToAddMatrix)
        {
        }

        /// <summary>
        /// The same report the matrix is added to; it is also the source of the datasets offered.
        /// </summary>
        public Report RdlReportWithDataSets
        {
            get { return RdlReportToAddMatrix; }
        }

        public DataSet SelectedRdlDataSetFromReport
        {
            get { return _selectedRdlDataSetFromReport; }
            set { _selectedRdlDataSetFromReport = value; }
        }
    }
}
