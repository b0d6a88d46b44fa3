/*
 * Draws the row and column lines of a report grid as an adorner and lets the user drag those lines
 * to resize rows and columns. The constructor builds one thumb per grid column, then one per grid
 * row, and rebuilds the whole set whenever either collection changes. The drag handlers are static
 * and reach their adorner through the thumb, so all thumbs of one adorner share its drag state:
 * raw mouse delta, clamped effective delta, the row or column being dragged, and the saved cursor
 * mode. During a drag, each re-arrange positions the lines from the grid's sizes plus the clamped
 * delta. No model change happens until the drag completes; then one undoable resize command goes
 * through the report's command manager, and the drag state and cursor are reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using TorriRa.UI.ReportControls;
using TorriRa.BusinessLayer;
using TorriRa.UI.ReportControls.Primatives;
using System.Diagnostics;
using TorriRa.UI.InteractionLogic;
using TorriRa.RDL;
using TorriRa.Logging;
using Visibility = System.Windows.Visibility;


namespace TorriRa.UI.Adorners
{
    /// <summary>
    /// Tracks at most one dragged column and one dragged row at a time, and both share the same
    /// delta fields. Column drags read only the X component and row drags only the Y component.
    /// </summary>
    class GridLinesAdorner : AdornerBase
    {
        private static readonly ILogger Logger = SDK.GetLogger(typeof(GridLinesAdorner));
        /// <summary>
        /// Static, so every adorner instance shares this one brush. GridLinePen builds its pen from
        /// it.
        /// </summary>
        private static Brush s_gridLineBrush = new SolidColorBrush(Constants.GridControlSplitterDefaultColor);

        /// <summary>
        /// Created on first use by GridLinePen. The thickness never changes after construction, so
        /// the cached pen cannot become stale.
        /// </summary>
        private Pen _gridLinePen;
        /// <summary>
        /// Holds a thumb for each non-null column followed by a thumb for each non-null row, in
        /// collection order. SetupVisualChildren replaces the whole set.
        /// </summary>
        private VisualCollection _visualChildren;
        /// <summary>
        /// May be null. In that case every line is drawn whole, except the line of the last row and
        /// the last column.
        /// </summary>
        private IGridLineInfoProvider _gridLineInfoProvider;
        private int _gridLineThicknessInDi;

        /// <summary>
        /// Each drag event assigns this field rather than adding to it, so each event's change is
        /// taken as the total offset from the drag start.
        /// </summary>
        private Point _currentMouseDelta;
        /// <summary>
        /// The mouse delta after clamping against the minimum size. The size getters add it to the
        /// dragged row's or column's current size.
        /// </summary>
        private Point _effectiveResizingDelta;
        /// <summary>
        /// Non-null only between a column's DragStarted and its DragCompleted. The width getter
        /// adds the delta only for this column.
        /// </summary>
        private GridColumn _currentlyResizingColumn;
        /// <summary>
        /// Non-null only between a row's DragStarted and its DragCompleted. The height getter adds
        /// the delta only for this row.
        /// </summary>
        private GridRow _currentlyResizingRow;
        /// <summary>
        /// Saved when a drag starts and written back when the drag completes.
        /// </summary>
        private ReportControl.CursorModes _originalCursorMode;
        /// <summary>
        /// Read once from the grid when a row drag starts and reused on every delta, so the grid is
        /// not queried on each mouse move.
        /// </summary>
        private double _minHeightOfCurrentlyResizingRow;


        #region ConstructorDeconstructor
        /// <summary>
        /// Uses the default thickness constant with no info provider, so lines are drawn whole.
        /// </summary>
        public GridLinesAdorner(GridControl ownerCtrl, int gridLineThicknessInDi)
            : this(ownerCtrl, null, gridLineThicknessInDi)
        {
        }
        public GridLinesAdorner(GridControl ownerCtrl)
            : this(ownerCtrl, null, Constants.GridControlSplitterDefaultThicknessInDi)
        {
        }
        public GridLinesAdorner(GridControl ownerCtrl, IGridLineInfoProvider gridLineInfoProvider) : this(ownerCtrl, gridLineInfoProvider,
            Constants.GridControlSplitterDefaultThicknessInDi)
        {
        }
        /// <summary>
        /// _visualChildren must exist before SetupVisualChildren runs, because that method
        /// enumerates and clears it. The two collection subscriptions make any add, remove or reset
        /// of rows or columns rebuild every thumb.
        /// </summary>
        public GridLinesAdorner(GridControl ownerCtrl, IGridLineInfoProvider gridLineInfoProvider, int gridLineThicknessInDi) : base(ownerCtrl)
        {
            this._visualChildren = new VisualCollection(this);
            _gridLineInfoProvider = gridLineInfoProvider;

            _gridLineThicknessInDi = gridLineThicknessInDi;

            SetupVisualChildren();

            ownerCtrl.GridColumns.CollectionChanged += GridColumns_CollectionChanged;
            ownerCtrl.GridRows.CollectionChanged += GridRows_CollectionChanged;
        }
        #endregion ConstructorDeconstructor

        #region Properties
        public GridControl OwnerGridCtrl
        {
            [DebuggerStepThrough]
            get
            {
                // The base constructor receives ownerCtrl, so this cast matches the element passed
                // in.
                return (GridControl)AdornedElement;
            }
        }
        public ReportControl OwnerReportCtrl
        {
            [DebuggerStepThrough]
            get
            {
                // The cast requires the adorned grid to implement IRdlReportChildControl; if it
                // does not, this getter throws InvalidCastException.
                return ((IRdlReportChildControl)AdornedElement).OwnerReportControl;
            }
        }
        internal IGridLineInfoProvider InfoProvider
        {
            get
            {
                return this._gridLineInfoProvider;
            }
        }
        internal double GridLineThicknessInDi
        {
            [DebuggerStepThrough]
            get
            {
                return this._gridLineThicknessInDi;
            }
        }
        internal Brush GridLineBrush
        {
            [DebuggerStepThrough]
            get
            {
                return s_gridLineBrush;
            }
        }
        /// <summary>
        /// For example, a thickness of 1 gives a pen 1 unit wide painted with the shared brush.
        /// Later calls return that same instance.
        /// </summary>
        internal Pen GridLinePen
        {
            [DebuggerStepThrough]
            get
            {
                if (_gridLinePen == null) return _gridLinePen = new Pen(GridLineBrush, this.GridLineThicknessInDi);
                return _gridLinePen;
            }
        }
        /// <summary>
        /// Thumbs switch to this shared pen while IsDragging is true.
        /// </summary>
        internal Pen GridLinePenWhenResizing
        {
            get { return Constants.GridControlSplitterDefaultPenWhenResizing; }
        }
        public override AdornerType AdornerType
        {
            get
            {
                return AdornerType.ActiveAdorner;
            }
        }
        #endregion Properties

        #region Methods
        protected override Size MeasureOverride(Size constraint)
        {
            // Each child is measured with the size the base returns, and that size is returned
            // unchanged, so the thumbs never enlarge the adorner.
            constraint = base.MeasureOverride(constraint);
            foreach (UIElement child in this._visualChildren)
            {
                if (child != null) child.Measure(constraint);
            }
            return constraint;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            finalSize = base.ArrangeOverride(finalSize);
            Rect arrangeRect = new Rect(finalSize);
            // Every thumb is arranged over the full adorner rectangle and positions its own line
            // inside it.
            foreach (UIElement child in this._visualChildren)
            {
                if (child != null)
                {
                    // WPF skips an arrange pass when the element's arrange is still valid and the
                    // rectangle has not changed. The rectangle here stays the same during a drag,
                    // so invalidating first is what moves the line.
                    child.InvalidateArrange(); // fix bug of GridLineHorizontalThumb that is not repositioned.
                    child.Arrange(arrangeRect);
                }
            }
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Returns 0 whenever the collection has not been assigned, instead of throwing.
                if (_visualChildren == null) return 0;
                return _visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Indexes run over column thumbs first, then row thumbs.
            return this._visualChildren[index];
        }


        /// <summary>
        /// Starts from the value computed by GridControlUtils and adds the clamped X delta only
        /// while this column is being dragged. For example, 120 with a delta of -30 gives 90; any
        /// other column gets its plain 120.
        /// </summary>
        internal double GetColumnWidthRelativeToGridWithCurrentResizingDelta(ColumnDefinition columnDefinition)
        {
            double columnWith = GridControlUtils.GetColumnWidthRelativeToGrid(OwnerGridCtrl, columnDefinition);
            if (_currentlyResizingColumn != null && _currentlyResizingColumn == columnDefinition)
            {
                columnWith += _effectiveResizingDelta.X;
            }
            return columnWith;
        }
        /// <summary>
        /// Works like the column version on the Y axis. For example, a height of 60 with an
        /// effective delta of 15 gives 75 while this row is dragged.
        /// </summary>
        internal double GetRowHeightRelativeToGridWithCurrentResizingDelta(RowDefinition rowDefinition)
        {
            double rowHeight = GridControlUtils.GetRowHeightRelativeToGrid(OwnerGridCtrl, rowDefinition);
            if (_currentlyResizingRow != null && _currentlyResizingRow == rowDefinition)
            {
                if (Logger.IsDebugEnabled)
                    Logger.Debug(
                        "GetRowHeightRelativeToGridWithCurrentResizingDelta() height (" +
                        rowHeight + ") += effectiveDelta.Y (" +
                        this._effectiveResizingDelta.Y + ")");
                rowHeight += this._effectiveResizingDelta.Y;
            }
            return rowHeight;
        }
        #endregion Methods

        #region Event Handler

        /// <summary>
        /// Closes and collapses each old thumb before clearing. Closing detaches the thumb's
        /// size-changed handler, so replaced thumbs stop re-arranging this adorner. Null entries
        /// are logged and skipped, so the child count can be smaller than the column count plus the
        /// row count. The foreach casts every child to IGridLineThumb.
        /// </summary>
        private void SetupVisualChildren()
        {
            foreach (IGridLineThumb oldThumb in _visualChildren)
            {
                if (oldThumb == null) continue;
                oldThumb.Close();
                oldThumb.Visibility = Visibility.Collapsed;
            }
            this._visualChildren.Clear();

            // Columns are added before rows, which fixes the index order that GetVisualChild
            // relies on.
            foreach (GridColumn columnDefinition in OwnerGridCtrl.GridColumns)
            {
                if (columnDefinition == null)
                {
                    Logger.Error("PrepareVisualChildren() grid.GridColumns contains null!!!");
                    continue;
                }
                this._visualChildren.Add(CreateVerticalThumb(this, columnDefinition));
            }
            foreach (GridRow definition in OwnerGridCtrl.GridRows)
            {
                if (definition == null)
                {
                    Logger.Error("PrepareVisualChildren() grid.GridRows contains null!!!");
                    continue;
                }
                this._visualChildren.Add(CreateHorizontalThumb(this, definition));
            }
            Logger.Info("PrepareVisualChildren() column cnt = " +
                OwnerGridCtrl.GridColumns.Count + ", row cnt = " + OwnerGridCtrl.GridRows.Count);
        }
        /// <summary>
        /// The handlers are static and take the adorner from the thumb, so one set of handlers
        /// serves every adorner.
        /// </summary>
        static GridLineVerticalThumb CreateVerticalThumb(GridLinesAdorner ownerAdorner, GridColumn columnDefinition)
        {
            GridLineVerticalThumb thumb = new GridLineVerticalThumb(ownerAdorner, columnDefinition);
            thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(verticalThumb_DragStarted);
            thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(verticalThumb_DragDelta);
            thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(verticalThumb_DragCompleted);
            return thumb;
        }
        static GridLineHorizontalThumb CreateHorizontalThumb(GridLinesAdorner ownerAdorner, GridRow rowDefinition)
        {
            GridLineHorizontalThumb thumb = new GridLineHorizontalThumb(ownerAdorner, rowDefinition);
            thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(horizontalThumb_DragStarted);
            thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(horizontalThumb_DragDelta);
            thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(horizontalThumb_DragCompleted);
            return thumb;
        }
        /// <summary>
        /// Clamps only shrinking drags; a positive X is returned unchanged, and Y is never touched.
        /// With a width of 40 and a minimum of 10, a drag of -35 becomes -30, leaving exactly 10.
        /// If the width is already under the minimum, any leftward drag becomes a positive delta
        /// that grows the column back up to the minimum.
        /// </summary>
        static Point CalculateEffectiveDelta(GridControl gridCtrl, GridLineVerticalThumb resizingColumn, Point delta)
        {
            double minColumnWidthInDi = TorriRa.Sdk.Constants.TableDefaults.MinCellWidthInDiUnits;
            if (delta.X < 0)
            {
                GridLength length;
                if ((length = resizingColumn.CorrespondingColumnDefinition.Width).Value + delta.X < minColumnWidthInDi)
                {
                    delta.X = minColumnWidthInDi - resizingColumn.CorrespondingColumnDefinition.Width.Value;
                }
            }
            return delta;
        }
        /// <summary>
        /// Same rule on Y with a caller-supplied minimum. With a height of 25 and a minimum of 20,
        /// a drag of -12 becomes -5, leaving 20. Downward drags pass through unchanged.
        /// </summary>
        static Point CalculateEffectiveDelta(GridControl gridCtrl, GridLineHorizontalThumb resizingRow, Point delta, double minRowHeight)
        {
            if (delta.Y < 0)
            {
                GridLength length;
                if ((length = resizingRow.CorrespondingRowDefinition.Height).Value + delta.Y < minRowHeight)
                {
                    delta.Y = minRowHeight - resizingRow.CorrespondingRowDefinition.Height.Value;
                }
            }
            return delta;
        }

        /// <summary>
        /// Only the clamped X component reaches the grid's column resize command.
        /// </summary>
        static IUndoableCommand CreateResizeCommand(GridLineVerticalThumb resizingColumnThumb, Point deltaInDi)
        {
            return resizingColumnThumb.OwnerGridCtrl.CreateResizeColumnByDeltaCommand(
                resizingColumnThumb.CorrespondingColumnDefinition, deltaInDi.X, false);
        }
        /// <summary>
        /// Only the clamped Y component reaches the grid's row resize command.
        /// </summary>
        static IUndoableCommand CreateResizeCommand(GridLineHorizontalThumb resizingRowThumb, Point deltaInDi)
        {
            return resizingRowThumb.OwnerGridCtrl.CreateResizeRowByDeltaCommand(
                resizingRowThumb.CorrespondingRowDefinition, deltaInDi.Y, false);
        }

        static void horizontalThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            GridLineHorizontalThumb thumb = sender as GridLineHorizontalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;
            ownerAdorner._currentMouseDelta.X = 0;
            ownerAdorner._currentMouseDelta.Y = 0;
            // The minimum must be cached before the clamp just below, which reads it.
            ownerAdorner._minHeightOfCurrentlyResizingRow = ownerAdorner.OwnerGridCtrl.GetMinRowHeight(thumb.CorrespondingRowDefinition);

            // With a zero mouse delta the result is zero, unless the row is already shorter than
            // its minimum; then it is the positive gap up to that minimum.
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta, ownerAdorner._minHeightOfCurrentlyResizingRow);
            ownerAdorner._currentlyResizingRow = thumb.CorrespondingRowDefinition;

            // The current mode is saved before it is overwritten, so DragCompleted can restore it.
            ownerAdorner._originalCursorMode = ownerAdorner.OwnerReportControl.CursorMode;
            ownerAdorner.OwnerReportControl.CursorMode = ReportControl.CursorModes.ResizingReportItem;

            // Re-arranging redraws the thumbs, which now render in their dragging form.
            ownerAdorner.InvalidateArrange();
        }
        static void horizontalThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            GridLineHorizontalThumb thumb = sender as GridLineHorizontalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;

            Point originalPoint = new Point(0, ownerAdorner.GetRowHeightRelativeToGridWithCurrentResizingDelta(thumb.CorrespondingRowDefinition));
            // Replaces the previous offset and then clamps it. The re-arrange then places the line
            // at the row height plus the clamped delta, so the line follows the mouse but stops at
            // the minimum.
            ownerAdorner._currentMouseDelta.X = e.HorizontalChange;
            ownerAdorner._currentMouseDelta.Y = e.VerticalChange;
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta, ownerAdorner._minHeightOfCurrentlyResizingRow);

            ownerAdorner.InvalidateArrange();
        }
        static void horizontalThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridLineHorizontalThumb thumb = sender as GridLineHorizontalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;
            // The final offset comes from the completion arguments and is clamped the same way, so
            // the committed size matches the preview.
            ownerAdorner._currentMouseDelta.X = e.HorizontalChange;
            ownerAdorner._currentMouseDelta.Y = e.VerticalChange;
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta, ownerAdorner._minHeightOfCurrentlyResizingRow);

            IUndoableCommand innerCommand = CreateResizeCommand(thumb, ownerAdorner._effectiveResizingDelta);
            // Executing through the command manager makes the resize undoable. A null command
            // changes nothing, yet the drag state below is still reset.
            if (innerCommand != null)
            {
                ReportItem reportItem = ((IRdlReportItemControl)ownerAdorner.OwnerGridCtrl).RdlReportItem;
                // Wraps the row resize so the report region is resized after the inner command
                // runs. This makes undo and redo treat both changes as one step.
                innerCommand = new RegionResizeAfterInnerCommandExecute(
                    innerCommand, reportItem.OwnerReport, reportItem.OwnerReport.Body, reportItem);
                ((IRdlReportChildControl)ownerAdorner.OwnerGridCtrl).OwnerReportControl.GetCommandManager().DoCommand(innerCommand);
            }

            // Clearing the row makes the height getter stop adding the delta, so the next arrange
            // uses the real, now-resized height.
            ownerAdorner._currentlyResizingRow = null;

            ownerAdorner.OwnerReportControl.CursorMode = ownerAdorner._originalCursorMode;

            ownerAdorner.InvalidateArrange();
        }
        static void verticalThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            GridLineVerticalThumb thumb = sender as GridLineVerticalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;
            ownerAdorner._currentMouseDelta.X = 0;
            ownerAdorner._currentMouseDelta.Y = 0;

            // No minimum is cached here because the column minimum is a constant read inside the
            // clamp.
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta);
            ownerAdorner._currentlyResizingColumn = thumb.CorrespondingColumnDefinition;

            ownerAdorner._originalCursorMode = ownerAdorner.OwnerReportControl.CursorMode;
            ownerAdorner.OwnerReportControl.CursorMode = ReportControl.CursorModes.ResizingReportItem;

            ownerAdorner.InvalidateArrange();
        }
        static void verticalThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            GridLineVerticalThumb thumb = sender as GridLineVerticalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;

            // Same flow as the row drag but on X: assign the offset, clamp it to the column
            // minimum, and re-arrange so the preview line moves.
            Point originalPoint = new Point(ownerAdorner.GetColumnWidthRelativeToGridWithCurrentResizingDelta(thumb.CorrespondingColumnDefinition), 0);
            ownerAdorner._currentMouseDelta.X = e.HorizontalChange;
            ownerAdorner._currentMouseDelta.Y = e.VerticalChange;
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta);

            ownerAdorner.InvalidateArrange();
        }
        static void verticalThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridLineVerticalThumb thumb = sender as GridLineVerticalThumb;
            GridLinesAdorner ownerAdorner = thumb.OwnerGridLinesAdorner;
            ownerAdorner._currentMouseDelta.X = e.HorizontalChange;
            ownerAdorner._currentMouseDelta.Y = e.VerticalChange;
            // Recomputed from the completion arguments so the command uses the same clamped value
            // the preview showed.
            ownerAdorner._effectiveResizingDelta
                = CalculateEffectiveDelta(ownerAdorner.OwnerGridCtrl, thumb, ownerAdorner._currentMouseDelta);

            IUndoableCommand innerCommand = CreateResizeCommand(thumb, ownerAdorner._effectiveResizingDelta);
            if (innerCommand != null)
            {
                ReportItem reportItem = ((IRdlReportItemControl)ownerAdorner.OwnerGridCtrl).RdlReportItem;
                innerCommand = new RegionResizeAfterInnerCommandExecute(
                    innerCommand, reportItem.OwnerReport, reportItem.OwnerReport.Body, reportItem);
                ((IRdlReportChildControl)ownerAdorner.OwnerGridCtrl).OwnerReportControl.GetCommandManager().DoCommand(innerCommand);
            }

            // From here on the width getter returns the plain column width again.
            ownerAdorner._currentlyResizingColumn = null;

            ownerAdorner.OwnerReportControl.CursorMode = ownerAdorner._originalCursorMode;

            ownerAdorner.InvalidateArrange();
        }

        private void GridRows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the rows rebuilds every thumb, including the column thumbs.
            this.SetupVisualChildren();
        }

        private void GridColumns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.SetupVisualChildren();
        }

        #endregion Event Handler

        #region Nested types
        /// <summary>
        /// One per grid row. It listens to that row's height changes and positions its line through
        /// the adorner's height getter.
        /// </summary>
        class GridLineHorizontalThumb : GridLineHorizontalThumbBase
        {
            private GridRow _rowDefinition;
            private GridLinesAdorner _ownerGridLinesAdorner;
            public GridLineHorizontalThumb(GridLinesAdorner ownerGridLinesAdorner, GridRow rowDefinition)
            {
                this._ownerGridLinesAdorner = ownerGridLinesAdorner;
                this._rowDefinition = rowDefinition;
                // This subscription keeps the thumb reachable from the row until Close removes it.
                rowDefinition.HeightChanged += RowDefinition_HeightChanged;
            }

            public GridLinesAdorner OwnerGridLinesAdorner
            {
                [DebuggerStepThrough]
                get { return this._ownerGridLinesAdorner; }
            }
            public GridRow CorrespondingRowDefinition
            {
                [DebuggerStepThrough]
                get { return _rowDefinition; }
            }
            public IGridLineInfoProvider GridLineInfoProvider
            {
                [DebuggerStepThrough]
                get { return this.OwnerGridLinesAdorner.InfoProvider; }
            }
            public ReportControl OwnerReportCtrl
            {
                [DebuggerStepThrough]
                get
                {
                    return OwnerGridLinesAdorner.OwnerReportControl;
                }
            }
            public override GridControl OwnerGridCtrl
            {
                [DebuggerStepThrough]
                get
                {
                    return OwnerGridLinesAdorner.OwnerGridCtrl;
                }
            }
            public override Pen GridLinePen
            {
                [DebuggerStepThrough]
                get
                {
                    // The pen switches between the normal and the dragging pen depending on
                    // IsDragging.
                    if (!IsDragging) return OwnerGridLinesAdorner.GridLinePen;
                    return OwnerGridLinesAdorner.GridLinePenWhenResizing;
                }
            }

            public override void Close()
            {
                // Detaches the row handler before the base class closes the thumb.
                this.CorrespondingRowDefinition.HeightChanged -= RowDefinition_HeightChanged;
                base.Close();
            }
            protected override Control CreateLineVisualCtrl()
            {
                return new GridLineHorizontalVisual(this);
            }

            protected override double GetLineHeightRelativeToGridWithCurrentResizingDeltaForArrange()
            {
                // Supplies the line's position for the arrange pass, including the live drag delta
                // when this row is the one being dragged.
                return OwnerGridLinesAdorner.GetRowHeightRelativeToGridWithCurrentResizingDelta(this.CorrespondingRowDefinition);
            }

            void RowDefinition_HeightChanged(object sender, GridLengthChangedEventArgs e)
            {
                // One row's height change shifts every line after it, so the whole adorner is
                // re-arranged, not just this thumb.
                _ownerGridLinesAdorner.InvalidateArrange();
            }

            class GridLineHorizontalVisual : Control
            {
                GridLineHorizontalThumb _ownerThumb;
                public GridLineHorizontalVisual(GridLineHorizontalThumb ownerThumb)
                {
                    this._ownerThumb = ownerThumb;
                }

                /// <summary>
                /// Dragging draws a long guide line; otherwise the provider decides which cells get
                /// a line.
                /// </summary>
                protected override void OnRender(DrawingContext drawingContext)
                {
                    if (_ownerThumb.IsDragging)
                    {
                        OnRenderWhenDragging(drawingContext);
                        return;
                    }
                    OnRenderWhenNotDragging(drawingContext);
                }

                private void OnRenderWhenNotDragging(DrawingContext drawingContext)
                {
                    IGridLineInfoProvider provider = _ownerThumb.GridLineInfoProvider;
                    if (provider == null)
                    {
                        // Without a provider, every row line is drawn at full length except the
                        // last row's.
                        if (GridControlUtils.IsLastRow(_ownerThumb.OwnerGridCtrl, _ownerThumb.CorrespondingRowDefinition))
                        {
                            return;
                        }
                        else GridLinesAdornerUtils.RenderWholeHorizontalLine(this, drawingContext, _ownerThumb.GridLinePen);
                        return;
                    }

                    GridControl grid = _ownerThumb.OwnerGridCtrl;
                    GridLineInfo info = provider.QueryGridRowLineInfo(grid, _ownerThumb.CorrespondingRowDefinition);
                    // A null result counts as no line.
                    if (info == null || info.HasNoLine)
                    {
                        return;
                    }
                    if (info.HasLineInAllCells)
                    {
                        GridLinesAdornerUtils.RenderWholeHorizontalLine(this, drawingContext, _ownerThumb.GridLinePen);
                        return;
                    }
                    else
                    {
                        Point start = new Point(0, 0);
                        Pen pen = _ownerThumb.GridLinePen;
                        // Walks the columns left to right, adding each Width.Value to X. Each
                        // drawn segment reaches 1 unit past both ends so neighbouring segments
                        // overlap. With widths 50 and 30, cell 0 draws from -1 to 51 and cell 1
                        // from 49 to 81.
                        for (int i = 0; i < grid.GridColumns.Count; i++)
                        {
                            Point next = new Point(start.X + grid.GridColumns[i].Width.Value, start.Y);
                            if (info.HasLineInCell(i))
                            {
                                GridLinesAdornerUtils.RenderContinuousLine(drawingContext, pen, new Point(start.X - 1, start.Y), new Point(next.X + 1, next.Y));
                            }
                            start = next;
                        }
                    }

                }
                private void OnRenderWhenDragging(DrawingContext drawingContext)
                {
                    // Transforming the body's origin gives its top-left corner in grid
                    // coordinates. Those X values are then used directly in this visual, so the
                    // guide runs from the body's left edge across the full report width, not just
                    // the grid's width.
                    GeneralTransform bodyToGrid = this._ownerThumb.OwnerReportCtrl.BodyControl.TransformToDescendant(this._ownerThumb.OwnerGridCtrl);
                    Point bodyLeftTopPointInLocal = bodyToGrid.Transform(new Point(0, 0));
                    double gridX1 = bodyLeftTopPointInLocal.X;
                    double gridX2 = gridX1 + this._ownerThumb.OwnerReportCtrl.RDLReport.Width.Pixels;

                    drawingContext.DrawLine(_ownerThumb.GridLinePen, new Point(gridX1, 0), new Point(gridX2, 0));
                }
            }
        }
        /// <summary>
        /// One per grid column. It listens to that column's width changes and positions its line
        /// through the adorner's width getter.
        /// </summary>
        class GridLineVerticalThumb : GridLineVerticalThumbBase
        {
            private GridColumn _columnDefinition;
            private GridLinesAdorner _ownerGridLinesAdorner;
            public GridLineVerticalThumb(GridLinesAdorner ownerGridLinesAdorner, GridColumn columnDefinition)
            {
                this._ownerGridLinesAdorner = ownerGridLinesAdorner;
                this._columnDefinition = columnDefinition;
                columnDefinition.WidthChanged += ColumnDefinition_WidthChanged;
            }

            public GridLinesAdorner OwnerGridLinesAdorner
            {
                [DebuggerStepThrough]
                get { return this._ownerGridLinesAdorner; }
            }
            public GridColumn CorrespondingColumnDefinition
            {
                [DebuggerStepThrough]
                get { return _columnDefinition; }
            }
            public IGridLineInfoProvider GridLineInfoProvider
            {
                [DebuggerStepThrough]
                get { return this.OwnerGridLinesAdorner.InfoProvider; }
            }
            public ReportControl OwnerReportCtrl
            {
                [DebuggerStepThrough]
                get
                {
                    return OwnerGridLinesAdorner.OwnerReportControl;
                }
            }
            public override GridControl OwnerGridCtrl
            {
                [DebuggerStepThrough]
                get
                {
                    return OwnerGridLinesAdorner.OwnerGridCtrl;
                }
            }
            public override Pen GridLinePen
            {
                [DebuggerStepThrough]
                get
                {
                    if (!IsDragging) return OwnerGridLinesAdorner.GridLinePen;
                    return OwnerGridLinesAdorner.GridLinePenWhenResizing;
                }
            }
            public override void Close()
            {
                // Detaches the width handler, so a replaced thumb no longer re-arranges this
                // adorner.
                this.CorrespondingColumnDefinition.WidthChanged -= ColumnDefinition_WidthChanged;
            }

            protected override Control CreateLineVisualCtrl()
            {
                return new GridLineVerticalVisual(this);
            }
            protected override double GetLineWidthRelativeToGridWithCurrentResizingDeltaForArrange()
            {
                // Supplies the line's position for the arrange pass, including the live drag delta
                // when this column is the one being dragged.
                return _ownerGridLinesAdorner.GetColumnWidthRelativeToGridWithCurrentResizingDelta(this.CorrespondingColumnDefinition);
            }

            void ColumnDefinition_WidthChanged(object sender, GridLengthChangedEventArgs e)
            {
                // One column's width change shifts every line to its right, so the whole adorner
                // is re-arranged.
                _ownerGridLinesAdorner.InvalidateArrange();
            }

            private class GridLineVerticalVisual : Control
            {
                GridLineVerticalThumb _ownerThumb;
                public GridLineVerticalVisual(GridLineVerticalThumb ownerThumb)
                {
                    this._ownerThumb = ownerThumb;
                }

                protected override void OnRender(DrawingContext drawingContext)
                {
                    if (_ownerThumb.IsDragging)
                    {
                        OnRenderWhenDragging(drawingContext);
                        return;
                    }
                    OnRenderWhenNotDragging(drawingContext);
                }

                private void OnRenderWhenNotDragging(DrawingContext drawingContext)
                {
                    IGridLineInfoProvider provider = _ownerThumb.GridLineInfoProvider;
                    if (provider == null)
                    {
                        // Without a provider, every column line is drawn at full height except the
                        // last column's.
                        if (GridControlUtils.IsLastColumn(_ownerThumb.OwnerGridCtrl, _ownerThumb.CorrespondingColumnDefinition))
                        {
                            return;
                        }
                        else GridLinesAdornerUtils.RenderWholeVerticalLine(this, drawingContext, _ownerThumb.GridLinePen);
                        return;
                    }

                    GridControl grid = _ownerThumb.OwnerGridCtrl;
                    GridLineInfo info = provider.QueryGridColumnLineInfo(grid, _ownerThumb.CorrespondingColumnDefinition);
                    if (info == null || info.HasNoLine)
                    {
                        return;
                    }
                    if (info.HasLineInAllCells)
                    {
                        GridLinesAdornerUtils.RenderWholeVerticalLine(this, drawingContext, _ownerThumb.GridLinePen);
                        return;
                    }

                    Point start = new Point(0, 0);
                    Pen pen = _ownerThumb.GridLinePen;
                    // Walks the rows top to bottom, adding each Height.Value to Y. Segments extend
                    // 1 unit above and below, so with heights 20 and 25, row 0 draws from -1 to 21
                    // and row 1 from 19 to 46.
                    for (int i = 0; i < grid.GridRows.Count; i++)
                    {
                        Point next = new Point(start.X, start.Y + grid.GridRows[i].Height.Value);
                        if (info.HasLineInCell(i))
                        {
                            GridLinesAdornerUtils.RenderContinuousLine(drawingContext, pen, new Point(start.X, start.Y - 1), new Point(next.X, next.Y + 1));
                        }
                        start = next;
                    }

                }
                private void OnRenderWhenDragging(DrawingContext drawingContext)
                {
                    // The guide starts at the body's top edge in grid coordinates and spans the
                    // body's height, not the report's width as the row guide does.
                    GeneralTransform bodyToGrid = this._ownerThumb.OwnerReportCtrl.BodyControl.TransformToDescendant(this._ownerThumb.OwnerGridCtrl);
                    Point bodyLeftTopPointInLocal = bodyToGrid.Transform(new Point(0, 0));
                    double gridY1 = bodyLeftTopPointInLocal.Y;
                    double gridY2 = gridY1 + this._ownerThumb.OwnerReportCtrl.RDLReport.Body.Height.Pixels;

                    drawingContext.DrawLine(_ownerThumb.GridLinePen, new Point(0, gridY1), new Point(0, gridY2));
                }
            }
        }
        #endregion Nested types
    }
}
