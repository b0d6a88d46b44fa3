/*
 * Computes the previewed size and position of a report item control while one of its edges or
 * corners is dragged. It has one base implementation for matrix controls and two decorators that
 * clamp the result of an underlying logic. A caller calls BeginAction with the control, then any
 * of the eight CalculateResize* methods with the mouse delta in Di, then EndAction; the decorators
 * cache their limits in BeginAction and clear them in EndAction. Each decorator first takes the
 * UnderlyingLogic result and then passes it to a ReportItemCtrlResizeMath constrained-resize
 * routine with minimums, maximums and a reason object. Minimums come from a container's direct
 * children, from fixed constructor values, or from the control's own minimum size, and all but the
 * fixed values are padded by 0.005 inch.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;
using TorriRa.UI.ReportControls;
using static TorriRa.Sdk.Constants;
using TorriRa.Common;
using TorriRa.Sdk;
using TorriRa.UI.ValueConverters;
using TorriRa.RDL;
using TorriRa.BusinessLayer;

using ILogger = TorriRa.Logging.ILogger;

namespace TorriRa.UI.InteractionLogic.ResizeImpl
{
  #region ChildrenConstraintedReportItemCtrlResizingLogicImpl


  /// <summary>
  /// This is a logic that calculates a resulting size for a container ctrl that is being resized but cannot be resized smaller 
  /// than the size constraint of the constituents.   
  /// </summary>
  class ChildrenConstraintedReportItemCtrlNonRecursiveResizingLogicImpl : ReportItemCtrlResizeLogicImplDecorator
  {
    /// <summary>
    /// Shared by all instances and filled lazily by the Logger property on first use.
    /// </summary>
    private static ILogger s_logger = null;

    // during a resize operation, we initially find the container that limits our shrinking, but then
    // this and other values and references are cached so that they don't need to be re-calculated.
    IReportItemContainerControl _reportItemContainerCtrl;

    /// <summary>
    /// lsot element defines the min horizontal size of this container
    /// </summary>
    IRdlReportItemControl _worstCtrlFromRight;

    /// <summary>
    /// lsot element defines the min vertical size of this container
    /// </summary>
    IRdlReportItemControl _worstCtrlFromBottom;

    /// <summary>
    /// Child that limits the width when the left edge is dragged; like the other three, it is set
    /// by BeginActionImplForNonRecursiveResizing and reset to null in EndAction.
    /// </summary>
    IRdlReportItemControl _worstCtrlFromLeft;

    IRdlReportItemControl _worstCtrlFromTop;

   
    /// <summary>
    /// Shrink limits in Di, each derived from the matching child's minimum extent in inches plus
    /// 0.005 inch; null means no limit in that drag direction and is passed to
    /// ReportItemCtrlResizeMath as null.
    /// </summary>
    double? _shrinkLimitInDi_DragFromRight;

    double? _shrinkLimitInDi_DragFromBottom;

    /// <summary>
    /// Left and top limits are kept apart from right and bottom because the child search reports
    /// distinct minimum sizes for dragging from the left and from the top.
    /// </summary>
    double? _shrinkLimitInDi_DragFromLeft;

    double? _shrinkLimitInDi_DragFromTop;

    /// <summary>
    /// Each reason object pairs the horizontal and vertical limiting children of one corner, e.g.
    /// top-left pairs _worstCtrlFromLeft with _worstCtrlFromTop; all four stay null unless the
    /// child search succeeds.
    /// </summary>
    IConstraintedResizeAdjustmentReasons _reason_TopLeft;

    IConstraintedResizeAdjustmentReasons _reason_TopRight;

    IConstraintedResizeAdjustmentReasons _reason_BottomRight;

    IConstraintedResizeAdjustmentReasons _reason_BottomLeft;

    /// <summary>
    /// Every calculation is forwarded to underlyingLogic first, and this layer only narrows the
    /// result that comes back.
    /// </summary>
    public ChildrenConstraintedReportItemCtrlNonRecursiveResizingLogicImpl(IReportItemCtrlResizeLogicImpl underlyingLogic) : base(underlyingLogic)
    {
    }

    #region IResizeLogicImpl Members

    /// <summary>
    /// Returns true only when this layer initialized and the underlying BeginAction also returned
    /// true; the underlying BeginAction is called in every case, even after this layer failed.
    /// </summary>
    public override bool BeginAction(object reportItemCtrl)
    {
      bool success = false;

      // A second BeginAction without EndAction in between is refused and leaves the cached limits
      // of the running action as they are.
      if (_reportItemContainerCtrl != null)
      {
        if (Logger.IsErrorEnabled) Logger.Error("BeginActionImpl() the object is already initialized with a " + _reportItemContainerCtrl.GetType().ToString());
      }
      else
      {
        IReportItemContainerControl reportItemContainerCtrl = reportItemCtrl as IReportItemContainerControl;

        if (reportItemContainerCtrl == null)
        {
          // For a non-container the cached children and limits are cleared, so every
          // CalculateResize* call passes the underlying result through unchanged.
          if (Logger.IsErrorEnabled) Logger.Error("BeginAction() unsupported parameter: " + (reportItemCtrl == null ? "null" : "type = " + reportItemCtrl.GetType().ToString()));
          _worstCtrlFromRight = null;

          _worstCtrlFromBottom = null;
          _worstCtrlFromLeft = null;

          _worstCtrlFromTop = null;
          _shrinkLimitInDi_DragFromRight = null;

          _shrinkLimitInDi_DragFromBottom = null;
          _shrinkLimitInDi_DragFromLeft = null;

          _shrinkLimitInDi_DragFromTop = null;
        }
        else
          success = BeginActionImplForNonRecursiveResizing(reportItemContainerCtrl);
      }

      return UnderlyingLogic.BeginAction(reportItemCtrl) ? success : false;
    }

    /// <summary>
    /// Top edge: the right-drag width limit and the top-drag height limit are passed as minimums,
    /// with no maximums, together with the top-right reason texts.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTop(deltaXInDi, deltaYInDi);

      // The constraint step runs only when _worstCtrlFromRight or _worstCtrlFromBottom is set;
      // otherwise the underlying result is returned unchanged.
      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopCore(
          result
          , _shrinkLimitInDi_DragFromRight
          , _shrinkLimitInDi_DragFromTop
          , null
          , null
          , _reason_TopRight);

      return result;
    }

    /// <summary>
    /// Bottom edge: uses the right-drag width limit and the bottom-drag height limit, with the
    /// bottom-left reason texts.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottom(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomCore(
          result
          , _shrinkLimitInDi_DragFromRight
          , _shrinkLimitInDi_DragFromBottom
          , null
          , null
          , _reason_BottomLeft);

      return result;
    }

    /// <summary>
    /// Left edge: uses the left-drag width limit and the bottom-drag height limit; the guard below
    /// still tests only the right and bottom children.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeLeft(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromLeftCore(
          result
          , _shrinkLimitInDi_DragFromLeft
          , _shrinkLimitInDi_DragFromBottom
          , null
          , null
          , _reason_BottomLeft);

      return result;
    }

    /// <summary>
    /// Right edge: uses the right-drag width limit and the bottom-drag height limit, with the
    /// top-right reason texts.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeRight(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromRightCore(
          result
          , _shrinkLimitInDi_DragFromRight
          , _shrinkLimitInDi_DragFromBottom
          , null
          , null
          , _reason_TopRight);

      return result;
    }

    /// <summary>
    /// Bottom-right corner: right-drag width and bottom-drag height limits, with reasons naming the
    /// right and bottom children.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottomRight(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomRightCore(
          result
          , _shrinkLimitInDi_DragFromRight
          , _shrinkLimitInDi_DragFromBottom
          , null
          , null
          , _reason_BottomRight);

      return result;
    }

    /// <summary>
    /// Bottom-left corner: left-drag width and bottom-drag height limits, with reasons naming the
    /// left and bottom children.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromBottomLeftCore(
          result
          , _shrinkLimitInDi_DragFromLeft
          , _shrinkLimitInDi_DragFromBottom
          , null
          , null
          , _reason_BottomLeft);

      return result;
    }

    /// <summary>
    /// Top-right corner: right-drag width and top-drag height limits, with reasons naming the right
    /// and top children.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTopRight(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopRightCore(
          result
          , _shrinkLimitInDi_DragFromRight
          , _shrinkLimitInDi_DragFromTop
          , null
          , null
          , _reason_TopRight);

      return result;
    }

    /// <summary>
    /// Top-left corner: left-drag width and top-drag height limits, with reasons naming the left
    /// and top children.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
    {
      IMutableReportItemCtrlResizeResult result = UnderlyingLogic.CalculateResizeTopLeft(deltaXInDi, deltaYInDi);

      if (_worstCtrlFromRight != null || _worstCtrlFromBottom != null)
        result = ReportItemCtrlResizeMath.ConstraintedResizeFromTopLeftCore(
          result
          , _shrinkLimitInDi_DragFromLeft
          , _shrinkLimitInDi_DragFromTop
          , null
          , null
          , _reason_TopLeft);

      return result;
    }

    /// <summary>
    /// Clears the container, children, limits and reasons, so the next BeginAction passes its
    /// already-initialized check and starts fresh, then ends the underlying action.
    /// </summary>
    public override void EndAction()
    {
      _reportItemContainerCtrl = null;
      _worstCtrlFromRight = null;
      _worstCtrlFromBottom = null;

      _worstCtrlFromLeft = null;
      _worstCtrlFromTop = null;

      _shrinkLimitInDi_DragFromRight = null;
      _shrinkLimitInDi_DragFromBottom = null;

      _shrinkLimitInDi_DragFromLeft = null;
      _shrinkLimitInDi_DragFromTop = null;

      _reason_BottomLeft = _reason_BottomRight = _reason_TopLeft = _reason_TopRight = null;

      UnderlyingLogic.EndAction();
    }
    
    #endregion


    /// <summary>
    /// Always returns true: a container without children, or one whose child search fails, simply
    /// yields no limits. All cached state is reset before the container is stored, so nothing from
    /// an earlier action carries into this one.
    /// </summary>
    private bool BeginActionImplForNonRecursiveResizing(IReportItemContainerControl reportItemCtrl)
    {
      _worstCtrlFromRight = null;
      _worstCtrlFromBottom = null;

      _worstCtrlFromLeft = null;
      _worstCtrlFromTop = null;


      _shrinkLimitInDi_DragFromRight = null;
      _shrinkLimitInDi_DragFromBottom = null;

      _shrinkLimitInDi_DragFromLeft = null;
      _shrinkLimitInDi_DragFromTop = null;

      _reason_BottomLeft = _reason_BottomRight = _reason_TopLeft = _reason_TopRight = null;


      _reportItemContainerCtrl = reportItemCtrl;
      // With no children there is nothing to constrain, so every limit stays null.
      if (0 < _reportItemContainerCtrl.ReportItemCollection.Count)
      {
        double minValidWidthInInches;
        double minValidHeightInInches;


        double minValidWidthInInchesForDraggingFromLeft;
        double minValidHeightInInchesForDraggingFromTop;


        // The search fills four limiting children and four minimum extents in inches, one per drag
        // direction, looking only at the container's direct children.
        if (ReportItemCtrlSizeUtils.FindNonRecursiveShrinkLimitingChildCtrl(
          _reportItemContainerCtrl
          , out _worstCtrlFromRight
          , out minValidWidthInInches
          , out _worstCtrlFromLeft
          , out minValidWidthInInchesForDraggingFromLeft
          , out _worstCtrlFromBottom
          , out minValidHeightInInches
          , out _worstCtrlFromTop
          , out minValidHeightInInchesForDraggingFromTop))
        {
          if (_worstCtrlFromRight != null)
          {
            // The extra 0.005 inch keeps the container just larger than its children's extent;
            // e.g. a minimum width of 2.0 inches becomes the Di value of 2.005 inches.
            _shrinkLimitInDi_DragFromRight = LengthUnitConverter.ConvertInchToDi(minValidWidthInInches + 0.005);
            if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a horizontal shrink limit of " + minValidWidthInInches.ToString() + " inches due to " + _worstCtrlFromRight.GetType().Name);
          }

          if (_worstCtrlFromBottom != null)
          {
            _shrinkLimitInDi_DragFromBottom = LengthUnitConverter.ConvertInchToDi(minValidHeightInInches + 0.005);
            if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a vertical shrink limit of " + minValidHeightInInches.ToString() + " inches due to " + _worstCtrlFromBottom.GetType().Name);
          }


          if (_worstCtrlFromLeft != null)
          {
            _shrinkLimitInDi_DragFromLeft = LengthUnitConverter.ConvertInchToDi(minValidWidthInInchesForDraggingFromLeft + 0.005);
            if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a horizontal shrink limit of " + minValidWidthInInchesForDraggingFromLeft.ToString() + " inches due to " + _worstCtrlFromLeft.GetType().Name);
          }

          if (_worstCtrlFromTop != null)
          {
            _shrinkLimitInDi_DragFromTop = LengthUnitConverter.ConvertInchToDi(minValidHeightInInchesForDraggingFromTop + 0.005);
            if (Logger.IsInfoEnabled) Logger.Info("BeginActionImplForRecursiveResizing() this container has a horizontal shrink limit of " + minValidHeightInInchesForDraggingFromTop.ToString() + " inches due to " + _worstCtrlFromTop.GetType().Name);
          }


          // Reasons are built even when some children are null; a null child yields empty reason
          // strings for that axis.
          _reason_BottomRight = new ChildrenConstraintedAdjustmentReasons(_worstCtrlFromRight, _worstCtrlFromBottom);
          _reason_BottomLeft = new ChildrenConstraintedAdjustmentReasons(_worstCtrlFromLeft, _worstCtrlFromBottom);

          _reason_TopLeft = new ChildrenConstraintedAdjustmentReasons(_worstCtrlFromLeft, _worstCtrlFromTop);
          _reason_TopRight = new ChildrenConstraintedAdjustmentReasons(_worstCtrlFromRight, _worstCtrlFromTop);
        }
        else
        {
          // this object may share the same content as the one above - so cleaning it up in case the search has failed.
          _worstCtrlFromRight = null;
          _worstCtrlFromBottom = null;

          _worstCtrlFromLeft = null;
          _worstCtrlFromTop = null;
        }
      }

      return true;
    }

    #region Logger property
    /// <summary>
    /// Created on first access with the runtime type of the instance that asks first, then kept in
    /// the static field for all instances.
    /// </summary>
    private ILogger Logger
    {
      get
      {
        if (s_logger == null) s_logger = SDK.GetLogger(GetType());
        return s_logger;
      }
    }
    #endregion
  }

  /// <summary>
  /// Holds the user-facing texts shown when a resize is clamped by a child: the localized
  /// InvalidSizeForChildren resource formatted with the limiting child's RDL report item name. The
  /// min and max texts share one string per axis, and an axis with no limiting child gets empty
  /// strings.
  /// </summary>
  class ChildrenConstraintedAdjustmentReasons : IConstraintedResizeAdjustmentReasons
  {
    string _reasonStringForMinWidthViolation;
    string _reasonStringForMaxWidthViolation;
    string _reasonStringForMinHeightViolation;
    string _reasonStringForMaxHeightViolation;

    #region ctor
    public ChildrenConstraintedAdjustmentReasons(
      IRdlReportItemControl worstHorizontalCtrl
      , IRdlReportItemControl worstVerticalCtrl)
    {
      if (worstHorizontalCtrl != null)
      {
        _reasonStringForMinWidthViolation = string.Format(CommonResources.GetString("UIControl.ChildrenConstraintedReportItemCtrlResizingLogicImpl.InvalidSizeForChildren"), worstHorizontalCtrl.RdlReportItem.Name);
        _reasonStringForMaxWidthViolation = _reasonStringForMinWidthViolation;
      }
      else
      {
        _reasonStringForMinWidthViolation = "";
        _reasonStringForMaxWidthViolation = "";
      }

      if (worstVerticalCtrl != null)
      {
        _reasonStringForMinHeightViolation = string.Format(CommonResources.GetString("UIControl.ChildrenConstraintedReportItemCtrlResizingLogicImpl.InvalidSizeForChildren"), worstVerticalCtrl.RdlReportItem.Name);
        _reasonStringForMaxHeightViolation = _reasonStringForMinHeightViolation;
      }
      else
      {
        _reasonStringForMinHeightViolation = "";
        _reasonStringForMaxHeightViolation = "";
      }
    }
    #endregion

    #region IConstraintedResizeAdjustmentReasons
    public string ReasonStringForMinWidthViolation { get { return _reasonStringForMinWidthViolation; } }
    
    public string ReasonStringForMaxWidthViolation { get { return _reasonStringForMaxWidthViolation; } }
     
    public string ReasonStringForMinHeightViolation { get { return _reasonStringForMinHeightViolation; } }
    
    public string ReasonStringForMaxHeightViolation { get { return _reasonStringForMaxHeightViolation; } }
    #endregion
  }
  #endregion
  #region MatrixCtrlResizingLogicImpl

  /// <summary>
  /// Base resize logic for MatrixControl that computes the preview from the grid's first or last
  /// row or column instead of its outer size. An edge drag can shrink that row or column only down
  /// to the cell minimum. It calls no underlying logic and leaves IsAdjusted false.
  /// </summary>
  class MatrixCtrlResizeLogicImpl : IReportItemCtrlResizeLogicImpl
  {
    private static ILogger s_logger = null;
    /// <summary>
    /// Set by BeginAction when the control is a MatrixControl, otherwise null; cleared by
    /// EndAction.
    /// </summary>
    private IRdlReportItemControl _reportItemCtrl = null;

    public MatrixCtrlResizeLogicImpl()
    {
    }

    #region IResizeLogicImpl Members

    /// <summary>
    /// Returns false for anything that is not a MatrixControl, including null, and logs what was
    /// passed.
    /// </summary>
    public bool BeginAction(object reportItemCtrl)
    {
      _reportItemCtrl = reportItemCtrl as MatrixControl;
      if (_reportItemCtrl == null && Logger.IsErrorEnabled) Logger.Error("BeginAction() unsupported parameter: " + (reportItemCtrl == null ? "null" : "type = " + reportItemCtrl.GetType().ToString()));

      return null != _reportItemCtrl;
    }

    /// <summary>
    /// Each edge maps to the two flags of MatrixCtrlResizePreviewerCore: bottom or right is true,
    /// top or left is false, and null leaves that axis alone, so a top drag ignores deltaXInDi.
    /// </summary>
    public IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, false, null);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, true, null);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, null, false);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, null, true);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
    {
      // The bottom-right corner applies the same per-row and per-column minimums as the other
      // edges, so the last row or column is never made smaller than the cell minimum.
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, true, true);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, true, false);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, false, true);
    }

    public IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
    {
      return MatrixCtrlResizePreviewerCore(_reportItemCtrl, deltaXInDi, deltaYInDi, false, false);
    }

    public void EndAction()
    {
      _reportItemCtrl = null;
    }

    #region old presenter
    /// <summary>
    /// Sizes the matrix from its RDL Height and Width in pixels plus the raw deltas, with no
    /// per-row or per-column minimum.
    /// </summary>
    private IMutableReportItemCtrlResizeResult MatrixCtrlResizePreviewerForBottomRight(MatrixControl matrixCtrl, double deltaXInDi, double deltaYInDi)
    {
      return new MutableMatrixCtrlResizeResult(matrixCtrl, true, true)
      {
        HeightInDi = matrixCtrl.RdlMatrix.Height.Pixels + deltaYInDi,
        WidthInDi = matrixCtrl.RdlMatrix.Width.Pixels + deltaXInDi,
        IsAdjusted = false
      };
    }

    #endregion
    #endregion

    #region private
    /// <summary>
    /// Abstracted core for calculating the amount a matrix control should be resized given the mouse delta and other context
    /// </summary>
    /// <param name="resizingOnBottomHalf">true = yes, false = no, null = not applicable</param>
    /// <param name="resizingOnRightHalf">true = yes, false = no, null = not applicable</param>
    private IMutableReportItemCtrlResizeResult MatrixCtrlResizePreviewerCore(IRdlReportItemControl reportItemCtrl, double deltaXInDi, double deltaYInDi, bool? resizingOnBottomHalf, bool? resizingOnRightHalf)
    {
      MatrixControl matrixCtrl = reportItemCtrl as MatrixControl;

      double MinHeightInDi = MatrixDefaults.MinCellHeightInDiUnits;
      double MinWidthInDi = MatrixDefaults.MinCellWidthInDiUnits;

      // The result starts from what MutableMatrixCtrlResizeResult takes from the control and the
      // two flags; the steps below only add to or subtract from its height, width, X and Y.
      IMutableReportItemCtrlResizeResult resizeResult = new MutableMatrixCtrlResizeResult(matrixCtrl, resizingOnBottomHalf, resizingOnRightHalf);

      // A matrix with no grid rows gets no height change.
      if (resizingOnBottomHalf.HasValue && 0 < matrixCtrl.GridRows.Count)
      {
        if (resizingOnBottomHalf.Value)
        {
          // The last row absorbs the whole vertical delta but keeps at least MinHeightInDi; e.g.
          // with a last row of 40, a minimum of 20 and deltaYInDi of -30, the row would be 10, so
          // it is held at 20 and the height drops by 20 instead of 30.
          RowDefinition lastRow = matrixCtrl.GridRows[matrixCtrl.GridRows.Count - 1];
          // change in height is the ammount of what is left of wideness of the last row
          // after we take the delta away from its current size, but not smallter than the row of the min required width.
          resizeResult.HeightInDi += Math.Max(lastRow.ActualHeight + deltaYInDi, MinHeightInDi) - lastRow.ActualHeight;
        }
        else
        {
          // Dragging the top edge moves the first row's top: the height shrinks and Y grows by the
          // same amount, so the bottom stays in place.
          RowDefinition firstRow = matrixCtrl.GridRows[0];
          // E.g. with a first row of 50, a minimum of 20 and deltaYInDi of 40, 50 - 40 = 10 is
          // below 20, so the delta is cut to 30; an upward drag, with a negative delta, always
          // passes the test and grows the matrix.
          double deltaForFirstRow = firstRow.ActualHeight - deltaYInDi >= MinHeightInDi ? deltaYInDi : firstRow.ActualHeight - MinHeightInDi;
          resizeResult.HeightInDi -= deltaForFirstRow;
          resizeResult.YInDi += deltaForFirstRow;
        }
      }

      // Columns follow the same rules as rows, using ActualWidth and MinWidthInDi; a matrix with
      // no columns gets no width change.
      if (resizingOnRightHalf.HasValue && 0 < matrixCtrl.GridColumns.Count)
      {
        if (resizingOnRightHalf.Value)
        {
          ColumnDefinition lastColumn = matrixCtrl.GridColumns[matrixCtrl.GridColumns.Count - 1];
          // change in width is the ammount of what is left of wideness of the last row
          // after we take the delta away from its current size, but not smallter than the row of the min required width.
          resizeResult.WidthInDi += Math.Max(lastColumn.ActualWidth + deltaXInDi, MinWidthInDi) - lastColumn.ActualWidth;
        }
        else
        {
          ColumnDefinition firstColumn = matrixCtrl.GridColumns[0];
          // Same cut as for the first row: a first column of 30 with a minimum of 20 moves at most
          // 10 to the right.
          double deltaForFirstCol = firstColumn.ActualWidth - deltaXInDi >= MinWidthInDi ? deltaXInDi : firstColumn.ActualWidth - MinWidthInDi;
          resizeResult.WidthInDi -= deltaForFirstCol;
          resizeResult.XInDi += deltaForFirstCol;
        }
      }
      // IsAdjusted stays false even when a row or column minimum has cut the delta.
      resizeResult.IsAdjusted = false;

      return resizeResult;
    }
    #endregion

    #region Logger property
    /// <summary>
    /// Created on first access with the runtime type of the instance that asks first, then shared
    /// through the static field.
    /// </summary>
    private ILogger Logger
    {
      get
      {
        if (s_logger == null) s_logger = TorriRa.BusinessLayer.SDK.GetLogger(GetType());
        return s_logger;
      }
    }
    #endregion
  }
  #endregion
  #region MinMaxConstraintsReportItemCtrlResizingLogicImpl

  /// <summary>
  /// Size range fixed at construction; any bound may be null, meaning no limit on that side.
  /// </summary>
  class StaticSizeRange : ISizeRange
  {
    double? _minWidth;
    double? _maxWidth;
    double? _minHeight;
    double? _maxHeight;

    /// <summary>
    /// The parameter order is min width, max width, min height, max height, which differs from the
    /// order of the decorator constructor that calls it.
    /// </summary>
    public StaticSizeRange(double? minWidth, double? maxWidth, double? minHeight, double? maxHeight)
    {
      _minWidth = minWidth;
      _maxWidth = maxWidth;
      _minHeight = minHeight;
      _maxHeight = maxHeight;
    }
    #region IMinMaxConstraints Members

    public double? MinWidth
    {
      get { return _minWidth; }
    }

    public double? MaxWidth
    {
      get { return _maxWidth; }
    }

    public double? MinHeight
    {
      get { return _minHeight; }
    }

    public double? MaxHeight
    {
      get { return _maxHeight; }
    }

    #endregion

    public bool Init(object param)
    {
      // NOP - these values were provided at constrution time and don't change
      return true;
    }
  }

  /// <summary>
  /// Size range read from a report item control at Init; it only supplies minimums, so MaxWidth and
  /// MaxHeight are always null.
  /// </summary>
  class ReportItemCtrlSizeRange : ISizeRange
  {
    double? _minWidth;
    double? _minHeight;

    #region ctor
    public ReportItemCtrlSizeRange() 
    { 
    }
    #endregion

    #region IMinMaxConstraints Members
    public double? MinWidth { get { return _minWidth; } }

    public double? MaxWidth { get { return null; } } // this object is not supposed to return a val for this member.

    public double? MinHeight { get { return _minHeight; } }

    public double? MaxHeight { get { return null; } } // this object is not supposed to return a val for this member.

    /// <summary>
    /// Clears the previous minimums first, so a failed Init leaves no values from an earlier
    /// control; returns false when param is not an IRdlReportItemControl.
    /// </summary>
    public bool Init(object param)
    {
      _minWidth = null;
      _minHeight = null;

      IRdlReportItemControl reportItemCtrl = param as IRdlReportItemControl;

      if (reportItemCtrl != null)
      {
        _minWidth = reportItemCtrl.MinWidthInDiUnits;
        // A null minimum stays null, meaning no limit; otherwise 0.005 inch in Di is added, the
        // same padding used for child-based limits.
        if (_minWidth != null) _minWidth += TorriRa.UI.ValueConverters.LengthUnitConverter.ConvertInchToDi(0.005);

        _minHeight = reportItemCtrl.MinHeightInDiUnits;
        if (_minHeight != null) _minHeight += TorriRa.UI.ValueConverters.LengthUnitConverter.ConvertInchToDi(0.005);

        return true;
      } // if( reportItemCtrl != null )

      return false;
    }
    #endregion
  }

  /// <summary>
  /// Decorator that clamps the underlying result to a size range, passed to
  /// ReportItemCtrlResizeMath as minimums and maximums with no reason texts.
  /// </summary>
  class MinMaxConstraintsReportItemCtrlResizeLogicImpl : ReportItemCtrlResizeLogicImplDecorator
  {
    private static ILogger s_logger = null;
    /// <summary>
    /// Holds either a StaticSizeRange from the first constructor or a ReportItemCtrlSizeRange that
    /// is refreshed on every BeginAction.
    /// </summary>
    ISizeRange _sizeRangeInDi;

    #region ctor
    public MinMaxConstraintsReportItemCtrlResizeLogicImpl(IReportItemCtrlResizeLogicImpl underlyingLogic,
      double? minWidthInDi,
      double? minHeightInDi,
      double? maxWidthInDi,
      double? maxHeightInDi)
        : base(underlyingLogic)
    {
      // An axis whose minimum exceeds its maximum loses both bounds; e.g. a min width of 100 with
      // a max of 50 leaves the width unconstrained, while a valid height range is still kept.
      if (minWidthInDi != null && maxWidthInDi != null && minWidthInDi > maxWidthInDi)
      {
        if (Logger.IsErrorEnabled) Logger.Error("invalid parameters: minWidthInDi > maxWidthInDi (" + (minWidthInDi.ToString() + " > " + maxWidthInDi.ToString()) + ")");
        minWidthInDi = null;
        maxWidthInDi = null;
      }
      if (minHeightInDi != null && maxHeightInDi != null && minHeightInDi > maxHeightInDi)
      {
        if (Logger.IsErrorEnabled) Logger.Error("invalid parameters: minHeightInDi > maxHeightInDi (" + (minHeightInDi.ToString() + " > " + maxHeightInDi.ToString()) + ")");
        minHeightInDi = null;
        maxHeightInDi = null;
      }
      _sizeRangeInDi = new StaticSizeRange(minWidthInDi, maxWidthInDi, minHeightInDi, maxHeightInDi);
    }

    /// <summary>
    /// Takes its minimums from the control passed to BeginAction instead of from fixed values.
    /// </summary>
    public MinMaxConstraintsReportItemCtrlResizeLogicImpl(IReportItemCtrlResizeLogicImpl underlyingLogic) : base(underlyingLogic)
    {
      _sizeRangeInDi = new ReportItemCtrlSizeRange(); 
    }
    #endregion

    #region IMinMaxConstraints
    /// <summary>
    /// These read through to the current range, so with ReportItemCtrlSizeRange they reflect the
    /// control of the last BeginAction.
    /// </summary>
    public double? MinWidthInDi { [DebuggerStepThrough] get { return _sizeRangeInDi.MinWidth; } }

    public double? MinHeightInDi { [DebuggerStepThrough] get { return _sizeRangeInDi.MinHeight; } }

    public double? MaxWidthInDi { [DebuggerStepThrough] get { return _sizeRangeInDi.MaxWidth; } }

    public double? MaxHeightInDi { [DebuggerStepThrough] get { return _sizeRangeInDi.MaxHeight; } }
    #endregion

    #region IResizeLogicImpl Members

    /// <summary>
    /// The range is initialized first; if that fails, the &amp;&amp; skips base.BeginAction.
    /// </summary>
    public override bool BeginAction(object reportItemCtrl)
    {
      bool sizeRangeInDiInitOk = _sizeRangeInDi.Init(reportItemCtrl);

      return sizeRangeInDiInitOk && base.BeginAction(reportItemCtrl);
    }

    /// <summary>
    /// Every CalculateResize* here follows one pattern: the underlying result for the same edge
    /// goes through the matching constrained routine with all four bounds and a null reason.
    /// </summary>
    public override IMutableReportItemCtrlResizeResult CalculateResizeTop(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromTopCore(
        UnderlyingLogic.CalculateResizeTop(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeBottom(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromBottomCore(
        UnderlyingLogic.CalculateResizeBottom(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeLeft(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromLeftCore(
        UnderlyingLogic.CalculateResizeLeft(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeRight(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromRightCore(
        UnderlyingLogic.CalculateResizeRight(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeBottomRight(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromBottomRightCore(
        UnderlyingLogic.CalculateResizeBottomRight(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeBottomLeft(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromBottomLeftCore(
        UnderlyingLogic.CalculateResizeBottomLeft(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeTopRight(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromTopRightCore(
        UnderlyingLogic.CalculateResizeTopRight(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }

    public override IMutableReportItemCtrlResizeResult CalculateResizeTopLeft(double deltaXInDi, double deltaYInDi)
    {
      return ReportItemCtrlResizeMath.ConstraintedResizeFromTopLeftCore(
        UnderlyingLogic.CalculateResizeTopLeft(deltaXInDi, deltaYInDi)
        , MinWidthInDi
        , MinHeightInDi
        , MaxWidthInDi
        , MaxHeightInDi
        , null);
    }
    #endregion

    #region Logger property
    private ILogger Logger
    {
      get
      {
        if (s_logger == null) s_logger = SDK.GetLogger(GetType());
        return s_logger;
      }
    }
    #endregion
  }
  #endregion
}
