/*
 * Base class for bars that dock to one side of a frame, each drawn into its own host control.
 * Layout runs through the explicit IDockableBar.RecalcLayout: it takes the bar's thickness from
 * the frame's remaining rectangle, moves that rectangle's edge inward, and places the host
 * control. Paint then shrinks the bar's rectangle by ambient margins, title insets and adornment
 * insets to get the client area and calls the subclass's PaintClient. The ignoreLayout counter and
 * the DockChanged, LayoutPending, MarginsChanged and ResizeSuspended state bits decide which steps
 * the next layout or paint pass redoes. The ambient, set through SetAmbient, supplies colors,
 * fonts, margins and unit conversion, and receives requests to redo the frame's layout.
 */
namespace DravoTec.WinForms {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Provides the base functionality of bar elements. Apply <see cref="Dock"/> value to position a bar.
	/// </summary>
	public abstract class DockableBar : Internal.IDockableBar, IToolTipSource, IRequiresFrameAmbient, IFrameAmbient, IDisposable {
		/// <summary>
		/// Bit tested against the internal adornment's Flags in UpdateAdornmentInternalLayout; when
		/// it is present the bar sets BarFlags.InternalLine, which changes how RecalcLayout adjusts
		/// the background rectangle.
		/// </summary>
		private const int AdornmentInternalLine = 8;
		/// <summary>
		/// Applied to the RepaintFlags passed to UpdateMargin, and passed to
		/// titles.CountLayoutItems: only these bits mark the title margins as changed.
		/// </summary>
		private const int MarginRepaintMask = 15;

		/// <summary>
		/// The control the bar sizes, shows, invalidates and measures text with. It is created in
		/// the constructor and disposed in Dispose.
		/// </summary>
		private DockableBarHost		host;

		/// <summary>
		/// Assigned only by SetAmbient. Paint, the best-size step of RecalcLayout, and the
		/// forwarding members read it without a null check, so those paths need SetAmbient to have
		/// run first.
		/// </summary>
		private IFrameAmbient		ambient;
		/// <summary>
		/// Assigned by AddToFrame. PreparePaintInfo gets adornment info from it, and IgnoreResize
		/// reports true while it is null.
		/// </summary>
		private IFrame				frame;

		private AmbientColor		ambientBackColor;

		private DockArea			dock;					//	Dock area
		private DockBorder			border;					//	Border

		/// <summary>
		/// Backing field for Visible. HandleSerializing writes it directly, without the side
		/// effects of the Visible setter.
		/// </summary>
		private bool				visible;				//	Serialized Visible flag
		private bool				autoSize;				//	Serialized AutoSize flag
		/// <summary>
		/// Requested width including border insets; -1 means none is stored. RecalcLayout reuses it
		/// as the thickness of a vertical bar when the dock changes and AutoSize is off.
		/// </summary>
		private int					width;					//	Serialized Width
		private int					height;					//	Serialized Height

		private TitleCollection		titles;

		/// <summary>
		/// Suspension counter. While it is nonzero, RecalcFrameLayout does not ask the ambient to
		/// redo layout, and IgnoreResize reports true. Every increment in this class is paired with
		/// a decrement in the same method.
		/// </summary>
		private int					ignoreLayout;			//	IgnoreLayout

		/// <summary>
		/// Configuration bits such as Compact, PlotAreaOnly, CompactPaint, InternalLine and
		/// SupportTitles. Some are derived, for example CompactPaint in GetSerializedDefaults and
		/// InternalLine in UpdateAdornmentInternalLayout.
		/// </summary>
		private BarFlags			flags;

		/// <summary>
		/// Pending-work bits. Setters and UpdateMargin raise them; RecalcLayout and Paint clear
		/// them when they redo the matching step.
		/// </summary>
		private BarState			state;					//	DispState

		/// <summary>
		/// Gap in logical units; LogicalToPhysical converts it before it is added to the thickness
		/// or taken from the client area.
		/// </summary>
		private int					externalGap;			//	ExternalGap

		private Size				internalGap;			//	InternalGap
		/// <summary>
		/// The negated r2 extent returned by the adornment's RecalcLayout. RecalcLayout offsets the
		/// background rectangle by it when InternalLine is not set.
		/// </summary>
		private int					internalLineOffset;		//	InternalLine offset
		private int					zOrder;					//	ZOrder

		/// <summary>
		/// Per-side margins of the internal adornment. right and bottom are stored as positive
		/// distances from the far edges.
		/// </summary>
		private RECT				adornmentInset;			//	Adornment inset
		/// <summary>
		/// Per-side margins reserved for titles, taken from the rectangle filled by
		/// CountLayoutItems.
		/// </summary>
		private RECT				titlesInset;			//	Titles inset
		/// <summary>
		/// Minimum width returned by CountLayoutItems; the best-size step of RecalcLayout never
		/// makes the bar narrower than this.
		/// </summary>
		private int					titlesWidth;

		/// <summary>
		/// Bar rectangle including borders. Its size is the requested size before clamping, and
		/// Paint subtracts it from the remaining paint area.
		/// </summary>
		private Rectangle			barRect;
		/// <summary>
		/// Client rectangle from the last RecalcLayout; it equals the host control's bounds.
		/// </summary>
		private Rectangle			clientRect;
		/// <summary>
		/// Content area computed by Paint after all insets and gaps; ContainsPoint tests against
		/// it.
		/// </summary>
		private Rectangle			paintRect;
		/// <summary>
		/// Client location from the last layout, copied into adornmentInfo.ptOffset when only
		/// border lines are painted.
		/// </summary>
		private Point				offset;

		/// <summary>
		/// The counter is raised while Init runs and the host is created, so nothing in
		/// construction triggers a frame layout.
		/// </summary>
		protected DockableBar(ElementColor backColor) {
			ignoreLayout++;
			Init(backColor);
			host = new DockableBarHost(this);
			ignoreLayout--;
		}

		/// <summary>
		/// Subclass drawing step; Paint calls it last, with paintInfo.rClient already reduced to
		/// the area left after titles.
		/// </summary>
		protected abstract bool PaintClient(PaintBar paint, ref PaintInfo paintInfo);

		/// <summary>
		/// Receives every BarEvent that IDockableBar.BarEvent does not handle itself, plus the
		/// ChangeDock, BestSize, PrepareGraphics, Init, VisibleChanged and ChangeClient events
		/// raised here. For ChangeDock, a nonzero return is used as the bar's thickness.
		/// </summary>
		protected abstract int OnBarEvent(BarEvent barEvent, object value);

		protected abstract DockBorder DefaultDockBorder {
			get;
		}

		protected abstract DockArea DefaultDock {
			get;
		}

		/// <summary>
		/// Runs after SetAmbient, passing the ambient to the host only as an IChartHost, so the
		/// result of the cast may be null.
		/// </summary>
		private void OnAmbientChanged() {
			host.SetAmbientForeColor(Ambient as IChartHost);
		}

		/// <summary>
		/// On load the counter suspends layout while stored sizes are applied. That happens only in
		/// designer mode and only for values of 0 or more, since -1 means none was stored.
		/// </summary>
		protected void Serialize(bool saving, IPersistBase persistence) {
			HandleSerializing(saving, persistence);

			if (!saving) {
				ignoreLayout++;

				if ((persistence.Flags & PersFlags.Designer) != 0) {
					if (width >= 0)
						AmbientSetWidthActive(width, true);
					// The height goes through the same helper with fWidth false, which adds the
					// vertical border insets and updates barRect.Height and height.
					if (height >= 0)
						AmbientSetWidthActive(height, false);
				}
				ignoreLayout--;
			}
		}

		/// <summary>
		/// Wraps graphics for the host control. UpdateTitles disposes what it gets from here.
		/// </summary>
		protected IGraphicsEx CreateGraphics() {
			return new GraphicsEx(this.host.CreateGraphics());
		}

		/// <summary>
		/// Target control to draw a bar to.
		/// </summary>
		protected internal System.Windows.Forms.Control Control {
			get { return host; }
		}

		/// <summary>
		/// Forces the redrawing of a bar element.
		/// </summary>
		/// <param name="r">New rectangle whose contents are to be repainted.</param>
		protected void Repaint(Rectangle r) {
			host.Invalidate(r);
		}

		/// <summary>
		/// Resets the host's tracked mouse state.
		/// </summary>
		protected void ResetMouseEventArgs() {
			host.Init();
		}

		/// <summary>
		/// Gets or sets the capturing state of the bar element.
		/// </summary>
		protected bool Capture {
			// A flag in state only; this class never touches the host's own Control.Capture.
			get { return ((state & BarState.Capturing) != 0); }
			set {
				if (value)
					state |= BarState.Capturing;
				else
					state &= ~BarState.Capturing;
			}
		}

		/// <summary>
		/// Stores an explicit size and turns AutoSize off, which clears ResizeSuspended. Border
		/// sizes are added so the stored value includes borders. Example: adornment insets of 2 and
		/// 2 plus title insets of 0 and 10 give 14, so Width = 100 makes barRect.Width and width
		/// 114.
		/// </summary>
		private void AmbientSetWidthActive(int Value, bool fWidth) {
			AutoSize = false;
			Size sizeBorders = GetBorderSize();

			if (fWidth) {
				barRect.Width = Value + sizeBorders.Width;
				width = barRect.Width;
			}
			else {
				barRect.Height = Value + sizeBorders.Height;
				height = barRect.Height;
			}
		}

		/// <summary>
		/// Builds paint parameters covering the host's whole client area; adornment data comes from
		/// the frame when there is one.
		/// </summary>
		private PaintInfo PreparePaintInfo(IGraphicsEx gx) {
			PaintInfo paintInfo = new PaintInfo();

			paintInfo.gx = gx;
			paintInfo.r = paintInfo.rAll = paintInfo.rClient = host.ClientRectangle;

			if (frame != null) {
				paintInfo.adornment = frame.GetAdornmentInfo(ref paintInfo.adornmentInfo);
			}

			//	dock bordering info
			paintInfo.adornmentInfo.clrExternal = paintInfo.adornmentInfo.clrBack;
			paintInfo.adornmentInfo.ptOffset = this.offset;
			paintInfo.adornmentInfo.dockBorder = border;

			return paintInfo;
		}

		#region DockableBar Paint Outside PaintBar()

		/// <summary>
		/// Paints only the background of a given rectangle. Non-internal borders let the adornment
		/// host paint it; the internal border paints the adornment background with BackColor.
		/// </summary>
		internal void PaintBackgroundArea(IGraphicsEx gx, Rectangle rect) {
			PaintInfo paintInfo = PreparePaintInfo(gx);
			paintInfo.r = rect;

			if (border != DockBorder.Internal)
				paintInfo.adornmentInfo.host.PaintBackground(ref paintInfo, ref paintInfo.r, border);
			else
				DrawingHelpers.PaintAdornment(ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);
		}

		/// <summary>
		/// Paints the bar from outside the normal paint pass, starting from fresh paint info for
		/// the host's client area.
		/// </summary>
		internal void PaintWithInfo(IGraphicsEx gx, PaintBar paintBar) {
			PaintInfo paintInfo = PreparePaintInfo(gx);
			Paint(paintBar, ref paintInfo);
		}

		#endregion

		internal Rectangle DisplayRectangle {
			get { return this.host.DisplayRectangle; }
		}

		/// <summary>
		/// Setting this replaces barRect without any layout, so the next Paint subtracts the new
		/// size from its area.
		/// </summary>
		internal Rectangle DisplayRectangleWithBorders {
			get { return this.barRect; }
			set { this.barRect = value; }
		}

		/// <summary>
		/// Returns false only when all of these hold: the counter is zero, ResizeSuspended is set,
		/// a frame is attached, and the frame's own counter is zero.
		/// </summary>
		internal bool IgnoreResize {
			get {
				if (ignoreLayout != 0)
					return true;

				if ((state & BarState.ResizeSuspended) == 0)
					return true;

				if (frame == null)
					return true;

				return frame.IgnoreLayout != 0;
			}
		}

		protected string GetId() {
			return null;
		}

		#region IDockableBar Members

		/// <summary>
		/// If the bar needs sizing, the counter is raised around SetBounds, so any
		/// RecalcFrameLayout reached from the resize does not start another frame layout. With
		/// LayoutFlag.NoVisible the layout values are computed and stored, but the host is neither
		/// moved nor repainted.
		/// </summary>
		void Internal.IDockableBar.RecalcLayout(BarLayoutEventArgs e) {
			bool fNeedAutoSize = RecalcLayout(e, barRect.Size);
			if ((e.m_flags & LayoutFlag.NoVisible) == 0) {
				if (fNeedAutoSize)
					ignoreLayout++;
				host.SetBounds(e.m_rectLastBarClient.X, e.m_rectLastBarClient.Y, e.m_rectLastBarClient.Width, e.m_rectLastBarClient.Height);
				if (fNeedAutoSize)
					ignoreLayout--;
				Repaint();
			}
		}

		bool Internal.IDockableBar.Paint(PaintBar eBar, ref PaintInfo paintData) {
			return Paint(eBar, ref paintData);
		}

		/// <summary>
		/// Refuses only interactive paint requests, and only when the bar is flagged
		/// InteractiveOnly.
		/// </summary>
		bool Internal.IDockableBar.PaintTest(PaintBar eBar) {
			if ((eBar & PaintBar.Interactive) != 0) {
				if ((flags & BarFlags.InteractiveOnly) != 0) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Repaint, ParentVisible and SetDoubleBuffer are handled here and return 0; every other
		/// code goes to OnBarEvent. For the last two, lParam must be a boxed bool or the cast
		/// throws.
		/// </summary>
		int Internal.IDockableBar.BarEvent(BarEvent eCode, object lParam) {
			switch (eCode) {
				case BarEvent.Repaint:
					Repaint();
					return 0;

				case BarEvent.ParentVisible:
					// A parent that becomes visible clears HiddenByParent; a hidden parent sets
					// it.
					if (!(bool) lParam)
						state &= ~BarState.HiddenByParent;
					else
						state |= BarState.HiddenByParent;
					return 0;

				case BarEvent.SetDoubleBuffer:
					host.SetDoubleBuffered((bool) lParam);
					return 0;
			}
			return OnBarEvent(eCode, lParam);
		}

		/// <summary>
		/// Uses the content area from the last Paint, so it returns false before the first paint.
		/// </summary>
		internal bool ContainsPoint(int x, int y) {
			return paintRect.Contains(x, y);
		}

		object Internal.IDockableBar.Control {
			get { return host; }
		}

		IHitTestElement IHitTest.HitTest(int x, int y) {
			return null;
		}

		#endregion IDockableBar

		#region IToolTipSource Members

		bool IToolTipSource.IsToolTipEnabled() {
			return false;
		}

		string IToolTipSource.GetToolTipText(Point point) {
			return null;
		}

		#endregion IToolTipSource

		/// <summary>
		/// Gets or sets a value indicating whether the bar element is displayed.
		/// </summary>
		[EldevexDescription("DockableBar.Visible"),
		NotifyParentProperty(true)]
		public virtual bool Visible {
			get { return visible; }
			// The order matters: the host is shown or hidden first, then layout is requested with
			// re-sizing, then the subclass and the subscribers are told.
			set {
				visible = value;
				host.Visible = visible;
				RecalcFrameLayout(true);
				OnBarEvent(BarEvent.VisibleChanged, visible);
				OnVisibleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the bar element should automatically resize itself.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoSize {
			get { return autoSize; }
			// Turning AutoSize on marks layout and best size as pending and requests a frame
			// layout. Turning it off only drops a pending best-size pass, so the current size
			// stays.
			set {
				autoSize = value;
				if( value ) {
					RecalcFrameLayout( true );
				} else
					state &= ~BarState.ResizeSuspended;
			}
		}

		/// <summary>
		/// Gets or sets the bar element's width.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Width {
			// The getter returns the host control's actual width, while the setter stores a
			// requested width plus borders and turns AutoSize off.
			get { return host.Width; }
			set {
				AmbientSetWidthActive(value, true);
				RecalcFrameLayout(false);
			}
		}

		/// <summary>
		/// Gets or sets the bar element's height.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Height {
			get { return host.Height; }
			set {
				AmbientSetWidthActive(value, false);
				RecalcFrameLayout(false);
			}
		}

		/// <summary>
		/// Gets or sets the side to which the bar element is docked to.
		/// </summary>
		[EldevexDescription("DockableBar.DockArea"),
		NotifyParentProperty(true)]
		public DockArea Dock {
			get { return dock; }
			// All three bits are needed: DockChanged makes RecalcLayout consult ChangeDock and the
			// stored sizes, LayoutPending rebuilds the adornment insets for the new side, and
			// MarginsChanged re-measures the titles.
			set {
				dock = value;

				state |= (BarState.DockChanged | BarState.MarginsChanged | BarState.LayoutPending);
				RecalcFrameLayout(true);
			}
		}

		protected internal void Repaint() {
			host.Invalidate();
		}

		void IDisposable.Dispose() {
			Dispose(true);
		}

		/// <summary>
		/// Titles exist only when deserialized or first read through Titles; the host is always
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (titles != null) {
				((IDisposable)titles).Dispose();
			}
			this.host.Dispose();
		}

		#region Init/serialization/accessors

		/// <summary>
		/// New bars start hidden and docked at the top, with DockChanged and LayoutPending set so
		/// the first layout runs every step.
		/// </summary>
		private void Init(ElementColor backColor) {
			visible = false;
			flags = BarFlags.New;
			this.dock = DockArea.Top;
			this.state = BarState.DockChanged | BarState.LayoutPending;
			this.barRect = new Rectangle(0, 0, 0, 0);

			this.ambientBackColor = new AmbientColor(backColor);
		}

		private void HandleSerializing(bool saving, IPersistBase persistence) {
			// Clears the overrideAutoSize flag bit at the start of every pass. The local with the
			// same name is computed separately below.
			flags &= ~BarFlags.overrideAutoSize;

			bool overrideAutoSize = false;

			// The same call reads when loading and writes when saving; the third argument is the
			// default.
			persistence.Serialize("Visible", ref visible, DefaultVisible);
			persistence.Serialize("ZOrder", ref zOrder, zOrder);
			ambientBackColor.Serialize("BackColor", saving, persistence);
			dock = (DockArea)persistence.Serialize("Dock", dock, DefaultDock);
			border = (DockBorder)persistence.Serialize("DockBorder", border, DefaultDockBorder);

			// Titles are persisted only for bars flagged SupportTitles.
			if ((flags & BarFlags.SupportTitles) != 0) {
				titles = (TitleCollection)persistence.Serialize("Titles", titles, "TitleCollection", ObjFlags.DataSource);
			}

			persistence.Serialize("AutoSize", ref autoSize, true);
			// Designer persistence treats AutoSize specially. When saving an auto-sized bar, Width
			// and Height are not written. When loading, both start at -1 so that only stored
			// values can override them.
			overrideAutoSize = ((persistence.Flags & PersFlags.Designer) != 0);
			if (overrideAutoSize && !saving && autoSize) {
				height = width = -1;
			}
			if (!overrideAutoSize || !saving || !autoSize) {
				persistence.Serialize("Width", ref width, -1);
				persistence.Serialize("Height", ref height, -1);
			}
			if (!saving) {
				// Any stored width or height turns AutoSize off in designer loads; a bar that is
				// not auto-sized then drops a pending best-size pass.
				if (overrideAutoSize && (width != -1 || height != -1)) {
					autoSize = false;
				}
				if (overrideAutoSize && !autoSize) {
					state &= ~BarState.ResizeSuspended;
				}

				// Recomputes CompactPaint from the loaded border and flags and marks layout
				// pending, re-arming best size when AutoSize is on. The loaded titles then get
				// this bar as their frame ambient.
				this.GetSerializedDefaults();

				Internal.AmbientUtils.SetFrameAmbient(titles, this);
			}
		}

		/// <summary>
		/// Draws bar element.
		/// </summary>
		/// <param name="paintBar">Determines the kind of painting.</param>
		/// <param name="paintInfo">Reference to parameters used for painting.</param>
		/// <param name="adornmentFlags">Indicates painting criteria.</param>
		/// <param name="adornmentRect">Adornment drawing rectangle.</param>
		/// <param name="isInstalled">Indicates, if the background of the bar element is painted.</param>
		/// <param name="rPaint">Painting rectangle.</param>
		private void DrawAdornment(PaintBar paintBar, AdornmentItem adornmentFlags, ref Rectangle adornmentRect, ref PaintInfo paintInfo, bool isInstalled, ref Rectangle rPaint) {
			// The internal adornment's background is saved here and restored at the end, because
			// Draw receives adornmentInfo by reference and may replace it.
			IAdornment adornment = paintInfo.adornment;
			IAdornment adornmentBack = paintInfo.adornmentInfo.adornmentBack;

			// Without a background the color is transparent and bNoBack is set, so the adornment
			// draws only its lines.
			if (isInstalled) {
				paintInfo.adornmentInfo.clrBack = BackColor;
			}
			else {
				paintInfo.adornmentInfo.clrBack = Color.Transparent;
				paintInfo.adornmentInfo.bNoBack = true;
			}

			paintInfo.adornmentInfo.bNoAdornment = ((paintBar & PaintBar.ClientBasic) == 0);
			paintInfo.adornmentInfo.dockBorder = border;

			// The offset is set only for line-only passes without the client, and the test reads
			// paintInfo.paintBar rather than the paintBar argument.
			if ((paintInfo.paintBar & PaintBar.Client) == 0 && (paintInfo.paintBar & PaintBar.Lines) != 0)
				paintInfo.adornmentInfo.ptOffset = this.offset;
			else
				paintInfo.adornmentInfo.ptOffset = new Point(0,0);

			// Passes the dock side to the adornment as an int in nParam.
			paintInfo.adornmentInfo.nParam = (int)(this.dock);

			if (adornment != null) {
				adornment.Draw(
					adornmentFlags,
					paintInfo.gx,
					ref adornmentRect,
					ref paintInfo.adornmentInfo,
					ref paintInfo
					);
			}

			paintInfo.adornmentInfo.adornmentBack = adornmentBack;
		}

		/// <summary>
		/// Adds all dimensions of the individual borders to the final size.
		/// </summary>
		/// <returns>Size incremented by borders.</returns>
		private Size GetBorderSize() {
			// Sums the adornment and title insets per axis. Example: adornment insets of 2 on each
			// side and a title top inset of 12 give Size(4, 16).
			return new Size(this.adornmentInset.left + this.adornmentInset.right + this.titlesInset.left + this.titlesInset.right, this.adornmentInset.top + this.adornmentInset.bottom + this.titlesInset.top + this.titlesInset.bottom);
		}

		/// <summary>
		/// Clears MarginsChanged first, then measures the titles with temporary graphics. The
		/// rectangle filled by CountLayoutItems holds four margins, not a rectangle: X and Y become
		/// the left and top insets, Width and Height the right and bottom insets.
		/// </summary>
		private void UpdateTitles() {
			state &= ~BarState.MarginsChanged;

			if (titles != null) {
				IGraphicsEx gr = CreateGraphics();

				Rectangle r = new Rectangle(0, 0, 0, 0);
				this.titlesWidth = titles.CountLayoutItems(gr, (RepaintFlags)MarginRepaintMask, ref r);

				this.titlesInset.left = r.X;
				this.titlesInset.top = r.Y;

				this.titlesInset.right	= r.Width;
				this.titlesInset.bottom	= r.Height;

				gr.Dispose();
			} else
				this.titlesInset = new RECT(0,0,0,0);
		}

		/// <summary>
		/// Clears LayoutPending. A null adornment means no insets and no internal line.
		/// </summary>
		private void UpdateAdornmentInternalLayout(IAdornment adornmentInternal) {
			state &= ~BarState.LayoutPending;

			if (adornmentInternal == null) {
				this.adornmentInset = new RECT(0, 0, 0, 0);
				this.flags &= ~BarFlags.InternalLine;
				return;
			}

			Rectangle r1 = new Rectangle(0,0,0,0);
			Rectangle r2 = r1;

			// With DockBorder.None, r1 and r2 stay zero, so the insets come out zero, but the
			// InternalLine flag is still read from the adornment. CompactPaint selects drawing the
			// line instead of measuring it.
			if (border != DockBorder.None) {
				AdornmentItem itemAdornmentState = ((this.flags & BarFlags.CompactPaint) != 0) ? AdornmentItem.AdornmentDrawLine : AdornmentItem.AdornmentMeasureLine;
				adornmentInternal.RecalcLayout(itemAdornmentState, ref r1, ref r2, (int)dock);
			}

			if (((int)adornmentInternal.Flags & AdornmentInternalLine) != 0)
				flags |= BarFlags.InternalLine;
			else
				flags &= ~BarFlags.InternalLine;

			// r1 starts as an empty rectangle at the origin and comes back moved and resized. Its
			// left and top give the near insets, and the negated right and bottom edges give the
			// far insets. Example: X = 2 and Width = -5 give right = 5 - 2 = 3.
			this.adornmentInset.left = r1.X;
			this.adornmentInset.top = r1.Y;
			this.adornmentInset.right = -r1.Width - r1.X;
			this.adornmentInset.bottom = -r1.Height - r1.Y;

			// Only the thickness of r2 along the docking axis is kept; a dock value outside the
			// four sides leaves the old offset.
			if (IsVertical)
				internalLineOffset = -r2.Width;
			else if (IsHorizontal)
				internalLineOffset = -r2.Height;
		}

		/// <summary>
		/// Deflates the supplied rectangle by the title borders and, optionally, by the adornment borders.
		/// </summary>
		/// <param name="inOutRect">The reference to the bar's rectangle.</param>
		/// <param name="includeAdornment">Indicates, that the adornment borders should be substracted too.</param>
		internal void DeflateClientRect(ref Rectangle inOutRect, bool includeAdornment) {
			// Adornment insets are removed first, then title insets.
			if (includeAdornment) {
				this.adornmentInset.DeflateRectangle(ref inOutRect);
			}
			this.titlesInset.DeflateRectangle(ref inOutRect);
		}

		private void GetSerializedDefaults() {
			// CompactPaint holds when the border is not Internal and Compact or PlotAreaOnly is
			// set. Callers rely on this to mark layout pending, and best size too when AutoSize is
			// on.
			if (border != DockBorder.Internal && (flags & (BarFlags.Compact | BarFlags.PlotAreaOnly)) != 0) {
				flags |= BarFlags.CompactPaint;
			} else
				flags &= ~BarFlags.CompactPaint;

			this.state |= BarState.LayoutPending;
			if (autoSize)
				this.state |= BarState.ResizeSuspended;
		}

		#endregion serialization/accessors

		internal Rectangle ClientRectangle { get { return this.clientRect; } }

		/// <summary>
		/// Recalculate bar layout.
		/// </summary>
		/// <param name="barLayoutEx">Reference to recalculation context data.</param>
		/// <param name="size">Current size of the bar.</param>
		/// <returns>Indication, if the bar should be autosized.</returns>
		private bool RecalcLayout(BarLayoutEventArgs barLayoutEx, Size size) {
			bool fNeedAutoSize = false;
			int dockResult = 0;

			Size borderSize;
			IAdornment adornmentInternal;
			Size sizeRequested;
			int nExtent, nBackEdge;
			int X, Y;

			bool isHorizontal = IsHorizontal;
			bool isVertical = IsVertical;
			bool fNeedAutoSizedSize = this.autoSize;

			// After a dock change the subclass may dictate a thickness. Otherwise, if AutoSize is
			// off, the stored height or width is reused; with none stored, the bar falls back to
			// auto sizing.
			if ((state & BarState.DockChanged) != 0) {
				state &= ~BarState.DockChanged;
				dockResult = OnBarEvent(BarEvent.ChangeDock, null);

				if (!autoSize && dockResult == 0) {
					if (isHorizontal) {
						if (height > 0)
							size.Height = height;
						else
							fNeedAutoSizedSize = true;
					}
					else if (isVertical) {
						if (width > 0)
							size.Width = width;
						else
							fNeedAutoSizedSize = true;
					}
				}
			}

			// Asks the layout context to recalculate, but only when it is collecting drawing data
			// and the border is not Internal.
			if (barLayoutEx.m_bCalcDraw && border != DockBorder.Internal) {
				barLayoutEx.RecalculateLayout();
			}

			borderSize = GetBorderSize();
			// size comes in including borders, so borders are removed from the thickness here and
			// added back later. Example: horizontal, height 40, border height 6 gives 34 here and
			// 40 again below.
			if (isHorizontal) {
				size.Width = barLayoutEx.m_rect.Width;
				if (dockResult != 0)
					size.Height = dockResult;
				else if (!fNeedAutoSizedSize)
					size.Height -= borderSize.Height;
			}
			else if (isVertical) {
				size.Height = barLayoutEx.m_rect.Height;
				if (dockResult != 0)
					size.Width = dockResult;
				else if (!fNeedAutoSizedSize)
					size.Width -= borderSize.Width;
			}

			adornmentInternal = barLayoutEx.m_adornment;

			// A full layout forces the adornment insets to be rebuilt; auto sizing arms the
			// best-size pass.
			if ((barLayoutEx.m_flags & LayoutFlag.FullLayout) != 0)
				this.state |= BarState.LayoutPending;
			if (fNeedAutoSizedSize)
				this.state |= BarState.ResizeSuspended;

			if ((state & BarState.LayoutPending) != 0)
				UpdateAdornmentInternalLayout(adornmentInternal);
			if ((state & BarState.MarginsChanged) != 0)
				UpdateTitles();

			// Measured again because the two updates above may have changed the insets.
			borderSize = GetBorderSize();
			// Best-size pass. The available size is the current size minus ambient margins along
			// the side, used only when PlotAreaOnly is set, and minus borders. After the BestSize
			// event the width is at least titlesWidth, and the thickness becomes best size plus
			// borders plus the physical gap.
			if ((state & BarState.ResizeSuspended) != 0) {
				state &= ~BarState.ResizeSuspended;

				BarBestSize barBestSize = new BarBestSize();
				barBestSize.rTotal = barLayoutEx.m_rect;

				Size marginInternal = new Size(0, 0);
				Size marginExternal = new Size(0, 0);

				if ((flags & BarFlags.PlotAreaOnly) != 0 && ambient != null)
					ambient.GetMargins(ref marginInternal, ref marginExternal);

				barBestSize.nDockPos = barBestSize.nCurrDockPos = dock;

				if (isHorizontal)
					barBestSize.size = new Size(size.Width - marginInternal.Width - marginExternal.Width, size.Height);
				else if (isVertical)
					barBestSize.size = new Size(size.Width, size.Height - marginInternal.Height - marginExternal.Height);

				barBestSize.size.Width -= borderSize.Width;
				barBestSize.size.Height -= borderSize.Height;
				barBestSize.sizeAvail = barBestSize.size;
				barBestSize.gx = barLayoutEx.m_gx;
				barBestSize.bPrint = (barLayoutEx.m_flags & LayoutFlag.Print) != 0;

				OnBarEvent(BarEvent.BestSize, barBestSize);
				barBestSize.size.Width = Math.Max(barBestSize.size.Width, this.titlesWidth);

				int nGap = this.ambient.LogicalToPhysical(this.externalGap);

				// add the best size and the gap to the bar's thickness
				if (isHorizontal)
					size.Height = barBestSize.size.Height + borderSize.Height + nGap;
				else if (isVertical)
					size.Width = barBestSize.size.Width + borderSize.Width + nGap;

				fNeedAutoSize = true;
			}
			else if (fNeedAutoSizedSize) {
				fNeedAutoSize = true;
			}
			else if (isHorizontal) {
				size.Height += borderSize.Height;
			}
			else if (isVertical) {
				size.Width += borderSize.Width;
			}

			// The unclamped size is kept for barRect, while the host gets at most the remaining
			// area. Example: a request of 60 with 45 rows left gives a host height of 45.
			sizeRequested = size;
			size.Width = Math.Min(size.Width, barLayoutEx.m_rect.Width);
			size.Height = Math.Min(size.Height, barLayoutEx.m_rect.Height);
			barLayoutEx.m_rectLastBarClient.Size = size;

			X = barLayoutEx.m_rect.X;
			Y = barLayoutEx.m_rect.Y;

			if (isHorizontal) {
				nExtent = size.Height;

				// Bottom: the band sits at the bottom of the remaining area. Top: it sits at the
				// current top, and the remaining area starts below it. Example: rect (0,0,200,150)
				// and extent 30 put the bar at Y = 0 and leave (0,30,200,120).
				if (dock == DockArea.Bottom) {
					Y = barLayoutEx.m_rect.Bottom - nExtent;
					nBackEdge = barLayoutEx.m_rect.Y - barLayoutEx.m_rectBack.Y;
				}
				else {
					nBackEdge = barLayoutEx.m_rectBack.Bottom;
					barLayoutEx.m_rect.Y += nExtent;

					if (barLayoutEx.m_bCalcDraw) {
						if ((flags & BarFlags.InternalLine) != 0)
							barLayoutEx.m_rectBack.Y = barLayoutEx.m_rect.Y;
						else
							barLayoutEx.m_rectBack.Y += nExtent - internalLineOffset;
					}
				}

				barLayoutEx.m_rect.Height -= nExtent;

				// The background rectangle shrinks by the extent less the internal-line offset.
				// With an internal line it is cut at the remaining area's edge instead, using the
				// far edge saved in nBackEdge.
				if (barLayoutEx.m_bCalcDraw) {
					if ((flags & BarFlags.InternalLine) == 0)
						barLayoutEx.m_rectBack.Height -= nExtent - internalLineOffset;
					else if (dock == DockArea.Top)
						barLayoutEx.m_rectBack.Height = nBackEdge - barLayoutEx.m_rectBack.Y;
					else
						barLayoutEx.m_rectBack.Height = barLayoutEx.m_rect.Height + nBackEdge;
				}
			}
			else if (isVertical) {
				// Same steps as the horizontal case on the X axis: Right docks at the far edge,
				// and any other vertical side takes the near edge.
				nExtent = size.Width;

				if (dock == DockArea.Right) {
					X = barLayoutEx.m_rect.Right - nExtent;
					nBackEdge = barLayoutEx.m_rect.X - barLayoutEx.m_rectBack.X;
				}
				else {
					nBackEdge = barLayoutEx.m_rectBack.Right;
					barLayoutEx.m_rect.X += nExtent;

					if (barLayoutEx.m_bCalcDraw) {
						if ((flags & BarFlags.InternalLine) != 0)
							barLayoutEx.m_rectBack.X = barLayoutEx.m_rect.X;
						else
							barLayoutEx.m_rectBack.X += nExtent - internalLineOffset;
					}
				}

				barLayoutEx.m_rect.Width -= nExtent;

				if (barLayoutEx.m_bCalcDraw) {
					if ((flags & BarFlags.InternalLine) == 0)
						barLayoutEx.m_rectBack.Width -= nExtent - internalLineOffset;
					else if (dock == DockArea.Left)
						barLayoutEx.m_rectBack.Width = nBackEdge - barLayoutEx.m_rectBack.X;
					else
						barLayoutEx.m_rectBack.Width = barLayoutEx.m_rect.Width + nBackEdge;
				}
			}

			int clientX = X;
			int clientY = Y;

			// With an internal border, the adornment insets sit outside the host control, so the
			// client rectangle shrinks and moves by them.
			if (border == DockBorder.Internal) {
				barLayoutEx.m_rectLastBarClient.Height -= adornmentInset.top + adornmentInset.bottom;
				barLayoutEx.m_rectLastBarClient.Width -= adornmentInset.left + adornmentInset.right;
				clientY += adornmentInset.top;
				clientX += adornmentInset.left;
			}

			barLayoutEx.m_rectLastBar.Location = new Point(X, Y);
			barLayoutEx.m_rectLastBar.Size = size;
			barLayoutEx.m_rectLastBarClient.Location = new Point(clientX, clientY);

			// barRect keeps the requested size so that Paint and ContainsPoint line up with what
			// the bar asked for, even when the host was clamped.
			this.barRect.Location = barLayoutEx.m_rectLastBar.Location;
			this.barRect.Size = sizeRequested;
			this.clientRect = barLayoutEx.m_rectLastBarClient;
			this.offset = barLayoutEx.m_rectLastBarClient.Location;

			return fNeedAutoSize;
		}

		/// <summary>
		/// Does nothing while the ambient is serializing. Otherwise it paints the parts selected by
		/// paintBar and finally shrinks paintInfo.r by this bar's thickness, which passes the rest
		/// of the area on to the next bar.
		/// </summary>
		protected bool Paint(PaintBar paintBar, ref PaintInfo paintInfo) {
			if (ambient.IsSerializing)
				return false;

			Rectangle rPrev = paintInfo.r;
			Region rgnOld = null, region = null;
			bool result;

			// Border passes work in the bar's own rectangle; the caller's rectangle is restored
			// near the end.
			if ((paintBar & PaintBar.Borders) != 0)
				paintInfo.r = this.barRect;

			// A pass with Lines set and Client clear draws only lines, so it may paint the host
			// background and stops there.
			bool needsDrawClient = ((paintBar & PaintBar.Lines) == 0) || ((paintBar & PaintBar.Client) != 0);
			bool needsDrawBack = ((paintBar & PaintBar.Background) != 0);
			bool isExternal = (border == DockBorder.External);
			// The host background is needed for a background pass without the client when the
			// border is not Internal or BackColor is not fully opaque.
			bool needsPaintHost = needsDrawBack && ((paintBar & PaintBar.Client) == 0)
				&& (border != DockBorder.Internal || BackColor.A != 255);

			if (!needsDrawClient) {
				if (needsPaintHost)
					paintInfo.adornmentInfo.host.PaintBackground(ref paintInfo, ref paintInfo.r, border);
				return true;
			}
			else {
				// An internal border is drawn before the client so that the client paints over it.
				// A pass without the Client bit ends after this.
				if (border == DockBorder.Internal && (paintBar & PaintBar.ClientBasic) != 0) {
					Rectangle rAdornment = paintInfo.r;
					Rectangle rPaint = ((paintBar & PaintBar.ClientRect) != 0) ? this.clientRect : rAdornment;
					DrawAdornment(paintBar, AdornmentItem.AdornmentMeasureLine, ref rAdornment, ref paintInfo, needsDrawBack, ref rPaint);
				}

				if ((paintBar & PaintBar.Client) == 0)
					return true;
			}

			paintInfo.adornmentBack = null;

			// External borders paint their background through DrawAdornment below instead.
			if (needsDrawBack && !isExternal)
				DrawingHelpers.PaintAdornment(ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);

			bool isHorizontal = IsHorizontal;
			bool isVertical = IsVertical;
			IAdornment adornment = paintInfo.adornment;

			if ((state & BarState.LayoutPending) != 0)
				UpdateAdornmentInternalLayout(adornment);

			if ((state & BarState.MarginsChanged) != 0)
				UpdateTitles();

			Size sizeInternal = new Size(0,0);
			Size sizeExternal = new Size(0,0);
			Rectangle rClient = paintInfo.r;

			// rClient narrows step by step: internal adornment insets, ambient margins when
			// PlotAreaOnly, then title insets and, for external borders, adornment insets along
			// the side.
			if ((paintBar & PaintBar.Client) != 0 && border == DockBorder.Internal)
				adornmentInset.DeflateRectangle(ref rClient);

			if ((flags & BarFlags.PlotAreaOnly) != 0 && ambient != null) {
				ambient.GetMargins(ref sizeInternal, ref sizeExternal);

				if (isHorizontal) {
					rClient.X += sizeInternal.Width;
					rClient.Width -= sizeInternal.Width + sizeExternal.Width;
				}
				else if (isVertical) {
					rClient.Y += sizeInternal.Height;
					rClient.Height -= sizeInternal.Height + sizeExternal.Height;
				}
			}

			sizeInternal.Width = titlesInset.left;
			sizeInternal.Height = titlesInset.top;
			sizeExternal.Width = titlesInset.right;
			sizeExternal.Height = titlesInset.bottom;

			if (isExternal) {
				sizeInternal.Width += adornmentInset.left;
				sizeInternal.Height += adornmentInset.top;
				sizeExternal.Width += adornmentInset.right;
				sizeExternal.Height += adornmentInset.bottom;
			}

			if (isHorizontal) {
				rClient.X += sizeInternal.Width;
				rClient.Width -= sizeInternal.Width + sizeExternal.Width;
			}
			else if (isVertical) {
				rClient.Y += sizeInternal.Height;
				rClient.Height -= sizeInternal.Height + sizeExternal.Height;
			}

			// Compact bars shrink their content area to the subclass's compact size.
			if ((flags & BarFlags.Compact) != 0)
				FixAdornmentLayout(dock, ref rClient);

			if (externalGap != 0) {
				int nGap = ambient.LogicalToPhysical(externalGap);
				// The gap reduces the thickness. Non-external borders split it on both sides;
				// external ones put all of it on the inner side, shifting only for Top or Left.
				// Example: a gap of 6 with a non-external border gives Height - 6 and Y + 3.
				int nShift = isExternal ? nGap : nGap / 2;

				if (isHorizontal) {
					rClient.Height -= nGap;
					if (!isExternal || dock == DockArea.Top)
						rClient.Y += nShift;
				}
				else if (isVertical) {
					rClient.Width -= nGap;
					if (!isExternal || dock == DockArea.Left)
						rClient.X += nShift;
				}
			}

			// paintRect is the final content area. The along-side insets are then added back so
			// that titles and the external adornment frame it.
			this.paintRect = rClient;

			if (isHorizontal) {
				rClient.X -= sizeInternal.Width;
				rClient.Width += sizeInternal.Width + sizeExternal.Width;
			}
			else if (isVertical) {
				rClient.Y -= sizeInternal.Height;
				rClient.Height += sizeInternal.Height + sizeExternal.Height;
			}

			if (isExternal)
				DrawAdornment(paintBar, AdornmentItem.AdornmentDrawLine, ref rClient, ref paintInfo, needsDrawBack, ref rClient);

			OnBarEvent(BarEvent.PrepareGraphics, paintInfo.gx);

			// Client passes are clipped to paintInfo.r. The previous clip is put back and both
			// regions are disposed after PaintClient.
			if ((paintBar & PaintBar.Client) != 0 && paintInfo.gx.Graphics != null) {
				rgnOld = paintInfo.gx.Clip;
				region = new Region(paintInfo.r);
				paintInfo.gx.Clip = region;
			}

			// Titles use the frame between the full rectangle and the one deflated by title
			// insets, and the client gets the inner rectangle.
			if (titles != null) {
				Rectangle rTitlesBorder = rClient;
				this.titlesInset.DeflateRectangle(ref rTitlesBorder);
				Rectangle[] titleRects = DrawingHelpers.CreateFrameRectanglesFromBounds(ref rClient, ref rTitlesBorder, 0);
				titles.ResetHighlight(new SeriesMarkPainter(paintInfo.gx), titleRects);
				rClient = rTitlesBorder;
			}

			paintInfo.rClient = rClient;
			result = PaintClient(paintBar, ref paintInfo);

			if (region != null) {
				paintInfo.gx.Clip = rgnOld;
				if (rgnOld != null)
					rgnOld.Dispose();
				region.Dispose();
			}

			if ((paintBar & PaintBar.Borders) != 0)
				paintInfo.r = rPrev;

			// barRect is used here, not the clamped host size. Top and Left move the start of the
			// area; every horizontal or vertical side reduces its length.
			if (IsHorizontal) {
				int barHeight = this.barRect.Height;
				if (dock == DockArea.Top)
					paintInfo.r.Y += barHeight;
				paintInfo.r.Height -= barHeight;
			}
			else if (IsVertical) {
				int barWidth = this.barRect.Width;
				if (dock == DockArea.Left)
					paintInfo.r.X += barWidth;
				paintInfo.r.Width -= barWidth;
			}

			return result;
		}

		/// <summary>
		/// Updates the really used content layout (page layout in the available space) depending on the bar element's size
		/// and <see cref="Dock"/> area.
		/// </summary>
		/// <param name="nCurrDockPos">Dock area of the bar element.</param>
		/// <param name="r">Actual rectangle of the bar element.</param>
		private void FixAdornmentLayout(DockArea nCurrDockPos, ref Rectangle r) {
			// Shrinks r to the subclass's compact size along one axis, but only if that size fits,
			// and then places it. With the base GetCompactDisplaySizeAndLayout (empty size, Near)
			// the axis length becomes zero.
			int nSize;
			int rList;
			ContentLayout layout;

			Size disp = GetCompactDisplaySizeAndLayout(r, out layout);

			if (DrawingHelpers.IsSecondaryDockArea(nCurrDockPos)) {
				nSize = disp.Width;

				if (nSize > r.Width)
					return;

				rList = r.Right;
				r.Width = nSize;
			}
			else {
				nSize = disp.Height;

				if (nSize > r.Height)
					return;

				rList = r.Bottom;
				r.Height = nSize;
			}

			switch (layout) {
				case ContentLayout.Near:
					return;

				// Centers with rounding up. Example: r.X = 10, right edge 110 and size 40 give
				// (110 - 10 - 40 + 1) / 2 = 30, so X = 40.
				case ContentLayout.Center:
					if (DrawingHelpers.IsSecondaryDockArea(nCurrDockPos))
						r.X += (rList - r.X - nSize + 1) / 2;
					else
						r.Y += (rList - r.Y - nSize + 1) / 2;
					break;

				// Far aligns the content's end with the original far edge.
				case ContentLayout.Far:
					if (DrawingHelpers.IsSecondaryDockArea(nCurrDockPos))
						r.X = rList - nSize;
					else
						r.Y = rList - nSize;
					break;
			}
		}

		/// <summary>
		/// Recalculates the layout information depending on currently set the <see cref="Dock"/>.
		/// </summary>
		/// <param name="bNeedAutoSize">If <c>true</c>, it forces the bar element to recalculate the automatic fit.</param>
		protected internal void RecalcFrameLayout(bool bNeedAutoSize) {
			// Re-sizing is armed only for auto-sized bars. The frame layout is requested only when
			// there is an ambient and the counter is zero; otherwise only the state bits change.
			if (bNeedAutoSize && autoSize)
				this.state |= BarState.LayoutPending | BarState.ResizeSuspended;

			if (this.ambient != null && this.ignoreLayout == 0) {
				this.ambient.RecalcLayout();
			}
		}

		/// <summary>
		/// Gets or sets a combination of various bar element's painting parameters.
		/// </summary>
		protected internal BarFlags Flags {
			get {
				return flags;
			}
			// Raw assignment: CompactPaint and layout are not recomputed, unlike the Compact and
			// PlotAreaOnly setters.
			set {
				flags = value;
			}
		}

		/// <summary>
		/// Bar element's internal state.
		/// </summary>
		internal BarState State {
			get {
				return state;
			}
			set {
				state = value;
			}
		}

		/// <summary>
		/// Bar element's external gap.
		/// </summary>
		protected int ExternalGap {
			get {
				// The gap counts only while CompactPaint is set; the layout and paint code read
				// the field directly.
				if( (flags & BarFlags.CompactPaint) == 0 )
					return 0;
				return externalGap;
			}
			set {
				externalGap = value;
			}
		}

		/// <summary>
		/// Bar element's inner gap.
		/// </summary>
		protected Size InternalGap {
			get {
				return internalGap;
			}
			set {
				internalGap = value;
			}
		}

		/// <summary>
		/// Indicates, if the adornments are to be drawn compactly (without any space between them).
		/// </summary>
		protected bool Compact {
			get {
				return ((flags & BarFlags.Compact) != 0);
			}
			// Recomputes CompactPaint and only repaints; no new frame layout is requested.
			set {
				if( value ) {
					flags |= BarFlags.Compact;
				} else
					flags &= ~BarFlags.Compact;

				GetSerializedDefaults();
				Repaint();
			}
		}

		/// <summary>
		/// Collection of text titles.<para/>
		/// The elements are automatically painted in the correct order depending on <see cref="Dock"/> area.
		/// In the event you want to control each title in a code, create and add a new <see cref="Title"/> object to this collection.
		/// </summary>
		protected TitleCollection Titles {
			// Created on first access and given this bar as its frame ambient, so Dispose releases
			// it only if it was created.
			get {
				if( titles == null ) {
					titles = new TitleCollection();
					Internal.AmbientUtils.SetFrameAmbient(titles, this);
				}
				return titles;
			}
		}

		/// <summary>
		/// Gets the reference to the ambient model which collects external properties.
		/// </summary>
		protected internal IAmbientDisplay Ambient {
			get { return ambient; }
		}

		/// <summary>
		/// Value indicating whether bar element's adornments cover only the plot area (inside axes) or the full bar element.
		/// </summary>
		protected bool PlotAreaOnly {
			get {
				return ((Flags & BarFlags.PlotAreaOnly) != 0);
			}
			// Changes CompactPaint and the margins used by layout, so both defaults and a full
			// re-size are redone.
			set {
				if( value ) {
					Flags |= BarFlags.PlotAreaOnly;
				} else {
					Flags &= ~BarFlags.PlotAreaOnly;
				}
				GetSerializedDefaults();
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets or sets the layout suspension counter.
		/// </summary>
		protected int IgnoreLayout {
			get {
				return ignoreLayout;
			}
			// Callers that raise it must lower it again, or RecalcFrameLayout stays suspended.
			set {
				ignoreLayout = value;
			}
		}

		/// <summary>
		/// Gets the available painting area.
		/// </summary>
		protected Rectangle PaintRectangle {
			get { return this.paintRect; }
		}

		#region IDockableBar Members

		/// <summary>
		/// Layout is suspended while the subclass handles the Init event, so its property changes
		/// do not start frame layouts.
		/// </summary>
		void Internal.IDockableBar.AddToFrame(IFrame frame) {
			ignoreLayout++;
			this.frame = frame;
			OnBarEvent(BarEvent.Init, null);
			ignoreLayout--;
		}

		int Internal.IDockableBar.ExternalGap {
			get { return ExternalGap; }
		}

		IFrame Internal.IDockableBar.Frame {
			get { return this.frame; }
		}

		#endregion IDockableBar

		#region IRequiresFrameAmbient Members

		/// <summary>
		/// When dock is none of the four sides, both IsVertical and IsHorizontal are false, and the
		/// axis-specific steps in layout and paint are skipped.
		/// </summary>
		internal bool IsVertical {
			get { return dock == DockArea.Left || dock == DockArea.Right; }
		}

		internal bool IsHorizontal {
			get { return dock == DockArea.Top || dock == DockArea.Bottom; }
		}

		/// <summary>
		/// Visible is assigned to itself so that the host visibility, the layout request and the
		/// notifications run against the new ambient.
		/// </summary>
		void Internal.IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient) {
			this.ambient = ambient;
			Visible = visible;
			this.OnAmbientChanged();
		}

		#endregion IRequiresFrameAmbient

		#region IAmbientDisplay Members

		/// <summary>
		/// Returns null when no ambient is set.
		/// </summary>
		Font IAmbientDisplay.AmbientFont {
			get {
				if (this.ambient != null) {
					return this.ambient.AmbientFont;
				}
				return null;
			}
		}

		void IAmbientDisplay.Repaint() {
			Repaint();
		}

		Color IAmbientDisplay.GetElementColor(ElementColor color) {
			return this.ambient.GetElementColor(color);
		}

		int IAmbientDisplay.LogicalToPhysical(int value) {
			return this.ambient.LogicalToPhysical(value);
		}

		void IAmbientDisplay.ShowContextMenu(Point mouse, IUIObject sender, bool element) {
		}

		/// <summary>
		/// Only margin-related bits mark the titles for re-measuring and request a new layout;
		/// every call repaints.
		/// </summary>
		void IFrameAmbient.UpdateMargin(RepaintFlags invalidateArea) {
			if (((int)invalidateArea & MarginRepaintMask) != 0) {
				state |= BarState.MarginsChanged;
				if (autoSize)
					state |= BarState.ResizeSuspended;

				RecalcFrameLayout(true);
				OnBarEvent(BarEvent.ChangeClient, true);
			}
			Repaint();
		}

		/// <summary>
		/// Reports zero margins to elements that use this bar as their ambient.
		/// </summary>
		void IFrameAmbient.GetMargins(ref Size borderOut, ref Size borderExternal) {
			borderExternal.Width = borderExternal.Height = borderOut.Width = borderOut.Height = 0;
		}

		bool IFrameAmbient.IsSerializing {
			get { return ambient.IsSerializing; }
		}

		void IAmbientDisplay.RecalcLayout() {
			if (ambient != null) {
				ambient.RecalcLayout();
			}
		}

		#endregion IAmbientDisplay

		#region Virtual methods

		protected virtual bool DefaultVisible {
			get { return false; }
		}

		/// <summary>
		/// Override to give compact bars their content size and alignment; the base returns an
		/// empty size with Near.
		/// </summary>
		protected virtual Size GetCompactDisplaySizeAndLayout(Rectangle r, out ContentLayout layout) {
			layout = ContentLayout.Near;
			return Size.Empty;
		}

		#endregion Virtual methods

		#region Localization accessors - only to be used for property persistance and storage

		/// <summary>
		/// Gets or sets the background color of the bar element.
		/// </summary>
		[EldevexDescription("DockableBar.BackColor"),
		NotifyParentProperty(true)]
		public Color BackColor {
			// The color is resolved against the current ambient, which AmbientColor uses when no
			// explicit color is set.
			get { return ambientBackColor.Get(ambient); }
			set {
				ambientBackColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets a bar elemet's border styling.
		/// </summary>
		[EldevexDescription("DockableBar.Border"),
		NotifyParentProperty(true)]
		public DockBorder Border {
			get {
				return border;
			}
			set {
				// The border style affects CompactPaint and the insets, so defaults and layout are
				// both redone.
				border = value;
				GetSerializedDefaults();
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// gets or sets the Z-Order index of the bar element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ZOrder {
			get { return zOrder; }
			set {
				zOrder = value;
				RecalcFrameLayout(true);
			}
		}

		#endregion Localization accessors

		#region Reset()/Persistance handling

		/// <summary>
		/// Value indicating whether the bar element's background color should be persisted.
		/// </summary>
		/// <returns>Indication of the element's background color state.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor() {
			// These ShouldSerializeX and ResetX methods follow the designer naming convention.
			// Here the color is persisted only when it does not come from the ambient.
			return !(ambientBackColor.IsFromAmbient);
		}

		/// <summary>
		/// Sets the bar element's background color to ambient value.
		/// </summary>
		public void ResetBackColor() {
			BackColor = Color.Empty;
		}

		/// <summary>
		/// Value indicating whether the bar element's visibility shoult be persisted.
		/// </summary>
		/// <returns>Indication of the element's visibility state.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVisible() {
			// Persisted only when it differs from the subclass's default.
			return !(visible == DefaultVisible);
		}

		/// <summary>
		/// Value indicating whether the bar element's border styling shoult be persisted.
		/// </summary>
		/// <returns>Indication of the bar element's border state.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorder() {
			return !(Border == DefaultDockBorder);
		}

		/// <summary>
		/// Value indicating whether the bar element's dock area shoult be persisted.
		/// </summary>
		/// <returns>Indication of the bar element's dock area state.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDock() {
			return !(Dock == DefaultDock);
		}

		#endregion ShouldSerializeXXX()

		#region Notification events

		[Browsable(false)]
		public event EventHandler VisibleChanged;

		/// <summary>
		/// Notifies the subscribers and start the notification process when bar's visiblity is changed.
		/// </summary>
		/// <param name="e">Empty argument list.</param>
		protected virtual void OnVisibleChanged(EventArgs e){
			// Raised after OnBarEvent(BarEvent.VisibleChanged) in the Visible setter.
			if ((object)VisibleChanged != null)
				VisibleChanged(this, e);
		}

		#endregion notification events
	}
}
