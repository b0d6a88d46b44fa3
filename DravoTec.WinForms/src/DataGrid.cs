/*
 * Draws the chart's series and points as a table in a dockable bar and lets the user edit cells in
 * place. By default each row is a series and each column is a point, and IsVertical swaps the two.
 * When X values are present but not shared, each series takes two lines, X then Y.
 * UpdateLayoutDetailed reads the ambient scale info and data set, measures labels, and sets cell
 * sizes and counts; ApplyScaleInfo then fits them to the available rectangle and sets scroll
 * offsets and scroll bars. PaintClient lays out again only while needsLayout is set, and PaintBody
 * draws the background, stripes, label column, header row, values and scroll bars in that order.
 * Mouse, keyboard and highlight handlers all use the same (row, column) grid, where row 0 is the
 * header and column 0 is the label column.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

// The color and font are inherited from the chart.

namespace DravoTec.WinForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed partial class DataGrid : DockableBar, IRequiresAmbient,
		IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IDataGridHost
	{
		/// <summary>
		/// CellGapX becomes the vertical padding inside cellHeight and CellGapY the horizontal
		/// padding inside cellWidth. Both go through LogicalToPhysical in UpdateLayoutDetailed
		/// before use.
		/// </summary>
		private const int CellGapX = 2;
		private const int CellGapY = 1;

		/// <summary>
		/// Chart services used for scale info, data, focus and repaint. It stays null when the
		/// public constructor is used, until IRequiresAmbient.SetAmbient supplies it.
		/// RequestRepaint and UpdateLayoutDetailed do nothing while it is null.
		/// </summary>
		private IAmbient ambient;
		/// <summary>
		/// Data actually shown and edited: either the raw or the processed data from the scale
		/// info, picked again on each layout from useRawData. Dispose sets it to null, and
		/// OnEditLostFocus returns early while it is null.
		/// </summary>
		private IDataEx dataSet;
		/// <summary>
		/// Set by property setters, size and client changes and ambient changes, and cleared at the
		/// start of UpdateLayoutDetailed. PaintClient and GetCompactDisplaySizeAndLayout lay out
		/// again only while it is true.
		/// </summary>
		private bool needsLayout;
		/// <summary>
		/// Layout, scroll and selection state for each direction. columnAxis runs across and
		/// rowAxis runs down. When isVertical is set, UpdateLayoutDetailed swaps their counts,
		/// extra space and legend items, so rows then hold points.
		/// </summary>
		private GridPosition columnAxis;
		private GridPosition rowAxis;
		/// <summary>
		/// True when the column legend items report a non-empty extent for empty labels. Captions
		/// on the point axis then use the item label instead of its text.
		/// </summary>
		private bool hasEmptyLabel;
		/// <summary>
		/// True when dataSet is the same object as the raw data. Double-click editing is only
		/// allowed in that case.
		/// </summary>
		private bool usesRawDataSource;
		/// <summary>
		/// When true, columns take their width, count and scroll position from the chart's own
		/// point spacing. The grid then has no column scroll bar of its own in the horizontal
		/// orientation.
		/// </summary>
		private bool useChartSize;
		/// <summary>
		/// Leftover pixels shared out across the columns. It is the chart's remainder when
		/// useChartSize is set, otherwise (width - labelSize - 1) % visibleCount in Spread layout.
		/// </summary>
		private int layoutRemainder;
		private bool isVertical;
		/// <summary>
		/// True when X values are shown and not shared. Each series then spans two lines along the
		/// series axis: even lines read X values and odd lines read Y values.
		/// </summary>
		private bool isMultiSeries;
		/// <summary>
		/// True when shared X values are used as headers. The header labels are then read from the
		/// X data through AxisLabelCollection.
		/// </summary>
		private bool sharedAttributes;
		/// <summary>
		/// cellWidth and cellHeight include one pixel for the grid line.
		/// </summary>
		private int cellWidth;
		private int cellHeight;
		/// <summary>
		/// Cell width before the Spread and chart-size adjustments. ComputeContentSize uses it, so
		/// the reported best size does not depend on how the last layout stretched the cells.
		/// </summary>
		private int fullCellWidth;
		/// <summary>
		/// contentRect holds only the value cells, below the header row and to the right of the
		/// label column. clientRect is the whole grid area. LayoutContent sets both.
		/// </summary>
		private Rectangle contentRect;
		private Rectangle clientRect;

		/// <summary>
		/// Each wrapper holds its own value or falls back to the ambient through Get(ambient).
		/// IsFromAmbient is what the ShouldSerialize methods test.
		/// </summary>
		private AmbientFont fontAmbient;
		private AmbientColor backColorDataAmbient;
		private AmbientColor textColorDataAmbient;
		private AmbientColor backColorDataAlternateAmbient;
		private AmbientColor textColorDataAlternateAmbient;
		private AmbientColor backColorHeaderAmbient;
		private AmbientColor textColorHeaderAmbient;
		private AmbientColor verticalGridColorAmbient;
		private AmbientColor horizontalGridColorAmbient;

		/// <summary>
		/// Persisted options. The defaults set in the constructor match the defaults passed to
		/// p.Serialize, so an unchanged grid saves nothing extra.
		/// </summary>
		private bool showMarkers;
		private Interlaced interlaced;
		private bool showHeader;
		private ContentLayout contentLayout;
		private bool showHiddenSeries;
		/// <summary>
		/// BestSize caps the bar at this percentage of the total area. Zero turns the cap off.
		/// </summary>
		private short maxSizePercentage;
		private bool hideXValues;
		private bool useRawData;
		private bool xValuesAsHeaders;
		private bool readOnly;
		/// <summary>
		/// Optional attributes for single cells. It stays null until Cells is read or a loaded
		/// document supplies it, and while it is null PaintCell draws nothing.
		/// </summary>
		private CellAttributesCollection cells;
		/// <summary>
		/// Result of the last IHitTest.HitTest call, read by HitType and ContextData.
		/// </summary>
		private SeriesPointIndex hitIndex;
		private HighlightDataGridAttributes highlightAttributes;
		/// <summary>
		/// Text put into the editor when it opened or last moved to a cell. CommitEditText compares
		/// against it to skip unchanged edits, and OnEditTabKey restores it.
		/// </summary>
		private string editText;
		/// <summary>
		/// The scroll bar being dragged, from mouse down until mouse up or cancel. While it is set,
		/// IsHighlight returns false and mouse moves go to the bar instead of the highlight.
		/// </summary>
		private EmbeddedScrollBar activeScrollBar;
		/// <summary>
		/// The delegates are kept in fields so that OnEditLostFocus can remove the same instances
		/// BeginCellEdit added.
		/// </summary>
		private EventHandler lostFocusHandler;
		private KeyEventHandler keyDownHandler;
		private KeyEventHandler keyUpHandler;

		/// <summary>
		/// Without an ambient, highlight setup waits until IRequiresAmbient.SetAmbient is called.
		/// </summary>
		public DataGrid()
			: this(null)
		{

		}

		internal DataGrid(IAmbient ambient)
			: base(ElementColor.DataGridText)
		{
			this.ambient = ambient;
			showMarkers = true;
			showHeader = true;
			interlaced = Interlaced.None;
			// -1 marks the counts as not yet computed. The first layout replaces them with values
			// of at least 1.
			rowAxis.visibleCount = columnAxis.visibleCount = -1;
			xValuesAsHeaders = true;
			// A selectedIndex of -1 on both axes means no cell editor is open. The mouse handlers
			// forward to the highlight attributes only in that state.
			rowAxis.selectedIndex = columnAxis.selectedIndex = -1;
			maxSizePercentage = 25;
			backColorDataAmbient = new AmbientColor(ElementColor.BackColorData);
			textColorDataAmbient = new AmbientColor(ElementColor.TextColorData);
			backColorDataAlternateAmbient =
				new AmbientColor(ElementColor.BackColorDataAlternate);
			textColorDataAlternateAmbient =
				new AmbientColor(ElementColor.TextColorAlternate);
			backColorHeaderAmbient = new AmbientColor(ElementColor.HeaderBackColor);
			textColorHeaderAmbient = new AmbientColor(ElementColor.HeaderTextColor);
			verticalGridColorAmbient = new AmbientColor(ElementColor.GridColor);
			horizontalGridColorAmbient = new AmbientColor(ElementColor.GridColor);
			fontAmbient = new AmbientFont();
			readOnly = true;
			contentLayout = ContentLayout.Spread;
			// The first paint or size query must run a full layout.
			needsLayout = true;
			AutoSize = true;
			Dock = DockArea.Bottom;
			Flags |= BarFlags.PaintBackground;
			Border = DockBorder.None;
			ExternalGap = 5;
			ZOrder = 20;
			// HighlightDataGridAttributes needs the ambient, so it is created here only when one
			// was passed in.
			if (this.ambient != null)
			{
				this.InitializeHighlight();
			}
		}

		/// <summary>
		/// Runs on BarEvent.Init and only syncs Compact with the content layout.
		/// </summary>
		private void InitializeLayout()
		{
			UpdateCompactMode();
		}

		/// <summary>
		/// dataSet is cleared after disposal, so a late LostFocus from an open editor returns early
		/// in OnEditLostFocus instead of committing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			fontAmbient.Dispose();
			dataSet = null;
		}

		#region IRequiresAmbient Members

		/// <summary>
		/// Passes the new ambient to the cell attributes and to the highlight attributes, then
		/// forces a new layout because every measurement depends on the ambient's scale info.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
			AmbientUtils.SetAmbient(cells, value);
			InitializeHighlight();
			this.needsLayout = true;
		}

		#endregion IRequiresAmbient Members

		#region IPersistable Members

		/// <summary>
		/// The same code both loads and saves: loading tells each call which way to go, and the
		/// last argument of each p.Serialize call is the default value. The scroll offsets are
		/// stored as FirstColumn and FirstRow.
		/// </summary>
		void IPersistable.Serialize(bool loading, IPersistBase p)
		{
			Serialize(loading, p);

			this.fontAmbient.Serialize("Font", loading, p);
			this.contentLayout = (ContentLayout)p.Serialize("ContentLayout", this.contentLayout, ContentLayout.Spread);
			this.interlaced = (Interlaced)p.Serialize(
				"Interlaced", this.interlaced, Interlaced.None);
			this.backColorDataAmbient.Serialize(
				"BackColorData", loading, p);
			this.textColorDataAmbient.Serialize(
				"TextColorData", loading, p);
			this.backColorDataAlternateAmbient.Serialize(
				"BackColorDataAlternate", loading, p);
			this.textColorDataAlternateAmbient.Serialize(
				"TextColorDataAlternate", loading, p);
			this.verticalGridColorAmbient.Serialize(
				"VerticalGridColor", loading, p);
			this.horizontalGridColorAmbient.Serialize(
				"HorizontalGridColor", loading, p);
			this.backColorHeaderAmbient.Serialize(
				"BackColorHeader", loading, p);
			this.textColorHeaderAmbient.Serialize(
				"TextColorHeader", loading, p);

			p.Serialize("ShowMarkers", ref this.showMarkers, true);
			p.Serialize("ShowHeader", ref this.showHeader, true);
			p.Serialize("ShowHiddenSeries", ref this.showHiddenSeries, false);
			p.Serialize("MaxSizePercentage", ref this.maxSizePercentage, 25);
			p.Serialize("ReadOnly", ref this.readOnly, true);
			p.Serialize("UseRawData", ref this.useRawData, false);
			p.Serialize("XValuesAsHeaders", ref this.xValuesAsHeaders, true);

			// Cells are persisted with ObjFlags.Transient and Highlight with ObjFlags.None. Either
			// object may be replaced by a loaded instance.
			this.cells = (CellAttributesCollection)p.Serialize("Cells", this.cells, "CellAttributesCollection", ObjFlags.Transient);
			this.highlightAttributes = (HighlightDataGridAttributes)p.Serialize("Highlight", this.highlightAttributes, "HighlightDataGridAttributes", ObjFlags.None);

			p.Serialize("FirstColumn", ref this.columnAxis.scrollOffset, 0);
			p.Serialize("FirstRow", ref this.rowAxis.scrollOffset, 0);

			// A load may have changed the orientation or content layout, so the cached flag and
			// Compact are brought back in line here.
			this.isVertical = IsVertical;
			this.UpdateCompactMode();
		}

		#endregion IPersistable Members

		private void RequestRepaint(RepaintFlags flags)
		{
			if (ambient != null)
			{
				ambient.Repaint(flags);
			}
		}

		/// <summary>
		/// Reuses attributes that already exist, such as ones loaded by Serialize, by pointing
		/// their Target back at this grid. A new instance is created only when none exists. The
		/// ambient and host control are then passed on.
		/// </summary>
		private void InitializeHighlight()
		{
			if (this.highlightAttributes == null)
			{
				this.highlightAttributes = new HighlightDataGridAttributes(this);
			}
			else
			{
				this.highlightAttributes.Target = this;
			}
			AmbientUtils.SetAmbient(this.highlightAttributes, this.ambient);
			this.highlightAttributes.Control = Control;
		}

		#region IScrollBarContainer Members

		/// <summary>
		/// Called by the embedded scroll bars while they are dragged. The horizontal bar drives the
		/// column offset and the vertical bar the row offset, and the grid repaints with the new
		/// offset.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar sb)
		{
			if (sb.Horizontal)
			{
				this.columnAxis.scrollOffset = sb.Position;
			}
			else
			{
				this.rowAxis.scrollOffset = sb.Position;
			}
			Repaint();
		}

		#endregion IScrollBarContainer Members

		#region IHighlightSource Members

		/// <summary>
		/// Maps the mouse point to a cell and then to a series and point, and puts a
		/// SeriesPointResolver for them in e. It fails during a scroll-bar drag and outside the
		/// cells. Header and label cells leave one index at -1 and highlight a whole point or
		/// series. Value cells are refused in immediate mode, and for them DataCells picks what is
		/// highlighted: Series drops the point, Marker keeps it, and Auto keeps it only for gallery
		/// types with the OneSeries property.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point p, HighlightEventArgs e)
		{
			if (this.activeScrollBar != null)
			{
				return false;
			}

			// Calculate the point that is under the mouse
			int row;
			int column;
			if (!this.FindCellAt(p.X, p.Y, out row, out column)) return false;

			int series;
			int point;
			this.ComputeCellRange(row, column, out series, out point);

			// Both indexes are valid only for a value cell.
			if (series != -1 && point != -1)
			{
				if ((e.Mode & HighlightModes.Immediate) != 0)
				{
					return false;
				}

				switch (this.highlightAttributes.DataCells)
				{
					case DataGridHighlightStyle.None:
						return false;

					case DataGridHighlightStyle.Auto:
						if ((this.ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0)
						{
							point = -1;
						}
						break;

					case DataGridHighlightStyle.Marker:
						break;

					case DataGridHighlightStyle.Series:
						point = -1;
						break;
				}
			}

			// The Immediate flag is added after the value-cell check above, so it never blocks
			// header or label cells.
			if (this.highlightAttributes.Immediate)
			{
				e.Mode |= HighlightModes.Immediate;
			}

			// A series of -1 (a header cell for a point) has no series of its own, so the global
			// gallery type decides whether the resolver treats the marks as connected.
			GalleryProp type = (series >= 0) ?
				chart.Series[series].TypeProp :
				this.ambient.GlobalAttributes.typeProp;

			bool connected = (type & GalleryProp.Connected) != 0;

			e.Resolver = new SeriesPointResolver(
				chart, series, point, false, false, connected
				);

			return true;
		}

		void IHighlightSource.ResetMouse()
		{
			this.ResetMouseEventArgs();
		}

		#endregion IHighlightSource Members

		/// <summary>
		/// Calculates which cell of the grid is at the given coordinates
		/// </summary>
		/// <param name="x">Screen x</param>
		/// <param name="y">Screen y</param>
		/// <param name="row">Row out</param>
		/// <param name="column">Column out</param>
		/// <returns>True if it's in the range, otherwise false</returns>
		private bool FindCellAt(int x, int y, out int row, out int column)
		{
			// The result is in grid numbering. Column 0 is the label column and row 0 is the
			// header while showHeader is set. Both stay fixed on screen, while the other rows and
			// columns get the scroll offset added. Example: labelSize 60, cellWidth 40, cellHeight
			// 20, point (150, 45) relative to clientRect, no scrolling: column = (150 - 60) / 40 +
			// 1 = 3 and row = 45 / 20 = 2.
			x -= this.clientRect.X;
			y -= this.clientRect.Y;

			if (x < this.rowAxis.labelSize)
			{
				column = 0;
			}
			else
			{
				column = (x - this.rowAxis.labelSize) / this.cellWidth + 1;
			}

			row = y / this.cellHeight;

			// The header row counts as one more visible row when it is shown.
			int rowCount = this.showHeader ? this.rowAxis.visibleCount + 1 : this.rowAxis.visibleCount;

			// A point beyond the last visible row or column gives -1 for both outputs and false.
			if (column > this.columnAxis.visibleCount || row >= rowCount)
			{
				if (column + row > 0 || !this.showHeader)
				{
					row = column = -1;
					return false;
				}
			}

			// With the header shown, row 0 is the header and is not scrolled. Without it, every
			// row is a data row and gets the offset.
			if (!this.showHeader || row > 0)
			{
				row = row + this.rowAxis.scrollOffset;
			}

			if (column > 0)
			{
				column = column + this.columnAxis.scrollOffset;
			}

			// The top-left corner, where the header row meets the label column, holds nothing and
			// is not a cell.
			if (row == 0 && column == 0 && this.showHeader)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Does the reverse of FindCellAt. It takes grid numbering that already includes the scroll
		/// offset and returns the pixel rectangle, one pixel narrower and shorter so the grid line
		/// stays visible. The leftover pixels are shared across the columns: with layoutRemainder
		/// 6, visibleCount 4 and column 3 at offset 0, the cell moves right by 6 * 3 / 4 = 4
		/// pixels.
		/// </summary>
		private Rectangle GetCellBounds(int row, int column)
		{
			Rectangle rc = this.clientRect;

			// Column 0 is the label strip at the left edge of clientRect. Other columns start
			// after it and are shifted back by the scroll offset.
			if (column != 0)
			{
				rc.X += this.rowAxis.labelSize + (column - 1 - this.columnAxis.scrollOffset) * this.cellWidth + 1;
				rc.Width = this.cellWidth - 1;
			}
			else
			{
				rc.Width = this.rowAxis.labelSize - 1;
			}

			if (row != 0)
			{
				rc.Y += (row - this.rowAxis.scrollOffset) * this.cellHeight + 1;
			}

			rc.Height = this.cellHeight - 1;
			// Rows at index 0 stay at the top of clientRect. All other rows are placed one
			// cellHeight apart after the scroll offset is taken off.
			rc.Offset(this.layoutRemainder * (column - this.columnAxis.scrollOffset) / this.columnAxis.visibleCount, 0);

			return rc;
		}

		/// <summary>
		/// Builds the text shown in the editor for the selected cell. A label-column cell reads the
		/// series-axis label, a header cell reads the point-axis label, and a value cell formats
		/// its number with the axis pattern after dividing by ScaleUnit. Hidden values and null
		/// labels come back as an empty string.
		/// </summary>
		private string GetAxisLabel(out Axis axis)
		{
			string label;
			ILabelCollection labels;

			axis = null;

			if (this.columnAxis.selectedIndex == 0)
			{
				int divisor = (!this.isMultiSeries || this.isVertical) ? 1 : 2;
				labels = this.GetLabelCollection(!this.isVertical);
				label = labels[this.ComputeIndex(this.showHeader ? this.rowAxis.selectedIndex - 1 : this.rowAxis.selectedIndex, true) / divisor];
			}
			else if (this.rowAxis.selectedIndex == 0 && this.showHeader)
			{
				// In vertical multi-series layout the pairs run across columns, so the header
				// index is halved instead.
				int divisor = (this.isMultiSeries && this.isVertical) ? 2 : 1;
				labels = this.GetLabelCollection(this.isVertical);
				label = labels[this.ComputeIndex(this.columnAxis.selectedIndex - 1, false) / divisor];
			}
			else
			{
				// Value cells use grid numbering without the header row and the label column.
				// mapIndexes skips hidden series.
				double val = GetAxisValue(
					this.showHeader ? this.rowAxis.selectedIndex - 1 : this.rowAxis.selectedIndex,
					this.columnAxis.selectedIndex - 1,
					out axis,
					true);

				if (DataValues.IsHiddenValue(val))
				{
					label = null;
				}
				else
				{
					label = axis.GetActiveFormat().FormatWithPattern(val / axis.ScaleUnit);
				}
			}

			// Callers put the result straight into a TextBox and compare it with string.Equals, so
			// null is turned into an empty string.
			if (label == null)
			{
				return string.Empty;
			}
			return label;
		}

		/// <summary>
		/// Keys above Return that are handled here are Escape and the four arrows. Escape clears
		/// the selection before giving focus back to the chart, so the LostFocus commit finds no
		/// selection and the edit is thrown away. Return only moves focus away, so OnEditLostFocus
		/// commits the text. Tab and the arrows go to HandleNavigationKey. Any other key is left to
		/// the TextBox.
		/// </summary>
		private void OnEditKeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox;
			Keys code;

			textBox = (TextBox)sender;
			code = e.KeyCode;

			// Keys values are compared by number here. Tab is below Return, and Escape and the
			// arrows are above it.
			if (code > Keys.Return)
			{
				if (code == Keys.Escape)
				{
					e.Handled = true;
					if (rowAxis.selectedIndex != -1)
					{
						highlightAttributes.Mark(-1);
					}
					columnAxis.selectedIndex = rowAxis.selectedIndex = -1;
					ambient.SetFocus();
					return;
				}

				switch (code)
				{
					case Keys.Left:
					case Keys.Up:
					case Keys.Right:
					case Keys.Down:
						break;

					default:
						return;
				}
			}
			else if (code != Keys.Tab)
			{
				// Below Return, only Tab reaches the navigation code. Every other key returns here
				// unless it is Return.
				if (code == Keys.Return)
				{
					e.Handled = true;
					ambient.SetFocus();
				}
				return;
			}

			// Handled is set only when HandleNavigationKey consumed the key, so an unhandled arrow
			// still moves the TextBox caret.
			e.Handled = HandleNavigationKey(textBox, e.KeyCode, e.Modifiers);
		}

		/// <summary>
		/// On key up after Tab, the multiline TextBox, which accepts tabs, may have inserted a tab.
		/// Putting editText back and selecting all leaves the new cell's text as it was loaded on
		/// key down.
		/// </summary>
		private void OnEditTabKey(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				TextBox textBox = (TextBox)sender;
				textBox.Text = editText;
				textBox.SelectAll();
				e.Handled = true;
				return;
			}

			e.Handled = false;
		}

		/// <summary>
		/// Moves the editor one cell and returns whether the key was used. Left and Right move only
		/// with Control, and Tab acts as Control+Right, or Control+Left with Shift. Left from
		/// column 1 wraps to the last column of the row above, and Right from the last column wraps
		/// to column 1 of the row below. A move that would leave the grid is still reported as
		/// handled but changes nothing. Otherwise the current text is committed, the selection
		/// moves, and the view scrolls one step when the new cell falls outside the visible window.
		/// </summary>
		private bool HandleNavigationKey(TextBox textBox, Keys key, Keys modifiers)
		{
			int row = rowAxis.selectedIndex;
			int column = columnAxis.selectedIndex;

			// Row numbers are made header-based here, so row 1 is always the first data row and
			// the bounds below work the same with or without a header.
			if (!showHeader)
			{
				row++;
			}

			int originalRow = row;
			int originalColumn = column;
			int columnDelta = 0;
			int rowDelta = 0;

			// Example: with Shift held, Tab becomes Control+Left.
			if (key == Keys.Tab)
			{
				modifiers |= Keys.Control;
				key = ((modifiers & Keys.Shift) != 0) ? Keys.Left : Keys.Right;
			}

			switch (key)
			{
				case Keys.Left:
					if ((modifiers & Keys.Control) == 0)
					{
						return false;
					}
					columnDelta = -1;
					// Example: with 5 columns at column 1, columnDelta becomes 4 and rowDelta -1,
					// so the editor lands on column 5 of the row above.
					if (column == 1)
					{
						columnDelta = columnAxis.totalCount - 1;
						rowDelta = -1;
					}
					break;

				case Keys.Up:
					rowDelta = -1;
					break;

				case Keys.Right:
					if ((modifiers & Keys.Control) == 0)
					{
						return false;
					}
					// Right from the label column (selectedIndex 0) does not move.
					if (columnAxis.selectedIndex > 0)
					{
						columnDelta = 1;
						if (column == columnAxis.totalCount)
						{
							columnDelta = -(columnAxis.totalCount - 1);
							rowDelta = 1;
						}
					}
					break;

				case Keys.Down:
					// Down from the header row does not move.
					if (rowAxis.selectedIndex > 0 || !showHeader)
					{
						rowDelta = 1;
					}
					break;

				default:
					return false;
			}

			row += rowDelta;
			column += columnDelta;

			// Column 0 and the header row may be left only by keys that do not move off them. A
			// move that lands below 1 is swallowed.
			if (row < 1 && row != originalRow)
			{
				return true;
			}
			if (row > rowAxis.totalCount)
			{
				return true;
			}
			if (column < 1 && column != originalColumn)
			{
				return true;
			}
			if (column > columnAxis.totalCount)
			{
				return true;
			}

			// The text is committed while the selection still points at the old cell, before the
			// indexes change.
			CommitEditText(textBox.Text);
			rowAxis.selectedIndex += rowDelta;
			columnAxis.selectedIndex += columnDelta;

			// A row is visible when scrollOffset < row <= scrollOffset + visibleCount. Example:
			// offset 2 and 3 visible rows show rows 3 to 5. The offset is then kept within 0 and
			// totalCount - visibleCount.
			if (rowDelta != 0 && (row <= rowAxis.scrollOffset || row > rowAxis.scrollOffset + rowAxis.visibleCount))
			{
				rowAxis.scrollOffset += rowDelta;
				rowAxis.scrollOffset = Math.Max(rowAxis.scrollOffset, 0);
				rowAxis.scrollOffset = Math.Min(rowAxis.scrollOffset, rowAxis.totalCount - rowAxis.visibleCount);
				Repaint();
			}

			if (columnDelta != 0 && (column <= columnAxis.scrollOffset || column > columnAxis.scrollOffset + columnAxis.visibleCount))
			{
				columnAxis.scrollOffset += columnDelta;
				columnAxis.scrollOffset = Math.Max(columnAxis.scrollOffset, 0);
				columnAxis.scrollOffset = Math.Min(columnAxis.scrollOffset, columnAxis.totalCount - columnAxis.visibleCount);
				Repaint();
			}

			Axis axis;
			// The new cell's text is loaded after the move, and the highlight-ignore cell is set
			// again for the new selection.
			editText = GetAxisLabel(out axis);
			textBox.Text = editText;
			PositionEditor(textBox);
			textBox.SelectAll();
			UpdateHighlightIgnore(true);
			return true;
		}

		/// <summary>
		/// Does nothing for a selection outside the grid. Otherwise it covers the selected cell
		/// exactly with the TextBox.
		/// </summary>
		private void PositionEditor(TextBox textBox)
		{
			if (rowAxis.selectedIndex < 0 || rowAxis.selectedIndex > rowAxis.totalCount ||
				columnAxis.selectedIndex < 0 || columnAxis.selectedIndex > columnAxis.totalCount)
			{
				return;
			}

			Rectangle bounds = GetCellBounds(rowAxis.selectedIndex, columnAxis.selectedIndex);
			textBox.Location = bounds.Location;
			textBox.Size = bounds.Size;
		}

		/// <summary>
		/// Closes the editor. The text is committed first, because CommitEditText needs the
		/// selection that is cleared below. Then the highlight state is restored, the handlers are
		/// removed, focus goes back to the chart, and the TextBox is taken out of its parent.
		/// </summary>
		private void OnEditLostFocus(object sender, EventArgs e)
		{
			if (dataSet == null)
			{
				return;
			}

			TextBox textBox = (TextBox)sender;
			CommitEditText(textBox.Text);
			UpdateHighlightIgnore(false);
			highlightAttributes.HighlightManager.Ignore(this);

			if (rowAxis.selectedIndex != -1)
			{
				highlightAttributes.Mark(-1);
			}

			// From here on no editor is considered open, so the mouse handlers forward events to
			// the highlight again.
			columnAxis.selectedIndex = rowAxis.selectedIndex = -1;

			try
			{
				textBox.LostFocus -= this.lostFocusHandler;
				textBox.KeyDown -= this.keyDownHandler;
				textBox.KeyUp -= this.keyUpHandler;
			}
			catch (SecurityException)
			{
				// Not enough permissions to unsubscribe the events
			}

			ambient.SetFocus();

			try
			{
				textBox.Hide();
				textBox.Parent.Controls.Remove(textBox);
			}
			catch (SecurityException)
			{
				// Not enough permissions to hide the textbox and remove it
			}
		}

		/// <summary>
		/// Does nothing while highlighting is off. Otherwise it marks the edited cell's series and
		/// point as ignored by the highlight, or clears that mark.
		/// </summary>
		private void UpdateHighlightIgnore(bool ignore)
		{
			if (!ambient.HighlightManager.Enabled)
			{
				return;
			}

			if (ignore)
			{
				int series;
				int point;
				ComputeCellRange(rowAxis.selectedIndex, columnAxis.selectedIndex, out series, out point);
				highlightAttributes.SetIgnoredCell(ambient as Chart, series, point);
				return;
			}

			highlightAttributes.ClearIgnoredCell();
		}

		/// <summary>
		/// Opens a borderless, multiline, non-wrapping TextBox over the selected cell with the
		/// cell's current text and colors. It returns false only when there is no selection. The
		/// header row uses the header colors and every other cell uses the data colors.
		/// </summary>
		private bool BeginCellEdit()
		{
			TextBox textBox;
			Color backColor;
			Color foreColor;
			Color editBackColor;
			Color shadowColor;
			Axis axis;

			if (rowAxis.selectedIndex < 0 || columnAxis.selectedIndex < 0)
			{
				return false;
			}

			// The highlight attributes are marked while the editor is open, and Mark(-1) undoes
			// this when it closes.
			this.highlightAttributes.Mark(1);
			textBox = new TextBox();

			// Text and color

			editText = GetAxisLabel(out axis);
			textBox.Text = editText;
			textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;

			if (this.rowAxis.selectedIndex == 0 && this.showHeader)
			{
				backColor = BackColorHeader;
				foreColor = TextColorHeader;
			}
			else
			{
				foreColor = TextColorData;
				backColor = BackColorData;
			}

			// The edit background comes from GetShadowColors for the cell background, not from the
			// cell background itself.
			DrawingHelpers.GetShadowColors(backColor, out editBackColor, out shadowColor);
			textBox.CausesValidation = false;
			textBox.ForeColor = foreColor;

			// the textbox does not accept transparent back colors
			if (editBackColor.A == 255)
			{
				textBox.BackColor = editBackColor;
			}

			UpdateHighlightIgnore(true);
			textBox.Multiline = true;
			textBox.WordWrap = false;
			textBox.Font = Font;
			PositionEditor(textBox);
			textBox.Parent = Control;
			textBox.Show();
			// The delegates are stored so OnEditLostFocus can unsubscribe exactly these instances.
			this.lostFocusHandler = new EventHandler(OnEditLostFocus);
			this.keyDownHandler = new KeyEventHandler(OnEditKeyDown);
			this.keyUpHandler = new KeyEventHandler(OnEditTabKey);

			try
			{
				textBox.LostFocus += this.lostFocusHandler;
				textBox.KeyDown += this.keyDownHandler;
				textBox.KeyUp += this.keyUpHandler;
				textBox.AcceptsTab = true;
				textBox.Focus();
				textBox.SelectAll();
			}
			catch (SecurityException)
			{
				// Not enough permissions to subscribe the events
			}

			return true;
		}

		/// <summary>
		/// Turns a series and point into grid numbering, the reverse of ComputeCellRange. Each
		/// hidden series before the given one takes one off the index, multi-series doubles it to
		/// reach the X line, vertical swaps the two, and then the label column and header row are
		/// added. Example: series 3 with series 1 hidden, multi-series, horizontal, header shown,
		/// point 7 gives (3 - 1) * 2 = 4, so row 5 and column 8.
		/// </summary>
		private void ResolveColumnRow(int series, int point, out int row, out int column)
		{
			if (HasHiddenSeries)
			{
				int count = series;
				for (int i = 0; i < count; i++)
				{
					if (!IsSeriesVisibleAt(i))
					{
						series--;
					}
				}
			}

			// The X line comes first in each pair, so the doubled index points at it.
			if (isMultiSeries)
			{
				series *= 2;
			}

			if (isVertical)
			{
				DrawingHelpers.SwapInts(ref point, ref series);
			}

			// Column 0 is the label column, so points start at column 1.
			column = point + 1;
			row = showHeader ? series + 1 : series;
		}

		private void ComputeCellRange(int row, int column, out int series, out int point)
		{
			series = ComputeIndex(showHeader ? row - 1 : row, true);
			point = ComputeIndex(column - 1, false);

			if (isVertical)
			{
				DrawingHelpers.SwapInts(ref point, ref series);
			}

			// Both lines of a pair map to one series. A negative series is left alone so that -1
			// still means the label column.
			if (isMultiSeries && series > 0)
			{
				series = series / 2;
			}
		}

		/// <summary>
		/// Writes the editor text back to the chart. It returns early with no selection or
		/// unchanged text. Header and label cells replace a label, while value cells are parsed
		/// with the axis format and written to the X or Y data. Chart handlers may change or cancel
		/// the edit through RaisePointLabelChanged.
		/// </summary>
		private void CommitEditText(string text)
		{
			int series;
			int point;
			Axis axis;
			double oldValue;
			double newValue;

			if (rowAxis.selectedIndex < 0 || columnAxis.selectedIndex < 0)
			{
				return;
			}

			// An unchanged edit raises no event and writes nothing.
			if (editText.Equals(text))
			{
				return;
			}

			ComputeCellRange(rowAxis.selectedIndex, columnAxis.selectedIndex, out series, out point);

			// One index is -1 for a header or label cell. Math.Max below picks the other index,
			// the one that is valid.
			if (series == -1 || point == -1)
			{
				if (RaisePointLabelChanged(ref text, series, point, null))
				{
					return;
				}

				// Label widths decide the layout, so a new label forces a new layout.
				ILabelCollection labels = GetLabelCollection(point == -1);
				int index = Math.Max(series, point);
				labels[index] = text;
				needsLayout = true;
				Repaint();
				return;
			}

			// The indexes are worked out again with the value lookup so that series and point
			// match the line pairing of multi-series layouts and the axis to parse with.
			oldValue = ComputeAxisValueRange(
				showHeader ? rowAxis.selectedIndex - 1 : rowAxis.selectedIndex,
				columnAxis.selectedIndex - 1,
				out axis, out series, out point, true);

			if (RaisePointLabelChanged(ref text, series, point, axis))
			{
				return;
			}

			// Empty text is stored as the fixed value 1e+108 instead of being parsed.
			if (text.Length == 0)
			{
				newValue = 1e+108;
			}
			else
			{
				try
				{
					newValue = axis.GetActiveFormat().Parse(text);
					if (newValue == oldValue)
					{
						return;
					}
				}
				catch (FormatException)
				{
					return;
				}
			}

			// The axis from ComputeAxisValueRange decides the target: Y values normally, X values
			// on the X line of a multi-series pair.
			if (axis.YAxis)
			{
				dataSet.Y[series, point] = newValue;
			}
			else
			{
				dataSet.X[series, point] = newValue;
			}
		}

		/// <summary>
		/// Sends a PointLabelEventArgs to the chart's OnDataChangedByUser. It returns true when a
		/// handler marked the event handled, which tells the caller to stop. A handler's changed
		/// text is passed back through text. Without a Chart ambient nothing is raised and false is
		/// returned.
		/// </summary>
		private bool RaisePointLabelChanged(ref string text, int series, int point, Axis axis)
		{
			Chart chart = ambient as Chart;
			if (chart == null)
			{
				return false;
			}

			PointLabelEventArgs args = new PointLabelEventArgs(text, series, point, axis);
			chart.OnDataChangedByUser(args);

			if (args.Handled)
			{
				return true;
			}

			if (args.TextChanged)
			{
				text = args.Text;
			}

			return false;
		}

		#region IDockableBarMouse Members

		/// <summary>
		/// Focus moves to the chart first, which also closes any open editor through its LostFocus.
		/// A single left click starts a scroll-bar drag when it hits a bar, and returns true either
		/// way. A double click opens the editor only when the grid is not read-only and shows the
		/// raw data.
		/// </summary>
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			ambient.SetFocus();

			int x = e.X;
			int y = e.Y;

			if (e.Button != MouseButtons.Left)
			{
				return false;
			}

			int clicks = DrawingHelpers.GetClickCount(e);

			if (clicks == 1)
			{
				if (columnAxis.scrollBar != null && columnAxis.scrollBar.IsHit(x, y))
				{
					activeScrollBar = columnAxis.scrollBar;
					activeScrollBar.BeginTrack(x, y);
				}
				else if (rowAxis.scrollBar != null && rowAxis.scrollBar.IsHit(x, y))
				{
					activeScrollBar = rowAxis.scrollBar;
					activeScrollBar.BeginTrack(x, y);
				}

				return true;
			}

			if (clicks != 2 || readOnly || !usesRawDataSource)
			{
				return false;
			}

			// FindCellAt writes straight into both selectedIndex fields. On a miss they become -1,
			// so no editor counts as open.
			if (!FindCellAt(x, y, out rowAxis.selectedIndex, out columnAxis.selectedIndex))
			{
				return false;
			}

			return BeginCellEdit();
		}

		/// <summary>
		/// Dragging a scroll bar comes before highlighting. Highlight moves are forwarded only
		/// while no editor is open.
		/// </summary>
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			if (activeScrollBar != null)
			{
				activeScrollBar.Track(e.X, e.Y);
			}
			else if (rowAxis.selectedIndex == -1)
			{
				highlightAttributes.OnMouseMove(e, this);
			}

			return false;
		}

		/// <summary>
		/// Ends any drag before the highlight sees the release, so the next move goes to the
		/// highlight.
		/// </summary>
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return false;
			}

			if (activeScrollBar != null)
			{
				activeScrollBar.EndTrack();
				activeScrollBar = null;
			}

			if (rowAxis.selectedIndex == -1)
			{
				highlightAttributes.OnMouseUp(e, this);
			}

			return false;
		}

		/// <summary>
		/// Leave, enter and hover are forwarded only while neither a drag nor an editor is active.
		/// </summary>
		void IDockableBarMouse.OnMouseLeave()
		{
			if (activeScrollBar == null && rowAxis.selectedIndex == -1)
			{
				highlightAttributes.OnMouseLeave(this);
			}
		}

		void IDockableBarMouse.OnMouseEnter()
		{
			if (rowAxis.selectedIndex == -1)
			{
				highlightAttributes.OnMouseEnter(this);
			}
		}

		void IDockableBarMouse.OnMouseHover()
		{
			if (rowAxis.selectedIndex == -1)
			{
				highlightAttributes.OnMouseHover(this);
			}
		}

		/// <summary>
		/// Stops a drag that was cancelled before the mouse was released.
		/// </summary>
		void IDockableBarMouse.OnCancel()
		{
			if (activeScrollBar != null)
			{
				activeScrollBar.EndTrack();
				activeScrollBar = null;
			}
		}

		#endregion

		/// <summary>
		/// Handles the bar's lifecycle events and always returns 0.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
				case BarEvent.Init:
					InitializeLayout();
					break;

				// Only a change flagged true in the parameter needs a new layout.
				case BarEvent.ChangeClient:
					if ((bool)param)
					{
						needsLayout = true;
					}
					break;

				// A non-zero parameter also asks for an immediate repaint.
				case BarEvent.SizeChanged:
					needsLayout = true;
					if ((int)param != 0)
					{
						Repaint();
					}
					break;

				case BarEvent.BestSize:
					{
						// Works out the preferred size for the dock area. A secondary dock area
						// keeps the available width and takes the capped height, a primary one the
						// opposite. Example: a total of 800 x 600 at 25 percent gives a capped 200
						// x 150.
						BarBestSize best = (BarBestSize)param;
						bool horizontal = DrawingHelpers.IsSecondaryDockArea(best.nDockPos);
						bool vertical = DrawingHelpers.IsPrimaryDockArea(best.nDockPos);
						int width = best.rTotal.Width;
						int height = best.rTotal.Height;
						Rectangle r;

						// Zero turns the cap off and uses the full total size.
						if (maxSizePercentage != 0)
						{
							width = width * maxSizePercentage / 100;
							height = height * maxSizePercentage / 100;
						}

						if (horizontal)
						{
							r = new Rectangle(0, 0, best.sizeAvail.Width, height);
						}
						else if (vertical)
						{
							r = new Rectangle(0, 0, width, best.sizeAvail.Height);
						}
						else
						{
							r = new Rectangle(0, 0, best.sizeAvail.Width, best.sizeAvail.Height);
						}

						// Lays out against the trial rectangle to measure, then adds 8 pixels for
						// each scroll bar the result needs.
						this.UpdateLayout(best.gx, ref r, best.bPrint);
						best.size = ComputeContentSize();

						if (CanScrollColumns())
						{
							best.size.Height += 8;
						}

						if (CanScrollRows())
						{
							best.size.Width += 8;
						}

						// The layout above was for a trial rectangle, so the next paint must lay
						// out again for the real one.
						needsLayout = true;
					}
					break;

				case BarEvent.PrepareGraphics:
					if (ambient != null)
					{
						ambient.PrepareGraphics(param as IGraphicsEx);
					}
					break;

				// Showing or hiding the grid changes the space left for the chart, so a layout
				// repaint is requested.
				case BarEvent.VisibleChanged:
					if (highlightAttributes != null)
					{
						highlightAttributes.SetVisible((bool)param);
					}
					RequestRepaint(RepaintFlags.Layout);
					break;
			}

			return 0;
		}

		/// <summary>
		/// Lays out if needed with no graphics object, in which case UpdateLayoutDetailed makes its
		/// own. It returns the content size plus 8 pixels for each scroll bar, together with the
		/// configured content layout.
		/// </summary>
		protected override Size GetCompactDisplaySizeAndLayout(Rectangle r, out ContentLayout layout)
		{
			Size s = new Size();

			if (needsLayout)
			{
				UpdateLayout(null, ref r, false);
			}

			s = ComputeContentSize();

			if (CanScrollRows())
			{
				s.Width += 8;
			}

			if (CanScrollColumns())
			{
				s.Height += 8;
			}

			layout = contentLayout;
			return s;
		}

		/// <summary>
		/// Printing and export are view-only. They leave out the scroll bars and leave needsLayout
		/// set afterwards, so the next screen paint lays out again for the screen.
		/// </summary>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			bool viewOnly = (paint & (PaintBar.Print | PaintBar.Export)) != 0;
			SeriesMarkPainter painter = new SeriesMarkPainter(this.ambient as Chart, paintInfo.gx);
			// Don't mess with the highlight manager
			painter.SetSelectHighlightManager(false);

			// The detailed layout also receives the main rectangle so the scale info can be
			// updated for it.
			if (needsLayout)
			{
				UpdateLayoutDetailed(paintInfo.gx, ref paintInfo.rClient, viewOnly, ref paintInfo.rMain);
			}

			PaintBody(painter, paintInfo.rClient, viewOnly);
			painter.EndPaint();

			return true;
		}

		/// <summary>
		/// Uses fullCellWidth, so the size ignores Spread stretching. The extra pixel is the
		/// closing grid line. Example: labelSize 60, fullCellWidth 40, 5 visible columns give width
		/// 261, and cellHeight 20 with 4 rows plus a header gives height 101.
		/// </summary>
		private Size ComputeContentSize()
		{
			int width = this.rowAxis.labelSize + this.fullCellWidth * this.columnAxis.visibleCount + 1;
			int height;

			if (showHeader)
			{
				height = this.cellHeight * (this.rowAxis.visibleCount + 1);
			}
			else
			{
				height = this.cellHeight * this.rowAxis.visibleCount;
			}

			return new Size(width, height + 1);
		}

		#region IHitTest implementation

		/// <summary>
		/// Always records a SeriesPointIndex, even for points outside the cells, where FindCellAt
		/// returns -1 for both and the indexes are computed from those.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			int row, column;
			this.FindCellAt(x, y, out row, out column);
			int series, point;
			this.ComputeCellRange(row, column, out series, out point);
			this.hitIndex = new SeriesPointIndex(series, point);
			return this;
		}

		/// <summary>
		/// HitType is None only until the first HitTest, because HitTest always stores a non-null
		/// index.
		/// </summary>
		HitType IHitTestElement.HitType {
			get {
				if (this.hitIndex == null) {
					return HitType.None;
				}

				return HitType.Point | HitType.Series | HitType.DataLabel;
			}
		}

		object IHitTestElement.ContextData {
			get {
				return this.hitIndex;
			}
		}

		#endregion

		/// <summary>
		/// Checks the dock command for the current dock area, whose id is ToolLeft plus the Dock
		/// value, and returns the menu id 99.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			CommandId id = (CommandId)((int)CommandId.ToolLeft + (int)Dock);
			ICommand command = ambient.GetCommand(id);
			command.Checked = true;
			return 99;
		}

		/// <summary>
		/// The dock command carries the chosen DockArea in nID2.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool isUndefined)
		{
			CommandId id = (CommandId)e.nID;

			if (id == CommandId.Font)
			{
				Font = DrawingHelpers.ShowFontDialog(Font, ref isUndefined);
			}
			else if (id == CommandId.ToolLeft)
			{
				// The font command shows a font dialog and assigns the result, which goes through
				// the Font setter and so triggers a new layout.
				Dock = (DockArea)e.nID2;
			}
		}

		string IUIObject.GetString(UIString id)
		{
			if (id == UIString.Id)
			{
				return GetId();
			}
			return null;
		}

		object IUIObject.GetValue(UIValue type)
		{
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		/// <summary>
		/// The content rectangles are rebuilt from the paint rectangle first, because every step
		/// below draws against them. Backgrounds come before stripes and grid lines, and those
		/// before the label column, header and values, so later steps paint over earlier ones.
		/// </summary>
		private void PaintBody(SeriesMarkPainter painter, Rectangle fieldShape, bool viewOnly)
		{
			IGraphicsEx gx;
			DataGridPaintState state;
			SmoothFlags old;

			LayoutContent(fieldShape);
			gx = painter.m_gx;
			painter.m_flags |= PaintMarkFlags.NoHighlightAttr;

			// Paint the background
			PaintGridLines(painter);

			state = new DataGridPaintState(this, painter, gx);
			old = gx.Smooth;
			// Line and fill smoothing are turned off while the grid is drawn and restored
			// afterwards.
			gx.Smooth = old & ~(SmoothFlags.Lines | SmoothFlags.Fill);

			PaintRowStripes(painter.m_gx, ref state);
			PaintColumnStripes(painter.m_gx, ref state);
			PaintLegendItems(painter, ref state);

			if (showHeader)
			{
				PaintHeaderItems(painter, ref state);
			}

			// Paint the data
			PaintMarks(painter, ref state);

			gx.Smooth = old;
			state.Shutdown();

			// View-only output has no scroll bars, and its layout was made for the print or export
			// surface, so the next screen paint lays out again.
			if (viewOnly)
			{
				needsLayout = true;
				return;
			}

			PaintRegion(gx);
		}

		/// <summary>
		/// Monochrome output draws only a black line along the top of the content. Otherwise it
		/// fills the header strip and then the data area together with the label column.
		/// </summary>
		private void PaintGridLines(SeriesMarkPainter painter)
		{
			bool monochrome;
			Brush brush;
			Rectangle r;

			monochrome = painter.IsStyle(ChartStyles.Monochrome);

			// In monochrome the row and column stripe methods draw the grid lines in black and the
			// stripes in light gray.
			if (monochrome)
			{
				painter.m_gx.DrawLine(Pens.Black, this.contentRect.X, this.clientRect.Y, this.contentRect.Right, this.clientRect.Y);
				return;
			}

			// Paint the header
			if (showHeader)
			{
				brush = new SolidBrush(BackColorHeader);
				r = new Rectangle(this.contentRect.X, this.clientRect.Y, this.contentRect.Width, cellHeight);
				painter.m_gx.FillRectangle(brush, r);
				brush.Dispose();
			}

			// The data fill starts at clientRect.X, so it also covers the label column.
			brush = new SolidBrush(BackColorData);
			painter.m_gx.FillRectangle(brush, this.clientRect.X, this.contentRect.Y, this.contentRect.Width + rowAxis.labelSize, this.contentRect.Height);
			brush.Dispose();
		}

		/// <summary>
		/// Draws a one-pixel horizontal line at the top of each visible row and a last one at the
		/// bottom of the content. With horizontal interlacing it fills odd rows with the alternate
		/// color.
		/// </summary>
		private void PaintRowStripes(IGraphicsEx gx, ref DataGridPaintState state)
		{
			Brush lineBrush;
			Brush stripeBrush = null;
			Rectangle line;
			Rectangle cell;

			lineBrush = new SolidBrush(state.IsMonochrome ? Color.Black : HorizontalGridColor);

			if (interlaced == Interlaced.Horizontal)
			{
				stripeBrush = new SolidBrush(state.IsMonochrome ? Color.LightGray : BackColorDataAlternate);
			}

			// Row lines span the label column as well as the value cells.
			line = new Rectangle(this.clientRect.X, 0, this.contentRect.Width + (this.contentRect.X - this.clientRect.X), 1);
			cell = new Rectangle(this.clientRect.X, this.contentRect.Y, rowAxis.labelSize, cellHeight);

			if (showHeader)
			{
				gx.FillRectangle(lineBrush, this.contentRect.X, this.clientRect.Y, this.contentRect.Width, 1);
			}

			for (int i = 0; i < rowAxis.visibleCount; i++)
			{
				// Each row's bottom comes from MultiplyDivide over the whole content height, so
				// rounding spreads across the rows instead of building up.
				cell.Height = this.contentRect.Y + DrawingHelpers.MultiplyDivide(i + 1, this.contentRect.Height, rowAxis.visibleCount) - cell.Y;
				line.Y = cell.Y;

				// Parity uses the absolute row (i plus the scroll offset), so a stripe stays with
				// its row while scrolling.
				bool alternate = (interlaced == Interlaced.Horizontal) && (i + rowAxis.scrollOffset) % 2 == 1;
				if (alternate)
				{
					gx.FillRectangle(stripeBrush, line.X + 1, line.Y + 1, line.Width - 1, cellHeight);
				}

				gx.FillRectangle(lineBrush, line);
				cell.Y = cell.Bottom;
			}

			line.Y = this.contentRect.Bottom;
			gx.FillRectangle(lineBrush, line);
			lineBrush.Dispose();

			if (stripeBrush != null)
			{
				stripeBrush.Dispose();
			}
		}

		/// <summary>
		/// Draws the vertical grid lines: a left line beside the data and label column, a line at
		/// the left of each visible column over the header and data, and a closing line at the
		/// content's right edge. With vertical interlacing, columns whose absolute index is even
		/// are filled with the alternate color.
		/// </summary>
		private void PaintColumnStripes(IGraphicsEx gx, ref DataGridPaintState state)
		{
			Brush lineBrush;
			Brush stripeBrush = null;
			Rectangle line;
			Rectangle cell;

			lineBrush = new SolidBrush(state.IsMonochrome ? Color.Black : VerticalGridColor);

			if (interlaced == Interlaced.Vertical)
			{
				stripeBrush = new SolidBrush(state.IsMonochrome ? Color.LightGray : BackColorDataAlternate);
			}

			// This first line covers only the data rows, and the lines after it also span the
			// header row.
			line = new Rectangle(this.clientRect.X, this.contentRect.Y, 1, this.contentRect.Height + 1);
			gx.FillRectangle(lineBrush, line);
			line.Y = this.clientRect.Y;
			line.Height = this.contentRect.Height + (this.contentRect.Y - this.clientRect.Y);
			cell = new Rectangle(this.contentRect.X, this.clientRect.Y, cellWidth, cellHeight);

			for (int i = 0; i < columnAxis.visibleCount; i++)
			{
				cell.Width = this.contentRect.X + DrawingHelpers.MultiplyDivide(i + 1, this.contentRect.Width, columnAxis.visibleCount) - cell.X;
				line.X = cell.X;

				// Parity uses the absolute column, so stripes move with the data while scrolling.
				if (interlaced == Interlaced.Vertical && (i + columnAxis.scrollOffset) % 2 == 0)
				{
					gx.FillRectangle(stripeBrush, line.X + 1, this.contentRect.Y + 1, cellWidth, this.contentRect.Height - 1);
				}

				gx.FillRectangle(lineBrush, line);
				cell.X = cell.Right;
			}

			// When the window runs past the last column, an extra line closes the last real
			// column.
			if (columnAxis.scrollOffset + columnAxis.visibleCount > columnAxis.totalCount)
			{
				line.X = cell.X;
				gx.FillRectangle(lineBrush, line);
			}

			line.X = this.contentRect.Right;
			line.Height += 1;
			gx.FillRectangle(lineBrush, line);
			lineBrush.Dispose();

			if (stripeBrush != null)
			{
				stripeBrush.Dispose();
			}
		}

		/// <summary>
		/// Draws the label column, which holds series captions, or point captions when vertical,
		/// with their legend markers. The legend enumerator and the painter's current series or
		/// point are moved forward to the first visible row before the loop.
		/// </summary>
		private void PaintLegendItems(SeriesMarkPainter painter, ref DataGridPaintState state)
		{
			// In multi-series horizontal layout each series has an X line and a Y line, so only
			// even lines get a caption and the odd ones are skipped.
			bool pairedRows = isMultiSeries ? !isVertical : false;
			int last = Math.Min(rowAxis.scrollOffset + rowAxis.visibleCount, rowAxis.totalCount);
			int first = ComputeIndex(rowAxis.scrollOffset, true);

			if (pairedRows)
			{
				// Turns the first line index into a series index when lines come in pairs.
				first = (first + 1) / 2;
			}

			bool extra = false;
			rowAxis.legendItems.BeforeLoop(painter, false, false, ref extra);
			bool drawLine = rowAxis.legendItems.DrawLine(painter);

			StringAlignment alignment = ambient.RightToLeft ? StringAlignment.Far : StringAlignment.Near;
			Color alternateColor = (interlaced == Interlaced.Horizontal) ? TextColorDataAlternate : Color.Empty;

			state.BeginSection(isVertical ? HighlightType.Point : HighlightType.Series, TextColorData, alternateColor, alignment);

			if (!isVertical)
			{
				// The painter's current index is moved by its sign times the number of items
				// scrolled past, so markers start with the first visible item.
				painter.m_currentSeries += painter.m_seriesSign * first;
			}
			else
			{
				painter.m_currentPoint += painter.m_pointSign * first;
			}

			Rectangle cell = new Rectangle(this.clientRect.X, this.contentRect.Y, rowAxis.labelSize, cellHeight);

			for (int row = rowAxis.scrollOffset; row < last; row++, cell.Y = cell.Bottom)
			{
				cell.Height = this.contentRect.Y + DrawingHelpers.MultiplyDivide(row - rowAxis.scrollOffset + 1, this.contentRect.Height, rowAxis.visibleCount) - cell.Y;

				// The cell height is updated before the skip, so an odd line still takes up its
				// space and the next cell starts below it.
				if (pairedRows && (row & 1) != 0)
				{
					continue;
				}

				string label;
				string text;
				ILegendBoxItem item;
				int index;

				if (!rowAxis.legendItems.NextItem(painter, showHiddenSeries || isVertical, out label, out text, out item, out index))
				{
					break;
				}

				// When empty labels were measured, vertical grids caption their rows with the item
				// label instead of its text.
				string caption = (hasEmptyLabel && isVertical) ? label : text;
				bool alternate = (interlaced == Interlaced.Horizontal) && row % 2 == 1;

				state.PaintHighlight(true, index, index, row, -1, ref cell, caption, ref rowAxis, alternate, drawLine);
			}

			rowAxis.legendItems.AfterLoop(painter);
		}

		/// <summary>
		/// The header row works like the label column, one direction across. Captions are centered
		/// and in the header text color, and in vertical multi-series layout only even columns get
		/// one.
		/// </summary>
		private void PaintHeaderItems(SeriesMarkPainter painter, ref DataGridPaintState state)
		{
			bool pairedColumns = isMultiSeries ? isVertical : false;
			int last = Math.Min(columnAxis.scrollOffset + columnAxis.visibleCount, columnAxis.totalCount);
			int first = ComputeIndex(columnAxis.scrollOffset, false);

			if (pairedColumns)
			{
				first = (first + 1) / 2;
			}

			bool extra = false;
			columnAxis.legendItems.BeforeLoop(painter, false, false, ref extra);
			bool drawLine = columnAxis.legendItems.DrawLine(painter);

			state.BeginSection(isVertical ? HighlightType.Series : HighlightType.Point, TextColorHeader, Color.Empty, StringAlignment.Center);

			if (!isVertical)
			{
				painter.m_currentPoint += painter.m_pointSign * first;
			}
			else
			{
				painter.m_currentSeries += painter.m_seriesSign * first;
			}

			Rectangle cell = new Rectangle(this.contentRect.X, this.clientRect.Y, cellWidth, cellHeight);

			for (int column = columnAxis.scrollOffset; column < last; column++, cell.X = cell.Right)
			{
				cell.Width = this.contentRect.X + DrawingHelpers.MultiplyDivide(column - columnAxis.scrollOffset + 1, this.contentRect.Width, columnAxis.visibleCount) - cell.X;

				if (pairedColumns && (column & 1) != 0)
				{
					continue;
				}

				string label;
				string text;
				ILegendBoxItem item;
				int index;

				if (!columnAxis.legendItems.NextItem(painter, showHiddenSeries || !isVertical, out label, out text, out item, out index))
				{
					break;
				}

				string caption = (hasEmptyLabel && !isVertical) ? label : text;

				state.PaintHighlight(true, index, index, -1, column, ref cell, caption, ref columnAxis, false, drawLine);
			}

			columnAxis.legendItems.AfterLoop(painter);
		}

		/// <summary>
		/// Draws the values for the visible window. For each visible row and column it finds the
		/// data index, skips hidden series, reads the value through ComputeAxisValueRange and draws
		/// it through the paint state with the alternate text color chosen by the interlace mode.
		/// Cells before clientRect are skipped, and the loops end once cells are past it.
		/// </summary>
		private void PaintMarks(PaintMarkBase painter, ref DataGridPaintState state)
		{
			int width = this.contentRect.Width;
			int height = this.contentRect.Height;
			int lastColumn = Math.Min(columnAxis.scrollOffset + columnAxis.visibleCount, columnAxis.totalCount);
			int firstPoint = ComputeIndex(columnAxis.scrollOffset, false);
			int lastRow = Math.Min(rowAxis.scrollOffset + rowAxis.visibleCount, rowAxis.totalCount);
			// These counters already include the hidden-series mapping, so the value lookup below
			// passes mapIndexes as false.
			int seriesIndex = ComputeIndex(rowAxis.scrollOffset, true);

			Color alternateColor = (interlaced != Interlaced.None) ? TextColorDataAlternate : Color.Empty;
			state.BeginSection(HighlightType.SeriesPoint, TextColorData, alternateColor, StringAlignment.Far);

			Rectangle cell = this.contentRect;

			for (int row = rowAxis.scrollOffset; row < lastRow; row++, seriesIndex++, cell.Y = cell.Bottom)
			{
				cell.Height = this.contentRect.Y + DrawingHelpers.MultiplyDivide(row - rowAxis.scrollOffset + 1, height, rowAxis.visibleCount) - cell.Y;

				// A row entirely above the client area is skipped, and once a row starts below it
				// no later row can show, so painting ends.
				if (cell.Bottom < this.clientRect.Y)
				{
					continue;
				}

				if (cell.Y > this.clientRect.Bottom)
				{
					return;
				}

				// In multi-series layout the index moves in steps of 2 so it stays on the same X
				// or Y line of the next visible series.
				if (!isVertical && HasHiddenSeries)
				{
					int step = isMultiSeries ? 2 : 1;
					while (!IsSeriesVisibleAt(seriesIndex / step))
					{
						seriesIndex += step;
					}
				}

				int pointIndex = firstPoint;
				cell.X = this.contentRect.X;

				for (int column = columnAxis.scrollOffset; column < lastColumn; column++, pointIndex++, cell.X = cell.Right)
				{
					cell.Width = this.contentRect.X + DrawingHelpers.MultiplyDivide(column - columnAxis.scrollOffset + 1, width, columnAxis.visibleCount) - cell.X;

					if (cell.Right < this.clientRect.X)
					{
						continue;
					}

					if (cell.X > this.clientRect.Right)
					{
						break;
					}

					if (isVertical && HasHiddenSeries)
					{
						int step = isMultiSeries ? 2 : 1;
						while (!IsSeriesVisibleAt(pointIndex / step))
						{
							pointIndex += step;
						}
					}

					Axis axis;
					int series;
					int point;
					// series and point come back as the data indexes, with the multi-series
					// pairing resolved, and are used for the highlight.
					double value = ComputeAxisValueRange(seriesIndex, pointIndex, out axis, out series, out point, false);
					string text;

					if (DataValues.IsHiddenValue(value))
					{
						text = null;
					}
					else
					{
						// The grid shows values with FormatNumber, while the editor text from
						// GetAxisLabel uses FormatWithPattern.
						text = axis.GetActiveFormat().FormatNumber(value / axis.ScaleUnit);
					}

					// Horizontal interlacing alternates on odd rows and vertical interlacing on
					// odd columns.
					bool alternate;
					if (interlaced == Interlaced.Horizontal)
					{
						alternate = row % 2 != 0;
					}
					else if (interlaced == Interlaced.Vertical)
					{
						alternate = column % 2 != 0;
					}
					else
					{
						alternate = false;
					}

					state.PaintHighlight(false, series, point, row, column, ref cell, text, ref columnAxis, alternate, false);
				}
			}
		}

		/// <summary>
		/// True only when hidden series are being filtered out and the scale info reports fewer
		/// visible series than series in total.
		/// </summary>
		private bool HasHiddenSeries
		{
			get
			{
				return !this.showHiddenSeries && ambient.ScaleInfo.m_seriesCount != ambient.ScaleInfo.m_visibleSeriesCount;
			}
		}

		/// <summary>
		/// Turns a displayed index on the series axis into a data index by skipping hidden series.
		/// Indexes on the point axis, and all indexes when nothing is hidden, pass through
		/// unchanged. Example with step 1 and series 1 hidden: index 1 becomes 2. Multi-series with
		/// series 1 hidden: index 3 finds series 2 and returns 2 * 2 + 3 % 2 = 5, the Y line of
		/// series 2.
		/// </summary>
		private int ComputeIndex(int index, bool rows)
		{
			// rows == isVertical means the index runs along the point axis.
			if (rows == isVertical || !HasHiddenSeries)
			{
				return index;
			}

			int count = 0;
			int series = -1;
			int step = isMultiSeries ? 2 : 1;

			while (count <= index)
			{
				series++;
				if (IsSeriesVisibleAt(series))
				{
					count += step;
				}
			}

			// index % step keeps the X or Y position within the pair.
			return series * step + index % step;
		}

		/// <summary>
		/// Draws the scroll bars that the current layout needs. A bar that is no longer needed is
		/// dropped, so the mouse hit tests stop finding it.
		/// </summary>
		private void PaintRegion(IGraphicsEx gx)
		{
			gx.CurrentObject = this;

			if (CanScrollColumns())
			{
				PaintBottomBar(gx);
			}
			else
			{
				columnAxis.scrollBar = null;
			}

			if (CanScrollRows())
			{
				PaintRightBar(gx);
			}
			else
			{
				rowAxis.scrollBar = null;
			}

			gx.CurrentObject = null;
		}

		/// <summary>
		/// Columns scroll only when some are hidden. In horizontal layout with useChartSize, the
		/// chart's own scrolling moves them, so the grid has no bar of its own.
		/// </summary>
		private bool CanScrollColumns()
		{
			if (columnAxis.visibleCount >= columnAxis.totalCount)
			{
				return false;
			}

			if (isVertical)
			{
				return true;
			}

			// Horizontal grids show a column bar only when the columns are not tied to the chart's
			// point spacing.
			return !useChartSize;
		}

		private bool CanScrollRows()
		{
			if (rowAxis.visibleCount >= rowAxis.totalCount)
			{
				return false;
			}

			if (!isVertical)
			{
				return true;
			}

			return !useChartSize;
		}

		/// <summary>
		/// The bars are 8 pixels thick, the same amount BestSize, GetCompactDisplaySizeAndLayout
		/// and ApplyScaleInfo reserve for them.
		/// </summary>
		private void PaintBottomBar(IGraphicsEx g)
		{
			Rectangle rectangle = new Rectangle(contentRect.X, contentRect.Bottom, contentRect.Width, 8);
			columnAxis.scrollBar.Paint(g, BackColorData, HorizontalGridColor, ref rectangle);
		}

		private void PaintRightBar(IGraphicsEx g)
		{
			Rectangle rectangle = new Rectangle(contentRect.Right, contentRect.Y, 8, contentRect.Height);
			rowAxis.scrollBar.Paint(g, BackColorData, VerticalGridColor, ref rectangle);
		}

		/// <summary>
		/// Applies the custom attributes of one cell, if any. It returns false when there is no
		/// collection or no attributes for this series and point. Otherwise it draws the fill and
		/// border and passes back the text color and font to use.
		/// </summary>
		private bool PaintCell(IGraphicsEx gx, int series, int point, Rectangle rect, ref Font font, ref Color textColor)
		{
			Pen pen = null;
			Brush brush = null;
			CellAttributes attributes = new CellAttributes();

			// These defaults are what the collection sees before it fills in the cell's own
			// attributes.
			attributes.BorderWidth = 1;
			attributes.BorderColor = HorizontalGridColor;

			if (this.cells == null || !this.cells.GetAttributes(attributes, series, point))
			{
				return false;
			}

			// A pen is created only when the border color is set or the width is not 1.
			if (attributes.BorderColor != Color.Empty || attributes.BorderWidth != 1)
			{
				pen = new Pen(attributes.BorderColor, attributes.BorderWidth);
			}

			if (attributes.BackColor != Color.Empty)
			{
				brush = new SolidBrush(attributes.BackColor);
			}

			DrawCellFrame(gx, rect, brush, pen);

			if (brush != null)
			{
				brush.Dispose();
			}

			if (pen != null)
			{
				pen.Dispose();
			}

			if (attributes.TextColor != Color.Empty)
			{
				textColor = attributes.TextColor;
			}

			// A style other than Regular returns a new Font built on the caller's font.
			if (attributes.FontStyle != FontStyle.Regular)
			{
				font = new Font(font, attributes.FontStyle);
			}

			return true;
		}

		private static void PaintStyledCell(IGraphicsEx gx, int series, int point, Rectangle rect, ref Font font, ref Color textColor, CellStyle style)
		{
			font = style.Font;
			textColor = style.TextColor;
			DrawCellFrame(gx, rect, style.Brush, style.Pen);
		}

		/// <summary>
		/// The fill is inset by one pixel on the top and left so it does not cover the grid lines,
		/// while the border is drawn on the full rectangle.
		/// </summary>
		private static void DrawCellFrame(IGraphicsEx gx, Rectangle rect, Brush brush, Pen pen)
		{
			Rectangle frame = rect;

			rect.X += 1;
			rect.Y += 1;
			rect.Height -= 1;
			rect.Width -= 1;

			if (brush != null)
			{
				gx.FillRectangle(brush, rect);
			}

			if (pen != null)
			{
				gx.DrawRectangle(pen, frame);
			}
		}

		/// <summary>
		/// The marker is one third of cellHeight. Example: cellHeight 21 gives size 7, centered
		/// vertically and drawn at x = left + offset + 14.
		/// </summary>
		private void PaintMarkerAt(SeriesMarkPainter painter, Rectangle rect, int offset, bool selected)
		{
			int size = cellHeight / 3;
			painter.m_attributesThis.markerSize = (short)size;
			painter.DrawMarkerAt(rect.Left + offset + (cellHeight + size) / 2, (rect.Top + rect.Bottom) / 2, size, 0, selected);
		}

		private double GetAxisValue(int row, int column, out Axis axis, bool mapIndexes)
		{
			int series, point;
			return ComputeAxisValueRange(row, column, out axis, out series, out point, mapIndexes);
		}

		/// <summary>
		/// Reads one data value for a value cell. It optionally skips hidden series, swaps the
		/// indexes when vertical, and in multi-series layout uses even lines for X and odd lines
		/// for Y before halving to the series index. The series' X or Y axis is returned for
		/// formatting. Example: horizontal multi-series, row 5, column 2 reads dataSet.Y[2, 2] with
		/// that series' Y axis.
		/// </summary>
		private double ComputeAxisValueRange(int row, int column, out Axis axis, out int series, out int point, bool mapIndexes)
		{
			bool xValue;
			AxisX axisX;
			AxisY axisY;

			// mapIndexes is false when the caller's indexes already skip hidden series, as in
			// PaintMarks.
			if (mapIndexes)
			{
				row = ComputeIndex(row, true);
				column = ComputeIndex(column, false);
			}

			series = row;
			point = column;

			if (isVertical)
			{
				DrawingHelpers.SwapInts(ref series, ref point);
			}

			if (isMultiSeries)
			{
				xValue = (series & 1) == 0;
				series = series / 2;
			}
			else
			{
				xValue = false;
			}

			ambient.GetSeriesAxes(series, out axisX, out axisY);

			if (isMultiSeries && xValue)
			{
				axis = axisX;
				return dataSet.X[series, point];
			}

			axis = axisY;
			return dataSet.Y[series, point];
		}

		/// <summary>
		/// Same as the detailed layout with an empty main rectangle.
		/// </summary>
		private void UpdateLayout(IGraphicsEx gx, ref Rectangle rect, bool viewOnly)
		{
			Rectangle mainRect = Rectangle.Empty;
			UpdateLayoutDetailed(gx, ref rect, viewOnly, ref mainRect);
		}

		/// <summary>
		/// Recomputes everything the grid draws with. It refreshes the scale info, picks the data
		/// set, measures the value and label widths, sets cell sizes, totals and marker space,
		/// swaps the axes for vertical grids, and decides whether columns follow the chart's point
		/// spacing. It ends with ApplyScaleInfo to fit the rectangle. Nothing happens without an
		/// ambient, and needsLayout stays set in that case.
		/// </summary>
		private void UpdateLayoutDetailed(IGraphicsEx gx, ref Rectangle rect, bool viewOnly, ref Rectangle mainRect)
		{
			if (ambient == null)
			{
				return;
			}

			// The scale info is refreshed before any of its fields are read.
			ambient.UpdateScaleInfo(gx, viewOnly, mainRect);
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;

			dataSet = (IDataEx)(useRawData ? scaleInfo.m_dataRaw : scaleInfo.m_data);
			// Reference equality: when the raw and processed data are the same object, editing is
			// possible even with useRawData off.
			usesRawDataSource = (object)dataSet == (object)scaleInfo.m_dataRaw;
			needsLayout = false;

			Font font = Font;
			bool ownGraphics = false;

			// Without a graphics object one is created for measuring and disposed at the end of
			// this method.
			if (gx == null)
			{
				gx = CreateGraphics();
				ownGraphics = true;
			}

			// With hidden series filtered out, only the visible series get rows.
			int seriesCount = showHiddenSeries ? dataSet.Series : scaleInfo.m_visibleSeriesCount;
			int pointCount = dataSet.Points;
			isVertical = IsVertical;

			// Shared X values used as headers become a single header row. Otherwise X values
			// double the series lines.
			bool hasXValues = dataSet.X.HasData && !hideXValues;
			sharedAttributes = xValuesAsHeaders && hasXValues && dataSet.X.Shared;
			isMultiSeries = hasXValues && !sharedAttributes;
			rowAxis.legendItems = GetLegendItems(true);
			columnAxis.legendItems = GetLegendItems(false);

			Size maxSize = new Size(0, 0);
			int seriesIndex = 0;

			// For each shown series, finds the next visible series index and widens maxSize to its
			// widest Y label, and also its X labels in multi-series layout. The widest value
			// decides the base cell width.
			for (int i = 0; i < seriesCount; i++)
			{
				while (!IsSeriesVisibleAt(seriesIndex))
				{
					seriesIndex++;
				}

				AxisX axisX;
				AxisY axisY;
				ambient.GetSeriesAxes(seriesIndex, out axisX, out axisY);
				Size size = axisY.MeasureLabels(gx, font, true);
				DrawingHelpers.ExpandSizeTo(size, ref maxSize);

				if (isMultiSeries)
				{
					size = axisX.MeasureLabels(gx, font, true);
					DrawingHelpers.ExpandSizeTo(size, ref maxSize);
				}

				seriesIndex++;
			}

			// Padding goes on both sides plus one pixel for the grid line.
			int verticalGap = scaleInfo.LogicalToPhysical(CellGapX);
			int horizontalGap = scaleInfo.LogicalToPhysical(CellGapY);
			int fontHeight = (int)gx.GetFontHeight(font);
			cellWidth = maxSize.Width + horizontalGap * 2 + 1;
			cellHeight = fontHeight + verticalGap * 2 + 1;

			if (showMarkers)
			{
				// Markers go beside point captions for OneSeries galleries or EachBar charts, and
				// beside series captions otherwise. Example: cellHeight 21 and gap 1 reserve 21 +
				// 1 + 7 = 29 pixels.
				bool markersInColumns = (scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 ||
					scaleInfo.IsFlag(AttributesFlags.EachBar);
				int markerSpace = cellHeight + horizontalGap + cellHeight / 3;
				rowAxis.extraSpace = !markersInColumns ? markerSpace : 0;
				columnAxis.extraSpace = markersInColumns ? markerSpace : 0;
			}
			else
			{
				columnAxis.extraSpace = rowAxis.extraSpace = 0;
			}

			// Totals are set for the horizontal layout and swapped below for vertical grids.
			rowAxis.totalCount = seriesCount;

			if (isMultiSeries)
			{
				rowAxis.totalCount = rowAxis.totalCount * 2;
			}

			columnAxis.totalCount = pointCount;

			// The extra space, totals and legend items all switch axes, so the painting code reads
			// them the same way in both orientations.
			if (isVertical)
			{
				DrawingHelpers.SwapInts(ref columnAxis.extraSpace, ref rowAxis.extraSpace);
				DrawingHelpers.SwapInts(ref columnAxis.totalCount, ref rowAxis.totalCount);
				ILegendItemCollection items = rowAxis.legendItems;
				rowAxis.legendItems = columnAxis.legendItems;
				columnAxis.legendItems = items;
			}

			bool multiLine;
			Size emptyLabelSize;
			// When the column items have an empty-label extent, it replaces the text extent as the
			// header width.
			Size labelSize = columnAxis.legendItems.GetTextExtent(gx, font, out multiLine, out emptyLabelSize);
			hasEmptyLabel = !emptyLabelSize.IsEmpty;

			if (hasEmptyLabel)
			{
				labelSize = emptyLabelSize;
			}

			int columnWidth = labelSize.Width;
			labelSize = rowAxis.legendItems.GetTextExtent(gx, font, out multiLine, out emptyLabelSize);
			rowAxis.labelSize = labelSize.Width;
			// Cells are at least as wide as the widest header caption, and the label column gets
			// its marker space plus four gaps.
			columnWidth += columnAxis.extraSpace + horizontalGap * 4;
			rowAxis.labelSize = rowAxis.labelSize + (rowAxis.extraSpace + horizontalGap * 4);
			cellWidth = Math.Max(columnWidth, cellWidth);
			// The width is saved before the chart-size and Spread adjustments.
			fullCellWidth = cellWidth;
			layoutRemainder = 0;

			// Columns can follow the chart only for processed data, in Spread layout, for axis
			// gallery types, and when the chart does not use X data.
			if ((object)dataSet == (object)scaleInfo.m_data)
			{
				if (contentLayout != ContentLayout.Spread ||
					(scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0 ||
					scaleInfo.m_bUseXData)
				{
					useChartSize = false;
				}
				else
				{
					// They must also be horizontal on both sides, and the label column must fit in
					// the space left of the chart's plot area.
					useChartSize = !isVertical && !scaleInfo.m_bHorizontal &&
						!(rowAxis.labelSize > scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left);
				}
			}
			else
			{
				useChartSize = false;
			}

			if (useChartSize)
			{
				// The chart's point spacing must fit a cell. If it does, the label column is
				// widened to end where the chart's plot starts, so columns line up with the
				// chart's points.
				if (scaleInfo.m_xyDist >= cellWidth)
				{
					layoutRemainder = scaleInfo.m_nRemainder;
					rowAxis.labelSize = scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left + 1;
					cellWidth = scaleInfo.m_xyDist;
				}
				else
				{
					useChartSize = false;
				}
			}

			if (ownGraphics)
			{
				gx.Dispose();
			}

			ApplyScaleInfo(scaleInfo, ref rect);
		}

		/// <summary>
		/// Series captions come from the data's series attributes, and point captions from the
		/// global X axis.
		/// </summary>
		private ILegendItemCollection GetLegendItems(bool rows)
		{
			if (rows)
			{
				return ambient.ScaleInfo.m_data.GetSeriesAttributes();
			}
			return ambient.GlobalAttributes.axisX;
		}

		/// <summary>
		/// rows != isVertical selects the row axis items. When X values are shared headers, their
		/// labels are read and written through the X data.
		/// </summary>
		private ILabelCollection GetLabelCollection(bool rows)
		{
			ILegendItemCollection items = (rows != isVertical) ? rowAxis.legendItems : columnAxis.legendItems;

			if (sharedAttributes && items is AxisX)
			{
				return new AxisLabelCollection(items as Axis, dataSet);
			}

			return items.Labels;
		}

		private bool IsSeriesVisibleAt(int series)
		{
			return ambient.IsSeriesVisible(series);
		}

		/// <summary>
		/// Fits the grid to rect. It works out how many columns and rows do not fit, caps the
		/// scroll offsets by that number, and sets the visible counts. A second pass runs after
		/// taking 8 pixels for each scroll bar the first pass made necessary. With useChartSize,
		/// the chart's mark count and scroll position replace the point-axis results. Spread layout
		/// then widens the cells to fill the width, and the content rectangle and scroll bars are
		/// set up.
		/// </summary>
		private void ApplyScaleInfo(ScaleInfoBase scaleInfo, ref Rectangle rect)
		{
			bool adjusted = false;
			int width = rect.Width;
			int height = rect.Height;

			while (true)
			{
				// Example: 10 columns, cellWidth 40, labelSize 60, width 300 give (400 + 60 - 300)
				// / 40 = 4 hidden and 6 visible columns.
				int rowCount = showHeader ? rowAxis.totalCount + 1 : rowAxis.totalCount;
				double hiddenColumns = ((double)(columnAxis.totalCount * cellWidth + rowAxis.labelSize) - width) / cellWidth;
				double hiddenRows = ((double)(rowCount * cellHeight) - height) / cellHeight;
				hiddenColumns = Math.Max(hiddenColumns, 0d);
				hiddenRows = Math.Max(hiddenRows, 0d);

				// A partly hidden cell counts as hidden.
				int columnsOut = (int)Math.Ceiling(hiddenColumns);
				columnAxis.scrollOffset = Math.Min(columnsOut, columnAxis.scrollOffset);
				columnAxis.visibleCount = columnAxis.totalCount - columnsOut;

				int rowsOut = (int)Math.Ceiling(hiddenRows);
				rowAxis.scrollOffset = Math.Min(rowsOut, rowAxis.scrollOffset);
				rowAxis.visibleCount = rowAxis.totalCount - rowsOut;

				// Chart-size layout skips the second pass, because the chart decides the visible
				// points and no own bar is drawn for them.
				if (useChartSize)
				{
					if (!isVertical)
					{
						columnAxis.visibleCount = scaleInfo.m_nNumMark;
						columnAxis.scrollOffset = scaleInfo.m_nScrollPos;
					}
					else
					{
						rowAxis.visibleCount = scaleInfo.m_nNumMark;
						rowAxis.scrollOffset = scaleInfo.m_nScrollPos;
					}
					break;
				}

				if (adjusted)
				{
					break;
				}

				// Make room for the scroll bars and calculate again
				adjusted = true;

				// Only the first pass shrinks the area, so the loop runs at most twice.
				if (CanScrollColumns())
				{
					height -= 8;
				}

				if (CanScrollRows())
				{
					width -= 8;
				}
			}

			// At least one row and one column stay visible, which also keeps the divisions by
			// visibleCount away from zero.
			rowAxis.visibleCount = Math.Max(1, rowAxis.visibleCount);
			columnAxis.visibleCount = Math.Max(1, columnAxis.visibleCount);

			// Example: width 300, labelSize 60 and 6 visible columns give (300 - 60 - 1) / 6 = 39,
			// so cellWidth stays 40 and layoutRemainder is 239 % 6 = 5.
			if (!useChartSize && contentLayout == ContentLayout.Spread)
			{
				cellWidth = Math.Max(cellWidth, (width - rowAxis.labelSize - 1) / columnAxis.visibleCount);
				layoutRemainder = (width - rowAxis.labelSize - 1) % columnAxis.visibleCount;
			}

			// The bars are sized from the content rectangle, so LayoutContent has to run first.
			LayoutContent(rect);

			if (CanScrollColumns())
			{
				columnAxis.EnsureScrollBar(this, this.contentRect.Width, EmbeddedScrollBar.Flags.Horz);
			}

			if (CanScrollRows())
			{
				rowAxis.EnsureScrollBar(this, this.contentRect.Height, EmbeddedScrollBar.Flags.Top2Bottom);
			}
		}

		/// <summary>
		/// clientRect is the full rectangle. contentRect starts below the header row and right of
		/// the label column and covers exactly the visible cells plus the leftover pixels.
		/// </summary>
		private void LayoutContent(Rectangle rect)
		{
			this.contentRect = this.clientRect = rect;

			if (showHeader)
			{
				this.contentRect.Y += cellHeight;
			}

			this.contentRect.Height = rowAxis.visibleCount * cellHeight;
			this.contentRect.X += rowAxis.labelSize;
			this.contentRect.Width = columnAxis.visibleCount * cellWidth + layoutRemainder;
		}

		internal bool UseChartSize
		{
			get
			{
				return useChartSize;
			}
		}

		/// <summary>
		/// Any layout other than Spread makes the bar compact.
		/// </summary>
		private void UpdateCompactMode()
		{
			Compact = contentLayout != ContentLayout.Spread;
		}

		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.None;
			}
		}

		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Bottom;
			}
		}

		public override string ToString()
		{
			return "Data Grid";
		}

		/// <summary>
		/// Returns the grid's own font or the ambient's.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return fontAmbient.Get(ambient);
			}
			// A font change alters every cell size, so the frame layout is recalculated. The color
			// setters below only repaint.
			set
			{
				fontAmbient.Set(value);
				RecalcFrameLayout(true);
			}
		}

		[EldevexDescription("DataGrid.BackColorData")]
		[NotifyParentProperty(true)]
		public Color BackColorData
		{
			get
			{
				return backColorDataAmbient.Get(ambient);
			}
			set
			{
				backColorDataAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.TextColorData")]
		[NotifyParentProperty(true)]
		public Color TextColorData
		{
			get
			{
				return textColorDataAmbient.Get(ambient);
			}
			set
			{
				textColorDataAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.BackColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color BackColorDataAlternate
		{
			get
			{
				return backColorDataAlternateAmbient.Get(ambient);
			}
			set
			{
				backColorDataAlternateAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.TextColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color TextColorDataAlternate
		{
			get
			{
				return textColorDataAlternateAmbient.Get(ambient);
			}
			set
			{
				textColorDataAlternateAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.BackColorHeader")]
		[NotifyParentProperty(true)]
		public Color BackColorHeader
		{
			get
			{
				return backColorHeaderAmbient.Get(ambient);
			}
			set
			{
				backColorHeaderAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.TextColorHeader")]
		[NotifyParentProperty(true)]
		public Color TextColorHeader
		{
			get
			{
				return textColorHeaderAmbient.Get(ambient);
			}
			set
			{
				textColorHeaderAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.VerticalGridColor")]
		[NotifyParentProperty(true)]
		public Color VerticalGridColor
		{
			get
			{
				return verticalGridColorAmbient.Get(ambient);
			}
			set
			{
				verticalGridColorAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.HorizontalGridColor")]
		[NotifyParentProperty(true)]
		public Color HorizontalGridColor
		{
			get
			{
				return horizontalGridColorAmbient.Get(ambient);
			}
			set
			{
				horizontalGridColorAmbient.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.ContentLayout")]
		[DefaultValue(ContentLayout.Spread)]
		[NotifyParentProperty(true)]
		public ContentLayout ContentLayout
		{
			get
			{
				return contentLayout;
			}
			// Changing the layout updates Compact and forces a new layout.
			set
			{
				contentLayout = value;
				UpdateCompactMode();
				needsLayout = true;
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.Interlaced")]
		[NotifyParentProperty(true)]
		[DefaultValue(Interlaced.None)]
		public Interlaced Interlaced
		{
			get
			{
				return interlaced;
			}
			set
			{
				interlaced = value;
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.ShowMarkers")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool ShowMarkers
		{
			get
			{
				return showMarkers;
			}
			set
			{
				showMarkers = value;
				needsLayout = true;
				Repaint();
			}
		}

		[EldevexDescription("DataGrid.ShowHeader")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool ShowHeader
		{
			get
			{
				return showHeader;
			}
			set
			{
				showHeader = value;
				RecalcFrameLayout(true);
			}
		}

		[EldevexDescription("DataGrid.ShowHiddenSeries")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool ShowHiddenSeries
		{
			get
			{
				return showHiddenSeries;
			}
			set
			{
				showHiddenSeries = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Offset along the point axis: columns when horizontal, rows when vertical.
		/// </summary>
		[Browsable(false)]
		[EldevexDescription("DataGrid.ScrollPosition")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollPosition
		{
			get
			{
				if (!isVertical)
				{
					return this.columnAxis.scrollOffset;
				}
				else
				{
					return this.rowAxis.scrollOffset;
				}
			}
			// The value is stored as given. ApplyScaleInfo caps it at the number of hidden cells
			// when the next layout runs.
			set
			{
				if (isVertical)
				{
					this.rowAxis.scrollOffset = value;
				}
				else
				{
					this.columnAxis.scrollOffset = value;
				}
				Repaint();
			}
		}

		[Browsable(false)]
		[EldevexDescription("DataGrid.ScrollSize")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollSize
		{
			// Refreshes the scale info, then returns hidden cells along the point axis using the
			// counts from the last layout.
			get
			{
				this.ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				if (!isVertical)
				{
					return this.columnAxis.totalCount - this.columnAxis.visibleCount;
				}
				else
				{
					return this.rowAxis.totalCount - this.rowAxis.visibleCount;
				}
			}
		}

		/// <summary>
		/// Read only by BestSize, where zero means no cap.
		/// </summary>
		[Browsable(false)]
		[EldevexDescription("DataGrid.MaxSizePercentage")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public short MaxSizePercentage
		{
			get
			{
				return maxSizePercentage;
			}
			set
			{
				maxSizePercentage = value;
				Repaint();
			}
		}

		[Browsable(false)]
		[EldevexDescription("DataGrid.HideXValues")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HideXValues
		{
			get
			{
				return this.hideXValues;
			}
			set
			{
				this.hideXValues = value;
				RecalcFrameLayout(true);
			}
		}

		[Browsable(false)]
		[EldevexDescription("DataGrid.XValuesAsHeaders")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool XValuesAsHeaders
		{
			get
			{
				return xValuesAsHeaders;
			}
			set
			{
				xValuesAsHeaders = value;
				RecalcFrameLayout(true);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightDataGridAttributes Highlight
		{
			get
			{
				return highlightAttributes;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseRawData
		{
			get
			{
				return useRawData;
			}
			set
			{
				useRawData = value;
				RecalcFrameLayout(true);
			}
		}

		[EldevexDescription("DataGrid.ReadOnly")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			// Checked only when a double click would open an editor.
			set
			{
				readOnly = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CellAttributesCollection Cells
		{
			// Created on first read with the current ambient.
			get
			{
				if (this.cells == null)
				{
					this.cells = new CellAttributesCollection(this.ambient);
				}
				return this.cells;
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// Each ShouldSerialize method saves a value only when the grid has one of its own.
			return !fontAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorData()
		{
			return !backColorDataAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorData()
		{
			return !textColorDataAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorDataAlternate()
		{
			return !backColorDataAlternateAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorDataAlternate()
		{
			return !textColorDataAlternateAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorHeader()
		{
			return !backColorHeaderAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorHeader()
		{
			return !textColorHeaderAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVerticalGridColor()
		{
			return !verticalGridColorAmbient.IsFromAmbient;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeHorizontalGridColor()
		{
			return !horizontalGridColorAmbient.IsFromAmbient;
		}

		/// <summary>
		/// Handles a highlight change. A global change only updates the mode. Otherwise it asks the
		/// resolver what is highlighted, scrolls that point into view along the point axis if
		/// needed, and repaints only the affected cells, or the whole grid when the target is
		/// unknown or the chart is dimmed.
		/// </summary>
		void IDataGridHost.OnHighlightChange(object sender, HighlightEventArgs e)
		{
			HighlightModes mode = e.Mode;

			// If GlobalChange we only update the mode
			if ((mode & HighlightModes.GlobalChange) != 0)
			{
				this.highlightAttributes.SetMode(mode);
				return;
			}

			SeriesPointInfo info = new SeriesPointInfo();
			info.Series = -1;
			info.Point = -1;

			// During a transition the resolver in the event is used instead of the manager's.
			IHighlightManager manager = this.highlightAttributes.HighlightManager;
			IHighlightResolver resolver = manager.Resolver;

			if ((e.Mode & HighlightModes.Transition) != 0)
			{
				resolver = e.Resolver;
			}

			// SeriesPoint is asked first. If that is refused, the same info is then passed to
			// Series and Point queries.
			bool canHighlight = true;
			Highlightable highlightable = resolver.CanHighlight(HighlightType.SeriesPoint, info);

			if (highlightable == Highlightable.No)
			{
				resolver.CanHighlight(HighlightType.Series, info);
				resolver.CanHighlight(HighlightType.Point, info);
			}
			else
			{
				canHighlight = (highlightable & Highlightable.Unknown) == 0;
			}

			bool update = false;

			// An unknown target or a dimmed chart can affect any cell, so the whole grid is
			// repainted.
			if (!canHighlight || (manager.Mode & HighlightModes.Dimmed) != 0)
			{
				Repaint();
			}
			else
			{
				int row;
				int column;
				// Turns the resolved indexes into grid numbering for GetCellBounds and the scroll
				// check.
				ResolveColumnRow(info.Series, info.Point, out row, out column);

				// Scroll to make the point visible
				if (info.Series != -1 && info.Point != -1)
				{
					// Scrolling already repaints everything, so a scroll returns without the
					// partial repaint below.
					if (isVertical)
					{
						int delta = ComputeOffset(rowAxis.scrollOffset, rowAxis.visibleCount, rowAxis.totalCount, row);
						if (delta != 0)
						{
							rowAxis.scrollOffset += delta;
							Repaint();
							return;
						}
					}
					else
					{
						int delta = ComputeOffset(columnAxis.scrollOffset, columnAxis.visibleCount, columnAxis.totalCount, column);
						if (delta != 0)
						{
							columnAxis.scrollOffset += delta;
							Repaint();
							return;
						}
					}
				}

				// Rectangle that encloses the requested highlight point
				Rectangle r = GetCellBounds(row, column);

				// A series without a point covers its whole line, so the rectangle is stretched to
				// the right edge, or to the bottom when vertical. A point without a series
				// stretches the other way. Both ask for an immediate Update.
				if (info.Series != -1)
				{
					if (info.Point == -1)
					{
						if (!isVertical)
						{
							r.Width = Width - r.Left;
						}
						else
						{
							r.Height = Height - r.Top;
						}
						update = true;
					}
				}
				else
				{
					if (!isVertical)
					{
						r.Height = Height - r.Top;
					}
					else
					{
						r.Width = Width - r.Left;
					}
					update = true;
				}

				// One pixel more on each side, plus the left grid line, covers the cell's borders.
				r.X -= 1;
				r.Width += 1;
				r.Inflate(1, 1);

				// Doubling covers both lines of an X and Y pair.
				if (isMultiSeries)
				{
					if (!isVertical)
					{
						r.Height *= 2;
					}
					else
					{
						r.Width *= 2;
					}
				}

				Repaint(r);
			}

			// Full-line invalidations are painted at once instead of waiting.
			if (update)
			{
				Control.Update();
			}
		}

		/// <summary>
		/// Returns how far to scroll so that index shows in the window (offset, offset + visible].
		/// It returns 0 when index is already inside, and at the offset itself only when the offset
		/// is already 0. Otherwise it centers index and clamps to the data. Example: offset 10,
		/// visible 6, total 40, index 25 gives 25 - 16 + 3 = 12, a window of 23 to 28. Index 4
		/// gives 4 - 10 - 1 - 3 = -10, back to 0.
		/// </summary>
		private int ComputeOffset(int offset, int visible, int total, int index)
		{
			int end = offset + visible;

			// Window ends count as inside, except the lower end while the offset is positive.
			if ((index > offset || offset <= 0) && index <= end)
			{
				return 0;
			}

			int result;

			// Index at or before the window start: distance past the start plus one. Index past
			// the end: distance beyond the end.
			if (index <= offset)
			{
				result = index - offset - 1;
			}
			else
			{
				result = index - end;
			}

			// Half a window more is added in the direction of travel, without scrolling below 0 or
			// past total - visible.
			if (index <= end)
			{
				result -= visible / 2;
				if (result + offset < 0)
				{
					result = -offset;
				}
			}
			else
			{
				result += visible / 2;
				if (result + offset + visible > total)
				{
					result = total - offset - visible;
				}
			}

			return result;
		}

		/// <summary>
		/// Layout, scroll and selection state for one direction. It is a struct, so callers change
		/// it through the fields of DataGrid or by ref, as PaintHighlight and the swaps in
		/// UpdateLayoutDetailed do.
		/// </summary>
		internal struct GridPosition
		{
			public int totalCount;
			public int scrollOffset;
			public int visibleCount;
			public int labelSize;
			public ILegendItemCollection legendItems;
			public int extraSpace;
			public EmbeddedScrollBar scrollBar;
			public int selectedIndex;

			/// <summary>
			/// Creates the bar once, then syncs its position with scrollOffset and its range with
			/// the counts.
			/// </summary>
			public void EnsureScrollBar(IScrollBarContainer container, int size, EmbeddedScrollBar.Flags flags)
			{
				if (this.scrollBar == null)
				{
					this.scrollBar = new EmbeddedScrollBar(container);
				}

				this.scrollBar.Position = this.scrollOffset;
				// Example: 6 visible of 10 gives a thumb ratio of 0.6 and a range of 4.
				this.scrollBar.Initialize(size, (double)this.visibleCount / totalCount, totalCount - this.visibleCount, flags);
			}
		}

		/// <summary>
		/// Treats the shared X values as a label collection, one label per point. Reading formats
		/// an X value and returns empty for hidden values. Writing parses text into the X data,
		/// ignoring unparsable or unchanged values.
		/// </summary>
		private class AxisLabelCollection : ILabelCollection
		{
			private IData data;
			private ValueFormat valueFormat;
			private Axis axis;

			public AxisLabelCollection(Axis axis, IData data)
			{
				this.axis = axis;
				this.valueFormat = axis.GetActiveFormat();
				this.data = data;
			}

			/// <summary>
			/// The getter uses the index as given. Only the setter maps negative indexes.
			/// </summary>
			string ILabelCollection.this[int index]
			{
				get
				{
					double value = data.X[index];
					if (!DataValues.IsHiddenValue(value))
					{
						return valueFormat.FormatNumber(value);
					}
					return string.Empty;
				}
				set
				{
					double newValue;

					// Negative indexes are mapped as -(index + 1). Example: -3 becomes 2.
					if (index < 0)
					{
						index = -(index + 1);
					}

					try
					{
						double oldValue = data.X[index];

						// Empty text is written as the fixed value 1e+108, as in CommitEditText.
						if (string.IsNullOrEmpty(value))
						{
							newValue = 1e+108;
						}
						else
						{
							newValue = valueFormat.Parse(value);
						}

						if (newValue == oldValue)
						{
							return;
						}
					}
					catch (FormatException)
					{
						return;
					}

					data.X[index] = newValue;
				}
			}

			/// <summary>
			/// Both counts are the point count, because every point has an X value.
			/// </summary>
			int ILabelCollection.CountNotEmpty
			{
				get
				{
					return data.Points;
				}
			}

			int ILabelCollection.Count
			{
				get
				{
					return data.Points;
				}
			}

			bool ILabelCollection.IsEmpty
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Returns an empty size and never reports wrapping. Clear does nothing.
			/// </summary>
			public Size GetTextExtent(IGraphicsEx gx, Font font, bool multiLine, out bool wrapped)
			{
				wrapped = false;
				return Size.Empty;
			}

			public void Clear()
			{
			}
		}
	}
}
