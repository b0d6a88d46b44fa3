/*
 * Base for report containers that hold child report items. The constructor passes the container's
 * item collection to ReportItemsHost in grouping-container mode, binds the control to the RDL item
 * and its style, and sends drops to the grouping-container drop handler. Subclasses supply the
 * minimum sizes and create the adorner selector that selection adorners are read from.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Adorners;
using TorriRa.UI.ReportContextMenus;
using Style = TorriRa.RDL.Style;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// A base for the regions, such as List and Rectangle
    /// </summary>
    public abstract class GroupingContainerBase : ReportItemsHost, IHasStyle, IDraggableReportItemControl, IRdlReportItemControl, IRdlReportChildControl, ISelectableControl
    {
        protected ReportItem _rdlReportItem;
        /// <summary>
        /// Not set here: ListControl and RectangleControl create it in their constructors, after
        /// this base constructor has run.
        /// </summary>
        protected ReportItemCtrlAdornerSelector _adornerSelector;
        private bool _isSelected;

        public GroupingContainerBase(IRdlGrouping container, ReportControl ownerReportControl)
            : base(ownerReportControl, container.ReportItems, ReportItemsHostBehavior.GroupingContainer)
        {
            // The cast needs the container to be both an IRdlGrouping and a ReportItem, and throws
            // otherwise.
            _rdlReportItem = (ReportItem)container;
            this.DataContext = this.RdlReportItem;

            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(this.RdlStyle, this);

            this.Drop += DragAndDropUtils.Instance.HandleDropFromReportCtrlForGroupingContainer;
        }

        public Style RdlStyle
        {
            get { return _rdlReportItem.Style; }
        }

        public ReportItem RdlReportItem
        {
            get { return _rdlReportItem; }
        }

        public abstract double? MinHeightInDiUnits { get; }

        public abstract double? MinWidthInDiUnits { get; }

        public bool SelectionState
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            return _adornerSelector.SelectAdorners();
        }
    }
}
