using TorriRa.RDL;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This is the implementation of the wizard data used when adding a table into a report.
    /// It derives from TabularReportWizardData
    /// </summary>
    public class TableWizardData : TabularReportWizardData, 
                                   WizardStateChooseDataSetFromReport.IStateData
    {
        private DataSet _selectedRdlDataSetFromReport;

        public TableWizardData(Report reportToAddTable)
            : base(reportToAddTable)
        {}

        /// <summary>
        /// The same report the table is added to; it is also the source of the data sets offered.
        /// </summary>
        public Report RdlReportWithDataSets
        {
            get { return RdlReportToAddTable; }
        }
        
        public DataSet SelectedRdlDataSetFromReport
        {
            get { return _selectedRdlDataSetFromReport; }
            set { _selectedRdlDataSetFromReport = value; }
        }
    }
}
