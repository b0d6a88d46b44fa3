using System.Collections.Generic;
using TorriRa.RDL;
using TorriRa.UI.Adorners;
using System.Windows;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// ReportItemCtrlAdornerSelector is a simple AdornerSelector class that inplements a simple adorner selecting strategy.
    /// 
    /// Basically, it takes four arrays of Adorners: 
    /// (active, passive, passiveInCell, activeInCell), and then whenever SelectAdorners is called,
    /// it decies which array to return based on whether the corresponding ReportItem is active
    /// and whether it's in a Table/Matrix If the report item is not in a table/matrix, then it's 
    /// either active or passive report item; otherwise, it's either activeInCell or passiveInCell.
    /// </summary>
    public class ReportItemCtrlAdornerSelector
    {
        #region member vars

        private ISelectableControl _ownerRepotItemCtrl;
        private IEnumerable<AdornerBase> _passiveAdorners;
        private IEnumerable<AdornerBase> _activeAdorners;
        private IEnumerable<AdornerBase> _passiveAdornersInTableMatrixCell;
        private IEnumerable<AdornerBase> _activeAdornersInTableMatrixCell;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor will check that repotItemCtrl implements IRdlReportItemControl.
        /// We need that interface to determine if repotItemCtrl is in a Table/Matrix
        /// </summary>
        /// <param name="ownerRepotItemCtrl"></param>
        public ReportItemCtrlAdornerSelector(FrameworkElement ownerRepotItemCtrl)
            : this(ownerRepotItemCtrl as ISelectableControl,
              passiveAdorners: null,
              activeAdorners: ReportItemCtrlAdornerFactory.CreateDefaultActiveAdorners(ownerRepotItemCtrl),
              passiveAdornersInTableMatrixCell: null,
              activeAdornersInTableMatrixCell: new[] { ReportItemCtrlAdornerFactory.CreateSimpleCircleAdorner(ownerRepotItemCtrl) })
        {
        }

        /// <summary>
        /// Charts use their own active adorners, and a single selection adorner when inside a cell.
        /// </summary>
        public ReportItemCtrlAdornerSelector(ChartControl chartControl)
            : this(chartControl,
              passiveAdorners: null,
              activeAdorners: ReportItemCtrlAdornerFactory.CreateChartActiveAdorners(chartControl),
              passiveAdornersInTableMatrixCell: null,
              activeAdornersInTableMatrixCell: new[] { ReportItemCtrlAdornerFactory.CreateChartSelectionAdorner(chartControl, false) })
        {
        }

        /// <summary>
        /// Lines get adjustable end handles when free, and a single selection adorner when inside a
        /// cell.
        /// </summary>
        public ReportItemCtrlAdornerSelector(LineControl lineControl)
            : this(lineControl,
              passiveAdorners: null,
              activeAdorners: ReportItemCtrlAdornerFactory.CreateAdjustableLineAdorners(lineControl),
              passiveAdornersInTableMatrixCell: null,
              activeAdornersInTableMatrixCell: new[] { ReportItemCtrlAdornerFactory.CreateLineSelectionAdorner(lineControl) })
        {
        }

        /// <summary>
        /// Passive sets may be null, and null is returned as-is from SelectAdorners, so callers
        /// must handle a null result.
        /// </summary>
        public ReportItemCtrlAdornerSelector(ISelectableControl ownerRepotItemCtrl,
            IEnumerable<AdornerBase> passiveAdorners, IEnumerable<AdornerBase> activeAdorners,
            IEnumerable<AdornerBase> passiveAdornersInTableMatrixCell, IEnumerable<AdornerBase> activeAdornersInTableMatrixCell)
        {
            if (ownerRepotItemCtrl == null)
            {
                throw new System.ArgumentNullException("owner report item control must not be null!");
            }

            // Checked here because SelectAdorners casts to IRdlReportItemControl on every call.
            if (!(ownerRepotItemCtrl is IRdlReportItemControl))
            {
                throw new System.ArgumentException("repotItemCtrl does not implement IRdlReportItemControl");
            }

            _ownerRepotItemCtrl = ownerRepotItemCtrl;
            _passiveAdorners = passiveAdorners;
            _activeAdorners = activeAdorners;
            _activeAdornersInTableMatrixCell = activeAdornersInTableMatrixCell;
            _passiveAdornersInTableMatrixCell = passiveAdornersInTableMatrixCell;
        }

        #endregion

        /// <summary>
        /// Look at the selection state of the underlying RDL report item and return the corresponding array of
        /// Adorners. the array could be either active, passive, activeInCell or PassiveInCell.
        /// </summary>
        /// <returns>the corresponding array of Adorners</returns>
        public IEnumerable<AdornerBase> SelectAdorners()
        {
            ReportItem rdlReportItem = ((IRdlReportItemControl)_ownerRepotItemCtrl).RdlReportItem;

            // An item counts as in a cell when its grandparent is an RDLOneItemContainer. Either
            // parent being null means it is not in a cell.
            bool inTableMatrixCell = null != rdlReportItem.ParentElement 
                && null != rdlReportItem.ParentElement.ParentElement
                && rdlReportItem.ParentElement.ParentElement is RDLOneItemContainer;

            // Selection is checked after placement, so all four combinations map to one set each.
            if (!_ownerRepotItemCtrl.SelectionState)
            {
                return inTableMatrixCell ? _passiveAdornersInTableMatrixCell : _passiveAdorners;
            }

            return inTableMatrixCell ? _activeAdornersInTableMatrixCell : _activeAdorners;
        }
    }
}
