/*
 * Holds the state shared by the matrix wizard's steps and implements each step's state-data
 * interface over plain fields, so every step reads and writes the same object. The data-source
 * step stores the chosen library data source and the data-set step stores its chosen library data
 * set. The editor step reads the matrix built from them into RdlReportToAddMatrix.
 */
using TorriRa.Logging;
using RDL = TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.UI.WizardPanes.MatrixWizard;
using TorriRa.UI.WizardPanes.CommonWizardStates;

namespace TorriRa.UI.WizardPanes.MatrixWizard
{
    public class MatrixReportWizardData
        : WizardStateChooseDataSrcFromLib.IStateData,
          WizardStateChooseDataSetFromLib.IFullAccessStateData,
          MatrixWizardStateMatrixEditor.IStateData
    {
        /// <summary>
        /// Report the matrix is added to. It is null after the parameterless constructor, in which
        /// case the create-new-data handler in the state factory makes an initial report.
        /// </summary>
        private RDL.Report _rdlReportToAddMatrix = null;

        // Intermediate data:
        // WizardStateSelectDataSrc
        private RepoElement _selectedRepoDataSrcFromLib = null;

        // WizardDatasourceEditor
        private RDL.DataSource _selectedRdlDataSrcFromLib = null;

        // WizardDatasetBrowser or WizardDatasetEditor
        private RepoElement _selectedRepoDataSetFromLib = null;

        // WizardMatrixEditor
        private RDL.Matrix _rdlMatrixAdded = null;

        /// <summary>
        /// Set true once a library data set has led to the matrix editor and false after the
        /// create-new-data path; the editor state enables Back from it.
        /// </summary>
        private bool _canReselectDataset = false;

        #region Public properties
        public MatrixReportWizardData()
            : base()
        {
        }

        public MatrixReportWizardData(RDL.Report rdlReportToAddMatrix)
            : base()
        {
            _rdlReportToAddMatrix = rdlReportToAddMatrix;
        }

        public RDL.Report RdlReportToAddMatrix
        {
            get { return _rdlReportToAddMatrix; }
            set { _rdlReportToAddMatrix = value; }
        }

        public bool CanReselectDataset
        {
            get { return _canReselectDataset; }
            set { _canReselectDataset = value; }
        }
        #endregion
        #region WizardStateChooseDataSrcFromLib.IStateData
        public RepoElement SelectedRepoDataSrcFromLib
        {
            get { return _selectedRepoDataSrcFromLib; }
            set { _selectedRepoDataSrcFromLib = value; }
        }
        #endregion
        #region WizardStateChooseDataSetFromLib.IStateData
        /// <summary>
        /// Also satisfies the setter of IFullAccessStateData, whose new member hides the read-only
        /// one.
        /// </summary>
        public RDL.DataSource SelectedRdlDataSrcFromLib
        {
            get { return _selectedRdlDataSrcFromLib; }
            set { _selectedRdlDataSrcFromLib = value; }
        }
        #endregion
        #region WizardStateChooseDataSetFromLib.IFullAccessStateData
        public RepoElement SelectedRepoDataSetFromLib
        {
            get { return _selectedRepoDataSetFromLib; }
            set { _selectedRepoDataSetFromLib = value; }
        }
        #endregion
        #region WizardStateMatrixEditor.IStateData
        public RDL.Matrix RdlMatrix
        {
            get { return _rdlMatrixAdded; }
            set { _rdlMatrixAdded = value; }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Does nothing here; it is virtual, so derived data classes may override it.
        /// </summary>
        public virtual void Close() { }
        #endregion
    }
}
