/*
 * Describes one pending insertion of a report item and turns it into an undoable add command. It
 * keeps the drawn start and end points relative to the container the user drew in. Insertion logic
 * can redirect the item to another container through a transform, or move the end point, and each
 * change records an adjustment reason in the base class. Points are stored in the original frame
 * and converted to the result container on demand. CreateCommandFromResult then computes the size
 * and position, applies per-type defaults and minimums, and may ask the user to grow the report
 * region first.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;

using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    internal class MutableReportItemCtrlInsertionResult : MutableReportItemCtrlInteractionResultBase, IMutableReportItemCtrlInsertionResult
    {
        #region Fields (8)

        /// <summary>
        /// Set once at construction; the chart constructor fixes it to Chart.
        /// </summary>
        private readonly ReportItemType _itemTypeToInsert;

        /// <summary>
        /// Set only by the chart constructor and read only in the Chart case when the command is
        /// built.
        /// </summary>
        private readonly ChartType _chartType;
        private readonly ChartSubtype _chartSubtype;

        private readonly IReportItemContainer _originalContainer;
        private readonly Point                _originalStartPointInInch;   // start point of insertion, this point is wrt the coordinate frame of originalContainer
        private readonly Point                _originalEndPointInInch;   // end point of insertion, this point is wrt the coordinate frame of originalContainer

        /// <summary>
        /// Starts as the original container and is replaced, together with both transforms below,
        /// by SetResultContainer.
        /// </summary>
        private IReportItemContainer _resultContainer;
        /// <summary>
        /// Null means both containers share one coordinate frame, and the helpers then return
        /// points unchanged.
        /// </summary>
        private GeneralTransform _resultToOrigContainerTransform;
        /// <summary>
        /// Always either the inverse of the field above or null, so the two conversions stay
        /// consistent.
        /// </summary>
        private GeneralTransform _origToResultContainerTransform;

        /// <summary>
        /// Empty until an end point is set, and while empty the drawn end point is used. It is
        /// stored in the original frame, so it stays meaningful if the result container changes
        /// later.
        /// </summary>
        private Point? _resultEndPointWrtOriginalContainer = new Point?();

        #endregion Fields

        #region Constructors (2)

        public MutableReportItemCtrlInsertionResult(ReportItemType itemTypeToInsert, IReportItemContainer originalContainer, Point originalStartPointInInch, Point originalEndPointInInch)
        {
            _itemTypeToInsert         = itemTypeToInsert;
            _originalContainer        = originalContainer;
            _originalStartPointInInch = originalStartPointInInch;
            _originalEndPointInInch   = originalEndPointInInch;

            // Because the result container starts as the original, IsResultUsingOriginalContainer
            // is true until SetResultContainer passes a different object.
            _resultContainer = originalContainer;
        }

        public MutableReportItemCtrlInsertionResult(ChartType chartType, ChartSubtype chartSubtype, IReportItemContainer originalContainer, Point originalStartPointInInch, Point originalEndPointInInch)
            : this(ReportItemType.Chart, originalContainer, originalStartPointInInch, originalEndPointInInch)
        {
            // The chained constructor has already fixed the type to Chart and stored the container
            // and both points.
            _chartType    = chartType;
            _chartSubtype = chartSubtype;
        }

        #endregion Constructors

        #region Properties (4+)

        #region IMutableReportItemCtrlInsertionResult Members

        public ReportItemType ItemTypeToInsert
        {
            get { return _itemTypeToInsert; }
        }

        public IReportItemContainer OriginalContainer
        {
            get { return _originalContainer; }
        }

        public Point OriginalStartPointInInch
        {
            get { return _originalStartPointInInch; }
        }

        public Point OriginalEndPointInInch
        {
            get { return _originalEndPointInInch; }
        }

        public IReportItemContainer ResultContainer
        {
            get { return _resultContainer; }
        }

        public bool IsResultUsingOriginalContainer
        {
            get
            {
                // Compares references, not values, so an equal but distinct container counts as a
                // different one.
                return object.ReferenceEquals(this.OriginalContainer, this.ResultContainer);
            }
        }

        #endregion
        #endregion Properties

        #region Methods (11)

        #region Public Methods

        #region IMutableReportItemCtrlInsertionResult Members

        public override IUndoableCommand CreateCommandFromResult()
        {
            // An invalid result produces no command.
            if (this.IsInvalidOperation)
            {
                return null;
            }

            try
            {
                // Any exception while building the command is swallowed, and null is returned just
                // as for an invalid result, so callers see null either way.
                return CreateCommandFromValidResult();
            }
            catch (Exception)
            {                
            }

            return null;
        }

        #endregion

        #region IReportItemCtrlInsertionResult Members


        public Point GetResultStartPointWrtOriginalContainerInInch()
        {
            // The start point is never adjusted, so this is always the drawn start point.
            return _originalStartPointInInch;
        }

        public Point GetResultEndPointWrtOriginalContainerInInch()
        {
            // Falls back to the drawn end point until SetResultEndPointWrtResultContainerInInch
            // has been called.
            if (!_resultEndPointWrtOriginalContainer.HasValue)
            {
                return _originalEndPointInInch;
            }

            return _resultEndPointWrtOriginalContainer.Value;
        }

        public Point GetResultStartPointWrtResultContainerInInch()
        {
            // Converted on each call, so the result reflects whichever transform is current at
            // call time.
            return TransformFromOrigToResultContainer(GetResultStartPointWrtOriginalContainerInInch());
        }

        public Point GetResultEndPointWrtResultContainerInInch()
        {
            return TransformFromOrigToResultContainer(GetResultEndPointWrtOriginalContainerInInch());
        }


        public void SetResultEndPointWrtResultContainerInInch(Point resultEndPointWrtResultContainer, string adjustmentReason)
        {
            // Converted back into the original frame before storing. For example, with a
            // result-to-original translation of (+2, +1), the result point (3, 4) is stored as (5,
            // 5).
            _resultEndPointWrtOriginalContainer = TransformFromResultToOrigContainer(resultEndPointWrtResultContainer);
            // Setting the reason also marks the result as adjusted.
            this.AdjustmentReason = adjustmentReason;
        }


        public void SetResultContainer(IReportItemContainer newResultContainer, GeneralTransform resultContainerToOriginalContainerTransform, string adjustmentReason)
        {            
            _resultContainer = newResultContainer;
            // The transform maps result-container points into the original frame. Null means no
            // conversion in either direction.
            _resultToOrigContainerTransform = resultContainerToOriginalContainerTransform;
            if (null == _resultToOrigContainerTransform)
            {
                _origToResultContainerTransform = null;
            }
            else
            {
                // Inverse is null when the transform cannot be inverted, and points converted into
                // the result frame then pass through unchanged.
                _origToResultContainerTransform = _resultToOrigContainerTransform.Inverse;
            }

            // Marks the result as adjusted even when the new container is the same object as
            // before.
            this.AdjustmentReason = adjustmentReason;
        }

        #endregion

        #endregion

        #region Utility Methods

        /// <summary>
        /// Virtual so subclasses can change how a valid result becomes a command.
        /// CreateCommandFromResult calls it only after the invalid check.
        /// </summary>
        protected virtual IUndoableCommand CreateCommandFromValidResult()
        {
            SizeAndPosition<double> insertSizeAndPos;
            // Also returns the final size and position, after defaults and minimums, which the fit
            // check below uses.
            IUndoableCommand insertCmd = CreateInsertCommand(out insertSizeAndPos);
            if (null != insertCmd)
            {
                // The fit check applies only when the result container is a report region; any
                // other container gets the plain insert command.
                IRdlReportRegion reportRegion = this.ResultContainer as IRdlReportRegion;
                if (null != reportRegion)
                {
                    // A non-null command is treated as a region change needed to fit the item,
                    // using the item's bounds in the result container's frame.
                    CompositeCommand regionChangeCmd = RegionResizingLogic.CheckRegionForRdlObjectFit(reportRegion.OwnerReport, reportRegion, insertSizeAndPos.Height, insertSizeAndPos.Width, insertSizeAndPos.Top, insertSizeAndPos.Left);
                    if (null != regionChangeCmd)
                    {
                        // Yes resizes the region and then inserts; No keeps the plain insert at
                        // the drawn size without resizing.
                        MessageBoxResult result = MessageBoxTools.ShowYesNoMessage(CommonResources.GetString("Designer.Warn.DrawObjectDoesNotFit.Text"), CommonResources.GetString("Designer.Warn.DropObjectDoesNotFit.Title"));
                        if (result == MessageBoxResult.Yes)
                        {
                            // The insert is appended after the region changes inside the
                            // composite, so the resize comes first and the item is added after it.
                            regionChangeCmd.Add(insertCmd);
                            insertCmd = regionChangeCmd;
                        }
                    }
                }
            }

            return insertCmd;
        }

        protected Point TransformFromResultToOrigContainer(Point point)
        {
            if (null == _resultToOrigContainerTransform)
            {
                return point;
            }

            return _resultToOrigContainerTransform.Transform(point);
        }

        protected Point TransformFromOrigToResultContainer(Point point)
        {
            if (null == _origToResultContainerTransform)
            {
                return point;
            }

            return _origToResultContainerTransform.Transform(point);
        }

        protected IUndoableCommand CreateInsertCommand(out SizeAndPosition<double> insertSizeAndPos)
        {
            // Both points are in the result container's frame. For example, start (1, 2) and end
            // (3, 1) give a rectangle at top 1, left 1, height 1, width 2, but a line at top 2,
            // left 1, height -1, width 2.
            insertSizeAndPos = InsertionMath.GetSizeAndPosition(this.GetResultStartPointWrtResultContainerInInch(), this.GetResultEndPointWrtResultContainerInInch(), _itemTypeToInsert);

            IUndoableCommand insertCmd = null;
            // Lines keep a signed height and width, so the end point is always the start point
            // plus the size.
            if (ReportItemType.Line == _itemTypeToInsert)
            {
                // cases when a default, standard size is used instead of the drawn size.
                if (insertSizeAndPos.Width == 0 && insertSizeAndPos.Height == 0)
                {
                    // A click with no drag, meaning zero width and height, gets the default line
                    // size at the click point. A drag along a single axis keeps its zero extent.
                    insertSizeAndPos = new SizeAndPosition<double>(insertSizeAndPos.Top,
                                                               insertSizeAndPos.Left,
                                                               LengthUnitConverter.ConvertStringToInch(LineDefaults.DefaultHeight),
                                                               LengthUnitConverter.ConvertStringToInch(LineDefaults.DefaultWidth));
                }

                insertCmd = ReportItemCommandFactory.Instance.CreateAddLineCommand(this.ResultContainer,
                                                                 insertSizeAndPos.Top,
                                                                 insertSizeAndPos.Left,
                                                                 insertSizeAndPos.Height,
                                                                 insertSizeAndPos.Width);
            }
            else
            {
                // Any type not listed in this switch leaves the command null, so
                // CreateCommandFromValidResult returns null.
                switch (_itemTypeToInsert)
                {
                    case ReportItemType.Rectangle:
                        // Rectangles and lists use the drawn size as is, even when it is zero.
                        insertCmd = ReportItemCommandFactory.Instance.CreateAddRectangleCommand(this.ResultContainer,
                                                                          insertSizeAndPos.Top,
                                                                          insertSizeAndPos.Left,
                                                                          insertSizeAndPos.Height,
                                                                          insertSizeAndPos.Width);
                        break;

                    case ReportItemType.TextBox:
                        // cases when a default, standard size is used instead of the drawn size.
                        if (insertSizeAndPos.Width == 0 && insertSizeAndPos.Height == 0)
                        {
                            // A click with no drag gets the default height. Width is zero here, so
                            // the Max always picks the minimum width.
                            insertSizeAndPos = new SizeAndPosition<double>(insertSizeAndPos.Top,
                                                                       insertSizeAndPos.Left,
                                                                       LengthUnitConverter.ConvertStringToInch(TextboxDefaults.DefaultHeight),
                                                                       Math.Max(insertSizeAndPos.Width, LengthUnitConverter.ConvertDiToInch(TextboxDefaults.MinWidth)));
                        }

                        // The textbox is inserted with empty text.
                        insertCmd = ReportItemCommandFactory.Instance.CreateAddTextboxCommand(this.ResultContainer,
                                                                                string.Empty,
                                                                                insertSizeAndPos.Top,
                                                                                insertSizeAndPos.Left,
                                                                                insertSizeAndPos.Height,
                                                                                insertSizeAndPos.Width);
                        break;

                    case ReportItemType.Chart:
                        // Charts are raised to a minimum height and width whether clicked or
                        // dragged, and any drawn size above the minimum is kept.
                        insertSizeAndPos = new SizeAndPosition<double>(insertSizeAndPos.Top,
                                                                   insertSizeAndPos.Left,
                                                                   Math.Max(insertSizeAndPos.Height, LengthUnitConverter.ConvertDiToInch(ChartDefaults.MinChartHeight)),
                                                                   Math.Max(insertSizeAndPos.Width, LengthUnitConverter.ConvertDiToInch(ChartDefaults.MinChartWidth)));

                        insertCmd = ReportItemCommandFactory.Instance.CreateAddChartCommand(this.ResultContainer,
                                                                             _chartType, _chartSubtype,
                                                                             insertSizeAndPos.Top,
                                                                             insertSizeAndPos.Left,
                                                                             insertSizeAndPos.Height,
                                                                             insertSizeAndPos.Width);
                        break;

                    case ReportItemType.List:
                        insertCmd = ReportItemCommandFactory.Instance.CreateAddListCommand(this.ResultContainer,
                                                                         insertSizeAndPos.Top,
                                                                         insertSizeAndPos.Left,
                                                                         insertSizeAndPos.Height,
                                                                         insertSizeAndPos.Width);
                        break;
                }
            }

            return insertCmd;
        }
        #endregion
        #endregion Methods
    }
}
