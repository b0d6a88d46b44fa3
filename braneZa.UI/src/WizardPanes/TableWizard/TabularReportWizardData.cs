/*
 * Holds the values that the tabular wizard's steps pass to one another. A single instance
 * implements the state-data interfaces of the data-source, data-set, detail-fields and groupings
 * steps, so every step reads and writes the same object. The properties are plain get/set pairs
 * with no checks. Close is virtual and empty here; TabularReportWizardControl calls it when the
 * wizard window closes and then drops the instance.
 */
using TorriRa.UI.Controls;
using TorriRa.UI.WizardPanes.CommonWizardStates;
using TorriRa.RDL;

namespace TorriRa.UI.WizardPanes.TableWizard
{
    /// <summary>
    /// This is the actual implementation of the IStateData interfaces defined in
    /// WizardStateChooseDataSrcFromLib, WizardStateChooseDataSetFromLib and the table wizard states.
    /// It's used to exchange states among various wizard states and the wizards.
    /// </summary>
    public class TabularReportWizardData :
        WizardStateChooseDataSrcFromLib.IStateData,
        WizardStateChooseDataSetFromLib.IFullAccessStateData,
        TableWizardStateChooseFieldsForTableDetails.IStateData,
        TableWizardStateChooseTableGroupings.IStateData
    {
        #region Member Variables.

        /// <summary>
        /// Every field starts as null or false, and stays that way until a wizard step or the
        /// constructor sets it.
        /// </summary>
        private Report _rdlReportToAddTable;
        private RepoElement _selectedRepoDataSrcFromLib;
        private RepoElement _selectedRepoDataSetFromLib;
        private Table _rdlTable;
        private DataSource _selectedRdlDataSrcFromLib;
        private bool _canReselectDataset;

        #endregion

        /// <summary>
        /// Leaves RdlReportToAddTable null. The table wizard uses the other overload instead, since
        /// it adds the table to an existing report.
        /// </summary>
        public TabularReportWizardData()
        {

        }

        public TabularReportWizardData(Report rdlReportToAddTable)
        {
            _rdlReportToAddTable = rdlReportToAddTable;
        }

        public Report RdlReportToAddTable
        {
            get { return _rdlReportToAddTable; }
            set { _rdlReportToAddTable = value; }
        }

        /// <summary>
        /// Defaults to false, because nothing in this class sets it.
        /// </summary>
        public bool CanReselectDataset
        {
            get { return _canReselectDataset; }

            set { _canReselectDataset = value; }
        }

        public RepoElement SelectedRepoDataSrcFromLib
        {
            get { return _selectedRepoDataSrcFromLib; }
            set { _selectedRepoDataSrcFromLib = value; }
        }

        public RDL.DataSource SelectedRdlDataSrcFromLib
        {
            get { return _selectedRdlDataSrcFromLib; }
            set { _selectedRdlDataSrcFromLib = value; }
        }

        public RepoElement SelectedRepoDataSetFromLib
        {
            get { return _selectedRepoDataSetFromLib; }
            set { _selectedRepoDataSetFromLib = value; }
        }
        /// <summary>
        /// This stays null until a step assigns a table. The detail-fields and groupings steps
        /// throw on entry while it is still null.
        /// </summary>
        public Table RdlTable
        {
            get { return _rdlTable; }
            set { _rdlTable = value; }
        }

        /// <summary>
        /// Does nothing here. It is a virtual hook for derived data classes to release what they
        /// hold when the wizard closes.
        /// </summary>
        public virtual void Close()
        {
        }
    }
}
