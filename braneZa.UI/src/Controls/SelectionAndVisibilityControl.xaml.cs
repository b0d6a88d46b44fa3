/*
 * A WPF control that hands its XAML-declared tree view to callers through TreeContent, and can
 * also hold a report control given to its second constructor.
 */
using TorriRa.UI.ReportControls;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    public partial class SelectionAndVisibilityControl :UserControl, ISelectionAndVisibilityControl
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private ReportControl _reportObj;
        public SelectionAndVisibilityControl()
        {
            InitializeComponent();
        }

        public SelectionAndVisibilityControl(ReportControl reportObj) 
        {
            InitializeComponent();
            _reportObj = reportObj;
        }

        public TreeView TreeContent
        {
            get { return treeDocumentMap; }
        }
    }

}
