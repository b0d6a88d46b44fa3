/*
 * Runs one drag-to-insert session for a new report item over an adorner layer. StartInsertion maps
 * the report control's cursor mode to an item type and picks a line or rectangle renderer. It then
 * builds insertion logic from a factory, stores the mouse-down point in inches relative to the
 * target container, and captures the mouse. While capture lasts, each mouse move asks the
 * insertion logic to adjust the stored start point and the current point, and passes the adjusted
 * end point, converted to device-independent units, to the renderer. Left-button release does the
 * same once more, runs the resulting undoable command through the report control's command manager
 * and sets the cursor mode back to ObjectSelect. CleanupSession is the shared teardown for every
 * failure, reset and completion path.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.UI.Adorners.Internals;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Adorner that handles the insertion of new objects (text box, line, rectangle etc) 
    /// onto a report ctrl
    /// </summary>
    internal class InsertionAdorner : Adorner
    {
        private static ILogger s_logger;

        private AdornerLayer _adornerLayer;
        private VisualCollection _visualChildren;

        private InsertionAdornerRenderer _renderer;
        private ReportRegionBase _reportRegionToInsert;
        private IReportItemCtrlInsertionLogic _insertionLogic;
        private IReportItemContainerControl _targetContainer;
        private Point _startPointWrtTargetContainerInInch;

        /// <summary>
        /// Mouse handlers are attached before the adorner joins the layer. If the adorned element
        /// has no adorner layer, the instance is still built but never shown, and Close then skips
        /// removal. _visualChildren is assigned only after the layer add, which is why
        /// VisualChildrenCount and GetVisualChild return 0 and null while it is still null.
        /// </summary>
        public InsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.SetupMouseEventHandlers();
            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);

            if (null != _adornerLayer)
            {
                _adornerLayer.Add(this);
            }
            else
            {
                Logger.Error("InsertionAdorner() failed to get adorner layer of adorned element!");
            }

            _visualChildren = new VisualCollection(this);
        }

        /// <summary>
        /// Ends any open session first, so capture is released and the insertion logic's EndAction
        /// runs. It then leaves the layer and unhooks both handlers, after which this instance no
        /// longer reacts to the mouse.
        /// </summary>
        public void Close()
        {
            this.CleanupSession();

            if (null != _adornerLayer)
            {
                _adornerLayer.Remove(this);
            }

            this.CleanupMouseEventHandlers();
        }

        /// <summary>
        /// Walks up from the target container to the nearest ReportRegionBase, passing
        /// typeof(ReportControl) as the helper's second argument. It then reuses the owning report
        /// control's current cursor mode to choose what to insert, and returns false without
        /// touching session state when no region is found.
        /// </summary>
        public bool StartInsertion(IReportItemContainerControl targetContainer, MouseEventArgs mouseEvent)
        {
            // find the report region and cursor mode to use

            ReportRegionBase reportRegionToInsert = WPFUtils.FindTypeSpecificParent<ReportRegionBase>(
                targetContainer,
                typeof(ReportControl));

            if (null == reportRegionToInsert)
            {
                Logger.Error("StartInsertion(2) failed to retrieve parent report region!");
                return false;
            }

            return StartInsertion(reportRegionToInsert, targetContainer, mouseEvent, reportRegionToInsert.OwnerReportControl.CursorMode);
        }

        /// <summary>
        /// Every step that can fail logs, calls CleanupSession and returns false. A false result
        /// therefore leaves no mouse capture, no renderer visuals and no stored region or container
        /// behind.
        /// </summary>
        public bool StartInsertion(ReportRegionBase targetReportRegion, IReportItemContainerControl targetContainer, MouseEventArgs mouseClickEvent, ReportControl.CursorModes cursorMode)
        {
            // A renderer is still set here when an earlier StartInsertion was never followed by
            // CompleteInsertion or Reset. That session is torn down so the new one starts from
            // empty state.
            if (this.IsRendering)  // begin another session without ending the current one soon enough, badness!
            {
                Logger.Warn("StartInsertion(4) is called when IsRendering...");
                this.CleanupSession();
            }

            ReportItemType itemType;

            if (!TryConvertToReportItemType(cursorMode, out itemType))
            {
                Logger.Error("StartInsertion(4) cursor mode not supported: " + cursorMode);
                this.CleanupSession();
                return false;
            }

            _renderer = GetRenderer(itemType);
            if (null == _renderer)
            {
                Logger.Error("StartInsertion(4) failed to get renderer obj for item type = " + itemType);
                this.CleanupSession();
                return false;
            }

            try
            {
                // The renderer applies this transform to every point it draws, mapping container
                // coordinates to the owning report control. TransformToAncestor throws when the
                // container is not under that control, and a failed cast to Visual also throws;
                // both are caught and treated as a failed start.
                _renderer.CoordinatesToReportCtrlTransform = ((Visual)targetContainer).TransformToAncestor(targetReportRegion.OwnerReportControl);
            }
            catch (Exception e)
            {
                Logger.Error("StartInsertion(4) failed to get transform from target container to report ctrl: " + e.Message);
                this.CleanupSession();
                return false;
            }

            // Charts get logic chosen by the report control's chart type and subtype rather than
            // by item type alone.
            if (ReportItemType.Chart == itemType)
            {
                _insertionLogic = InteractionLogicFactory.Instance.CreateInsertionLogic(
                    targetReportRegion.OwnerReportControl.ChartType,
                    targetReportRegion.OwnerReportControl.ChartSubtype);
            }
            else
            {
                _insertionLogic = InteractionLogicFactory.Instance.CreateInsertionLogic(itemType);
            }

            if (null == _insertionLogic)
            {
                Logger.Error("StartInsertion(4) failed to get insertion logic obj for item type = " + itemType);
                this.CleanupSession();
                return false;
            }

            if (!_insertionLogic.BeginAction(targetReportRegion.RDLReportRegion))
            {
                Logger.Error("StartInsertion(4) insertion logic failed to begin; target region");
                this.CleanupSession();
                return false;
            }

            // From here on, the fields read by the mouse handlers are filled in; CleanupSession
            // clears them again.
            _reportRegionToInsert = targetReportRegion;
            _targetContainer = targetContainer;
            try
            {
                // The start point is kept in inches relative to the target container and is
                // converted to device-independent units only when it is handed to the renderer.
                _startPointWrtTargetContainerInInch = WPFUtils.GetMouseEventPositionInInch(
                    mouseClickEvent,
                    (IInputElement)targetContainer);
            }
            catch (Exception e)
            {
                Logger.Error("StartInsertion(4) failed to get start point WRT target container: " + e.Message);
                this.CleanupSession();
                return false;
            }

            // Adding the renderer's shape to this adorner's children puts it in the layer before
            // its first coordinates are set; InvalidateArrange below then lays it out.
            this.SetupVisualChildren(_renderer);

            // The start point is passed by ref so that an adjusted start point from the insertion
            // logic replaces the raw mouse point for the rest of the session.
            if (!RenderInsertionStart(_renderer, _insertionLogic, _targetContainer, ref _startPointWrtTargetContainerInInch))
            {
                Logger.Error("StartInsertion(4) renderer obj failed to start");
                this.CleanupSession();
                return false;
            }

            this.InvalidateArrange();

            // Capture makes this adorner receive MouseMove and MouseLeftButtonUp even when the
            // pointer leaves its bounds. Without capture, the release that completes the insertion
            // could be missed.
            if (!this.CaptureMouse())
            {
                Logger.Error("StartInsertion(4) failed to capture mouse events!");
                this.CleanupSession();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Abandons the current session without committing anything, while the adorner stays in its
        /// layer, unlike Close.
        /// </summary>
        public void Reset()
        {
            this.CleanupSession();
        }

        /// <summary>
        /// Reports only the current renderer's shapes, because SetupVisualChildren adds them and
        /// CleanupVisualChildren clears them.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (null == _visualChildren)
                {
                    return 0;
                }
                return _visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (null == _visualChildren)
            {
                return null;
            }

            return _visualChildren[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            // Each child gets a layout slot at the origin as large as double allows, not
            // finalSize, so the shape's own coordinates, set relative to that origin, decide where
            // it appears.
            Rect adornedArrangeRect = new Rect(0, 0, double.MaxValue, double.MaxValue);

            for(int i=0; i<this.VisualChildrenCount; i++)
            {
                UIElement visualElement = _visualChildren[i] as UIElement;

                if (null != visualElement)
                {
                    visualElement.Arrange(adornedArrangeRect);
                }
            }

            return finalSize;
        }


        /// <summary>
        /// Created on first use and shared by all instances.
        /// </summary>
        private static ILogger Logger
        {
            get
            {
                if (null == s_logger)
                {
                    s_logger = SDK.GetLogger("InsertionAdorner");
                }
                return s_logger;
            }
        }

        /// <summary>
        /// A non-null renderer marks an active session; CleanupSession sets it back to null.
        /// </summary>
        private bool IsRendering
        {
            get
            {
                return !(null == _renderer);
            }
        }

        /// <summary>
        /// Rectangle is only a placeholder for the out parameter, so callers must check the return
        /// value. For example, ChartInsert gives Chart, which later selects chart-specific logic.
        /// Selection, drag-and-drop, resizing and any unlisted mode give false.
        /// </summary>
        private bool TryConvertToReportItemType(ReportControl.CursorModes cursorMode, out ReportItemType itemType)
        {
            itemType = ReportItemType.Rectangle;
            bool result = true;

            switch (cursorMode)
            {
                case ReportControl.CursorModes.LineInsert:
                    itemType = ReportItemType.Line;
                    break;

                case ReportControl.CursorModes.TextBoxInsert:
                    itemType = ReportItemType.TextBox;
                    break;

                case ReportControl.CursorModes.ListInsert:
                    itemType = ReportItemType.List;
                    break;

                case ReportControl.CursorModes.RectangleInsert:
                    itemType = ReportItemType.Rectangle;
                    break;

                case ReportControl.CursorModes.DatabaseImageInsert:
                    itemType = ReportItemType.DatabaseImage;
                    break;

                case ReportControl.CursorModes.EmbeddedImageInsert:
                    itemType = ReportItemType.EmbeddedImage;
                    break;

                case ReportControl.CursorModes.ExternalImageInsert:
                    itemType = ReportItemType.ExternalImage;
                    break;

                case ReportControl.CursorModes.TableInsert:
                    itemType = ReportItemType.Table;
                    break;

                case ReportControl.CursorModes.ChartInsert:
                    itemType  = ReportItemType.Chart;
                    break;

                case ReportControl.CursorModes.MatrixInsert:
                    itemType = ReportItemType.Matrix;
                    break;

                case ReportControl.CursorModes.ObjectSelect:
                case ReportControl.CursorModes.DragAndDrop:
                case ReportControl.CursorModes.ResizingReportItem:
                    Logger.Info("TryConvertToReportItemType() cursor mode is not for obj insertion: " + cursorMode);
                    result = false;
                    break;
                default:
                    Logger.Info("TryConvertToReportItemType() unhandled cursor mode: " + cursorMode);
                    result = false;
                    break;                    
            }

            return result;
        }

        /// <summary>
        /// Line gets a two-point line renderer. Every other listed type, including SubReport, which
        /// no cursor mode here produces, is previewed as a rectangle from the start point to the
        /// current point. Any other type gives null, which makes StartInsertion fail.
        /// </summary>
        private InsertionAdornerRenderer GetRenderer(ReportItemType itemType)
        {
            InsertionAdornerRenderer renderer = null;
            switch (itemType)
            {
                case ReportItemType.Line:
                    renderer = new LineInsertionAdornerRenderer();
                    break;

                case ReportItemType.Rectangle:
                case ReportItemType.TextBox:
                case ReportItemType.DatabaseImage:
                case ReportItemType.EmbeddedImage:
                case ReportItemType.ExternalImage:
                case ReportItemType.Chart:
                case ReportItemType.Table:
                case ReportItemType.List:
                case ReportItemType.Matrix:
                case ReportItemType.SubReport:
                    renderer = new RectangularInsertionAdornerRenderer();
                    break;

                default:
                    Logger.Error("GetRenderer() unhandled item type: " + itemType);
                    break;
            }

            return renderer;
        }

        /// <summary>
        /// Works with no active session, since each step checks its own state first. Capture is
        /// released first so no further mouse events arrive during teardown, and EndAction runs
        /// whenever insertion logic exists.
        /// </summary>
        private void CleanupSession()
        {
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            if (null != _renderer)
            {
                this.CleanupVisualChildren(_renderer);
                _renderer = null;
            }

            if (null != _insertionLogic)
            {
                _insertionLogic.EndAction();
                _insertionLogic = null;
            }

            _startPointWrtTargetContainerInInch = new Point();
            _reportRegionToInsert = null;
            _targetContainer = null;
        }

        /// <summary>
        /// Adds each shape of the renderer to this adorner's VisualCollection, which makes this
        /// adorner the shape's visual parent.
        /// </summary>
        private void SetupVisualChildren(InsertionAdornerRenderer currentRenderer)
        {
            for (int i = 0; i < currentRenderer.VisualChildrenCount; i++)
            {
                _visualChildren.Add(currentRenderer.GetVisualChild(i));
            }
        }

        /// <summary>
        /// Clears every child, whichever renderer is passed.
        /// </summary>
        private void CleanupVisualChildren(InsertionAdornerRenderer currentRenderer)
        {
            if (null == _visualChildren)
            {
                return;
            }

            _visualChildren.Clear();
        }

        /// <summary>
        /// The handlers stay attached between sessions, so a mouse move over the adorner with no
        /// session reaches this branch, which logs and clears state.
        /// </summary>
        private void RenderInsertionDelta(MouseEventArgs mouseEvent)
        {
            if (!this.IsRendering)  // not in rendering mode, shouldn't get here!
            {
                Logger.Error("RenderInsertionDelta() called when (!IsRendering)");
                this.CleanupSession();
                return;
            }

            // Each move sends the session's start point and the current mouse point. The logic's
            // adjusted end point, relative to the original container, is converted from inches to
            // device-independent units before drawing.
            IReportItemCtrlInsertionResult currentResult = _insertionLogic.AdjustInsertionResult(
                _targetContainer.RDLContainer,
                _startPointWrtTargetContainerInInch,
                WPFUtils.GetMouseEventPositionInInch(mouseEvent, (IInputElement)_targetContainer));

            // An invalid result keeps the previous shape and leaves the session open for the next
            // move.
            if (currentResult.IsInvalidOperation)
            {
                Logger.Warn("RenderInsertionDelta() invalid operation...?!");
                return;
            }
            _renderer.OnInsertionDelta(LengthUnitConverter.ConvertInchToDi(currentResult.GetResultEndPointWrtOriginalContainerInInch()));

            this.InvalidateArrange();
        }

        /// <summary>
        /// Unlike a move, an invalid result here still ends the session. Nothing is committed, but
        /// the cursor mode returns to ObjectSelect and cleanup runs.
        /// </summary>
        private void CompleteInsertion(MouseEventArgs mouseEvent)
        {
            // make sure there is a currently inserting element
            if (!this.IsRendering)
            {
                Logger.Error("CompleteInsertion() called when (!IsRendering)");
                this.CleanupSession();
                return;
            }

            // complete the rendering, and end the mouse item-snapping session
            IReportItemCtrlInsertionResult currentResult = _insertionLogic.AdjustInsertionResult(
                _targetContainer.RDLContainer,
                _startPointWrtTargetContainerInInch,
                WPFUtils.GetMouseEventPositionInInch(mouseEvent, (IInputElement)_targetContainer));

            if (currentResult.IsInvalidOperation)
            {
                Logger.Warn("CompleteInsertion() invalid operation...?!");
            }
            else
            {
                // The shape gets one final update to the adjusted release point before the command
                // is built.
                _renderer.OnInsertionDelta(LengthUnitConverter.ConvertInchToDi(currentResult.GetResultEndPointWrtOriginalContainerInInch()));

                // create and commit an item insertion command

                IUndoableCommand newCommand = currentResult.CreateCommandFromResult();

                if (null == newCommand)
                {
                    Logger.Error("CompleteInsertion() result.IsInvalidOperation == false, but CreateCommandFromResult() returned null!");
                }
                else
                {
                    // Running the command through the command manager is what actually inserts the
                    // item.
                    _reportRegionToInsert.OwnerReportControl.GetCommandManager().DoCommand(newCommand);
                }
            }

            // switch back to selection mode
            _reportRegionToInsert.OwnerReportControl.CursorMode = ReportControl.CursorModes.ObjectSelect;

            // Cleanup must come after the cursor-mode change, because that change reads
            // _reportRegionToInsert and cleanup sets it to null.
            this.CleanupSession();
            this.InvalidateArrange();
        }

        #region Mouse event management

        /// <summary>
        /// The handlers sit on this adorner itself; while it holds capture they also get events
        /// from outside its area.
        /// </summary>
        void SetupMouseEventHandlers()
        {
            this.MouseMove += new MouseEventHandler(InsertionAdorner_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(InsertionAdorner_MouseLeftButtonUp);
        }

        /// <summary>
        /// Removing freshly created delegates works because C# delegate equality compares the
        /// target and the method.
        /// </summary>
        void CleanupMouseEventHandlers()
        {
            this.MouseMove -= new MouseEventHandler(InsertionAdorner_MouseMove);
            this.MouseLeftButtonUp -= new MouseButtonEventHandler(InsertionAdorner_MouseLeftButtonUp);
        }

        void InsertionAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CompleteInsertion(e);
        }

        void InsertionAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            this.RenderInsertionDelta(e);
        }

        #endregion Mouse event management

        /// <summary>
        /// Starts with a zero-length adjustment, start and end equal, so the logic can move the
        /// start point before anything is drawn. If it reports IsAdjusted, the caller's stored
        /// start point is overwritten through ref, and later moves measure from that point. The
        /// result is the renderer's own success flag.
        /// </summary>
        private static bool RenderInsertionStart(InsertionAdornerRenderer renderer, IReportItemCtrlInsertionLogic insertionLogic, IReportItemContainerControl targetContainer, ref System.Windows.Point startPointWrtTargetContainerInInch)
        {
            // start with an empty adjust operation based on the given 'container'
            IReportItemCtrlInsertionResult currentResult = insertionLogic.AdjustInsertionResult(
                targetContainer.RDLContainer,
                startPointWrtTargetContainerInInch,
                startPointWrtTargetContainerInInch);

            if (currentResult.IsInvalidOperation)
            {
                Logger.Warn("RenderInsertionStart() invalid operation...?!");
                return false;
            }

            if (currentResult.IsAdjusted)
            {
                startPointWrtTargetContainerInInch = currentResult.GetResultStartPointWrtOriginalContainerInInch();
            }

            return renderer.OnInsertionStart(LengthUnitConverter.ConvertInchToDi(startPointWrtTargetContainerInInch));
        }
    }
}
