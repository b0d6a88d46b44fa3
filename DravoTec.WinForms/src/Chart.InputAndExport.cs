/*
 * Connects the chart control to its hosted parts and to the user: it answers data-source column
 * queries, turns adornment, container and layout notifications into pending repaint flags, and
 * routes keyboard, wheel, focus and hit-tested mouse input. Most handlers only OR flags into the
 * pending set through Invalidate, and OnPaint later reads that set to choose the interactive mode
 * before the frame paints. Keyboard and focus input goes first to any keyboard extension, and
 * stops there when the extension reports it handled. It also provides clipboard and stream export,
 * hit testing, parent back-color tracking and the hit-test event accessors and raisers.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;
	using DravoTec.WinForms.Internal.UI;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Security;
	using System.Text;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartHost
	{
		/// <summary>
		/// Returns null when no DataSource is set, but an empty collection when one is set and no
		/// provider resolves, so callers can tell "no source" from "source without columns".
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.GetCurrentDataSourceColumns()
		{
			if (DataSource == null)
			{
				return null;
			}
			IDataProvider items = this.DataSourceSettings.ResolveDataProvider();
			if (items != null)
			{
				return items.GetItemProperties();
			}
			return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
		}

		/// <summary>
		/// Unlike GetCurrentDataSourceColumns, this returns null when no provider can be detected
		/// for the given source.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.GetDataSourceColumns(object dataSource)
		{
			IDataProvider dataProvider = DataSourceSettings.DetectDataProvider(dataSource, this);
			if (dataProvider == null)
			{
				return null;
			}
			return dataProvider.GetItemProperties();
		}

		void IAdornmentHost.OnAdornmentDirty(bool fWithAxes, bool positionsChanged)
		{
			// With fWithAxes false a fixed flag set is used; otherwise the layout set (also used
			// by RecalcLayout and tested in OnPaint) is used when positions changed, else
			// RepaintChildren.
			if (!fWithAxes)
			{
				Invalidate((RepaintFlags)1056800);
			}
			else
			{
				Invalidate(positionsChanged ? ((RepaintFlags)67112960) : RepaintChildren);
			}
		}

		void IAdornmentHost.RecalcLayout(bool line)
		{
			Invalidate(line ? ((RepaintFlags)67112960) : RepaintChildren);
		}

		Graphics IContainerX.CreateGraphics()
		{
			// Returns null while the chart has no state tracker.
			if (chartStateTracker == null)
			{
				return null;
			}
			return chartStateTracker.CreateGraphics();
		}

		void IContainerX.Invalidate(Rectangle rect)
		{
			// An empty rectangle means the whole tracker area.
			if (rect.IsEmpty)
			{
				chartStateTracker.Invalidate();
			}
			else
			{
				chartStateTracker.Invalidate(rect);
			}
			// The plot is always marked for repaint, whatever area was invalidated.
			scaleInfo.m_pendingUpdates |= RepaintPlot;
		}
		object IContainerX.Window => chartStateTracker;

		void IFrameClient.LayoutClient(BarLayoutEventArgs args, LayoutClientState state)
		{
			switch (state)
			{
			case LayoutClientState.Layout:
				// Moves the state tracker to the rectangle the frame computed for it.
				chartStateTracker.SetBounds(args.m_rect.X, args.m_rect.Y, args.m_rect.Width, args.m_rect.Height);
				Invalidate((RepaintFlags)8208);
				break;
			case LayoutClientState.PreLayout:
				Invalidate((RepaintFlags)31);
				break;
			case LayoutClientState.PreLayoutPaint:
				Invalidate(RepaintSize);
				// Paints straight into the layout's graphics, in print mode when the Print flag is
				// set; the rectangle is passed by ref, so PaintChart can change args.m_rect.
				PaintChart(args.m_gx, (args.m_flags & LayoutFlag.Print) != 0, ref args.m_rect);
				break;
			case LayoutClientState.LayoutPaint:
				Invalidate(RepaintSize);
				break;
			}
		}

		void IChartHost.OnMouseDown(HitTestEventArgs args)
		{
			// The IChartHost mouse callbacks forward to the protected raisers, which fire the
			// chart's hit-test events only when AllowEvents is set.
			OnMouseDown(args);
		}

		void IChartHost.OnMouseUp(HitTestEventArgs args)
		{
			OnMouseUp(args);
		}

		void IChartHost.OnMouseMove(HitTestEventArgs args)
		{
			OnMouseMove(args);
		}

		void IChartHost.OnMouseClick(HitTestEventArgs args)
		{
			OnMouseClick(args);
		}

		void IChartHost.OnMouseDoubleClick(HitTestEventArgs args)
		{
			OnMouseDoubleClick(args);
		}

		protected internal void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		protected internal void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// A keyboard extension that handles the focus change stops base.OnGotFocus from
			// running.
			if (extensions != null && extensions.Dispatch(ExtensionId.Keyboard, IKeyboardXMethod.SetFocus, new object[] { true }))
			{
				return;
			}
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if (extensions != null && extensions.Dispatch(ExtensionId.Keyboard, IKeyboardXMethod.SetFocus, new object[] { false }))
			{
				return;
			}
			base.OnLostFocus(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Each standard wheel notch (Delta 120) moves one scroll step; integer division means
			// a Delta of 60 moves nothing. On a horizontal chart the direction is reversed.
			if (scaleInfo.m_bHorizontal)
			{
				AxisX.ScrollPosition += e.Delta / 120;
			}
			else
			{
				AxisX.ScrollPosition -= e.Delta / 120;
			}
			OnUserScroll(new AxisEventArgs(AxisX));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// When a keyboard extension consumes the key, base.OnKeyDown is skipped, so KeyDown
			// subscribers never see it.
			if (extensions != null && extensions.Dispatch(ExtensionId.Keyboard, IKeyboardXMethod.KeyDown, new object[] { e }))
			{
				return;
			}
			base.OnKeyDown(e);
			int scrollX = 0;
			int scrollY = 0;
			// Checked after base.OnKeyDown so a KeyDown subscriber that sets Handled suppresses
			// the built-in scrolling.
			if (e.Handled)
			{
				return;
			}
			// While highlighting is active, keys drive the highlight instead of scrolling.
			if (highlightAttributes.IsHighlighting)
			{
				highlightAttributes.HandleHighlightKey(true, e, chartStateTracker);
				return;
			}
			switch (e.KeyCode)
			{
			case Keys.Up:
				scrollY = 1;
				break;
			case Keys.Right:
				scrollX = 1;
				break;
			case Keys.Down:
				scrollY = -1;
				break;
			case Keys.Left:
				scrollX = -1;
				break;
			case Keys.Prior:
				// A page is scaleInfo.m_nNumMark divided by AxisX.CurrentStep, truncated: 10 and 2
				// give 5 steps.
				scrollX = -(int)(scaleInfo.m_nNumMark / AxisX.CurrentStep);
				break;
			case Keys.Next:
				scrollX = (int)(scaleInfo.m_nNumMark / AxisX.CurrentStep);
				break;
			case Keys.End:
				// End moves to ScrollSize: with ScrollSize 20 and position 7, scrollX is 13.
				scrollX = AxisX.ScrollSize - AxisX.ScrollPosition;
				break;
			case Keys.Home:
				scrollX = -AxisX.ScrollPosition;
				break;
			}
			// On a horizontal chart the X and Y amounts of the arrow keys (Left to Down) are
			// swapped, so they move along the axis as it appears on screen; the page, Home and End
			// amounts stay on the X axis they are computed from.
			if (scaleInfo.m_bHorizontal && e.KeyCode >= Keys.Left && e.KeyCode <= Keys.Down)
			{
				DrawingHelpers.SwapInts(ref scrollX, ref scrollY);
			}
			// Each axis that moved raises its own OnUserScroll.
			if (scrollX != 0)
			{
				AxisX.ScrollPosition += scrollX;
				OnUserScroll(new AxisEventArgs(AxisX));
			}
			if (scrollY != 0)
			{
				AxisY.ScrollPosition += scrollY;
				OnUserScroll(new AxisEventArgs(AxisY));
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (extensions != null && extensions.Dispatch(ExtensionId.Keyboard, IKeyboardXMethod.KeyUp, new object[] { e }))
			{
				return;
			}
			base.OnKeyUp(e);
			// The key-up is passed to highlighting only while it is active, matching OnKeyDown.
			if (highlightAttributes.IsHighlighting)
			{
				highlightAttributes.HandleHighlightKey(false, e, chartStateTracker);
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Auto-saving personalization runs before the base call, only when the chart is Dirty.
			if (personalizeAttributes.AutoSave && Dirty)
			{
				personalizeAttributes.Save();
			}
			base.OnHandleDestroyed(e);
		}

		protected override void OnResize(EventArgs e)
		{
			// Marks the frame as sized before the base resize handling runs.
			frame.HasSize = true;
			base.OnResize(e);
			Invalidate(RepaintChildren);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Painting is skipped entirely while the chart is serializing.
			if (IsSerializing)
			{
				return;
			}
			Rectangle rect = base.ClientRectangle;
			if ((scaleInfo.m_pendingUpdates & RepaintChildren) != 0)
			{
				// The argument is true only when every bit of the layout flag set is pending, not
				// just some of them.
				SwitchToInteractiveMode(((scaleInfo.m_pendingUpdates & (RepaintFlags)67112960) == (RepaintFlags)67112960) ? true : false);
			}
			frame.Paint(new GraphicsEx(e.Graphics), ref rect, (PaintBar)18);
		}

		private void OnParentBackColorChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			try
			{
				if (base.Parent != null)
				{
					// The handler is created once and reused so the same delegate instance can
					// later be removed.
					if (parentBackColorHandler == null)
					{
						parentBackColorHandler = new EventHandler(OnParentBackColorChanged);
					}
					base.Parent.BackColorChanged += parentBackColorHandler;
					// The parent is remembered because Parent is already null when the chart is
					// detached and the handler must be removed.
					parentControl = base.Parent;
				}
				else if (parentControl != null)
				{
					parentControl.BackColorChanged -= parentBackColorHandler;
					parentControl = null;
				}
				Invalidate();
			}
			catch (SecurityException)
			{
			}
		}

		internal void ApplyPersonalization()
		{
			// Runs at most once per chart and never in design mode.
			if (DesignMode || (stateFlags & ChartStateFlags.PersonalizationApplied) != 0)
			{
				return;
			}
			if (!personalizeAttributes.CanRestore)
			{
				if (personalizeAttributes.EnableRestore)
				{
					// When nothing can be restored but restore is enabled, the current settings
					// are recorded as the default.
					personalizeAttributes.SetAsDefault();
				}
			}
			// The flag is set even when no restore step ran, so later calls return at once.
			stateFlags |= ChartStateFlags.PersonalizationApplied;
		}

		internal void ClearPersistFlag()
		{
			stateFlags &= ~ChartStateFlags.Persisting;
		}

		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Hidden from the property grid and not written by the designer; the getter and setter
		/// only store the value.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size ExportImageSize
		{
			get
			{
				return exportImageSize;
			}
			set
			{
				exportImageSize = value;
			}
		}

		public void Export(FileFormat format, Stream stream)
		{
			ExportToStream(format, stream);
		}

		public void Export(FileFormat format)
		{
			switch (format)
			{
			case FileFormat.Text:
			{
				// Text is written as little-endian UTF-16 without a byte-order mark, matching the
				// Encoding.Unicode decode that follows.
				MemoryStream stream = new MemoryStream();
				ExportText(stream, new UnicodeEncoding(false, false));
				char[] chars = Encoding.Unicode.GetChars(stream.GetBuffer());
				StringBuilder text = new StringBuilder(chars.Length);
				text.Append(chars);
				Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text), true);
				stream.Close();
				break;
			}
			case FileFormat.Bitmap:
			{
				Bitmap bitmap = ExportBitmap(null);
				// SetDataObject with copy true places the data on the clipboard, after which the
				// local bitmap is disposed.
				Clipboard.SetDataObject(new DataObject(DataFormats.Bitmap, bitmap), true);
				bitmap.Dispose();
				break;
			}
			case FileFormat.Metafile:
			{
				Metafile metafile = ExportMetafile(null);
				DrawingHelpers.SetClipboardHandle(this, 14, metafile.GetHenhmetafile());
				break;
			}
			default:
				// Every format other than Text, Bitmap and Metafile throws.
				throw new InvalidEnumArgumentException(string.Format(Culture, "Format not supported for the Clipboard ({0})", format.ToString()));
			}
		}

		public HitTestEventArgs HitTest(int x, int y, bool absoluteLocation)
		{
			Control control = null;
			IHitTestElement hite;
			if (absoluteLocation)
			{
				try
				{
					// With absoluteLocation the point is in chart client coordinates and is
					// shifted into the child found there: a child at Left 10, Top 20 turns (50,
					// 60) into (40, 40).
					control = GetChildAtPoint(new Point(x, y));
				}
				catch (SecurityException)
				{
				}
				if (control != null)
				{
					x -= control.Left;
					y -= control.Top;
				}
			}
			else
			{
				// Without absoluteLocation the point is taken as relative to the state tracker and
				// is not shifted.
				control = chartStateTracker;
			}
			// A synthetic single left click is built so the result looks like a real mouse event.
			MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			DockableBarHost barHost = control as DockableBarHost;
			IHitTest hitTest;
			if (barHost != null)
			{
				// A dockable bar host supplies its own hit-test source; every other control, or
				// none, is tested against the state tracker.
				hitTest = barHost.GetHitTestSource();
			}
			else
			{
				hitTest = chartStateTracker;
			}
			hite = hitTest.HitTest(x, y);
			return new HitTestEventArgs(mouseArgs, control, hite);
		}

		public HitTestEventArgs HitTest(int x, int y)
		{
			return HitTest(x, y, false);
		}

		public void UpdateSizeNow()
		{
			RepaintAll();
		}

		public bool ShowPropertiesDialog(object context, int pageNumber)
		{
			// A context that is not an IUIObject is passed on as null.
			return ControlFactory.ShowPropertyFrame(chartStateTracker, this, context as IUIObject, pageNumber, LoadResources("UI.PropertyFrame", typeof(ResourceSetOptimized)));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Owned components are released only on an explicit dispose, but the parent
				// back-color handler is detached on both paths.
				DisposeComponents();
			}
			if (parentControl != null)
			{
				parentControl.BackColorChanged -= parentBackColorHandler;
				parentControl = null;
			}
			base.Dispose(disposing);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			Invalidate(RepaintChildren);
		}

		public new bool Focus()
		{
			try
			{
				// Hides Control.Focus and returns false instead of throwing when focusing raises a
				// SecurityException.
				return base.Focus();
			}
			catch (SecurityException)
			{
				return false;
			}
		}

		public override void Refresh()
		{
			// The flags are queued before base.Refresh, which invalidates and repaints at once.
			Invalidate((RepaintFlags)1056800);
			base.Refresh();
		}

		public event ProcessUrlEventHandler ProcessUrl
		{
			add
			{
				processUrl += value;
			}
			remove
			{
				processUrl -= value;
			}
		}

		/// <summary>
		/// MouseClick subscribers are stored in the hitTest field and MouseDoubleClick subscribers
		/// in hitTestAfter.
		/// </summary>
		public event HitTestEventHandler MouseClick
		{
			add
			{
				hitTest += value;
			}
			remove
			{
				hitTest -= value;
			}
		}

		public event HitTestEventHandler MouseDoubleClick
		{
			add
			{
				hitTestAfter += value;
			}
			remove
			{
				hitTestAfter -= value;
			}
		}

		public event HitTestEventHandler MouseDown
		{
			add
			{
				mouseDownHandler += value;
			}
			remove
			{
				mouseDownHandler -= value;
			}
		}

		public event HitTestEventHandler MouseUp
		{
			add
			{
				mouseUpHandler += value;
			}
			remove
			{
				mouseUpHandler -= value;
			}
		}

		public event HitTestEventHandler MouseMove
		{
			add
			{
				mouseMoveHandler += value;
			}
			remove
			{
				mouseMoveHandler -= value;
			}
		}

		public event GetTipEventHandler GetTip
		{
			add
			{
				getTipHandler += value;
			}
			remove
			{
				getTipHandler -= value;
			}
		}

		public event PointLabelEventHandler DataChangedByUser
		{
			add
			{
				dataChangedByUserHandler += value;
			}
			remove
			{
				dataChangedByUserHandler -= value;
			}
		}

		public event HighlightingEventHandler Highlighting
		{
			add
			{
				highlightAttributes.Highlighting += value;
			}
			remove
			{
				highlightAttributes.Highlighting -= value;
			}
		}

		protected internal void OnProcessUrl(IUIObject uiObject)
		{
			// HandleUIObject always runs; subscribers are notified only when AllowEvents is set
			// and at least one is attached.
			HandleUIObject(uiObject);
			if (AllowEvents && this.processUrl != null)
			{
				this.processUrl(this, new ProcessUrlEventArgs(uiObject));
			}
		}

		protected internal void OnMouseClick(HitTestEventArgs args)
		{
			if (AllowEvents && this.hitTest != null)
			{
				this.hitTest(this, args);
			}
		}

		protected internal void OnMouseDoubleClick(HitTestEventArgs args)
		{
			if (AllowEvents && this.hitTestAfter != null)
			{
				this.hitTestAfter(this, args);
			}
		}
	}
}
