/*
 * Draws an axis's tick marks, grid lines and title in both flat and 3D charts, hit-tests the axis,
 * and exposes its public scale, visibility, title and position settings. Each paint helper first
 * checks the painter's Show3D flag: flat drawing goes straight to the graphics object, and 3D
 * drawing goes through the painter's 3D engine using the wall and depth values held in its scale
 * info. HitTest runs PaintAxis in detection mode and keeps the hit value in the extent field,
 * which LastHitValue returns. Min and Max use double.MaxValue and double.MinValue as "unset"
 * markers tied to the AutoScale style, and ResetScale sets both markers together.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Abstract base class to all axes
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack
	{
		/// <summary>
		/// Draws one horizontal tick at row pixel, then depth grid lines in flat mode. With xyAxis
		/// 100, tickSize 4 and iDir 1, Inside spans x 101 to 105, Outside spans 97 to 100, and any
		/// other non-None mark spans 97 to 105.
		/// </summary>
		private void PaintGridLines(SeriesMarkPainter painter, ref AxisPaintInfo info, int pixel, ref SectionAttributes attributes, int tickSize)
		{
			if (!painter.IsFlag(AttributesFlags.Show3D))
			{
				if (attributes.tickMark != TickMark.None)
				{
					painter.m_gx.DrawLine(attributes.penGrid, (attributes.tickMark == TickMark.Inside) ? (info.xyAxis + info.iDir) : (info.xyAxis - tickSize + info.iDir), pixel, (attributes.tickMark != TickMark.Outside) ? (info.xyAxis + tickSize + info.iDir) : info.xyAxis, pixel);
				}

				if (attributes.showGrid)
				{
					painter.DrawDepthLines(attributes.penGrid, pixel, true);
				}
			}
			else
			{
				this.PaintWallGrid(painter, attributes.penGrid, pixel, attributes.showGrid, ref info, tickSize);
			}
		}

		/// <summary>
		/// The vertical counterpart of PaintGridLines, with the tick at column pixel. With xyAxis
		/// 200, tickSize 4 and iDir 1, Inside spans y 199 to 195, Outside spans 203 to 200, and
		/// other marks span 203 to 195.
		/// </summary>
		private void PaintOppositeGridLines(SeriesMarkPainter painter, ref AxisPaintInfo info, int pixel, ref SectionAttributes attributes, int tickSize)
		{
			if (!painter.IsFlag(AttributesFlags.Show3D))
			{
				if (attributes.tickMark != TickMark.None)
				{
					painter.m_gx.DrawLine(attributes.penGrid, pixel, (attributes.tickMark == TickMark.Inside) ? (info.xyAxis - info.iDir) : (info.xyAxis + tickSize - info.iDir), pixel, (attributes.tickMark != TickMark.Outside) ? (info.xyAxis - tickSize - info.iDir) : info.xyAxis);
				}

				if (attributes.showGrid)
				{
					painter.DrawHeightLines(attributes.penGrid, pixel, true);
				}
			}
			else
			{
				this.PaintOppositeWallGrid(painter, attributes.penGrid, pixel, attributes.showGrid, ref info, tickSize);
			}
		}

		/// <summary>
		/// A non-zero nWall replaces the tick length. When the axis lies on the wall plane, the
		/// tick runs along depth from m_zWall by m_zSig*tickSize. Otherwise it runs sideways along
		/// x by m_x3DSig*(tickSize-1) at the axis depth.
		/// </summary>
		private void PaintWallGrid(SeriesMarkPainter painter, Pen pen, int pixel, bool showGrid, ref AxisPaintInfo info, int tickSize)
		{
			if (showGrid)
			{
				painter.DrawDepthLines(pen, pixel, info.back);
			}

			ScaleInfoBase val = painter.m_scaleInfo;
			if (info.nWall != 0)
			{
				tickSize = info.nWall;
			}

			if (info.zAxis == val.m_zWall && info.nWall != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis - 1, pixel, val.m_zWall, info.xyAxis - 1, pixel, val.m_zWall + val.m_zSig * tickSize);
			}
			else
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis, pixel, info.zAxis, info.xyAxis + val.m_x3DSig * (tickSize - 1), pixel, info.zAxis);
			}
		}

		/// <summary>
		/// Without a floor, only a full-height line at the wall depth is drawn when the grid is
		/// shown, and no tick is drawn. With a floor it behaves like PaintWallGrid, but the tick
		/// runs along y.
		/// </summary>
		private void PaintOppositeWallGrid(SeriesMarkPainter painter, Pen pen, int pixel, bool showGrid, ref AxisPaintInfo info, int tickSize)
		{
			ScaleInfoBase val = painter.m_scaleInfo;
			if (info.nWall != 0)
			{
				tickSize = info.nWall;
			}

			if (!val.HasFloor)
			{
				if (showGrid)
				{
					painter.m_engine3D.DrawLine(painter.m_gx, pen, pixel, val.m_rcChart.bottom, val.m_zWall, pixel, val.m_rcChart.top - 1, val.m_zWall);
				}
				return;
			}

			if (showGrid)
			{
				painter.DrawHeightLines(pen, pixel, info.back);
			}

			if (info.zAxis == val.m_zWall && info.nWall != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, pixel, info.xyAxis + 1, val.m_zWall, pixel, info.xyAxis + 1, val.m_zWall + val.m_zSig * tickSize);
			}
			else
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, pixel, info.xyAxis, info.zAxis, pixel, info.xyAxis + tickSize - 1, info.zAxis);
			}
		}

		private void PaintTitle(SeriesMarkPainter painter, Rectangle rect, ref AxisPaintInfo info, HighlightState state)
		{
			if (this.title == null)
			{
				return;
			}
			ScaleInfoBase val = painter.m_scaleInfo;
			// A secondary axis is shifted right and up by the 3D depth offset, so its title
			// follows the displaced axis.
			if (info.bAxis2)
			{
				rect.Offset(val.m_zDesp, -val.m_zDesp);
			}
			if (info.bHorz)
			{
				// The title band sits at the top of rect for a secondary axis and at the bottom
				// otherwise. For example, Bottom 400, sizeTitle 20 and nSeparation 5 give Y 376
				// and Height 20.
				rect.Y = info.bAxis2 ? (rect.Y + info.nSeparation) : (rect.Bottom - info.sizeTitle - info.nSeparation + 1);
				rect.Height = info.sizeTitle;
			}
			else
			{
				// In 3D, the axis end points at the axis depth are projected to get the screen
				// top, the height and a base X for the vertical title.
				if (painter.IsFlag(AttributesFlags.Show3D))
				{
					int width = rect.Width;
					rect.Width = info.sizeTitle;
					if (info.bAxis2)
					{
						rect.X = info.xyAxis;
						Point3D start = new Point3D(rect.X, rect.Y, info.zAxis);
						Point3D end = new Point3D(rect.X, rect.Bottom, info.zAxis);
						Point top = painter.m_engine3D.Project(ref start);
						Point bottom = painter.m_engine3D.Project(ref end);
						rect.X = top.X + width - rect.Width;
						rect.Y = top.Y;
						rect.Height = bottom.Y - top.Y;
					}
					else
					{
						rect.X = info.xyAxis - width;
						Point3D start = new Point3D(rect.X + width, rect.Y, info.zAxis);
						Point3D end = new Point3D(rect.X + width, rect.Bottom, info.zAxis);
						Point top = painter.m_engine3D.Project(ref start);
						Point bottom = painter.m_engine3D.Project(ref end);
						rect.X = top.X - width;
						rect.Y = top.Y;
						rect.Height = bottom.Y - top.Y;
					}
				}
				// Runs in flat and 3D mode alike and picks the final column: the right edge for a
				// secondary axis, the left edge otherwise.
				rect.X = info.bAxis2 ? (rect.Right - info.sizeTitle - info.nSeparation + 1) : (rect.X + info.nSeparation);
				rect.Width = info.sizeTitle;
			}
			// In detection mode the title rectangle is filled with solid black instead of painting
			// the title.
			if (painter.m_bDetecting)
			{
				painter.m_gx.FillRectangle(Brushes.Black, rect);
				return;
			}
			this.title.Paint(painter, null, ref rect, false, state);
		}

		private void UpdateTitleDock(ScaleInfoBase scaleInfo)
		{
			if (this.title == null)
			{
				return;
			}
			// AutoDock is cleared while Dock is assigned and set again afterwards. The far side
			// maps to Top or Right and the near side to Bottom or Left, depending on orientation.
			this.title.Flags &= ~TitleFlags.AutoDock;
			if (this.IsOnFarSide(scaleInfo))
			{
				this.title.Dock = IsHorizontal(scaleInfo) ? DockArea.Top : DockArea.Right;
			}
			else
			{
				this.title.Dock = IsHorizontal(scaleInfo) ? DockArea.Bottom : DockArea.Left;
			}
			this.title.Flags |= TitleFlags.AutoDock;
		}

		internal void PaintSections(SeriesMarkPainter painter)
		{
			// Sections are drawn only in normal painting, never while detecting. Only the first
			// state from GetHighlightStates is passed to DrawSection.
			if (!painter.m_bDetecting)
			{
				if (this.sections != null)
				{
					foreach (AxisSection item in this.sections)
					{
						HighlightState state;
						HighlightState textState;
						item.GetHighlightStates(painter, out state, out textState);
						item.DrawSection(painter, this, state);
					}
				}
			}
		}

		/// <summary>
		/// Returns UI object or null
		/// </summary>
		internal IUIObject HitTest(SeriesMarkPainter painter, int x, int y, Rectangle[] rects, ref RepaintFlags flags, bool gridLines)
		{
			// In grid-line mode only the custom grid lines are tested, and null means there are
			// none.
			if (gridLines)
			{
				if (this.customGridLines == null)
				{
					return null;
				}
				return this.customGridLines.HitTest(painter, this, false);
			}

			AxisSection axisSection;
			// Runs the full paint path in detection mode. The returned flags show which part was
			// hit: Detected for the axis or a section, After for the title, Before for the axis
			// area.
			AxisPaint axisPaint = this.PaintAxis(painter, rects, ref flags, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before, out axisSection);
			if ((axisPaint & AxisPaint.Detected) != 0)
			{
				int pixel = IsHorizontal(painter.m_scaleInfo) ? x : y;
				double value = PixelToValue(pixel);
				// Range-measured axes shift the value back by half a unit before snapping.
				if (this.ShouldMeasureRange(painter.m_scaleInfo.m_bUseXData))
				{
					value -= 0.5;
				}
				// Snaps to the step grid starting at dataMin, using autoStep or innerSpacing when
				// autoStep is zero. For example, dataMin 0, step 10 and value 37.4 give 30. The
				// snapped value is kept only if it maps back to the same pixel.
				double step = (this.autoStep != 0.0) ? this.autoStep : this.innerSpacing;
				double snapped = (int)((value - this.dataMin) / step);
				snapped *= step;
				snapped += this.dataMin;
				if (ValueToPixel(snapped) == pixel)
				{
					value = snapped;
				}
				this.extent = value;
				if (axisSection != null)
				{
					return axisSection;
				}
				return this;
			}
			// A title hit is reported only when neither the axis nor a section was detected.
			if ((axisPaint & AxisPaint.After) != 0)
			{
				return this.title;
			}
			if ((axisPaint & AxisPaint.Before) != 0)
			{
				this.isHovered = true;
				return this;
			}
			return null;
		}

		internal double ValidatedMin => dataMin;

		internal double ValidatedMax => dataMax;

		internal double LastHitValue => this.extent;

		/// <summary>
		/// Swaps label collections with the caller. The Labels and KeyLabels properties are read
		/// before the fields are overwritten, so the caller receives this axis's collections and
		/// the axis keeps the caller's, which may be null.
		/// </summary>
		internal void ExchangeLabelCollections(ref ILabelCollection labels, ref ILabelCollection keyLabels)
		{
			ILabelCollection oldLabels = labels;
			ILabelCollection oldKeyLabels = keyLabels;
			labels = this.Labels;
			keyLabels = this.KeyLabels;
			this.labelCollection = oldLabels;
			this.keyLabelCollection = oldKeyLabels;
		}

		internal void DisposeSections()
		{
			if (this.sections != null)
			{
				((IDisposable)this.sections).Dispose();
				this.sections = null;
			}
		}

		internal bool YAxis => isYAxis;

		/// <summary>
		/// Both collections are emptied and dropped. The primary X axis also flags legend, label
		/// and data-editor changes.
		/// </summary>
		internal void ClearLabelCollections()
		{
			if (labelCollection != null)
			{
				labelCollection.Clear();
				labelCollection = null;
			}
			if (keyLabelCollection != null)
			{
				keyLabelCollection.Clear();
				keyLabelCollection = null;
			}
			RepaintFlags flags = RepaintFlags.AxisModified;
			if (IsPrimaryXAxis())
			{
				flags |= RepaintFlags.LegendChanged | RepaintFlags.LabelsChanged | RepaintFlags.DataEditorChanged;
			}
			Repaint(flags);
		}

		/// <summary>
		/// The two extremes are rejected because Min and Max store them as auto-scale markers.
		/// </summary>
		private bool IsValidScaleValue(double value)
		{
			if (value != double.MaxValue)
			{
				return value != double.MinValue;
			}
			return false;
		}

		[ EldevexDescription( "Axis.Min" ), NotifyParentProperty( true ), RefreshProperties( RefreshProperties.All ) ]
		[ TypeConverter(typeof(MinMaxConverter)) ]
		public double Min
		{
			get
			{
				return baseValue;
			}
			// A valid value fixes the minimum and turns AutoScale off. An extreme value restores
			// the marker and turns AutoScale on. Either way RequestRepaint runs, and in design
			// mode a scale-changed repaint runs first.
			set
			{
				if (IsValidScaleValue(value))
				{
					baseValue = value;
					axisStyles &= ~AxisStyles.AutoScale;
				}
				else
				{
					baseValue = double.MaxValue;
					axisStyles |= AxisStyles.AutoScale;
				}

				if (Ambient != null && Ambient.DesignMode)
				{
					Repaint(RepaintFlags.ScaleChanged);
				}

				this.RequestRepaint();
			}
		}

		[ TypeConverter(typeof(MinMaxConverter))]
		[ NotifyParentProperty( true ), EldevexDescription("Axis.Max"), RefreshProperties(RefreshProperties.All)]
		public double Max
		{
			get
			{
				return defaultMax;
			}
			// Mirrors the Min setter, using double.MinValue as this property's marker.
			set
			{
				if (IsValidScaleValue(value))
				{
					defaultMax = value;
					axisStyles &= ~AxisStyles.AutoScale;
				}
				else
				{
					defaultMax = double.MinValue;
					axisStyles |= AxisStyles.AutoScale;
				}

				if (Ambient != null && Ambient.DesignMode)
				{
					Repaint(RepaintFlags.ScaleChanged);
				}

				this.RequestRepaint();
			}
		}

		[ EldevexDescription( "Axis.Visible" ), DefaultValue( true ), NotifyParentProperty( true ) ]
		public bool Visible
		{
			get
			{
				return (axisStyles & AxisStyles.Hide) == 0;
			}
			// Visible is the inverse of the Hide style bit.
			set
			{
				SetStyle(AxisStyles.Hide, !value);
				Repaint(repaintFlags | RepaintFlags.AxisModified);
			}
		}

		/// <summary>
		/// Value format
		/// </summary>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
		[ NotifyParentProperty( true ), EldevexDescription("Axis.LabelsFormat") ]
		public ValueFormat LabelsFormat => valueFormat;

		/// <summary>
		/// Axis title properties.
		/// </summary>
		[ TypeConverter(typeof(ExpandableObjectConverter))]
		[ NotifyParentProperty( true ), EldevexDescription("Axis.Title") ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
		public Title Title
		{
			// The title is created on first access. Docking, the ambient link and the layout
			// repaint are applied only when an ambient is already attached.
			get
			{
				if (this.title == null)
				{
					this.title = new Title();
					if (Ambient != null)
					{
						UpdateTitleDock(Ambient.ScaleInfo);
						Internal.AmbientUtils.SetAmbient(title, Ambient);
						Repaint(RepaintFlags.Layout | repaintFlags);
					}
				}
				return this.title;
			}
			set
			{
				this.title = value;
				Repaint(RepaintFlags.AxisModified);
			}
		}

		/// <summary>
		/// Forces min, max to include or not the value 0
		/// </summary>
		[ EldevexDescription( "Axis.ForceZero" ), DefaultValue( true ), NotifyParentProperty( true ) ]
		public bool ForceZero
		{
			get
			{
				return this.HasStyle(AxisStyles.ForceZero);
			}
			set
			{
				this.SetStyle(AxisStyles.ForceZero, value);
			}
		}

		/// <summary>
		/// Indicates whether this axis is positioned near or far from the view point in 3D
		/// </summary>
		[NotifyParentProperty( true ), EldevexDescription("Axis.Position")]
		public AxisPosition Position
		{
			get
			{
				return position;
			}
			// Position changes the 3D layout, so every axis direction and the title are flagged
			// for repaint.
			set
			{
				position = value;
				Repaint(RepaintFlags.HorizontalAxisChanged|RepaintFlags.VerticalAxisChanged|RepaintFlags.DepthAxisChanged|RepaintFlags.TitleChanged|RepaintFlags.AxisModified);
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DistanceToPixel(double distance)
        {
            // Scales the ToLogValue of the distance by pixelsPerUnit and adds 0.5 before
            // truncating, which rounds non-negative products to the nearest pixel. For example,
            // 24.6 becomes 25.
            return (int)(this.ToLogValue(distance) * pixelsPerUnit + 0.5);
        }

        /// <summary>
		/// Returns a point coordinate in the scale of the axis given a value
		/// </summary>
		public int ValueToPixel(double value)
		{
			// Uses the ambient's current scale info, so an ambient must be attached.
			return this.ValueToPixel(this.Ambient.ScaleInfo, value);
		}

		/// <summary>
		/// Returns an axis value given a point coordinate
		/// </summary>
		public double PixelToValue(int pixel)
		{
			return this.PixelToValue(this.Ambient.ScaleInfo, pixel);
		}

		/// <summary>
		/// Resets the maximum an minimum scale values to use automatic scaling
		/// </summary>
		public void ResetScale()
		{
			// Sets the same markers the Min and Max setters use for automatic scaling.
			baseValue = double.MaxValue;
			defaultMax = double.MinValue;
			axisStyles |= AxisStyles.AutoScale;
			Repaint(RepaintFlags.AxisModified | repaintFlags);
		}
	}
}
