/*
 * Models one pane of a chart: a strip of the plot area with its own Y-axis collection, an optional
 * title, and a back color or background adornment. Layout runs in a set order. ComputeSize stores
 * the title band's thickness in internpix, then ComputeOffsets uses internpix and the pane's
 * proportion to set offsetMin and offsetMax. GetClientArea and GetTitleRectangle use those offsets
 * to cut the pane out of the scale info's chart rectangle. Painting and hit testing go through
 * PaintBackground, ResolveAxisPaint, DrawAxes and HitTest, which all reuse these rectangles. The
 * ambient is pushed down to the axes and title, and property setters ask it for repaints, doing
 * nothing while it is null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents a pane, a vertical panel in a control.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class Pane : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IUIObject, IDisposable
	{
		/// <summary>
		/// Reserved height used by ComputeSize when the pane has no title and Separation is
		/// negative, unless maxCalc is set.
		/// </summary>
		const int	emptyTitleSpace = 15;
		/// <summary>
		/// Gap added below a title of non-zero height when Separation is negative.
		/// </summary>
		const int	titleSpacing = 4;
		/// <summary>
		/// Bit tested against the painter's m_wPaintBar in Draw2D; the background is filled only
		/// when this bit is set.
		/// </summary>
		const int	paintBarBackground = 2;
		/// <summary>
		/// Menu identifier returned by GetCommandMenu.
		/// </summary>
		const int	commandMenuId = 34;

		/// <summary>
		/// Null until the internal constructor receives an ambient or SetAmbient is called; the
		/// Repaint helpers skip the request while it is null.
		/// </summary>
		IAmbient					m_ambient;
		AmbientColor				backColor;
		Title						title;
		/// <summary>
		/// Pixel offsets written by ComputeOffsets and read by GetClientArea, GetTitleRectangle and
		/// DrawAxes; ResetOffsets sets both to zero.
		/// </summary>
		int							offsetMin, offsetMax;
		double						proportion;
		/// <summary>
		/// Negative means "use the default spacing" in ComputeSize; zero or more is used as the
		/// exact gap.
		/// </summary>
		int							separation;
		/// <summary>
		/// Title band thickness cached by ComputeSize; it stays -1 until the first layout pass.
		/// </summary>
		int							internpix;
		AxisYCollection				axes;
		IAdornment					background;
		int 						index;
		bool						visible;

#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Pane()
			: this(null)
		{
		}
		/// <summary>
		/// User scope constructor.
		/// </summary>
		/// <param name="index">The index of the pane.</param>
		public Pane(int index)
			: this(null)
		{
			// Replaces the -1 set by the chained internal constructor.
			this.index = index;
		}
		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="ambient"></param>
		internal Pane(IAmbient ambient)
		{
			m_ambient = ambient;
			index = -1;
			separation = -1;
			proportion = 1;
			internpix = -1;
			// The axis collection is created with the same ambient and with this pane as its
			// owner.
			axes = new AxisYCollection(ambient, this);
			// Until a color is set, the back color follows the ambient's plot-area color.
			backColor = new AmbientColor(ElementColor.PlotArea);

			visible = true;
		}

		#endregion Constructor

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
			
			// The axes and title get the new ambient too; the title's default alignment is then
			// set to Near again.
			AmbientUtils.SetAmbient(Axes, ambient);
			AmbientUtils.SetAmbient(title, ambient);
			if (title != null)
				title.AlignmentDefault = StringAlignment.Near;
		}

		#endregion IRequiresAmbient

		#region IRequiresIndex Members

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		#endregion IRequiresIndex

		#region Serialize

		/// <summary>
		/// A single routine both loads and saves: fields passed by ref are read or written, and the
		/// third argument is the default value.
		/// </summary>
		void IPersistable.Serialize(bool loadingTime, IPersistBase stream)
		{
			FileContents contents = (FileContents)stream.FileContents;

			stream.Serialize("Index",	ref index, 0);
			stream.Serialize("Proportion", ref proportion, 1.0);
			stream.Serialize("Separation", ref separation, -1);

			// Colors and the inside background are handled only when the stream's contents include
			// ColorsAndStyles.
			if ((contents & FileContents.ColorsAndStyles) != 0)
			{
				backColor.Serialize("BackColor", loadingTime, stream);
				background = (IAdornment)stream.Serialize("InsideBackground", background, null, ObjFlags.HasBackstyle);
			}

			// The result is assigned back because a load can return a different collection
			// instance.
			axes = (AxisYCollection)stream.Serialize("Axes", axes, "AxisYCollection", ObjFlags.Private|ObjFlags.NonOverridable);

			// The title is handled only when the stream includes titles, so after a load it can
			// still be null.
			if ((contents & FileContents.Titles) != 0)
				title = (Title)stream.Serialize("Title", title, "Title", ObjFlags.None);

			stream.Serialize("Visible", ref visible, true);
		}

		#endregion Serialize
		
		#region IDisposable Members

		/// <summary>
		/// Disposes the axis collection, and the title only if one has been created.
		/// </summary>
		void IDisposable.Dispose()
		{
			((IDisposable)axes).Dispose();
			if (title != null)
				((IDisposable)title).Dispose();
		}

		#endregion IDisposable Members

		#region Repaint management

		private void RepaintColorsStyles()
		{
			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.ColorsStyles);
		}

		private void Repaint(RepaintFlags flags)
		{
			if (m_ambient != null)
				m_ambient.Repaint(flags);
		}

		#endregion Repaint management
		#region Drawing

		/// <summary>
		/// Computes the title band height and caches it in internpix. For example, a title 20 high
		/// with Separation -1 gives 24, and with Separation 6 gives 26. With no title and
		/// Separation -1 it gives 15, or 0 when maxCalc is true.
		/// </summary>
		internal int ComputeSize(ScaleInfoBase scaleInfo, IGraphicsEx gx, bool maxCalc)
		{
			int height = 0;
			if (title != null)
			{
				height = title.GetHeight(gx);
			}
			if (height > 0)
			{
				if (separation >= 0)
					height += separation;
				else
					height += titleSpacing;
			}
			else
			{
				if (separation >= 0)
					height += separation;
				else
					height += maxCalc ? 0 : emptyTitleSpace;
			}

			return internpix = height;
		}

		/// <summary>
		/// Draws the pane.
		/// </summary>
		/// <param name="scaleInfo">The scale info.</param>
		/// <param name="gx">The graphics object.</param>
		/// <param name="repaintFlags">The repaint flags.</param>
		/// <param name="redrawRect">The redraw rectangle. The pane has to adjust this to draw all the content.</param>
		internal void PaintAxes(ScaleInfoBase scaleInfo, IGraphicsEx gx, RepaintFlags repaintFlags, ref Rectangle redrawRect)
		{
			// A hidden pane takes no part in axis layout.
			if (!visible)
				return;
			axes.LayoutAxes(scaleInfo, gx, repaintFlags, ref redrawRect);
		}

		internal void DrawAxes(ScaleInfoBase scaleInfo, IGraphicsEx gx, int offsetMin, int offsetMax)
		{
			// Each axis gets both the caller's offsets and this pane's own offsets, so it can
			// place itself inside the pane's strip.
			if (visible)
				foreach (Axis axis in axes)
					axis.DrawRelative(scaleInfo, gx, offsetMin, offsetMax, this.offsetMin, this.offsetMax);
		}

		internal AxisPaint ResolveAxisPaint(SeriesMarkPainter paintMarks, Rectangle[] rects, AxisPaint paintAxisFlags)
		{
			if (!visible)
				return AxisPaint.None;
			// The title is drawn only during the Before pass, ahead of the axes.
			if ((paintAxisFlags & AxisPaint.Before) != 0)
				DrawTitle(paintMarks);
			return axes.PaintAxes(paintMarks, rects, paintAxisFlags);
		}

		internal void PaintBackground(SeriesMarkPainter paintMarks, IAdornment background, bool paintSections)
		{
			if (!visible)
				return;
			// Show3D selects 3D walls and floor; otherwise a flat frame is drawn. Axes are
			// prepared afterwards only when paintSections is true.
			if (paintMarks.IsFlag(AttributesFlags.Show3D))
				DrawBack3D(paintMarks, background);
			else
				Draw2D(paintMarks, background);
			if (paintSections)
				axes.PrepareAxes(paintMarks);
		}
		private void Draw2D(PaintMarkBase paintMarks, IAdornment background)
		{
			Color			colorBrush;
			Color			colorLine;
			Rectangle		rcDraw;
			Pen				penDraw;
			Axis			axis;
			bool			hasSideLeft, hasSideRight, hasSideBottom, hasSideTop;

			// In monochrome mode the area is not filled with a color, although an adornment can
			// still be drawn.
			if (paintMarks.IsStyle(ChartStyles.Monochrome))
				colorBrush = Color.Transparent;
			else
				colorBrush = BackColor;

			// The pane's own background adornment takes precedence.
			if ((object)Background != null)
				background = this.background;

			// Filling is needed if there is either a visible color or an adornment.
			bool fillInside = (colorBrush != Color.Transparent) || ((object)background != null);
			rcDraw = GetClientArea(paintMarks.m_scaleInfo);

			// Apply the background color.
			if (fillInside && ((int)paintMarks.m_wPaintBar & paintBarBackground) != 0)
			{
				// The pane is set as the graphics' current object only while the adornment is
				// drawn, then cleared.
				paintMarks.m_gx.CurrentObject = this;
				DrawingHelpers.DrawAdornment(paintMarks.m_gx, ref rcDraw, background, colorBrush);
				paintMarks.m_gx.CurrentObject = null;
			}

			bool			monochrome = paintMarks.IsStyle(ChartStyles.Monochrome);
			AxesStyle axesStyle = paintMarks.m_axesStyle;

			// Draw the pane frame.
			switch (axesStyle)
			{
				case AxesStyle.None:
					return;
				case AxesStyle.Frame3D:
				{
					// The rectangle is grown by one pixel in width and height before the lowered
					// edge is drawn.
					rcDraw.Width ++;
					rcDraw.Height ++;
					BorderCoreFlag flags = BorderCoreFlag.Rect;
					if (monochrome)
						flags |= BorderCoreFlag.Mono;
					SimpleBorderCore.DrawEdge(paintMarks.m_gx, ref rcDraw, BorderCoreType.Lowered, flags, BackColor, false);
					return;
				}
				case AxesStyle.FlatFrame:
				case AxesStyle.Math:
					break;
				// Any other axes style draws no frame.
				default:
					return;
			}

			// Math style draws only the sides whose margins are marked as used. On a horizontal
			// chart the sides are rotated, so the left side checks the Bottom margin, and so on.
			if (axesStyle == AxesStyle.Math)
			{
				UsedMargins left, right, bottom, top;
				if (paintMarks.m_scaleInfo.m_bHorizontal)
				{
					left = UsedMargins.Bottom;
					right = UsedMargins.Top;
					bottom = UsedMargins.Left;
					top = UsedMargins.Right;
				}
				else
				{
					left = UsedMargins.Left;
					right = UsedMargins.Right;
					bottom = UsedMargins.Bottom;
					top = UsedMargins.Top;
				}

				UsedMargins usedMargins = paintMarks.m_scaleInfo.m_usedMargins;
				hasSideLeft = (usedMargins & left) != 0;
				hasSideRight = (usedMargins & right) != 0;
				hasSideBottom = (usedMargins & bottom) != 0;
				hasSideTop = (usedMargins & top) != 0;
			}
			else
			{
				// FlatFrame draws all four sides.
				hasSideLeft = hasSideRight = hasSideBottom = hasSideTop = true;
			}

			// The vertical sides use the Y axis's line pen and the horizontal sides use the X
			// axis's line pen. Monochrome forces black; otherwise Color.Empty is passed.
			axis = paintMarks.m_axisY;
			if (paintMarks.IsStyle(ChartStyles.Monochrome))
				colorLine = Color.Black;
			else
				colorLine = Color.Empty;

			penDraw = axis.Line.CreatePen(colorLine);
			if (hasSideLeft)
			{
				// Inverted only changes the direction in which each line is drawn; the endpoints
				// are the same.
				if ((axis.Style & AxisStyles.Inverted) != 0)
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Left, rcDraw.Top, rcDraw.Left, rcDraw.Bottom);
				else
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Left, rcDraw.Bottom, rcDraw.Left, rcDraw.Top);
			}
			if (hasSideRight)
			{
				if ((axis.Style & AxisStyles.Inverted) != 0)
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Right, rcDraw.Top, rcDraw.Right, rcDraw.Bottom);
				else
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Right, rcDraw.Bottom, rcDraw.Right, rcDraw.Top);
			}
			penDraw.Dispose();

			axis = paintMarks.m_axisX;
			penDraw = axis.Line.CreatePen(colorLine);
			if (hasSideTop)
			{
				if ((axis.Style & AxisStyles.Inverted) != 0)
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Right, rcDraw.Top, rcDraw.Left, rcDraw.Top);
				else
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Left, rcDraw.Top, rcDraw.Right, rcDraw.Top);
			}
			if (hasSideBottom)
			{
				if ((axis.Style & AxisStyles.Inverted) != 0)
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Right, rcDraw.Bottom, rcDraw.Left, rcDraw.Bottom);
				else
					paintMarks.m_gx.DrawLine(penDraw, rcDraw.Left, rcDraw.Bottom, rcDraw.Right, rcDraw.Bottom);
			}
			penDraw.Dispose();
		}

		private void DrawBack3D(PaintMarkBase paintMarks, IAdornment background)
		{
			Color				backColor;
			int					wallWidth;
			int					horzWall;
			int					vertWall;
			Pen					penBorder;
			bool				disposePen;
			Brush				brush;
			bool				scrollable;
			ScaleInfoBase		scaleInfo;
			Rectangle			rcRect;
			Point3D				min = new Point3D();
			Point3D				max = new Point3D();
			
			scaleInfo = paintMarks.m_scaleInfo;
			bool hasFloor = scaleInfo.HasFloor;

			if (paintMarks.IsStyle(ChartStyles.Monochrome))
				backColor = Color.Transparent;
			else
				backColor = BackColor;

			// The wall thickness is stored in logical units and converted to pixels here.
			wallWidth = paintMarks.m_scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			rcRect = GetClientArea(scaleInfo);

			paintMarks.m_gx.CurrentObject = null;
				
			AxesStyle axesStyle = paintMarks.m_axesStyle;
			switch (axesStyle)
			{
				case AxesStyle.None:
					return;
				case AxesStyle.Frame3D:
				case AxesStyle.FlatFrame:
				{
					// In color mode a fully transparent back color is replaced by the ambient
					// Background color, so the walls get a solid fill.
					if (!paintMarks.IsStyle(ChartStyles.Monochrome) && backColor.A == 0)
						backColor = Ambient.GetElementColor(ElementColor.Background);

					// disposePen says whether this method owns the returned pen and must dispose
					// it.
					penBorder = paintMarks.CreateBorderPen(backColor, BorderEffect.Opposite, out disposePen);
					brush = new SolidBrush(backColor);
					paintMarks.m_engine3D.SelectColor(paintMarks.m_gx, brush, backColor, BorderEffect.None);

					// Scrolling counts only when both ScrollBars and AllowScroll are set.
					if (scaleInfo.IsStyle(ChartStyles.ScrollBars))
						scrollable = scaleInfo.IsStyle(ChartStyles.AllowScroll);
					else
						scrollable = false;

					// Auto-scrolling axes force walls at least 8 pixels thick: a wallWidth of 3
					// becomes 8, and 12 stays 12. The side wall follows the Y axis's flag and the
					// floor follows the X axis's flag.
					if (scrollable && paintMarks.m_axisY.AutoScroll)
						horzWall = Math.Max(wallWidth, 8);
					else
						horzWall = wallWidth;

					if (scrollable && paintMarks.m_axisX.AutoScroll)
						vertWall = Math.Max(wallWidth, 8);
					else
						vertWall = wallWidth;

					paintMarks.m_gx.CurrentObject = this;

					// Side wall
					min.x = scaleInfo.m_xWall;
					// The side wall starts at m_xWall and extends horzWall in the direction of
					// m_x3DSig. With a floor it reaches vertWall below the bottom, and in depth it
					// extends one wallWidth past 0..m_zMax on the side given by m_zSig.
					max.x = scaleInfo.m_xWall + horzWall * scaleInfo.m_x3DSig;
					min.y = rcRect.Y;
					max.y = rcRect.Bottom + (hasFloor ? vertWall : 0);
					min.z = scaleInfo.m_zSig > 0 ? 0 : -wallWidth;
					max.z = scaleInfo.m_zSig > 0 ? scaleInfo.m_zMax + wallWidth : scaleInfo.m_zMax;
					paintMarks.m_engine3D.Cuboid(paintMarks.m_gx, min, max, brush, penBorder, null, Face.All, Flag3D.None);

					// Back wall
					min.x = rcRect.Left;
					// The back wall reuses the side wall's Y range and is placed at m_zWall with
					// its thickness extending in the direction of m_zSig.
					max.x = rcRect.Right;
					min.z = scaleInfo.m_zWall;
					max.z = scaleInfo.m_zWall + wallWidth * scaleInfo.m_zSig;
					paintMarks.m_engine3D.Cuboid(paintMarks.m_gx, min, max, brush, penBorder, null, Face.All, Flag3D.None);

					// Floor
					if (hasFloor)
					{
						min.x = rcRect.Left;
						max.x = rcRect.Right;
						min.y = rcRect.Bottom;
						max.y = rcRect.Bottom + vertWall;
						min.z = 0;
						max.z = scaleInfo.m_zMax;
						paintMarks.m_engine3D.Cuboid(paintMarks.m_gx, min, max, brush, penBorder, null, Face.All, Flag3D.None);
					}

					// The brush is always created here, so it is always disposed; the pen is
					// disposed only when it is owned.
					brush.Dispose();
					if (disposePen)
						penBorder.Dispose();

					paintMarks.m_gx.CurrentObject = null;
					return;
				}
				case AxesStyle.Math:
				{
					// In 3D, Math style draws only lines: a vertical one at the wall, one along
					// the bottom, and one running into depth.
					Color colorLine;
					if (paintMarks.IsStyle(ChartStyles.Monochrome))
						colorLine = Color.Black;
					else
						colorLine = Color.Empty;

					Axis axis = paintMarks.m_axisX;
					Pen penLine = axis.Line.CreatePen(colorLine);
					paintMarks.m_engine3D.DrawLine(paintMarks.m_gx, penLine, scaleInfo.m_xWall, rcRect.Y - 1, 0, scaleInfo.m_xWall, rcRect.Bottom, 0);
					penLine.Dispose();

					axis = paintMarks.m_axisY;
					penLine = axis.Line.CreatePen(colorLine);
					paintMarks.m_engine3D.DrawLine(paintMarks.m_gx, penLine, rcRect.Left, rcRect.Bottom, 0, rcRect.Right + 1, rcRect.Bottom, 0);
					paintMarks.m_engine3D.DrawLine(paintMarks.m_gx, penLine, scaleInfo.m_xWall, rcRect.Bottom, 0, scaleInfo.m_xWall, rcRect.Bottom, scaleInfo.m_zMax);
					penLine.Dispose();
					return;
				}
				default:
					return;
			}
		}

		private void DrawTitle(SeriesMarkPainter paintMarks)
		{
			ScaleInfoBase scaleInfo = paintMarks.m_scaleInfo;
			// No title is drawn for a rotated view, or when no title has been created.
			if (!HasVisibleTitle(paintMarks))
				return;

			Rectangle rcTitle = GetTitleRectangle(scaleInfo);
			// The highlight state is looked up only when highlight mode is on.
			HighlightState state = HighlightState.Never;
			if (paintMarks.m_modeHighlight != 0)
				state = paintMarks.m_highlightManager.Resolver.GetState(HighlightType.Pane, this);

			title.Paint(paintMarks, null, ref rcTitle, true, state);
		}

		private bool HasVisibleTitle(PaintMarkBase paintMarks)
		{
			return title != null && !paintMarks.m_rotatedView;
		}

		/// <summary>
		/// Checks axes first, then the pane area (unless ignorePane is true), then the title;
		/// returns null if none is hit.
		/// </summary>
		internal IUIObject HitTest(SeriesMarkPainter paintMarks, Rectangle[] rects, int x, int y, bool ignorePane)
		{
			IUIObject hit = axes.HitTestAxes(paintMarks, rects, x, y, ignorePane);
			if ((object)hit != null)
				return hit;

			if (!ignorePane)
			{
				Rectangle rcPane = GetClientArea(paintMarks.m_scaleInfo);
				if (rcPane.Contains(x, y))
					return this;
			}

			if (HasVisibleTitle(paintMarks))
			{
				Rectangle rcTitle = GetTitleRectangle(paintMarks.m_scaleInfo);
				if (rcTitle.Contains(x, y))
					return title;
			}

			return null;
		}

		/// <summary>
		/// A hidden pane has an empty area. Otherwise the chart rectangle is shrunk by both
		/// offsets. For example, vertical, chart Y 0 and height 400, offsetMax 100 and offsetMin
		/// 200 give Y 100 and height 100.
		/// </summary>
		internal Rectangle GetClientArea(ScaleInfoBase scaleInfo)
		{
			if (!visible)
				return Rectangle.Empty;

			Rectangle rc = (Rectangle)scaleInfo.m_rcChart;
			if (scaleInfo.m_bHorizontal)
			{
				rc.X += offsetMin;
				rc.Width -= offsetMin + offsetMax;
			}
			else
			{
				rc.Y += offsetMax;
				rc.Height -= offsetMin + offsetMax;
			}
			return rc;
		}

		/// <summary>
		/// The band is moved by the 3D depth shift m_zDesp and placed just before the pane's area
		/// at offsetMax. For example, vertical, shifted Y 0, offsetMax 100 and internpix 24 give Y
		/// 77 and height 24.
		/// </summary>
		private Rectangle GetTitleRectangle(ScaleInfoBase scaleInfo)
		{
			Rectangle rc = (Rectangle)scaleInfo.m_rcChart;
			rc.Y -= scaleInfo.m_zDesp;
			rc.X += scaleInfo.m_zDesp;
			int height = internpix;
			if (scaleInfo.m_bHorizontal)
			{
				rc.X = rc.Right - offsetMax - 1;
				rc.Width = height;
			}
			else
			{
				rc.Y += offsetMax - height + 1;
				rc.Height = height;
			}
			return rc;
		}

		internal void UpdateTitleDock(ScaleInfoBase scaleInfo)
		{
			if (title != null)
				title.Dock = scaleInfo.m_bHorizontal ? DockArea.Left : DockArea.Top;
		}

		/// <summary>
		/// Requires ComputeSize to have set internpix. The ref margins are changed before the
		/// offsets use them, and the changes carry over to the next call. For example, pixels 400,
		/// total 2, accumulated 1, proportion 1, zero margins and internpix 20 give margins of 20
		/// and -20, offsetMin -20 and offsetMax 220.
		/// </summary>
		internal void ComputeOffsets(int pixels, double accumulated, double total, ref int marginMin, ref int marginMax)
		{
			marginMin = marginMin + internpix;
			marginMax = marginMax - internpix;
			offsetMin = (int)((accumulated - proportion) * pixels / total + marginMax);
			offsetMax = (int)((total - accumulated) * pixels / total + marginMin);
		}

		internal int OffsetFromMin
		{
			get { return offsetMin; }
		}

		internal int OffsetFromMax
		{
			get { return offsetMax; }
		}

		/// <summary>
		/// With both offsets at zero, GetClientArea returns the whole chart rectangle.
		/// </summary>
		internal void ResetOffsets()
		{
			offsetMin = offsetMax = 0;
		}

		#endregion Drawing

		#region Internal properties

		internal int Index
		{
			get { return index; }
		}

		internal IAmbient Ambient
		{
			get { return m_ambient; }
		}

		#endregion Internal properties

		#region IUIObject Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.Pane; }
		}

		object IHitTestElement.ContextData
		{
			get { return null; }
		}

		int IUIObject.GetCommandMenu()
		{
			// Uses m_ambient with no null check, so an ambient must be set. Edit Title is enabled
			// only when title changes are allowed and there is no title or the title is not rich
			// text.
			ICommand command = m_ambient.GetCommand(CommandId.EditTitle);
			bool enabled;
			if (m_ambient.ScaleInfo.IsChangeAllowed(AllowChanges.Titles))
				enabled = (title == null) || !title.RichText;
			else
				enabled = false;
			command.Enabled = enabled;
			return commandMenuId;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool processed)
		{
			// Edit Title reads Title, which creates a title if none exists. Commands other than
			// Color are passed on through bContinue.
			CommandId id = (CommandId)args.nID;
			if (id == CommandId.EditTitle)
			{
				processed = false;
				Title.BeginEdit();
				return;
			}

			if (id != CommandId.Color)
			{
				args.bContinue = true;
				return;
			}

			Color current = BackColor;
			Color newColor = m_ambient.GetPaletteColor(args.nID2);
			// A fully transparent pane color means the palette pick goes to the chart's BackColor
			// instead. This and the branch below require the ambient to be a Chart.
			if (current.A == 0)
			{
				((Chart)m_ambient).BackColor = newColor;
				return;
			}

			// An inherited color is changed on the chart's PlotAreaColor, keeping that color's
			// alpha.
			if (backColor.IsFromAmbient)
			{
				Chart chart = (Chart)m_ambient;
				chart.PlotAreaColor = DrawingHelpers.ColorWithAlpha(chart.PlotAreaColor.A, m_ambient.GetPaletteColor(args.nID2));
				return;
			}

			// An explicitly set color is replaced, keeping its own stored alpha.
			BackColor = DrawingHelpers.ColorWithAlpha(backColor.Get(null).A, newColor);
		}

		string IUIObject.GetString(UIString uiString)
		{
			switch (uiString)
			{
				case UIString.Text:
					if (title != null)
						return title.Text;
					return string.Empty;
				case UIString.Identifier:
					// Gives identifiers such as "B,2" from the current index.
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'B', index);
				default:
					return string.Empty;
			}
		}

		object IUIObject.GetValue(UIValue uiValue)
		{
			if (uiValue == UIValue.BackColor)
				return BackColor;
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		#endregion IUIObject Members

		public override string ToString()
		{
			// Shown one-based: index 0 gives "Pane #1".
			return "Pane #" + (index + 1).ToString(CultureInfo.InvariantCulture);
		}

		#region Public properties

		[EldevexDescription("Pane.Visible")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				// Visibility changes the layout of the other panes, so everything is repainted.
				Repaint(RepaintFlags.All);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AxisYCollection Axes
		{
			get { return axes; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("Pane.AxisY")]
		public AxisY AxisY
		{
			// Returns the first axis in the collection.
			get { return axes[0]; }
		}

		[EldevexDescription("Pane.Proportion")]
		[DefaultValue(1d)]
		[NotifyParentProperty(true)]
		public double Proportion
		{
			get { return proportion; }
			set
			{
				// No range check is made; the value feeds the proportional split in
				// ComputeOffsets.
				proportion = value;
				Repaint(RepaintFlags.Layout | RepaintFlags.ColorsStyles);
			}
		}

		[EldevexDescription("Pane.Separation")]
		[DefaultValue(-1)]
		[NotifyParentProperty(true)]
		public int Separation
		{
			get { return separation; }
			set
			{
				separation = value;
				Repaint(RepaintFlags.Layout | RepaintFlags.ColorsStyles);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("Pane.Title")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public Title Title
		{
			get
			{
				// Reading Title creates one on demand, so after any read ShouldSerializeTitle
				// returns true.
				if (title == null)
				{
					title = new Title();
					title.Alignment = title.AlignmentDefault = StringAlignment.Near;
					AmbientUtils.SetAmbient(title, m_ambient);
				}
				return title;
			}
			set
			{
				title = value;
				Repaint(RepaintFlags.Layout | RepaintFlags.ColorsStyles);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IAdornment Background
		{
			get { return background; }
			set
			{
				background = value;
				// The host is the ambient when it implements IAdornmentHost; otherwise it is null.
				if ((object)background != null)
					background.Host = Ambient as IAdornmentHost;
				RepaintColorsStyles();
			}
		}

		[EldevexDescription("Pane.BackColor")]
		public Color BackColor
		{
			// The stored color is resolved against the ambient, so an unset color gives the
			// ambient's plot-area color.
			get { return backColor.Get(m_ambient); }
			set
			{
				backColor.Set(value);
				RepaintColorsStyles();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BoundingRectangle
		{
			get
			{
				// The scale info is refreshed first, so the result reflects the current layout.
				m_ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return GetClientArea(m_ambient.ScaleInfo);
			}
		}

		#endregion Public properties

		#region Designer support

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// Only a color set explicitly on this pane is persisted.
			return !backColor.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor()
		{
			backColor.Set(Color.Empty);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitle()
		{
			return title != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAxisY()
		{
			// The first pane's axis is not serialized here.
			return index > 0;
		}

		#endregion Designer support
	}
}
