/*
 * Draws the chart's plot area and turns mouse input on it into chart interaction: tooltips,
 * highlighting, zoom rectangles, crosshair drags, pane splitter drags, hyperlinks and context
 * menus. Painting can go through a cached bitmap, which is reused until the shared scale info has
 * RepaintFlags.Image pending. A mouse down hit-tests the point to pick the active object. If that
 * object accepts tracking, it becomes the tracker, receives every later move, and is ended by the
 * left-button mouse up. When nothing else is hit, the surface stands in as the UI object and also
 * acts as the tracker for zoom and crosshair drags, keeping that drag's state in its own fields.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Serves as the fallback UI object for hit tests, as the tooltip and highlight source, and as
    /// its own tracker for zoom and crosshair drags.
    /// </summary>
    internal sealed class ChartSurface : Control, IHitTest, IHighlightSource, IPropertyPageProvider, IToolTipSource, IUIObjectTrack
    {
        private Chart chart;
        private IAmbient ambient;
        /// <summary>
        /// Read from the owner's ScaleInfo in the constructor; its rectangles, spacing and
        /// m_pendingUpdates flags drive painting, hit tests, tracking and scrolling.
        /// </summary>
        private ScaleInfoBase scaleInfo;
        /// <summary>
        /// Client area, adjusted by the border layout when the frame has no full border; it is
        /// recomputed in OnResize and returned by DisplayRectangle, which HitTestAt passes to the
        /// painter.
        /// </summary>
        private Rectangle displayRect;

        /// <summary>
        /// Written by every HitTestAt call through its out parameter, and reported by HitType when
        /// no drag is running.
        /// </summary>
        private HitType hitType;
        /// <summary>
        /// Object hit at mouse down; mouse up, click and double-click pass it to the chart, and
        /// mouse up clears it.
        /// </summary>
        private IUIObject activeObject;
        /// <summary>
        /// Non-null from a mouse down whose target accepted tracking until the left-button mouse up
        /// that ends it; while it is set, moves go only to it and tooltips are disabled.
        /// </summary>
        private IUIObjectTrack tracker;

        private ToolTipController toolTips;
        /// <summary>
        /// Set when an extension consumed the last mouse move; it suppresses tooltip text and hover
        /// highlighting until a later move or a mouse up clears it.
        /// </summary>
        private bool extensionHandled;
        private DragMode dragMode;
        /// <summary>
        /// Own-drag state: trackStart is the press point, zoomRect the rectangle mirrored around
        /// it, and trackPoint the last crosshair position, where Point.Empty means no lines are on
        /// screen yet.
        /// </summary>
        private Rectangle zoomRect;
        private Point trackStart;
        private Point trackPoint;
        private CreditBubble creditBubble;
        /// <summary>
        /// Splitter found under the cursor by the last mouse move; a mouse down while it is set
        /// tracks the splitter instead of the hit object.
        /// </summary>
        private PaneSplitterTrack paneSplitter;
        private HighlightEventHandler highlightHandler;
        private IHighlightManager highlightManager;
        /// <summary>
        /// Either this control or a hidden relay child, chosen on the first context menu and kept
        /// afterwards.
        /// </summary>
        private Control contextMenuHost;

        private Cursor zoomCursor;
        /// <summary>
        /// Bitmap of the whole client area, used only with the CacheImage chart style.
        /// </summary>
        private Bitmap cachedImage;

        /// <summary>
        /// The owner is stored both as the chart and as the ambient, so it must implement IAmbient;
        /// subscribing to its highlight manager here makes highlight changes request repaints.
        /// </summary>
        public ChartSurface(Chart owner)
        {
            SuspendLayout();
            chart = owner;
            ambient = owner;
            scaleInfo = ambient.ScaleInfo;
            // Opaque together with AllPaintingInWmPaint means OnPaint must cover the whole surface
            // itself, because no background is erased first.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick |
                     ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            // This second call wins for OptimizedDoubleBuffer and leaves it off; ShowCreditBubble
            // and HideCreditBubble switch it later.
            SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer, false);
            toolTips = new ToolTipController(this, this, 2000, 30000);
            highlightManager = chart.Highlight;
            AttachHighlight(true);
            // The Cursor(Type, string) constructor loads the icon from a manifest resource scoped
            // by this type's namespace.
            zoomCursor = new Cursor(typeof (ChartSurface), "Res.ZoomCursor.ico");
            ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip controller is released only on explicit disposal, while the cached
            // bitmap and zoom cursor are released on both paths.
            if (disposing)
            {
                toolTips.Dispose();
            }
            if (cachedImage != null)
            {
                cachedImage.Dispose();
                cachedImage = null;
            }
            zoomCursor.Dispose();
            base.Dispose(disposing);
        }

        bool IHighlightSource.IsHighlight(Chart source, Point point, HighlightEventArgs args)
        {
            // Returns false whenever the object under the point is not an IHighlightObject;
            // otherwise that object decides, using its own context data.
            IUIObject target = HitTestAt(point.X, point.Y);
            IHighlightObject highlightObject = target as IHighlightObject;
            if (highlightObject != null)
            {
                return highlightObject.IsHighlight(chart, target.ContextData, args);
            }
            return false;
        }

        void IHighlightSource.ResetMouse()
        {
            this.ResetMouseEventArgs();
        }

        private void AttachHighlight(bool attach)
        {
            // Attach creates the delegate once and reuses it. Detach removes that same instance
            // and drops it, so each attach must be paired with one detach.
            if (attach)
            {
                if (highlightHandler == null)
                {
                    highlightHandler = this.OnHighlighted;
                }
                highlightManager.Highlighted += highlightHandler;
                return;
            }
            highlightManager.Highlighted -= highlightHandler;
            highlightHandler = null;
        }

        private void OnHighlighted(object sender, HighlightEventArgs args)
        {
            HighlightModes mode = args.Mode;
            // Updates that carry the Transition bit are skipped even if other bits are set; any
            // other change requests an image repaint.
            if ((mode & HighlightModes.Transition) == HighlightModes.Transition)
            {
                return;
            }
            this.RequestRepaint();
        }

        string IToolTipSource.GetToolTipText(Point point)
        {
            // Null means no tip, which keeps tips hidden while an extension owns mouse moves;
            // otherwise the chart's GetTip handlers may replace the hit object's text.
            if (extensionHandled)
            {
                return null;
            }
            IUIObject target = HitTestAt(point.X, point.Y);
            string text = target.GetString(UIString.ToolTipText);
            GetTipEventArgs args = new GetTipEventArgs(target, text);
            chart.OnGetTip(args);
            return args.Text;
        }

        bool IToolTipSource.IsToolTipEnabled()
        {
            // Tips stay off for the whole length of a tracked drag.
            return chart.ToolTips && tracker == null;
        }

        internal void ShowTip(string text)
        {
            // A SecurityException from the controller is swallowed, so the tip is not shown and
            // the chart keeps working; the same holds for HideTip and UpdateTip.
            try
            {
                toolTips.Show(text);
            }
            catch (SecurityException)
            {
            }
        }

        internal void HideTip()
        {
            try
            {
                toolTips.Hide();
            }
            catch (SecurityException)
            {
            }
        }

        internal void UpdateTip(string text)
        {
            try
            {
                toolTips.Update(text);
            }
            catch (SecurityException)
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn while the chart serializes, or when the client area has zero width
            // or height.
            if (chart.IsSerializing)
            {
                return;
            }
            Rectangle bounds = ClientRectangle;
            if (bounds.Width == 0 || bounds.Height == 0)
            {
                return;
            }
            bool useCache = chart.HasChartStyle(ChartStyles.CacheImage);
            IGraphicsEx graphics;
            // With a cached bitmap and no pending Image flag, the old bitmap is copied to the
            // screen and the chart is not painted again. InvalidateMarkers is one caller that sets
            // that flag before invalidating.
            if (useCache)
            {
                if (cachedImage != null && (scaleInfo.m_pendingUpdates & RepaintFlags.Image) == 0)
                {
                    e.Graphics.DrawImage(cachedImage, bounds.Location);
                    DrawCreditBubble(e.Graphics);
                    return;
                }
                if (cachedImage != null)
                {
                    cachedImage.Dispose();
                }
                // The new bitmap takes the current client size, so size changes are picked up
                // whenever the cache is rebuilt.
                cachedImage = new Bitmap(bounds.Width, bounds.Height);
                var imageGraphics = Graphics.FromImage(cachedImage);
                graphics = new GraphicsEx(imageGraphics, true, this);
            }
            else
            {
                graphics = new GraphicsEx(e.Graphics, false, this);
            }
            // The frame paints first and hands back the remaining bounds. The scale info is then
            // recomputed for that area before the chart area paints into it, so layout always
            // matches the latest size.
            var paintBar = chart.Frame.PaintInClient(graphics, ref bounds, PaintBar.All);
            ambient.UpdateScaleInfo(graphics, false, bounds);
            chart.PaintChartArea(paintBar, graphics, ref bounds);
            if (useCache)
            {
                // The cached bitmap covers the whole client area, so it goes at the client origin,
                // not at the bounds the frame shrank.
                e.Graphics.DrawImage(cachedImage, ClientRectangle.Location);
            }
            // Clearing the Image flag marks the cache as current; both the cached path and the
            // direct path clear it.
            ScaleInfoBase info = scaleInfo;
            info.m_pendingUpdates = info.m_pendingUpdates & ~RepaintFlags.Image;
            // The credit bubble goes onto the screen Graphics after the chart, so it lies on top
            // and never enters the cached bitmap.
            DrawCreditBubble(e.Graphics);
            graphics.Dispose();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The border's RecalcLayout may change displayRect through its ref argument; bounds is
            // only a scratch copy.
            displayRect = ClientRectangle;
            IFrame frame = chart.Frame;
            if (!frame.FullBorder)
            {
                IAdornment border = frame.Border;
                if (border != null)
                {
                    Rectangle bounds = displayRect;
                    border.RecalcLayout(AdornmentItem.Item, ref displayRect, ref bounds, 0);
                }
            }
            // A resize asks for both an invalidate and an image rebuild.
            chart.Repaint(RepaintFlags.Invalid | RepaintFlags.Image);
        }

        private void RequestRepaint()
        {
            // Only the Image flag is requested; the chart decides how the repaint happens.
            chart.Repaint(RepaintFlags.Image);
        }

        private void DrawCreditBubble(Graphics graphics)
        {
            // Nothing is drawn unless the bubble is showing. The watermark goes down first so the
            // bubble lies over it.
            if (creditBubble != null)
            {
                SeriesMarkPainter.DrawWatermark(new GraphicsEx(graphics), chart, 0.4f);
                creditBubble.Draw(graphics);
            }
        }

        public IUIObject HitTestAt(int x, int y)
        {
            // Hit-tests against DisplayRectangle and falls back to the surface itself, so this
            // method never returns null. It also overwrites hitType as a side effect.
            SeriesMarkPainter painter = new SeriesMarkPainter(chart, true, true);
            IUIObject target = painter.HitTest(x, y, DisplayRectangle, out hitType);
            if (target == null)
            {
                target = this;
            }
            return target;
        }

        IHitTestElement IHitTest.HitTest(int x, int y)
        {
            new SeriesMarkPainter(chart, true, true);
            return HitTestAt(x, y);
        }

        /// <summary>
        /// Returns whether mouse-down handling should go on. A showing bubble is closed by any
        /// press, which then proceeds. A press accepted by IsDoubleClickWithModifiers opens the
        /// bubble and ends handling. Any other press proceeds.
        /// </summary>
        private bool HandleCreditBubble(MouseEventArgs e)
        {
            if (creditBubble != null)
            {
                HideCreditBubble();
                return true;
            }
            if (DrawingHelpers.IsDoubleClickWithModifiers(e))
            {
                ShowCreditBubble();
                return false;
            }
            return true;
        }

        private void ShowCreditBubble()
        {
            // Double buffering is turned on while the bubble is shown; DrawCreditBubble then draws
            // the bubble on every paint.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            creditBubble = new CreditBubble(this, ambient, 2, 30000);
            Invalidate();
        }

        private void HideCreditBubble()
        {
            creditBubble.Dispose();
            // Double buffering is restored from the chart's DoubleBuffer extra style, not from the
            // value it had before. Refresh repaints at once, which erases the bubble.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, (chart.ExtraStyle & ChartStyles.DoubleBuffer) != ChartStyles.None);
            creditBubble = null;
            Refresh();
        }

        /// <summary>
        /// Abandons the current drag and restores the cursor without calling the tracker's
        /// EndMouseTrack.
        /// </summary>
        internal void ResetTracking()
        {
            RestoreCursor();
            extensionHandled = false;
            dragMode = DragMode.None;
            tracker = null;
        }

        internal IUIObject ResolveActiveObject()
        {
            // Never null, because the surface stands in when no object is active.
            if (activeObject != null)
            {
                return activeObject;
            }
            return this;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A runtime-locked license shows the license dialog and swallows the press.
            if (chart.License.IsRuntimeLocked())
            {
                LogoAdornment.ShowLicenseDialog(chart);
                return;
            }
            // A press while a drag is tracked is ignored, so a second button cannot start another
            // track.
            if (tracker != null)
            {
                return;
            }
            chart.Focus();
            if (!HandleCreditBubble(e))
            {
                return;
            }
            // Extensions are offered the press only when the chart reports extensions to
            // serialize, and they can consume it.
            if (chart.ShouldSerializeExtensions())
            {
                ExtensionCollection extensions = chart.Extensions;
                if (extensions.Dispatch(ExtensionId.Mouse, IMouseXMethod.MouseDown, e))
                {
                    return;
                }
            }
            IUIObject target = HitTestAt(e.X, e.Y);
            var args = new HitTestEventArgs(e, this, target);
            // The click count is read before the chart handlers run.
            var clicks = DrawingHelpers.GetClickCount(e);
            chart.OnMouseDown(args);
            // If a chart handler marks the press handled, activeObject and tracker keep their
            // previous values.
            if (args.Handled)
            {
                return;
            }
            chart.UpdateHighlight(false);
            // A splitter found by the last mouse move takes precedence over whatever was hit.
            if (paneSplitter != null)
            {
                target = paneSplitter;
            }
            activeObject = target;
            tracker = null;
            // Only a single left click can start tracking; other buttons and double clicks only
            // record the active object.
            if (e.Button != MouseButtons.Left || clicks != 1)
            {
                return;
            }
            // With zoom or crosshairs on, a target that refuses tracking is replaced by the
            // surface, which then runs the zoom or crosshair drag itself. Highlighting is cleared
            // first.
            if (chart.Zoom || chart.Crosshairs)
            {
                if (!target.MouseTrack(e.X, e.Y))
                {
                    highlightManager.ClearHighlight(null);
                    activeObject = this;
                }
            }
            // The cast throws if a tracking object does not implement IUIObjectTrack. The
            // direction returned by BeginMouseTrack picks the cursor.
            if (activeObject.MouseTrack(e.X, e.Y))
            {
                tracker = (IUIObjectTrack) activeObject;
                SetTrackCursor(tracker.BeginMouseTrack(e.X, e.Y));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // During a track, only a left-button release is handled; releases of other buttons are
            // ignored entirely.
            if (tracker != null && e.Button != MouseButtons.Left)
            {
                return;
            }
            if (chart.ShouldSerializeExtensions())
            {
                ExtensionCollection extensions = chart.Extensions;
                if (extensions.Dispatch(ExtensionId.Mouse, IMouseXMethod.MouseUp, e))
                {
                    return;
                }
            }
            extensionHandled = false;
            var args = new HitTestEventArgs(e, this, activeObject);
            chart.OnMouseUp(args);
            // Stops when a chart handler handled the release, or when no press set activeObject,
            // for example after an earlier mouse up has already cleared it.
            if (args.Handled || activeObject == null)
            {
                return;
            }
            // A left release clears highlighting and passes the surface to the manager's Ignore.
            if (e.Button == MouseButtons.Left && highlightManager != null)
            {
                highlightManager.ClearHighlight(null);
                highlightManager.Ignore(this);
            }
            // A right release opens the context menu for the pressed object at the release point.
            // Otherwise a running track is ended, or, when the chart has links, a non-null value
            // on the object is handed to OnProcessUrl.
            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(new Point(e.X, e.Y), activeObject, false);
            }
            else if (tracker != null)
            {
                tracker.EndMouseTrack(e.X, e.Y);
                RestoreCursor();
                tracker = null;
            }
            else if (((ILinkHost) ambient).HasUrls)
            {
                object link = activeObject.GetValue(UIValue.Value);
                if (link != null)
                    chart.OnProcessUrl(activeObject);
            }
            activeObject = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A move consumed by an extension sets extensionHandled and skips all other handling.
            if (chart.ShouldSerializeExtensions())
            {
                ExtensionCollection extensions = chart.Extensions;
                if (extensions.Dispatch(ExtensionId.Mouse, IMouseXMethod.MouseMove, e))
                {
                    extensionHandled = true;
                    return;
                }
            }
            extensionHandled = false;
            // The chart receives the tracker as the move's hit object, which is null when nothing
            // is being tracked.
            var args = new HitTestEventArgs(e, this, tracker);
            chart.OnMouseMove(args);
            if (args.Handled)
            {
                return;
            }
            // While tracking, moves only feed the tracker, with no tooltip, highlight, splitter or
            // link checks.
            if (tracker != null)
            {
                tracker.MouseTracking(e.X, e.Y);
                return;
            }
            // A visible tip freezes hover processing until it hides.
            if (toolTips.IsShowing)
            {
                return;
            }
            toolTips.Enter(this, this);
            if (highlightManager != null)
            {
                highlightManager.OnMouseMove(e.X, e.Y, this);
            }
            // When pane resizing is allowed, each move probes for a splitter again. The cursor
            // left by a previous splitter is reset first. A hit sets the split cursor and ends the
            // move.
            if (chart.IsChangeAllowed(AllowChanges.ResizePanes))
            {
                if (paneSplitter != null)
                {
                    RestoreCursor();
                }
                paneSplitter = chart.Panes.GetSplitterTrack(e.X, e.Y);
                if (paneSplitter != null)
                {
                    SetSplitCursor();
                    return;
                }
            }
            // Link feedback applies only when the chart has URLs. The hand cursor shows and the
            // hyperlink is attached only when the hit object's value is an ILink with a final URL.
            // The surface itself never counts as a link.
            if (!((ILinkHost) ambient).HasUrls)
                return;
            IUIObject target = HitTestAt(e.X, e.Y);
            ILink link = null;
            if (target != this)
            {
                link = target.GetValue(UIValue.Value) as ILink;
                if (link != null && link.FinalUrl == null)
                {
                    link = null;
                }
            }
            if (link != null)
            {
                SetHandCursor();
                chart.AttachHyperlink(link);
                return;
            }
            chart.AttachHyperlink(null);
            RestoreCursor();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            chart.OnMouseClick(new HitTestEventArgs(e, this, activeObject));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            chart.OnMouseDoubleClick(new HitTestEventArgs(e, this, activeObject));
        }

        HitType IHitTestElement.HitType
        {
            get
            {
                // During a drag, the kind reflects the drag mode; otherwise it is the kind from
                // the last hit test.
                switch (dragMode)
                {
                    case DragMode.Drag:
                        return HitType.Left_Right_Resize;
                    case DragMode.Zoom:
                        return HitType.Up_Resize;
                    default:
                        return hitType;
                }
            }
        }

        object IHitTestElement.ContextData
        {
            get
            {
                return null;
            }
        }

        int IUIObject.GetCommandMenu()
        {
            // Edit-title is enabled only when title changes are allowed and the first title, if
            // there is one, is not rich text. The returned menu id is fixed, and it is never the
            // -1 that ShowContextMenu treats as no menu.
            ICommand command = ambient.GetCommand(CommandId.EditTitle);
            if (chart.IsChangeAllowed(AllowChanges.Titles))
            {
                if (chart.Titles.Count > 0)
                {
                    command.Enabled = !chart.Titles[0].RichText;
                }
                else
                {
                    command.Enabled = true;
                }
            }
            else
            {
                command.Enabled = false;
            }
            return 34;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
        {
        }

        string IUIObject.GetString(UIString kind)
        {
            return string.Empty;
        }

        object IUIObject.GetValue(UIValue kind)
        {
            // The back color follows the chart, the fore color is always black, and every other
            // kind returns null.
            switch (kind)
            {
                case UIValue.BackColor:
                    return chart.BackColor;
                case UIValue.ForeColor:
                    return Color.Black;
            }
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            // Zoom tracking is accepted only inside the plot rectangle; anywhere else the answer
            // is whether crosshairs are on. Example: with zoom on, crosshairs off and a press
            // outside m_rcChart, the result is false.
            if (chart.Zoom)
            {
                if (ambient.ScaleInfo.m_rcChart.Contains(new Point(x, y)))
                {
                    return true;
                }
            }
            return chart.Crosshairs;
        }

        UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y)
        {
            trackStart = new Point(x, y);
            zoomRect = new Rectangle(x, y, 0, 0);
            // Zoom takes precedence over crosshairs. The empty trackPoint tells
            // DrawReversibleFeedback that no crosshair is on screen yet.
            dragMode = chart.Zoom ? DragMode.Zoom : DragMode.Drag;
            trackPoint = Point.Empty;
            if (dragMode == DragMode.Zoom)
            {
                SetZoomCursor();
            }
            // None makes SetTrackCursor leave the cursor alone, so only the zoom cursor set here
            // applies.
            return UITrackDirection.None;
        }

        void IUIObjectTrack.MouseTracking(int x, int y)
        {
            HideTip();
            // Reversible drawing inverts pixels, so drawing the old feedback again erases it
            // before the new feedback is drawn.
            DrawTrackingFeedback();
            int width = Math.Abs(trackStart.X - x);
            int height = Math.Abs(trackStart.Y - y);
            // Shift makes the rectangle square by taking the smaller side.
            if ((ModifierKeys & Keys.Shift) != Keys.None)
            {
                if (width < height)
                {
                    height = width;
                }
                else
                {
                    width = height;
                }
            }
            // The rectangle is centred on the press point and is twice the offset on each axis.
            // Example: a press at (100,80) and the mouse at (130,90) give width 30 and height 10,
            // so the rectangle is (70,70,60,20) before clipping to the plot rectangle.
            zoomRect = new Rectangle(trackStart.X - width, trackStart.Y - height, width*2, height*2);
            zoomRect.Intersect((Rectangle) scaleInfo.m_rcChart);
            trackPoint = new Point(x, y);
            DrawTrackingFeedback();
            // Crosshair drags show the axis values under the cursor as a tip. In horizontal charts
            // x and y are swapped so that each pixel goes to its own axis.
            if (dragMode == DragMode.Drag && chart.ToolTips)
            {
                if (scaleInfo.m_bHorizontal)
                {
                    DrawingHelpers.SwapInts(ref x, ref y);
                }
                string text = string.Format(chart.Culture, "{0}, {1}",
                                            chart.AxisX.GetActiveFormat().FormatNumber(chart.AxisX.PixelToValue(x)),
                                            chart.AxisY.GetActiveFormat().FormatNumber(chart.AxisY.PixelToValue(y)));
                if (ClientRectangle.Contains(x, y))
                {
                    ShowTip(text);
                }
            }
        }

        void IUIObjectTrack.EndMouseTrack(int x, int y)
        {
            // A crosshair drag erases its last lines by drawing them once more. A zoom zooms to
            // the rectangle's edges and then processes pending paints at once.
            switch (dragMode)
            {
                case DragMode.Drag:
                    if (chart.ToolTips)
                    {
                        HideTip();
                    }
                    DrawTrackingFeedback();
                    break;
                case DragMode.Zoom:
                    chart.ZoomTo(zoomRect.X, zoomRect.Y, zoomRect.Right, zoomRect.Bottom);
                    Update();
                    break;
            }
            dragMode = DragMode.None;
        }

        private void DrawTrackingFeedback()
        {
            // Screen drawing can throw SecurityException; it is swallowed, so a drag goes on
            // without feedback.
            try
            {
                DrawReversibleFeedback();
            }
            catch (SecurityException)
            {
            }
        }

        private void DrawReversibleFeedback()
        {
            // Works in screen coordinates. Zoom mode frames zoomRect unless it is empty. Crosshair
            // mode draws each line across m_rcControl through trackPoint, but only when the point
            // lies within that rectangle's span on the matching axis.
            Rectangle bounds = RectangleToScreen((Rectangle) scaleInfo.m_rcControl);
            if (dragMode == DragMode.Zoom)
            {
                if (!zoomRect.IsEmpty)
                {
                    ControlPaint.DrawReversibleFrame(RectangleToScreen(zoomRect), Color.Transparent,
                                                     FrameStyle.Dashed);
                }
                return;
            }
            if (trackPoint.IsEmpty)
            {
                return;
            }
            Point point = PointToScreen(trackPoint);
            if (point.Y >= bounds.Y && point.Y <= bounds.Bottom)
            {
                ControlPaint.DrawReversibleLine(new Point(bounds.Left, point.Y), new Point(bounds.Right, point.Y),
                                                Color.Transparent);
            }
            if (point.X >= bounds.X && point.X <= bounds.Right)
            {
                ControlPaint.DrawReversibleLine(new Point(point.X, bounds.Top), new Point(point.X, bounds.Bottom),
                                                Color.Transparent);
            }
        }

        internal void InvalidateRegion(int scroll, bool showLabels, bool useStep)
        {
            // Moves the existing pixels by the scroll amount instead of redrawing them, then
            // invalidates only the strips that the move leaves stale. A zero scroll does nothing.
            if (scroll == 0)
            {
                return;
            }
            Axis axis = chart.AxisX;
            if (chart.ShouldSerializeLegendBox() && ((ILegendItemCollection) axis).ShowInLegend)
            {
                chart.LegendBox.Repaint();
            }
            if (chart.ShouldSerializeDataGrid())
            {
                chart.DataGrid.Repaint();
            }
            // 3D charts, uneven spacing and X data cannot be scrolled pixel for pixel, so they
            // fall back to a full image repaint.
            if (scaleInfo.IsFlag(AttributesFlags.Show3D) || !scaleInfo.EvenSpacing || scaleInfo.m_bUseXData)
            {
                RequestRepaint();
                return;
            }
            try
            {
                // Feedback is erased before the pixels move and drawn again after, so reversible
                // lines are not carried along with the scroll.
                if (dragMode != DragMode.None)
                {
                    DrawTrackingFeedback();
                }
                Rectangle scrollRect = (Rectangle) scaleInfo.m_rcChart;
                double step;
                // The shift is the scroll times the step times pixels per unit, negated. Example:
                // scroll 2, step 1 and 12 pixels per unit give -24.
                if (useStep)
                {
                    step = Math.Abs(axis.MinorStep);
                }
                else
                {
                    step = 1d;
                }
                bool centered;
                if ((scaleInfo.m_dwTypeProp & GalleryProp.Centered) == GalleryProp.None)
                {
                    centered = false;
                }
                else
                {
                    centered = !scaleInfo.m_bUseXData;
                }
                // Centred galleries place points half a spacing in and span one spacing less.
                // Example: spacing 20 with 10 marks gives offset 10 and width 180, against 0 and
                // 200 when not centred.
                int offset = centered ? scaleInfo.m_xyDist/2 : 0;
                int scrollAmount = (int) -(scroll*step*axis.PixelsPerUnit);
                int width = centered
                                ? scaleInfo.m_xyDist*(scaleInfo.m_nNumMark - 1)
                                : scaleInfo.m_xyDist*scaleInfo.m_nNumMark;
                int labelSize;
                if (showLabels)
                {
                    var graphics = new GraphicsEx(CreateGraphics());
                    labelSize = axis.GetRequiredSize(scaleInfo, graphics);
                    graphics.Dispose();
                }
                else
                {
                    // Without labels, a fixed margin of 6 pixels is added.
                    labelSize = 6;
                }
                // Horizontal charts scroll vertically over a strip widened left by the label size
                // and ending at the plot bottom. Other charts scroll horizontally over a strip
                // extended down by the label size.
                if (scaleInfo.m_bHorizontal)
                {
                    scrollRect.X -= labelSize;
                    scrollRect.Width += labelSize;
                    scrollRect.Height -= offset;
                    scrollRect.Y = scrollRect.Bottom - width + 1;
                    DrawingHelpers.ScrollControl(this, 0, -scrollAmount, scrollRect, DrawMode2.Invalidate | DrawMode2.Erase);
                }
                else
                {
                    scrollRect.Height += labelSize;
                    scrollRect.X += offset + 1;
                    scrollRect.Width = width - 1;
                    DrawingHelpers.ScrollControl(this, scrollAmount, 0, scrollRect, DrawMode2.Invalidate | DrawMode2.Erase);
                    // After the move, marker-sized strips at the area's edges are invalidated so
                    // that markers straddling those edges are redrawn whole.
                    Rectangle invalidRect = scrollRect;
                    int markerSize;
                    if ((scaleInfo.m_dwTypeProp & GalleryProp.Marker) != GalleryProp.None)
                    {
                        markerSize = chart.AllSeries.Attributes.markerSize;
                    }
                    else
                    {
                        markerSize = 0;
                    }
                    if (centered)
                    {
                        invalidRect.X = scrollRect.X - markerSize - 1;
                        invalidRect.Width = markerSize + 2;
                        Invalidate(invalidRect);
                        invalidRect.X = scrollRect.Right - 1;
                        invalidRect.Width = markerSize + 2;
                        Invalidate(invalidRect);
                        invalidRect = new Rectangle(scrollRect.X - markerSize - 1, scrollRect.Y - markerSize - 1,
                                                    scrollRect.Width + (markerSize + 1)*2, (markerSize + 1)*2);
                        Invalidate(invalidRect);
                        if (!showLabels)
                        {
                            invalidRect.Y = scrollRect.Bottom;
                            Invalidate(invalidRect);
                        }
                    }
                    // Label strips below the plot are invalidated from each side up to one axis
                    // step inward, so labels that enter or leave are redrawn.
                    if (showLabels)
                    {
                        invalidRect.Y = scaleInfo.m_rcChart.bottom + 1;
                        invalidRect.Height = scaleInfo.m_rcControl.bottom - invalidRect.Y;
                        int stepPixels = (int) Math.Abs(axis.CurrentStep*axis.PixelsPerUnit);
                        invalidRect.X = scaleInfo.m_rcControl.left;
                        invalidRect.Width = scaleInfo.m_rcChart.left + stepPixels - invalidRect.X;
                        Invalidate(invalidRect);
                        invalidRect.X = scaleInfo.m_rcChart.right - stepPixels;
                        invalidRect.Width = scaleInfo.m_rcControl.right - invalidRect.X;
                        Invalidate(invalidRect);
                    }
                }
                if (dragMode != DragMode.None)
                {
                    DrawTrackingFeedback();
                }
            }
            catch (SecurityException)
            {
                // If scrolling throws SecurityException, the whole image is repainted instead.
                RequestRepaint();
            }
        }

        public override Rectangle DisplayRectangle
        {
            get
            {
                return displayRect;
            }
        }

        /// <summary>
        /// Exposes the protected SetStyle to other code in the assembly.
        /// </summary>
        internal void SetControlStyle(ControlStyles style, bool value)
        {
            SetStyle(style, value);
        }

        private void SetTrackCursor(UITrackDirection direction)
        {
            // None and any unlisted direction leave the cursor unchanged; Cross uses the split
            // cursor.
            switch (direction)
            {
                case UITrackDirection.Horizontal:
                    Cursor = Cursors.SizeWE;
                    break;
                case UITrackDirection.HorizontalVertical:
                    Cursor = Cursors.SizeAll;
                    break;
                case UITrackDirection.Vertical:
                    Cursor = Cursors.SizeNS;
                    break;
                case UITrackDirection.Cross:
                    SetSplitCursor();
                    break;
            }
        }

        private void RestoreCursor()
        {
            Cursor = chart.Cursor;
        }

        private void SetHandCursor()
        {
            Cursor = Cursors.Hand;
        }

        private void SetSplitCursor()
        {
            // Horizontal charts use the vertical split cursor and the rest use the horizontal one.
            Cursor = scaleInfo.m_bHorizontal ? Cursors.VSplit : Cursors.HSplit;
        }

        private void SetZoomCursor()
        {
            Cursor = zoomCursor;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            toolTips.Enter(this, this);
            highlightManager.OnMouseEnter(this);
            chart.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // While a drag is tracked, leaving the surface does not reset the tooltip controller
            // or the highlight manager.
            if (tracker == null)
            {
                toolTips.Leave();
                highlightManager.OnMouseLeave(this);
            }
            chart.OnMouseLeave(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            // Hover highlighting runs only with no tracker, no extension owning moves, and no drag
            // of the surface's own.
            if (tracker == null)
            {
                if (!extensionHandled)
                {
                    if (dragMode == DragMode.None)
                    {
                        highlightManager.OnMouseHover(this, this);
                    }
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (chart.IsDesignMode)
            {
                // A disabled control receives no mouse input, so the surface stays inert in the
                // designer.
                Enabled = false;
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Lets the tooltip controller react to the lost handle and closes any credit bubble
            // along with the window.
            toolTips.HandleDestroyed(e);
            if (creditBubble != null)
            {
                creditBubble.Dispose();
                creditBubble = null;
            }
        }

        internal void RefreshChart()
        {
            chart.UpdateHighlight(true);
        }

        internal void ShowContextMenu(Point location, IUIObject target, bool screenCoordinates)
        {
            // A null target means the surface. Screen coordinates are converted first. Nothing
            // happens when context menus are off or the target reports menu -1.
            if (target == null)
            {
                target = this;
            }
            if (screenCoordinates)
            {
                location = PointToClient(location);
            }
            if (!chart.ContextMenus)
            {
                return;
            }
            int menu = target.GetCommandMenu();
            if (menu == -1)
            {
                return;
            }
            // The menu host is created once. While the chart highlights, a hidden zero-size relay
            // child receives the menu messages.
            if (contextMenuHost == null)
            {
                if (((IHighlightManager) chart.Highlight).Mode != HighlightModes.None)
                {
                    CreateMessageRelay();
                }
                else
                {
                    contextMenuHost = this;
                }
            }
            // With the relay as host, the active object is highlighted while the menu is open, and
            // RefreshChart updates the highlight again afterwards.
            if (contextMenuHost != this)
            {
                chart.HighlightObject(activeObject);
            }
            ((ICommandCollection) chart.Commands).ShowCommandMenu(null, menu, contextMenuHost, location, null,
                                                                  CommandMenuFlags.ExternalHandler, target);
            // The menu has closed when ShowCommandMenu returns; Mono sends the relay no WM_EXITMENULOOP.
            RefreshChart();
        }

        private void CreateMessageRelay()
        {
            // Added as a child of the surface and shown at zero size.
            contextMenuHost = new MessageRelayControl(this);
            contextMenuHost.Size = new Size(0, 0);
            Controls.Add(contextMenuHost);
            contextMenuHost.Visible = true;
        }

        AxisPageBase[] IPropertyPageProvider.CreatePages(ControlFactory factory)
        {
            // Builds three pages in a fixed order (general, series, axis), and makes sure the
            // strings resources are loaded before any page reads them.
            AxisPageBase[] pages = new AxisPageBase[3];
            chart.EnsureStringsResources();
            pages[0] = new ChartSettingsPanel(chart.LoadResourceSet("UI.GeneralPage", typeof (ResourceSetOptimized)));
            pages[1] = new SeriesPropertyPage(chart.LoadResourceSet("UI.SeriesPage", typeof (ResourceSetOptimized)));
            pages[2] = new AxisSettingsPage(chart.LoadResourceSet("UI.AxisPage", typeof (ResourceSetOptimized)));
            return pages;
        }

        internal void InvalidateMarkers(int point, GalleryProp typeProp, bool wrap, bool selected, int inflate)
        {
            // Finds the marker rectangle of one point by asking a painter set to that point and
            // gallery properties.
            var painter = new SeriesMarkPainter(chart, false, false) {m_currentPoint = point, m_dwTypeProp = typeProp};
            Rectangle bounds;
            painter.HitTestMarker(new Point(0, 0), true, out bounds, selected);
            bool isFirst = point == scaleInfo.m_nScrollPos;
            // With wrap on a point that is not first, the rectangle also covers one spacing back
            // toward the previous point. That is upward in horizontal charts and leftward in the
            // others.
            if (!isFirst && wrap)
            {
                if (scaleInfo.m_bHorizontal)
                {
                    bounds.Height += scaleInfo.m_xyDist;
                }
                else
                {
                    bounds.X -= scaleInfo.m_xyDist;
                    bounds.Width += scaleInfo.m_xyDist;
                }
            }
            if (inflate != 0)
            {
                bounds.Inflate(inflate, inflate);
            }
            ScaleInfoBase info = scaleInfo;
            // Sets the Image flag so that a cached bitmap is rebuilt on the next paint.
            info.m_pendingUpdates = info.m_pendingUpdates | RepaintFlags.Image;
            Invalidate(bounds);
            // Wrap on the first visible point also invalidates the last visible marker. Example:
            // m_nScrollPos 5 and m_nNumMark 10 give point 5 + 10 - 1 = 14.
            if (isFirst && wrap)
            {
                painter.m_currentPoint = scaleInfo.m_nNumMark + scaleInfo.m_nScrollPos - 1;
                painter.HitTestMarker(new Point(0, 0), true, out bounds, selected);
                if (inflate != 0)
                {
                    bounds.Inflate(inflate, inflate);
                }
                Invalidate(bounds);
            }
        }

        /// <summary>
        /// None outside the surface's own drags, Drag for crosshairs, Zoom for a zoom rectangle.
        /// </summary>
        private enum DragMode
        {
            None,
            Drag,
            Zoom
        }
    }
}
