using System;
using System.Windows;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.InteractionLogic.MoveImpl;
using TorriRa.UI.InteractionLogic.InsertionImpl;
using TorriRa.UI.InteractionLogic.ResizeImpl;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Singleton that assembles decorator chains; the wrapping order decides which layer sees and
    /// corrects a result last.
    /// </summary>
    public class InteractionLogicFactory
    {
        #region Constructors
        protected InteractionLogicFactory()
        {
            /// Not used.
        }
        #endregion

        #region Object model
        public static InteractionLogicFactory Instance
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Region bounds run inside the parent layer, so the item is clamped to its region before
        /// the parent layer climbs to an ancestor that can contain it.
        /// </summary>
        public IReportItemCtrlMoveLogic CreateMoveLogicForDragAndDrop()
        {
            MoveImpl.ParentBoundedReportItemCtrlMoveLogicImpl parentImpl =
                new ParentBoundedReportItemCtrlMoveLogicImpl(
                    new RegionBoundedReportItemCtrlMoveLogicImpl(
                        new BasicReportItemCtrlMoveLogicImpl()),
                    ParentBoundedReportItemCtrlMoveLogicImpl.ResolutionMode.FindNewParent);

            return new ReportItemCtrlMoveLogic(parentImpl);
        }

        /// <summary>
        /// Order is reversed from drag and drop: parent clamping happens first, and region bounds
        /// get the final say on the position.
        /// </summary>
        public IReportItemCtrlMoveLogic CreateMoveLogicForDirectInput()
        {
            MoveImpl.RegionBoundedReportItemCtrlMoveLogicImpl regionImpl =
                new RegionBoundedReportItemCtrlMoveLogicImpl(
                    new ParentBoundedReportItemCtrlMoveLogicImpl(
                        new BasicReportItemCtrlMoveLogicImpl(),
                        ParentBoundedReportItemCtrlMoveLogicImpl.ResolutionMode.AdjustTopLeft));

            return new ReportItemCtrlMoveLogic(regionImpl);
        }

        public IResizeLogicBase CreateResizeLogicBase(object reportItemCtrl)
        {
            if (reportItemCtrl is LineControl)
            {
                return CreateLineResizeLogic((LineControl)reportItemCtrl);
            }
            else
            {
                return CreateResizeLogic(reportItemCtrl);
            }
        }

        /// <summary>
        /// Returns null for unsupported objects, including lines, which must go through
        /// CreateLineResizeLogic.
        /// </summary>
        public IReportItemCtrlResizeLogic CreateResizeLogic(object reportItemCtrl)
        {
            /// The report body dimensions are controlleddonly by the lowest and rightest report item ctrl in it.
            /// Further, it does not have a parent hierarchy chain in which it must conform.
            if (reportItemCtrl is BodyControl)
            {
                return new ReportItemCtrlResizeLogic(
                    new ChildrenConstraintedReportItemCtrlNonRecursiveResizingLogicImpl(
                        new ReportWidthConstraintedResizeLogic(
                            new BasicReportItemCtrlResizeLogicImpl()))
                        );
            }

            if (reportItemCtrl is PageHeaderFooterControl)
            {
                /// Must be bounded by children as well.  Header height is controlled by lowest child, header width is controlled by widest child!
                return new ReportItemCtrlResizeLogic(
                    new ChildrenConstraintedReportItemCtrlNonRecursiveResizingLogicImpl(
                            new BasicReportItemCtrlResizeLogicImpl()));
            }

            IReportItemCtrlResizeLogicImpl orthogonalRoot = null;

            if (reportItemCtrl is TableControl)
            {
                orthogonalRoot = new TableCtrlResizeLogicImpl();
            }
            else if (reportItemCtrl is MatrixControl)
            {
                orthogonalRoot = new MatrixCtrlResizeLogicImpl();
            }
            else if (reportItemCtrl is LineControl)
            {
                // Lines need endpoint-based resizing, so they fall through to the unsupported
                // branch here.
                orthogonalRoot = null;
            }
            else if (reportItemCtrl is IRdlReportItemControl)
            {
                orthogonalRoot = new BasicReportItemCtrlResizeLogicImpl();
            }

            if (null == orthogonalRoot)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("CreateResizeLogic(object) unsupported object type: " + reportItemCtrl.GetType().ToString());
                }

                return null;
            }

            /// Report items are bounded by their ancestors, and their ancestors are bounded by the page.
            ///
            /// Container controls are resized by stretching based on children, but also respecting the number of rows and columns that must be represented
            if (reportItemCtrl is IReportItemContainerControl)
            {
                /// Report item controls that are container types can be larger than its children in stretching mode (on  a resize gesture, increasing its
                /// dimensions beyond its children's max extents is all that is needed to stay within bounds).
                return new ReportItemCtrlResizeLogic(
                    new ChildrenConstraintedReportItemCtrlNonRecursiveResizingLogicImpl(
                        new MinMaxConstraintsReportItemCtrlResizeLogicImpl(
                            new ParentBoundedReportItemCtrlResizeLogicImpl(orthogonalRoot))));
            }

            return new ReportItemCtrlResizeLogic(
                new MinMaxConstraintsReportItemCtrlResizeLogicImpl(
                    new ParentBoundedReportItemCtrlResizeLogicImpl(orthogonalRoot)));
        }

        public ILineCtrlResizeLogic CreateLineResizeLogic(LineControl lineControl)
        {
            if (null == lineControl)
            {
                return null;
            }

            return new LineCtrlResizeLogic(
                new ParentBoundedLineCtrlResizeLogicImpl(
                    new LineCtrlResizeLogicImpl()));
        }

        /// <summary>
        /// Charts need a type and subtype, so this overload rejects them rather than building a
        /// chart with no type.
        /// </summary>
        public IReportItemCtrlInsertionLogic CreateInsertionLogic(ReportItemType itemTypeToInsert)
        {
            if (itemTypeToInsert == ReportItemType.Chart)
            {
                throw new ArgumentException("itemTypeToInsert == Chart (should use the overloaded version CreateInsertionLogic(ChartType, ChartSubtype))");
            }

            return new ReportItemCtrlInsertionLogic(
                new ParentBoundedInsertionLogicImpl(
                    new BasicInsertionLogicImpl(
                        itemTypeToInsert)));
        }

        public IReportItemCtrlInsertionLogic CreateInsertionLogic(ChartType chartType, ChartSubtype chartSubtype)
        {
            return new ReportItemCtrlInsertionLogic(
                new ParentBoundedInsertionLogicImpl(
                    new BasicInsertionLogicImpl(chartType, chartSubtype)));
        }
        #endregion

        #region Private Data

        #region For Logging implementation
        /// <summary>
        /// Logger for use in this class.
        /// </summary>
        static private ILogger Logger = SDK.GetLogger(typeof(InteractionLogicFactory));
        #endregion

        private static InteractionLogicFactory s_instance = new InteractionLogicFactory();
        #endregion
    }
}
