/*
 * Part of the Chart control: it creates a child ChartSurface (kept in chartStateTracker) and
 * routes work between that surface, the frame's docked bars and the control itself. ProcessRepaint
 * is the hub: callers pass RepaintFlags bits, and it chooses which of the surface, legend box,
 * data grid, toolbars or whole control to invalidate, resize or repaint. Shared state in
 * stateFlags (SuspendRepaint, CustomFont, SuppressVisibleEvents, CustomDownload) and in
 * scaleInfo.m_pendingUpdates gates several paths, so a cleared bit changes later behaviour. Other
 * members handle designer init nesting, font and template persistence, double-buffer styles,
 * highlight locking and internal interface calls that mostly forward to the surface.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.Serialization;
	using System.ComponentModel;

	public partial class Chart : System.Windows.Forms.Control, System.Runtime.Serialization.IDeserializationCallback, DravoTec.WinForms.Internal.IFrameClient, DravoTec.WinForms.Internal.IAdornmentHost, DravoTec.WinForms.Internal.IContainerX, DravoTec.WinForms.Internal.IDualData, DravoTec.WinForms.Internal.IDataAmbient, DravoTec.WinForms.Internal.IPaintDCHost, DravoTec.WinForms.Internal.IPersistable, System.Runtime.Serialization.ISerializable, System.ComponentModel.ISupportInitialize, IChartHost
	{
		/// <summary>
		/// Private RepaintFlags bit masks tested by ProcessRepaint and elsewhere; they may be
		/// combined, and RepaintAreas (0xF0000) spans four bits that are handed together to
		/// NotifyAreaRepaint.
		/// </summary>
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintSize = (DravoTec.WinForms.Internal.RepaintFlags)0x10;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintPlot = (DravoTec.WinForms.Internal.RepaintFlags)0x20;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintDataGrid = (DravoTec.WinForms.Internal.RepaintFlags)0x100;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintLegendBox = (DravoTec.WinForms.Internal.RepaintFlags)0x200;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintToolBar = (DravoTec.WinForms.Internal.RepaintFlags)0x400;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintSecondaryToolBar = (DravoTec.WinForms.Internal.RepaintFlags)0x800;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintChildren = (DravoTec.WinForms.Internal.RepaintFlags)0x1000;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintBackground = (DravoTec.WinForms.Internal.RepaintFlags)0x2000;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintAreas = (DravoTec.WinForms.Internal.RepaintFlags)0xF0000;
		private const DravoTec.WinForms.Internal.RepaintFlags RepaintAllBars = (DravoTec.WinForms.Internal.RepaintFlags)0x100000;
		private const DravoTec.WinForms.Internal.RepaintFlags PendingLayout = (DravoTec.WinForms.Internal.RepaintFlags)0x4000000;
		/// <summary>
		/// Bit tested in the frame border's Flags by UpdateDoubleBuffer; a border with this bit set
		/// still allows double buffering.
		/// </summary>
		private const int AdornmentFlagTransparent = 0x10;

		#region Constructor

		/// <summary>
		/// Runs initGlobals once for the type, before the first Chart is created or any static
		/// member is used.
		/// </summary>
		static Chart()
		{
            initGlobals();
		}

		/// <summary>
		/// The surface must be created and stored in chartStateTracker here, because DrawWindow,
		/// DrawControlRectangle, ProcessRepaint and the interface forwards all read that field.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = this.backColorAmbient.Get(this);
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable| ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			ChartSurface drawControl_new = new DravoTec.WinForms.ChartSurface(this);
			this.chartStateTracker = drawControl_new;
			this.Controls.Add(drawControl_new);
		}

		#endregion
		#region Members

		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			this.GetObjectData(info, context);
		}

		internal void ApplyPersistBase(DravoTec.WinForms.Internal.IPersistBase persist, bool loading)
		{
		}

		internal void SavePersistBase(bool saving, DravoTec.WinForms.Internal.IPersistBase persist, string name, DravoTec.WinForms.Internal.LicenseFlags flags)
		{
		}

		internal void SetPersistDirty(bool dirty, DravoTec.WinForms.Internal.IPersistBase persist)
		{
		}

		internal bool CanRenderGraphics(DravoTec.WinForms.Internal.IGraphicsEx graphics)
		{
			return true;
		}

		internal void ReservedHook()
		{
		}

		internal void AttachHyperlink(DravoTec.WinForms.Internal.ILink link)
		{
		}

		internal void RaiseChangedByUser()
		{
			this.OnChangedByUser(new ChangedByUserEventArgs());
		}

		/// <summary>
		/// Builds a dotted id from the control and parent names; an empty control name falls back
		/// to "Chart1", so an unnamed chart on a parent named "form1" yields "form1.Chart1".
		/// </summary>
		internal string UniqueID
		{
			get
			{
				string id = this.Name;
				if (string.IsNullOrEmpty(id))
				{
					id = "Chart1";
				}
				if (this.Parent != null)
				{
					string parentName = this.Parent.Name;
					if (parentName != null)
					{
						id = parentName + "." + id;
					}
				}
				return id;
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(375, 250);
			}
		}

		/// <summary>
		/// Besides keys the base already treats as input, the arrow keys, PageUp, PageDown, End and
		/// Home are claimed so they reach the chart instead of moving focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (base.IsInputKey(keyData))
			{
				return true;
			}
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.PageDown:
				case Keys.PageUp:
				case Keys.End:
					return true;
			}
			return keyData == Keys.Home;
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			// The data source provider is reattached before the base raises BindingContextChanged,
			// so handlers see the new binding context already in use.
			this.DataSourceSettings.ReattachProvider();
			base.OnBindingContextChanged(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// If the frame has no size yet, a resize pass is forced so layout has dimensions
			// before the base raises HandleCreated.
			if (!this.frame.HasSize)
			{
				this.OnResize(e);
			}
			base.OnHandleCreated(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// When SuppressVisibleEvents is set, the base event still fires but the bars are not
			// told and no pending layout runs.
			if ((this.stateFlags & ChartStateFlags.SuppressVisibleEvents) != 0)
			{
				return;
			}
			this.frame.SendBarEvent(DravoTec.WinForms.Internal.BarEvent.ParentVisible, this.Visible);
			// A pending RepaintChildren bit means layout was deferred; it is done now, and
			// SwitchToInteractiveMode clears the bit so this runs once.
			if (this.Visible && (this.scaleInfo.m_pendingUpdates & RepaintChildren) != 0)
			{
				this.SwitchToInteractiveMode(false);
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// In design mode the base is skipped, so EnabledChanged is not raised and the base
			// enabled handling does not run.
			if (!this.IsDesignMode)
			{
				base.OnEnabledChanged(e);
			}
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			// A counter rather than a flag, so nested BeginInit/EndInit pairs balance and zero
			// means initialization is finished.
			this.designerInitState++;
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			this.designerInitState--;
		}

		public override Font Font
		{
			// A font set on the chart wins; after ResetFont clears the field the ambient base font
			// shows through.
			get
			{
				if (this.font != null)
				{
					return this.font;
				}
				return base.Font;
			}
			set
			{
				this.SetFont(value);
				base.Font = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(true)]
		public string Template
		{
			// Returns null when the chart is not Dirty; otherwise the chart is exported in
			// BinaryTemplate format and Base64 encoded.
			get
			{
				if (!this.Dirty)
				{
					return null;
				}
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				this.Export(FileFormat.BinaryTemplate, stream);
				stream.Flush();
				byte[] buffer = stream.GetBuffer();
				// GetBuffer returns the whole internal buffer, which can be longer than the data
				// written, so only stream.Length bytes are encoded.
				string template = Convert.ToBase64String(buffer, 0, (int)stream.Length);
				stream.Close();
				return template;
			}
			set
			{
				// Null is ignored so the current settings stay; a string that is not valid Base64
				// makes Convert.FromBase64String throw before Import runs.
				if (value == null)
				{
					return;
				}
				byte[] buffer = Convert.FromBase64String(value);
				System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer);
				this.Import(FileFormat.BinaryTemplate, stream);
				stream.Close();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The designer writes Font only when the CustomFont bit is set.
			return (this.stateFlags & ChartStateFlags.CustomFont) != 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ResetFont()
		{
			// Disposes the chart's own font and clears CustomFont, then repaints children so they
			// pick up the base font.
			DrawingHelpers.DisposeFont(ref this.font, true);
			this.stateFlags &= ~ChartStateFlags.CustomFont;
			this.ProcessRepaint(RepaintChildren);
		}

		/// <summary>
		/// With keepDrawControl false the surface is added back to Controls after the frame's
		/// DeleteAll; with true it is passed to DeleteAll and not re-added.
		/// </summary>
		internal void RecreateHandle(bool keepDrawControl)
		{
			if (this.frame != null)
			{
                this.frame.DeleteAll(keepDrawControl, this.chartStateTracker);
			}
			if (!keepDrawControl)
			{
				this.Controls.Add(this.chartStateTracker);
			}
		}

        internal void ProcessRepaint( DravoTec.WinForms.Internal.RepaintFlags repaintFlags )
		{
			// Flags are adjusted before the SuspendRepaint check, so the adjustment happens even
			// when the repaint itself is skipped.
			this.AlterCustomDCFlags( ref repaintFlags );

			if ((this.stateFlags & ChartStateFlags.SuspendRepaint) != 0)
			{
				return;
			}

			// RepaintPlot chooses the surface work in both branches and, when sizing, the argument
			// sent to the bars.
			bool plotArea = ((repaintFlags & RepaintPlot) != 0);

			// Size branch: the surface is invalidated with its children only when RepaintPlot is
			// set, and each bar gets SizeChanged with 1 for a plot change or 0 otherwise; e.g.
			// Size|Plot (0x30) invalidates the surface and sends SizeChanged with 1 to both the
			// legend box and data grid. RepaintBackground is not acted on here.
			if ((repaintFlags & RepaintSize) != 0)
			{
				int sizeArgument = plotArea ? 1 : 0;
				if (this.chartStateTracker != null && plotArea)
				{
					this.chartStateTracker.Invalidate(true);
				}
				if (((repaintFlags & (RepaintAllBars | RepaintLegendBox | RepaintPlot)) != 0) && this.legendBox != null)
				{
					((DravoTec.WinForms.Internal.IDockableBar)this.legendBox).BarEvent(DravoTec.WinForms.Internal.BarEvent.SizeChanged, sizeArgument);
				}
				if (((repaintFlags & (RepaintAllBars | RepaintDataGrid | RepaintPlot)) != 0) && this.dataGrid != null)
				{
					((DravoTec.WinForms.Internal.IDockableBar)this.dataGrid).BarEvent(DravoTec.WinForms.Internal.BarEvent.SizeChanged, sizeArgument);
				}
			}
			else
			{
				// Non-size branch: the surface is invalidated for a plot change unless the scale
				// has IgnoreInvalDraw set.
				if (plotArea && this.chartStateTracker != null && (this.scaleInfo.m_flags & DravoTec.WinForms.Internal.ScaleFlags.IgnoreInvalDraw) == 0)
				{
					this.chartStateTracker.Invalidate();
				}

				// Plot with AllBars sends one Repaint to every bar via the frame; otherwise each
				// bar is repainted only for its own bit, e.g. Plot|DataGrid (0x120) repaints just
				// the data grid.
				if (plotArea && (repaintFlags & RepaintAllBars) != 0)
				{
					if (this.frame != null)
					{
						this.frame.SendBarEvent(DravoTec.WinForms.Internal.BarEvent.Repaint, null);
					}
				}
				else
				{
					if (((repaintFlags & RepaintLegendBox) != 0) && this.legendBox != null)
					{
						this.legendBox.Repaint();
					}
					if (((repaintFlags & RepaintDataGrid) != 0) && this.dataGrid != null)
					{
						this.dataGrid.Repaint();
					}
					if (((repaintFlags & RepaintToolBar) != 0) && this.primaryToolBar != null)
					{
						this.primaryToolBar.Repaint();
					}
					if (((repaintFlags & RepaintSecondaryToolBar) != 0) && this.bottomToolBar != null)
					{
						this.bottomToolBar.Repaint();
					}
				}

				if ((repaintFlags & RepaintBackground) != 0)
				{
					this.Invalidate();
				}
			}

			// Children and area notifications apply after either branch.
			if ((repaintFlags & RepaintChildren) != 0)
			{
				this.Invalidate(true);
			}

			if ((repaintFlags & RepaintAreas) != 0)
			{
				this.NotifyAreaRepaint(repaintFlags);
			}
		}

		/// <summary>
		/// The control itself is double buffered only when the DoubleBuffer style is on and there
		/// is no frame border or the border has the transparent bit; e.g. border Flags 0x12 has
		/// 0x10 set, so buffering stays on.
		/// </summary>
		private void UpdateDoubleBuffer()
		{
			bool doubleBuffer;
			if ((this.chartStyles & ChartStyles.DoubleBuffer) != 0)
			{
				DravoTec.WinForms.Internal.IAdornment adorn = this.frame.Border;
				doubleBuffer = (adorn == null) || (((int)adorn.Flags & AdornmentFlagTransparent) != 0);
			}
			else
			{
				doubleBuffer = false;
			}
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer);
		}

		/// <summary>
		/// Applies double buffering to the drawing surface and the bars.
		/// The drawing surface is not buffered when the image is cached.
		/// </summary>
		private void UpdateDoubleBufferAndCaching()
		{
			bool doubleBuffer = ((this.chartStyles & ChartStyles.DoubleBuffer) != 0);
			// The surface is buffered only when DoubleBuffer is on and CacheImage is off, then the
			// bars are told, then the control's own style is set by UpdateDoubleBuffer.
			this.chartStateTracker.SetControlStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer && !this.HasChartStyle(ChartStyles.CacheImage));

			this.frame.SendBarEvent(DravoTec.WinForms.Internal.BarEvent.SetDoubleBuffer, doubleBuffer);

			// must fall back on the other style
			this.UpdateDoubleBuffer();
		}

		private bool InteractiveImage
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Internally switches the chart to interactive mode.
        /// </summary>
        /// <param name="installBars">Install bars or not</param>
        private void SwitchToInteractiveMode( bool installBars )
        {
            // Clearing RepaintChildren and PendingLayout stops OnVisibleChanged from calling this
            // again for the same pending layout.
            this.scaleInfo.RefreshScale();
            this.scaleInfo.m_pendingUpdates &= ~(RepaintChildren | PendingLayout);

            DravoTec.WinForms.Internal.LayoutFlag layoutFlag = DravoTec.WinForms.Internal.LayoutFlag.Interactive;
            // A runtime-locked license adds IgnoreBars, and installBars adds FullLayout, before
            // the frame recomputes layout.
            if ( this.license.IsRuntimeLocked() )
            {
                layoutFlag |= DravoTec.WinForms.Internal.LayoutFlag.IgnoreBars;
            }
            if ( installBars )
            {
                layoutFlag |= DravoTec.WinForms.Internal.LayoutFlag.FullLayout;
            }

            this.frame.RecalcLayout(null, layoutFlag);
        }

		private Rectangle DrawControlRectangle
		{
			get
			{
				return this.chartStateTracker.ClientRectangle;
			}
		}

		#endregion

		#region Bars

		/// <summary>
		/// Builds the info string without an additional label.
		/// </summary>
		/// <param name="infoString"></param>
		/// <param name="hitType"></param>
		/// <param name="itemIndex"></param>
		/// <param name="xIndex"></param>
		/// <param name="getInfoStringFlag"></param>
		/// <returns>string</returns>
		internal string GetInfoString(string infoString, HitType hitType, int itemIndex, int xIndex, DravoTec.WinForms.Internal.GetInfoStringFlag getInfoStringFlag)
		{
			// Passes null as the extra label to BuildLabelText, which produces the result.
			return this.BuildLabelText(infoString, hitType, itemIndex, xIndex, getInfoStringFlag, null);
		}

		#endregion

		#region Windowing system integration and mitigation

		internal bool IsDesignMode
		{
			get
			{
				return this.DesignMode;
			}
		}

		internal ChartSurface DrawWindow
		{
			get
			{
				return this.chartStateTracker;
			}
		}

		/// <summary>
		/// Walks up the parent chain while RightToLeft is Inherit: Yes gives right-aligned RTL
		/// options, No stops the walk, and reaching the top or a SecurityException returns 0, the
		/// default left-to-right options.
		/// </summary>
		internal MessageBoxOptions GetMessageBoxOptions()
		{
			// for now, only check if any control flags it RTL
			RightToLeft rightToLeft;
			try
			{
				Control c = this;
				while (c != null)
				{
					rightToLeft = c.RightToLeft;
					if (rightToLeft == RightToLeft.Yes)
					{
						return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
					}
					else if (rightToLeft == RightToLeft.No)
					{
						break;
					}
					c = c.Parent;
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			return 0;
		}

		internal void ShowErrorMessage(string message, string title)
		{
			MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, this.GetMessageBoxOptions());
		}

		/// <summary>
		/// Demands unmanaged-code permission and records the outcome in the CustomDownload bit, set
		/// on success and cleared when the demand throws.
		/// </summary>
		internal bool CheckUnmanagedPermission()
		{
			try
			{
				System.Security.Permissions.SecurityPermission perm = new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
				perm.Demand();
				this.stateFlags |= ChartStateFlags.CustomDownload;
				return true;
			}
			catch (System.Security.SecurityException)
			{
				this.stateFlags &= ~ChartStateFlags.CustomDownload;
				return false;
			}
		}

        #endregion

        #region Aux methods
        
		#region Highlighting issues
		
		/// <summary>
		/// The returned objects are static and created on first use, so all charts share the same
		/// instance per case. For Pie the choice depends on whether the manager reports series
		/// highlighting as anything but No; Area, Scatter and other galleries get null.
		/// </summary>
		internal static PointAttributes GetPointAttributes(Gallery gallery, object managerObj)
		{
			switch (gallery)
			{
				case Gallery.Pie:
					bool canHighlightSeries = false;
					DravoTec.WinForms.Internal.Highlight.IHighlightManager internalManager = managerObj as DravoTec.WinForms.Internal.Highlight.IHighlightManager;
					// A managerObj that is null or not an IHighlightManager counts as unable to
					// highlight series, so Pie then gets the attributes with BetweenSegments.
					if (internalManager != null && internalManager.CanHighlight(DravoTec.WinForms.Internal.Highlight.HighlightType.Series, new DravoTec.WinForms.Internal.Highlight.SeriesPointInfo()) != DravoTec.WinForms.Internal.Highlight.Highlightable.No)
					{
						canHighlightSeries = true;
					}
					if (canHighlightSeries)
					{
						if (disabledPointAttributes == null)
						{
							disabledPointAttributes = new PointAttributes();
							disabledPointAttributes.Border.Width = 2;
						}

						return disabledPointAttributes;
					}
					else
					{
						if (hoverPointAttributes == null)
						{
							hoverPointAttributes = new PointAttributes( );
							hoverPointAttributes.Border.BetweenSegments = true;
							hoverPointAttributes.Border.Width = 2;
						}

						return hoverPointAttributes;
					}
				case Gallery.Lines:
                    if ( defaultPointAttributes == null )
                    {
                        defaultPointAttributes = new PointAttributes();
                        defaultPointAttributes.Line.Width = 2;
                        defaultPointAttributes.MarkerSize = 4;
                    }

                    return defaultPointAttributes;
				case Gallery.Bar:
					if (selectedPointAttributes == null)
					{
						selectedPointAttributes = new PointAttributes();
					}

                    return selectedPointAttributes;
				case Gallery.Area:
				case Gallery.Scatter:
					return null;
				default:
					return null;
			}
		}

		internal void HighlightObject( DravoTec.WinForms.Internal.IUIObject hit )
		{
			DravoTec.WinForms.Internal.Highlight.IHighlightManager highlightMgrFloat = this.highlightAttributes;
            // The object is shown as highlighted for a right-button action before the lock is
            // taken; userCommandPending marks a pending user command on commandUi.
            highlightMgrFloat.ShowHighlightedObject( hit, MouseButtons.Right );
			// highlightLocked records that this call took a lock, so UpdateHighlight releases only a lock that
			// was actually taken.
			this.highlightLocked = true;
			highlightMgrFloat.Lock(1);
			this.commandUi.userCommandPending = true;
		}

        internal void UpdateHighlight( bool showLabel )
        {
			if (!this.highlightLocked)
			{
				return;
			}
			// Clearing highlightLocked before unlocking means a second call does nothing rather than unlocking
			// twice.
			this.highlightLocked = false;
			DravoTec.WinForms.Internal.Highlight.IHighlightManager highlightMgrFloat = this.highlightAttributes;
			// Lock(-1) is the counterpart of the Lock(1) taken in HighlightObject; the highlight
			// is cleared only when showLabel is true.
			highlightMgrFloat.Lock(-1);
			if (showLabel)
			{
				highlightMgrFloat.ClearHighlight(null);
			}
		}

        #endregion

		private DravoTec.WinForms.Internal.IGraphicsEx GetGraphicsEx()
		{
			// Each call wraps a new Graphics from CreateGraphics.
			return new DravoTec.WinForms.Internal.GraphicsEx(this.CreateGraphics());
		}

		/// <summary>
		/// Uses the parent's background color, or white when there is no parent or reading it
		/// raises a SecurityException.
		/// </summary>
		private Color DefaultPageColor
		{
			get
			{
				Color color;
				try
				{
					if (this.Parent == null)
					{
						color = Color.White;
					}
					else
					{
						color = this.Parent.BackColor;
					}
				}
				catch (System.Security.SecurityException)
				{
					color = Color.White;
				}
				return color;
			}
		}
		#endregion

		#region IContainerX methods

		/// <summary>
		/// Hyperlink navigation does nothing here; ResolveUrl returns its input unchanged and the
		/// post-back and cross-post URL methods return null.
		/// </summary>
		void DravoTec.WinForms.Internal.IContainerX.NavigateToHyperlink(DravoTec.WinForms.Internal.ILink link, bool newWindow)
		{
		}

		string DravoTec.WinForms.Internal.ILinkHost.ResolveUrl(string url)
		{
			return url;
		}

		string DravoTec.WinForms.Internal.ILinkHost.GetCrossPostUrl(string url, string target)
		{
			return null;
		}

		string DravoTec.WinForms.Internal.ILinkHost.GetPostBackUrl(string argument, bool validate)
		{
			return null;
		}

		#endregion

		#region IAmbientDisplay methods

		/// <summary>
		/// Context menu display is delegated entirely to the surface.
		/// </summary>
		void DravoTec.WinForms.Internal.IAmbientDisplay.ShowContextMenu(System.Drawing.Point position, DravoTec.WinForms.Internal.IUIObject hit, bool showOnlyCustomizableItems)
		{
            this.chartStateTracker.ShowContextMenu(position, hit, showOnlyCustomizableItems);
		}

		#endregion

		#region IAmbient members

        void DravoTec.WinForms.Internal.IAmbient.SetFocus()
        {
            this.Focus();
        }

        #endregion

        #region IDataAmbient methods

        /// <summary>
        /// Marker invalidation goes to the surface, and the data grid is repainted only when
        /// CommandHelper reports it visible, so hidden grids cost nothing.
        /// </summary>
        void DravoTec.WinForms.Internal.IDataAmbient.InvalidatePoint( int seriesIndex, DravoTec.WinForms.Internal.GalleryProp propGallery, bool drawData, bool useDeclareExts, int item )
        {
            this.chartStateTracker.InvalidateMarkers(seriesIndex, propGallery, drawData, useDeclareExts, item);
            if (DravoTec.WinForms.Internal.CommandHelper.IsBarVisible(this.dataGrid))
            {
                this.dataGrid.Repaint();
            }
        }

        /// <summary>
        /// Plot scrolling is passed straight to the surface's InvalidateRegion with the same
        /// arguments.
        /// </summary>
        void DravoTec.WinForms.Internal.IDataAmbient.ScrollPlotArea(int direction, bool repaint, bool installBars)
        {
            this.chartStateTracker.InvalidateRegion(direction, repaint, installBars);
        }

        #endregion
    }
}
