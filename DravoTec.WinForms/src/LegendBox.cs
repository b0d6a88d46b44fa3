/*
 * Lays out the entries of the ambient chart's legend item collections in a grid of cells, paints
 * each entry's text with its key text or marker, and maps mouse points back to entries for
 * hit-testing and highlighting. LegendLayOut measures the font and asks every shown collection,
 * through QueryBestSize, for its extents; it collects itemCount, cellWidth, keyWidth and
 * cellHeight, and CalcNewDockingBar then picks rows and columns. GetBoxSize, PaintLegend and
 * GetLegendHitTest all read these shared fields. The Layout bit in invalid marks them as stale:
 * ambient, dock, size and content-layout changes set it, and LegendLayOut clears it. Painting and
 * hit-testing walk GetLegends() in the same filtered, sorted, row-major order, so a cell index
 * points to the same entry in both. Mouse events go to the highlight attributes that
 * DoRequiresAmbient creates, and many members use ambient without checking it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A user interface element that displays a key to the series and custom items of the chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed class LegendBox: DockableBar, IRequiresAmbient, IPersistable, IDisposable, IUIObject,
		IHitTest, IUIObjPaint, IDockableBarMouse, IHighlightSource, IDataGridHost
	{
		const int DefaultMarginY = 7;		// these are logical
		const int DefaultMarginX = 5;
		const int StdExternalGap = 10;
		/// <summary>
		/// Dock commands are numbered from this base plus the integer value of the DockArea, so
		/// GetCommandMenu can find the command for the current dock.
		/// </summary>
		const int DockCommandBase = 29540;
		/// <summary>
		/// Menu id that GetCommandMenu returns for the legend's context menu.
		/// </summary>
		const int LegendCommandMenu = 99;

		IAmbient ambient;

		/// <summary>
		/// Layout state that LegendLayOut recomputes. After layout, cellWidth already includes
		/// keyWidth, and cellHeight includes one lineHeight of spacing below the text.
		/// </summary>
		int itemCount;
		int keyWidth;
		int columns;
		int rows;
		int cellWidth;
		int cellHeight;
		int lineHeight;
		int charWidth;

		/// <summary>
		/// Half the font height. It is used as the marker size and the marker's vertical offset,
		/// and three times it gives the key width for marker-only collections.
		/// </summary>
		int cellLineShift;
		LegendBoxStyles m_boxStyles = LegendBoxStyles.ShowMenu;
		AmbientColor ambTextColor = new AmbientColor(ElementColor.LegendText);
		AmbientFont m_afontLegend;
		ContentLayout contentLayout = ContentLayout.Center;
		/// <summary>
		/// Starts with Layout set, so the first paint or size query measures before anything is
		/// drawn.
		/// </summary>
		DirtyFlags invalid = DirtyFlags.Layout;
		/// <summary>
		/// Client rectangle from the last PaintClient. Hit-testing measures cells from its corner,
		/// and while it is still empty every hit-test misses.
		/// </summary>
		Rectangle rPaint;
		CustomLegendItemCollection m_customLegendItemCollection;
		LegendItemAttributesCollection m_legendItemAttributesCollection;
		/// <summary>
		/// Set by IHitTest.HitTest and read back by HitType and ContextData; null means the last
		/// hit-test missed.
		/// </summary>
		SeriesPointIndex m_spIndex;
		int m_nMarginX;
		int m_nMarginY;

		HighlightLegendAttributes m_highlightAttributes;

		/// <summary>
		/// Creates a Legend.
		/// </summary>
		public LegendBox(): this(null)
		{
		}

		/// <summary>
		/// With a null ambient the highlight attributes stay null until IRequiresAmbient.SetAmbient
		/// runs, and the mouse handlers and IsHighlight use them directly.
		/// </summary>
		internal LegendBox(IAmbient ambient): base(ElementColor.Legend)
		{
			this.ambient = ambient;
			m_afontLegend = new AmbientFont();
			if (this.ambient != null)
				DoRequiresAmbient();

			PlotAreaOnly = true;
			AutoSize = true;
			Dock = DockArea.Right;
			Compact = true;
			Border = DockBorder.Autohide3D;
			ExternalGap = StdExternalGap;
			Flags |= BarFlags.SupportTitles;
			m_nMarginX = DefaultMarginX;
			m_nMarginY = DefaultMarginY;
			ZOrder = 30;
		}

		/// <summary>
		/// Rebinds this box and its owned collections to the new ambient and marks layout stale, so
		/// the next paint or size query remeasures with the new ambient's scale and font.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient a)
		{
			ambient = a;
			DoRequiresAmbient();
			AmbientUtils.SetAmbient(m_legendItemAttributesCollection, a);
			AmbientUtils.SetAmbient(m_customLegendItemCollection, a);
			invalid |= DirtyFlags.Layout;
		}

		/// <summary>
		/// One routine both reads and writes, depending on bSet. Each p.Serialize call returns the
		/// stored or current value with the given default. Compact is derived again from
		/// contentLayout, exactly as the ContentLayout setter does, so a loaded value stays
		/// consistent.
		/// </summary>
		void IPersistable.Serialize(bool bSet, IPersistBase p)
		{
			Serialize(bSet, p);
			m_afontLegend.Serialize("Font", bSet, p);
			contentLayout = (ContentLayout)p.Serialize("ContentLayout", contentLayout, ContentLayout.Center);
			Compact = (contentLayout != ContentLayout.Spread);
			m_boxStyles = (LegendBoxStyles)p.Serialize("Flags", m_boxStyles, LegendBoxStyles.ShowMenu);
			ambTextColor.Serialize("TextColor", bSet, p);
			m_highlightAttributes = (HighlightLegendAttributes)p.Serialize("Highlight", m_highlightAttributes, "HighlightLegendAttributes", ObjFlags.None);
			p.Serialize("MarginX", ref m_nMarginX, DefaultMarginX);
			p.Serialize("MarginY", ref m_nMarginY, DefaultMarginY);
			m_legendItemAttributesCollection = (LegendItemAttributesCollection)p.Serialize("ItemAttributes", m_legendItemAttributesCollection, "LegendItemAttributesCollection", ObjFlags.AllowNull);

			// Custom items are stored only from file version 3 on; for older files the custom item
			// collection is left as it was.
			if (p.FileVersion < 3)
				return;

			m_customLegendItemCollection = (CustomLegendItemCollection)p.Serialize("CustomItems", m_customLegendItemCollection, "CustomLegendItemCollection", ObjFlags.AllowNull);
		}

		private void Init()
		{
		}

		/// <summary>
		/// Reuses existing highlight attributes, such as ones restored by Serialize, by retargeting
		/// them; otherwise it creates new ones. The ambient and control are applied again on every
		/// call.
		/// </summary>
		private void DoRequiresAmbient()
		{
			if (m_highlightAttributes == null)
				m_highlightAttributes = new HighlightLegendAttributes(this);
			else
				m_highlightAttributes.Target = this;

			AmbientUtils.SetAmbient(m_highlightAttributes, ambient);
			m_highlightAttributes.Control = Control;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			m_afontLegend.Dispose();
		}

		/// <summary>
		/// Does nothing while no ambient is attached.
		/// </summary>
		private void Repaint(RepaintFlags f)
		{
			if (ambient != null)
				ambient.Repaint(f);
		}

		/// <summary>
		/// Keeps the layout flags in step with bar changes and always returns 0.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
				case BarEvent.Init:
					Init();
					break;

				case BarEvent.ChangeDock:
					// DockChanged stays set until the next ChangeClient, so layout is redone after
					// the client area moves even when that event's param is false.
					invalid |= DirtyFlags.Layout | DirtyFlags.DockChanged;
					break;

				case BarEvent.ChangeClient:
					if ((bool)param || (invalid & DirtyFlags.DockChanged) != 0)
					{
						invalid |= DirtyFlags.Layout;
						invalid &= ~DirtyFlags.DockChanged;
					}
					break;

				case BarEvent.SizeChanged:
					// param is an int here, and a nonzero value forces an immediate repaint;
					// layout is marked stale either way.
					if ((int)param != 0)
						Repaint();
					invalid |= DirtyFlags.Layout;
					break;

				case BarEvent.BestSize:
				{
					// Measures cell metrics in the available area, then computes the grid for the
					// proposed dock position without clipping and reports the resulting box size.
					// LegendLayOut itself lays out for the current Dock, so if the proposed grid
					// differs, layout is marked stale again for the next paint.
					BarBestSize best = (BarBestSize)param;
					Size siz = best.sizeAvail;
					Rectangle rBig = new Rectangle(0, 0, siz.Width, siz.Height);
					LegendLayOut(best.gx, ref rBig, best.bPrint);

					// retrieve margins and adjust the size avail
					int nMarginXInPhys = ambient.ScaleInfo.LogicalToPhysical(m_nMarginX * 2);
					int nMarginYInPhys = ambient.ScaleInfo.LogicalToPhysical(m_nMarginY * 2);
					siz.Width -= nMarginXInPhys;
					siz.Height -= nMarginYInPhys;

					int newRows, newColumns;
					CalcNewDockingBar(best.nDockPos, ref siz, out newRows, out newColumns, false);
					best.size = GetBoxSize(newColumns, newRows);
					if (newRows != rows || newColumns != columns)
						invalid |= DirtyFlags.Layout;
					break;
				}

				case BarEvent.PrepareGraphics:
					if (ambient != null)
						ambient.PrepareGraphics(param as IGraphicsEx);
					break;

				// param carries the new visibility as a bool.
				case BarEvent.VisibleChanged:
					if (m_highlightAttributes != null)
						m_highlightAttributes.OnVisibleChange((bool)param);
					Repaint(RepaintFlags.LegendBox);
					break;
			}
			return 0;
		}

		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			IGraphicsEx gx;
			bool print;
			Rectangle r;

			gx = paintInfo.gx;
			print = (paint & PaintBar.Printing) != PaintBar.None;
			// Kept so GetLegendHitTest can map later mouse points to cells.
			this.rPaint = r = paintInfo.rClient;

			// Layout is redone here only when it is stale and the offscreen buffer is enabled;
			// otherwise the previous grid is painted.
			if ((invalid & DirtyFlags.Layout) != 0 && (paint & PaintBar.EnableOffScreenBuffer) != PaintBar.None)
				LegendLayOut(gx, ref r, print, ref paintInfo.rMain);

			return PaintLegend(gx, r, print);
		}

		protected override System.Drawing.Size GetCompactDisplaySizeAndLayout(
			System.Drawing.Rectangle r, out ContentLayout layout)
		{
			// Passing null graphics makes LegendLayOut create a temporary graphics object for
			// measuring.
			if ((invalid & DirtyFlags.Layout) != 0)
				LegendLayOut(null, ref r, false);

			layout = contentLayout;
			return GetBoxSize(columns, rows);
		}

		/// <summary>
		/// Width is columns times cellWidth plus both X margins plus 1. Height drops one lineHeight
		/// because the spacing in cellHeight isn't needed after the last row. For example, 2
		/// columns of width 60 with 10 px of margins give 131, and 3 rows of height 26 with
		/// lineHeight 13 and 14 px of margins give 78 + 14 - 13 + 1 = 80.
		/// </summary>
		private Size GetBoxSize(int nCols, int nRows)
		{
			int nMarginXInPhys = ambient.ScaleInfo.LogicalToPhysical(m_nMarginX * 2);
			int nMarginYInPhys = ambient.ScaleInfo.LogicalToPhysical(m_nMarginY * 2);
			return new Size(nCols * cellWidth + nMarginXInPhys + 1,
				nRows * cellHeight + nMarginYInPhys - lineHeight + 1);
		}

		#region Mouse
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			return false;
		}

		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			// Mouse handling is left to the highlight attributes; every handler reports the event
			// as not consumed.
			m_highlightAttributes.DoMouseMove(e, this);
			return false;
		}

		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			m_highlightAttributes.DoMouseUp(e, this);
			return false;
		}

		void IDockableBarMouse.OnMouseLeave()
		{
			m_highlightAttributes.DoMouseLeave(this);
		}

		void IDockableBarMouse.OnMouseEnter()
		{
			m_highlightAttributes.DoMouseEnter(this);
		}

		void IDockableBarMouse.OnMouseHover()
		{
			m_highlightAttributes.DoMouseHover(this);
		}

		void IDockableBarMouse.OnCancel()
		{
		}

		bool IHighlightSource.IsHighlight(Chart sender, Point mousePos, HighlightEventArgs highlightArgs)
		{
			// retrieve legend box item
			ILegendItemCollection col;
			ILegendBoxItem attrLegend;
			int iLegend;
			// Maps the point to an entry first, then lets that entry's collection fill in the
			// highlight arguments.
			return GetLegendHitTest(mousePos, out col, out attrLegend, out iLegend)
				&& col.GetHighlightArgs(sender, iLegend, highlightArgs);
		}

		void IHighlightSource.ResetMouse()
		{
			ResetMouseEventArgs();
		}

		void IDataGridHost.OnHighlightChange(object sender, HighlightEventArgs highlight)
		{
			HighlightModes mode = highlight.Mode;
			// Global changes are passed to the highlight attributes without a repaint here;
			// transition steps are ignored, and any other change repaints.
			if ((mode & HighlightModes.GlobalChange) != 0)
			{
				m_highlightAttributes.OnHighlightChange(mode);
				return;
			}
			if ((mode & HighlightModes.Transition) != 0)
				return;
			Repaint();
		}

		void IUIObjPaint.GetPaintLocation(out object obj, out Rectangle r)
		{
			obj = Control;
			r = PaintRectangle;
		}

		/// <summary>
		/// Always returns this box; whether the hit succeeded comes through m_spIndex. The stored
		/// index is the item's index within its collection, with point index 0.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			ILegendItemCollection col;
			ILegendBoxItem legend;
			int iLegend;
			m_spIndex = null;
			if (GetLegendHitTest(new Point(x, y), out col, out legend, out iLegend))
				m_spIndex = new SeriesPointIndex(iLegend, 0);
			return this;
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				if (m_spIndex == null)
					return HitType.None;
				return HitType.Legend;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return m_spIndex;
			}
		}

		int IUIObject.GetCommandMenu()
		{
			// Marks the command for the current dock as checked so the menu shows where the legend
			// sits. It needs an ambient.
			CommandId cmdId = (CommandId)(DockCommandBase + (int)Dock);
			ICommand cmd = ambient.GetCommand(cmdId);
			cmd.Checked = true;
			return LegendCommandMenu;
		}

		void IUIObject.OnCommandEvent(object src, CommandsEventArgs args, ref bool bHandled)
		{
			CommandId id = (CommandId)args.nID;
			if (id == CommandId.Font)
			{
				Font = DrawingHelpers.ShowFontDialog(Font, ref bHandled);
				return;
			}
			// For the dock command, the target DockArea comes in nID2.
			if (id == CommandId.ToolLeft)
				Dock = (DockArea)args.nID2;
		}

		string IUIObject.GetString(UIString which)
		{
			if (which == UIString.ObjectName)
				return GetId();
			return null;
		}

		object IUIObject.GetValue(UIValue which)
		{
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		#endregion

		private bool PaintLegend(IGraphicsEx gx, Rectangle r, bool print)
		{
			// CalcNewDockingBar sets both counts to zero only when there are no items. That case
			// returns true and nothing is drawn.
			if (rows == 0 && columns == 0)
				return true;

			Rectangle rCell = r;
			ScaleInfoBase si = ambient.ScaleInfo;
			int xm = si.LogicalToPhysical(m_nMarginX);
			int ym = si.LogicalToPhysical(m_nMarginY);
			// Negative inflation shrinks each side by one margin; the sizing code doubles the
			// margins for the same reason.
			r.Inflate(-xm, -ym);

			SeriesMarkPainter aw = new SeriesMarkPainter(ambient as Chart, gx);
			Rectangle rText = Rectangle.Empty;
			Rectangle rKey = rText;
			rText.X = rKey.X = r.X;
			rText.Y = rKey.Y = r.Y;

			int zoneX, zoneY;
			// The zone sizes can be larger than the cell size when cells are stretched; they are
			// the steps between grid positions.
			GetNewCellGridDimension(r, out zoneX, out zoneY);

			DrawTextStyles drawTextStyles = DrawTextStyles.None;
			if ((m_boxStyles & LegendBoxStyles.Wordbreak) != 0)
				drawTextStyles |= DrawTextStyles.WordBreak;
			else
				drawTextStyles |= DrawTextStyles.SingleLine;

			// center the text vertically in stretched cells
			if (contentLayout == ContentLayout.Spread && (m_boxStyles & LegendBoxStyles.Wordbreak) == 0)
				rText.Y += (zoneY - cellHeight) / 2;

			// Left to right, the text starts after the key column; right to left, the key is drawn
			// to the right of the text instead.
			if (!IsRightToLeft)
				rText.X += keyWidth;

			int row = 0;
			int column = 0;
			// row and column are passed by ref, so each collection carries on filling the grid
			// where the previous one stopped.
			foreach (ILegendItemCollection col in GetLegends())
			{
				DrawFromCollection(aw, col, r, ref rText, ref rKey, ref row, ref column, zoneX, zoneY, drawTextStyles, ref rCell);
			}

			aw.Release();
			return false;
		}

		/// <summary>
		/// Draws one collection's entries cell by cell. In detection mode it fills the measured
		/// text and key areas with the detection brush instead of drawing, and it stops as soon as
		/// DetectCheck reports a hit, which is what it returns. rClip is the area inside the
		/// margins, while rCell is the full client area, whose bottom limits row heights.
		/// </summary>
		private bool DrawFromCollection(SeriesMarkPainter aw, ILegendItemCollection col, Rectangle rClip,
			ref Rectangle rText, ref Rectangle rKey, ref int row, ref int column, int zoneX, int zoneY,
			DrawTextStyles textStyles, ref Rectangle rCell)
		{
			bool detected = false;
			bool hasLines = false;
			int markerHeight = 0;
			int bottom = rCell.Bottom;

			Font font = Font;
			Font baseFont = font;
			bool fontChanged = false;

			Color baseColor;
			if (aw.IsStyle(ChartStyles.Monochrome))
				baseColor = Color.Black;
			else
				baseColor = TextColor;

			bool inverted = false;
			// Collection-level attributes can change the colour, font and inversion. A replaced
			// font becomes the base font for every item and is disposed at the end.
			if (m_legendItemAttributesCollection != null)
			{
				LegendItemAttributes collectionAttr = m_legendItemAttributesCollection.GetAttributes(col);
				if (collectionAttr != null)
				{
					ApplyColorOrFont(collectionAttr, ref baseColor, ref font);
					if (font != baseFont)
					{
						fontChanged = true;
						baseFont = font;
					}
					inverted = collectionAttr.Inverted;
				}
			}

			StringAlignment alignH = IsRightToLeft ? StringAlignment.Far : StringAlignment.Near;
			StringAlignment alignV = StringAlignment.Near;
			DrawText textDrawer = new DrawText(baseColor, alignH, alignV, textStyles);
			DrawText keyDrawer = new DrawText(baseColor, StringAlignment.Near, StringAlignment.Near);
			aw.Prepare(false);
			IGraphicsEx gx = aw.m_gx;
			col.BeforeLoop(aw, inverted, true, ref hasLines);
			// When the collection draws lines, the marker spans the whole zone height.
			if (hasLines)
				markerHeight = zoneY;

			rText.Height = Math.Min(zoneY, bottom - rText.Y);
			// With HidePartial the whole collection is skipped if its first row doesn't fit; the
			// trailing lineHeight of spacing may overflow. For example, Y 100, zoneY 26,
			// lineHeight 13 and bottom 110 give 113 > 110, so the collection is skipped.
			bool skipCollection = (m_boxStyles & LegendBoxStyles.HidePartial) != 0 && rText.Y + zoneY - lineHeight > bottom;

			aw.m_flags |= PaintMarkFlags.NoHighlightAttr;

			string key, text;
			ILegendBoxItem item;
			int index;
			while (!skipCollection && col.NextItem(aw, false, out key, out text, out item, out index))
			{
				// Entries with empty text, and hidden ones below, take no cell; GetLegendHitTest
				// skips the same entries so that cell indexes stay aligned.
				if (string.IsNullOrEmpty(text))
					continue;

				if (rText.Y > rClip.Bottom)
					break;

				Color textColor = baseColor;
				if (m_legendItemAttributesCollection != null)
				{
					LegendItemAttributes itemAttr = m_legendItemAttributesCollection.GetAttributes(col, index);
					if (itemAttr != null)
					{
						if (!itemAttr.Visible)
							continue;
						ApplyColorOrFont(itemAttr, ref textColor, ref font);
					}
				}

				// Left to right, the text gets the zone minus the key column, clipped at the right
				// edge. Right to left, the key column is subtracted after clipping.
				if (alignH != StringAlignment.Far)
					rText.Width = Math.Min(zoneX - keyWidth, rClip.Right - rText.X) + 1;
				else
					rText.Width = Math.Min(zoneX, rClip.Right - rText.X) - keyWidth + 1;

				if (aw.m_highlightState == HighlightState.Dimmed)
					textColor = aw.DimmedColor(textColor);

				if (aw.m_bDetecting)
				{
					Size textSize = gx.MeasureString(text, font).ToSize();
					Rectangle rTextArea = DrawingHelpers.ComputeAlignedRectangle(ref rText, ref textSize, alignH, alignV, false, alignH == StringAlignment.Far);
					gx.FillRectangle(aw.m_brushFill, rTextArea);
				}
				else
				{
					textDrawer.DrawString(gx, font, text, ref rText, textColor);
				}

				if (col.HasKeyLegends)
				{
					// The colon goes on the side of the key that faces the text.
					if (alignH != StringAlignment.Far)
						key += ":";
					else
						key = ":" + key;

					if (alignH != StringAlignment.Far)
					{
						// Left to right, the key starts in the key column, a quarter character in
						// from its edge; right to left, it starts one character width past the
						// text's right edge.
						rKey.X = rText.Left - keyWidth + charWidth / 4;
						rKey.Width = Math.Min(keyWidth, rClip.Right - rKey.X) - 1;
					}
					else
					{
						rKey.X = rText.Right + charWidth;
						rKey.Width = Math.Min(keyWidth, rClip.Right - rKey.X) - 1 - charWidth / 4;
					}

					if (aw.m_bDetecting)
					{
						Size keySize = gx.MeasureString(key, font).ToSize();
						Rectangle rKeyArea = DrawingHelpers.ComputeAlignedRectangle(ref rKey, ref keySize, StringAlignment.Near, StringAlignment.Near, false, alignH == StringAlignment.Far);
						gx.FillRectangle(aw.m_brushFill, rKeyArea);
					}
					else
					{
						keyDrawer.DrawString(gx, font, key, ref rKey, textColor);
					}
				}
				else
				{
					int keyX;
					// Without key text, a marker is drawn roughly centred in the key column, or
					// right of the text when right to left, offset down by half a line.
					if (alignH != StringAlignment.Far)
						keyX = rText.X - (keyWidth + charWidth / 2) / 2;
					else
						keyX = Math.Max(rText.Right + charWidth, rClip.X) + cellLineShift - charWidth / 4;

					int oyCell = rText.Y + cellLineShift;
					aw.m_attributesThis.markerSize = (short)cellLineShift;
					aw.DrawMarkerAt(keyX, oyCell, cellLineShift, markerHeight, col.DrawLine(aw));
				}

				// A per-item font from ApplyColorOrFont is disposed here and the collection font
				// is restored.
				if (font != baseFont)
				{
					font.Dispose();
					font = baseFont;
				}

				if (aw.m_bDetecting && aw.DetectCheck())
				{
					detected = true;
					break;
				}

				// Moves to the next column, or wraps to the start of the next row after the last
				// column.
				column++;
				if (column < columns)
				{
					rText.X += zoneX;
					continue;
				}

				rText.X = rClip.X;
				if (alignH != StringAlignment.Far)
					rText.X += keyWidth;
				rText.Y += zoneY;

				// With HidePartial, drawing stops before a row whose text would cross the bottom.
				if ((m_boxStyles & LegendBoxStyles.HidePartial) != 0 && rText.Bottom - lineHeight > bottom)
					break;

				rText.Height = Math.Min(zoneY, bottom - rText.Y);
				rKey.Y = rText.Y;
				rKey.Height = rText.Height;
				column = 0;
				row++;
				// Stops this collection once the last row of the grid has been passed.
				if (row >= rows)
					break;
			}

			col.AfterLoop(aw);
			aw.Release();
			textDrawer.Dispose();
			keyDrawer.Dispose();
			if (fontChanged)
				baseFont.Dispose();

			aw.m_gx.CurrentObject = null;
			return detected;
		}

		/// <summary>
		/// Adds a collection's visible count to itemCount and widens cellWidth, keyWidth and
		/// cellHeight to its extents; collections with no visible items change nothing. When
		/// printing, logical extents are converted to physical ones. The key width is the key text
		/// width plus one character, or three cellLineShifts for markers, plus half a character.
		/// For example, a font height of 14 gives 7 * 3 + 8 / 2 = 25.
		/// </summary>
		private void QueryBestSize(ILegendItemCollection col, IGraphicsEx gx, ref Size siz, bool print)
		{
			int count = CountVisible(col);
			if (count == 0)
				return;

			bool physical;
			Size keyExtent;
			Size extent = col.GetTextExtent(gx, Font, out physical, out keyExtent);
			int width = extent.Width;
			int keyTextWidth = 0;
			if (col.HasKeyLegends)
				keyTextWidth = keyExtent.Width + charWidth;

			if (print && !physical)
			{
				ScaleInfoBase si = ambient.ScaleInfo;
				width = si.LogicalToPhysical(width);
				keyTextWidth = si.LogicalToPhysical(keyTextWidth);
			}

			// Horizontal docks add one character of gap between neighbouring cells.
			if (IsHorizontal)
				width += charWidth;

			int itemKeyWidth;
			if (col.HasKeyLegends)
				itemKeyWidth = keyTextWidth;
			else
				itemKeyWidth = cellLineShift * 3;
			itemKeyWidth += charWidth / 2;

			itemCount += count;
			cellWidth = Math.Max(cellWidth, width);
			keyWidth = Math.Max(keyWidth, itemKeyWidth);
			cellHeight = Math.Max(cellHeight, extent.Height);
		}

		/// <summary>
		/// Lays out with an empty main rectangle.
		/// </summary>
		private void LegendLayOut(IGraphicsEx gx, ref Rectangle r, bool print)
		{
			Rectangle rMain = Rectangle.Empty;
			LegendLayOut(gx, ref r, print, ref rMain);
		}

		/// <summary>
		/// Recomputes all the layout fields for the current Dock and clears the Layout flag.
		/// Without an ambient it returns early and the flag stays set. An empty r falls back to
		/// DisplayRectangle.
		/// </summary>
		private void LegendLayOut(IGraphicsEx gx, ref Rectangle r, bool print, ref Rectangle rMain)
		{
			if (ambient == null)
				return;

			ambient.UpdateScaleInfo(gx, print, rMain);
			ScaleInfoBase si = ambient.ScaleInfo;
			invalid &= ~DirtyFlags.Layout;

			// if no graphics object passed, create a temporary one for
			// measuring
			bool bDispose = false;
			if (gx == null)
			{
				gx = CreateGraphics();
				bDispose = true;
			}

			Rectangle rDocked;
			if (r.IsEmpty)
				rDocked = DisplayRectangle;
			else
				rDocked = r;

			int nMarginXInPhys = si.LogicalToPhysical(MarginX * 2);
			int nMarginYInPhys = si.LogicalToPhysical(MarginY * 2);
			Size sizLegend = new Size(rDocked.Width - nMarginXInPhys, rDocked.Height - nMarginYInPhys);

			Font font = Font;
			int fontHeight = (int)gx.GetFontHeight(font);
			// cellHeight starts at the font height before the collections widen it. lineHeight is
			// then added as row spacing, so for example 13 + 13 = 26.
			lineHeight = cellHeight = fontHeight;
			cellLineShift = fontHeight / 2;
			Size szSwatchString = gx.MeasureString("o", font).ToSize();
			// At least 8, so key gaps and offsets stay visible with very narrow fonts.
			charWidth = Math.Max(szSwatchString.Width, 8);

			itemCount = 0;
			cellWidth = 0;
			keyWidth = 0;
			foreach (ILegendItemCollection col in GetLegends())
			{
				QueryBestSize(col, gx, ref sizLegend, print);
			}

			cellWidth += keyWidth;
			cellHeight += lineHeight;
			// Clipping keeps the grid within the rows and columns that fit.
			CalcNewDockingBar(Dock, ref sizLegend, out rows, out columns, true);

			if (bDispose)
				gx.Dispose();
		}

		/// <summary>
		/// Chooses a grid for itemCount entries, with at least 1 row and 1 column each (no more
		/// than itemCount), limited by how many cells fit. Primary dock areas derive the columns
		/// from the rows: 7 items with maxRows 3 and maxColumns 5 give c = 3 and r = 3. When the
		/// needed count exceeds the limit, the other dimension is set to its maximum and, unless
		/// clip is set, the excess is kept. For example, 10 items with maxRows 2 and maxColumns 3
		/// give c = 5 and r = 2, and clip turns that into 3 columns.
		/// </summary>
		private void CalcNewDockingBar(DockArea dock, ref Size sizeNew, out int newRows, out int newColumns, bool clip)
		{
			if (itemCount == 0)
			{
				newRows = newColumns = 0;
				return;
			}

			int sizeAvail;
			// Without HidePartial the last row's trailing lineHeight is allowed to overflow, so it
			// is added back; with HidePartial a Y margin minus the external gap is added instead.
			if ((m_boxStyles & LegendBoxStyles.HidePartial) == 0)
				sizeAvail = sizeNew.Height + lineHeight;
			else
				sizeAvail = sizeNew.Height + m_nMarginY - ExternalGap;

			int maxColumns = Math.Min(itemCount, Math.Max(1, sizeNew.Width / cellWidth));
			int maxRows = Math.Min(itemCount, Math.Max(1, sizeAvail / cellHeight));

			int r, c;
			if (DrawingHelpers.IsPrimaryDockArea(dock))
			{
				c = (itemCount + maxRows - 1) / maxRows;
				if (c > maxColumns)
					r = Math.Min(itemCount, maxRows);
				else
					r = (itemCount + c - 1) / c;
			}
			else
			{
				r = (itemCount + maxColumns - 1) / maxColumns;
				if (r > maxRows)
					c = Math.Min(itemCount, maxColumns);
				else
					c = (itemCount + r - 1) / r;
			}

			r = Math.Max(r, 1);
			c = Math.Max(c, 1);
			if (clip)
			{
				r = Math.Min(r, maxRows);
				c = Math.Min(c, maxColumns);
			}

			newRows = r;
			newColumns = c;
		}

		/// <summary>
		/// Cells stretch to fill the area: height in secondary dock areas or with Spread, width in
		/// primary dock areas or with Spread. For example, a height of 120 over 3 rows with
		/// cellHeight 26 gives a zone of 40. The count of rows and columns is at least 1 here,
		/// because PaintLegend returns before calling this when there are no items.
		/// </summary>
		private void GetNewCellGridDimension(Rectangle r, out int rCellBoxX, out int rCellBoxY)
		{
			rCellBoxY = cellHeight;
			if (DrawingHelpers.IsSecondaryDockArea(Dock) || contentLayout == ContentLayout.Spread)
				rCellBoxY = Math.Max(rCellBoxY, r.Height / rows);

			rCellBoxX = cellWidth;
			if (DrawingHelpers.IsPrimaryDockArea(Dock) || contentLayout == ContentLayout.Spread)
				rCellBoxX = Math.Max(rCellBoxX, r.Width / columns);
		}

		/// <summary>
		/// True when the ambient is right to left or the RightAlign style is set.
		/// </summary>
		bool IsRightToLeft
		{
			get
			{
				if (ambient.RightToLeft)
					return true;
				return (m_boxStyles & LegendBoxStyles.RightAlign) != 0;
			}
		}

		/// <summary>
		/// Returns the shown collections that aren't hidden by attributes, sorted by the
		/// attributes' comparer when there are attributes. Layout, painting and hit-testing all
		/// take their order from here.
		/// </summary>
		private ICollection GetLegends()
		{
			ILegendItemCollection[] items = ambient.LegendBoxItems;
			ArrayList cs = new ArrayList();
			for (int i = 0; i < items.Length; i++)
			{
				ILegendItemCollection item = items[i];
				if (!item.ShowInLegend)
					continue;

				bool show = true;
				if (m_legendItemAttributesCollection != null)
				{
					LegendItemAttributes attr = m_legendItemAttributesCollection.GetAttributes(item);
					if (attr != null && !attr.Visible)
						show = false;
				}

				if (show)
					cs.Add(item);
			}

			if (m_legendItemAttributesCollection != null)
				cs.Sort(m_legendItemAttributesCollection.GetSortComparer());
			return cs;
		}

		/// <summary>
		/// Subtracts the items that have a non-empty label and are hidden by attributes; without
		/// attributes or labels it returns the collection's own count.
		/// </summary>
		int CountVisible(ILegendItemCollection legend)
		{
			int nCount = legend.CountVisible();
			if (m_legendItemAttributesCollection == null)
				return nCount;

			ILabelCollection labels = legend.Labels;
			if (labels == null)
				return nCount;

			for (int i = 0; i < labels.Count; i++)
			{
				if (string.IsNullOrEmpty(labels[i]))
					continue;

				LegendItemAttributes attr = m_legendItemAttributesCollection.GetAttributes(legend, i);
				if (attr != null && !attr.Visible)
					nCount--;
			}
			return nCount;
		}

		/// <summary>
		/// An empty colour leaves the colour unchanged, and a FontStyle of -1 leaves the font
		/// unchanged. Otherwise a new Font is created, which the caller must dispose.
		/// </summary>
		private void ApplyColorOrFont(LegendItemAttributes atr, ref Color col, ref Font font)
		{
			Color textColor = atr.TextColor;
			if (!textColor.IsEmpty)
				col = atr.TextColor;

			if (atr.FontStyle != (FontStyle)(-1))
				font = new Font(font, atr.FontStyle);
		}

		/// <summary>
		/// Finds the cell column and row by dividing the point's offset from rPaint's corner by the
		/// cell size; with only one column or row that coordinate is 0. The row-major index then
		/// walks the collections: with 3 columns, row 1 column 2 gives index 5, and if the first
		/// collection has 4 visible items the point falls on item 1 of the second. The items are
		/// then walked, skipping empty and hidden ones as painting does, until the index reaches 0.
		/// </summary>
		private bool GetLegendHitTest(Point p, out ILegendItemCollection an_col, out ILegendBoxItem an_legend, out int iLegend)
		{
			an_col = null;
			an_legend = null;
			iLegend = -1;

			if (!rPaint.Contains(p))
				return false;

			int xCell = 0;
			if (columns > 1)
				xCell = (p.X - rPaint.Left) / cellWidth;

			int yCell = 0;
			if (rows > 1)
				yCell = (p.Y - rPaint.Top) / cellHeight;

			int index = yCell * columns + xCell;
			foreach (ILegendItemCollection legend in GetLegends())
			{
				int count = CountVisible(legend);
				if (count > index)
				{
					an_col = legend;
					break;
				}
				index -= count;
			}

			if (an_col == null)
				return false;

			bool inverted = false;
			if (m_legendItemAttributesCollection != null)
			{
				LegendItemAttributes attr = m_legendItemAttributesCollection.GetAttributes(an_col);
				if (attr != null)
					inverted = attr.Inverted;
			}

			// A detecting painter over a graphics wrapper with no device steps through the items
			// without drawing them.
			SeriesMarkPainter aw = new SeriesMarkPainter(ambient as Chart, new GraphicsEx(null));
			aw.m_bDetecting = true;
			aw.Prepare(false);
			bool hasLines = false;
			an_col.BeforeLoop(aw, inverted, true, ref hasLines);

			string key, text;
			ILegendBoxItem boxItem;
			int itemIndex;
			while (an_col.NextItem(aw, false, out key, out text, out boxItem, out itemIndex))
			{
				if (string.IsNullOrEmpty(text))
					continue;

				if (m_legendItemAttributesCollection != null)
				{
					LegendItemAttributes itemAttr = m_legendItemAttributesCollection.GetAttributes(an_col, itemIndex);
					if (itemAttr != null && !itemAttr.Visible)
						continue;
				}

				if (index == 0)
					break;
				index--;
			}

			// The index of the item at which the walk stopped.
			iLegend = itemIndex;
			an_col.AfterLoop(aw);
			an_legend = boxItem;
			aw.Release();
			return true;
		}

		/// <summary>
		/// These defaults agree with the values set in the constructor.
		/// </summary>
		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.Autohide3D;
			}
		}

		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Right;
			}
		}

		protected override bool DefaultVisible
		{
			get
			{
				return true;
			}
		}

		public override string ToString()
		{
			return "Legend Box";
		}
		#region Properties

		/// <summary>Specifies the text color of the Legend.</summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get 
			{
				// The ambient value is used unless a colour was set locally.
				return (ambTextColor.Get(ambient));
			}
			set 
			{
				// Only repaints; colour doesn't affect layout.
				ambTextColor.Set(value);
				Repaint();
			}
		}

		/// <summary>Specifies the font of the Legend.</summary>
		[Browsable(false)]
		public Font Font
		{
			get 
			{
				return m_afontLegend.Get(ambient);
			}
			set 
			{
				m_afontLegend.Set(value);
				// Font size drives the cell metrics, so the frame layout is recalculated.
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Collection of extra options for performing an AutoLayout
		/// on a docked legend box.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendBoxStyles Style
		{
			get 
			{
				return m_boxStyles;
			}
			set 
			{
				// Doesn't mark layout stale, so changes affecting the grid, such as HidePartial,
				// apply at the next layout.
				m_boxStyles = value;
				Repaint();
			}
		}

		/// <summary>
		/// Layout orientation of entries in the Legend.
		/// </summary>
		[DefaultValue(ContentLayout.Center)]
		[EldevexDescription("LegendBox.ContentLayout")]
		[NotifyParentProperty(true)]
		public ContentLayout ContentLayout
		{
			get {
				return contentLayout;
			}
			set {
				contentLayout = value;
				// Spread turns off Compact, so cells can stretch.
				Compact = (contentLayout != ContentLayout.Spread);
				invalid |= DirtyFlags.Layout;
				Repaint();
			}
		}

		/// <summary>
		/// Indicates whether the Legend is placed relative to the plot area.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("LegendBox.PlotAreaOnly")]
		[DefaultValue(true)]
		public new bool PlotAreaOnly
		{
			get
			{
				return base.PlotAreaOnly;
			}
			set
			{
				base.PlotAreaOnly = value;
			}
		}

		/// <summary>
		/// Horizontal spacing between internal elements of the Legend and
		/// the interior border of the Legend. This is the horizontal displacement
		/// from the legend border to its nearer internal content.
		/// </summary>
		/// <value>Default value is 5.</value>
		/// <remarks><note type="implementnotes">This may require call to <see cref="SizeToFit()"/></note></remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int MarginX
		{
			get
			{
				return m_nMarginX;
			}
			set
			{
				// Margins change the box size, so the frame layout is recalculated.
				this.m_nMarginX = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Vertical spacing between internal elements of the Legend and
		/// the interior border of the Legend. This is the vertical displacement
		/// from the legend border to its nearer internal content.
		/// </summary>
		/// <value>Default value is 7.</value>
		/// <remarks><note type="implementnotes">This may require call to <see cref="SizeToFit()"/></note></remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginY
		{
			get
			{
				return m_nMarginY;
			}
			set
			{
				this.m_nMarginY = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Information relating to how items are highlighted in the Legend.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightLegendAttributes Highlight
		{
			get
			{
				return m_highlightAttributes;
			}
		}

		/// <summary>
		/// Collection of custom labels/styles in the
		/// Legend box for the Chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public CustomLegendItemCollection CustomItems
		{
			get
			{
				// Created on first access, bound to whatever ambient is current.
				if (m_customLegendItemCollection == null)
					m_customLegendItemCollection = new CustomLegendItemCollection(ambient);
				return this.m_customLegendItemCollection;
			}
		}

		/// <summary>
		/// Collection of attributes specific to legends of series in
		/// the Legend box.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LegendItemAttributesCollection ItemAttributes
		{
			get {
				if (m_legendItemAttributesCollection == null)
					m_legendItemAttributesCollection = new LegendItemAttributesCollection(ambient);
				return this.m_legendItemAttributesCollection;
			}
		}

		/// <summary>
		/// Collection of Titles that are added to the Legend.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[EldevexDescription("LegendBox.Titles")]
		[Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.1500.0",
			typeof(UITypeEditor))]
		public new TitleCollection Titles
		{
			get
			{
				return base.Titles;
			}
		}

		#endregion
		#region Methods
		/// <summary>
		/// Force the LegendBox to size itself to fit its contents.
		/// </summary>
		public void SizeToFit()
		{
			// Has the ambient recalculate the frame and repaint the parent, which resizes the box
			// to fit its contents.
			ambient.Repaint(RepaintFlags.RecalcFrame | RepaintFlags.Parent);
		}

		/// <summary>
		/// Indicates whether the Font property should be persisted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The font is persisted only when it was set locally rather than taken from the
			// ambient.
			return !m_afontLegend.IsFromAmbient;
		}

		/// <summary>
		/// Indicates whether the TextColor property should be persisted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !ambTextColor.IsFromAmbient;
		}

		/// <summary>
		/// Indicates whether the custom items should be persisted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomItems()
		{
			// Custom items are persisted once the collection exists, even when it is empty.
			return (!(m_customLegendItemCollection == null));
		}
		#endregion
	}
}
