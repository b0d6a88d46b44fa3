/*
 * Part of an abstract chart axis: it caps the scale so the auto-scroll extent fits, snaps the
 * scaled range to step boundaries, measures the widest date label and paints and drives an
 * embedded scroll bar beside the axis. It also answers UI hooks for context-menu state, command
 * handling, accessibility strings, mouse tracking and highlight resolution. UpdateScrollBar
 * creates scrollBar lazily, and PaintAxisBody and the track methods use it without a null check,
 * so it must exist first. isHovered links hit testing, tracking and highlighting, and extent feeds
 * both ContextData and the accessible description.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
		internal const int DefaultLength = 40, InitialOrder = 1, DefaultPadding = 6;
		bool isYAxis;
		int axisIndex;
		AmbientFont ambientFont;
		Line axisLine;
		AxisPosition position;
		int labelGap;
		bool IsLabelsOnTop;
		RepaintFlags repaintFlags;
		AxisStyles axisStyles;
		double baseValue, defaultMax, dataMin, dataMax, scaledMin, scaledMax, pixelsPerUnit, autoScrollExtent, logBase;
		CompactionCalculator labelFormatter;
		double innerSpacing, autoStep, minimumStep;
		double[] customSteps;
		int scrollExtent, minScrollExtent;
		EmbeddedScrollBar scrollBar;
		bool isScrollEnabled;
		double labelStep;
		ValueFormat valueFormat;
		ValueFormat auxFormat;
		double labelValueStep, minorUnit;
		int firstLabelValue;
		short labelAngle;
		double lastPhysical;
		Title title;
		ILabelCollection keyLabelCollection;
		ILabelCollection labelCollection;
		AxisSectionCollection sections;
		CustomGridLineCollection customGridLines;
		int bottomMargin;
		int endOffset;
		int lastLabelIndex;
		Rectangle bounds;
		bool isHovered;
		double extent;

		#region Methods
		/// <summary>
		/// Caps pixels-per-unit so the whole auto-scroll extent fits in length: with length 400 and
		/// a physical extent of 10 the cap is 40, so 60 becomes 40 while 30 is kept.
		/// </summary>
		double ComputeScaledValue(ScaleInfoBase scaleInfo, double value, int length) {
			if (HasScrollableRange(scaleInfo)) {
				double physicalExtent = scaleInfo.LogicalToPhysical(this.autoScrollExtent);
				double maxPixelsPerUnit = length / physicalExtent;
				if (maxPixelsPerUnit < value)
					value = maxPixelsPerUnit;
			}
			return value;
		}
		/// <summary>
		/// Rounds up (dataRange - length / physicalExtent) / step and clamps it at zero: with a
		/// range of 100, length 400, extent 10 and step 20 this gives (100 - 40) / 20 = 3. It
		/// returns 0 when there is no scrollable range or step is zero.
		/// </summary>
		int ComputeScaledCount(ScaleInfoBase scaleInfo, int length, double step) {
			int count = 0;
			if (HasScrollableRange(scaleInfo)) {
				double dataRange = Math.Abs(this.ToLogValue(this.dataMax) - this.ToLogValue(this.dataMin));
				if (step != 0d) {
					double physicalExtent = scaleInfo.LogicalToPhysical(this.autoScrollExtent);
					count = (int)GeometryUtils.RoundUpWithTolerance((dataRange - length / physicalExtent) / step);
					count = Math.Max(count, 0);
				}
			}
			return count;
		}
		/// <summary>
		/// A printed chart never gets a scroll bar; otherwise the ScrollBars style and a nonzero
		/// scrollExtent are both required.
		/// </summary>
		bool ShouldShowScrollBar(ScaleInfoBase scaleInfo) {
			if (scaleInfo.IsPrinting)
				return false;
			return scaleInfo.IsStyle(ChartStyles.ScrollBars) && this.scrollExtent != 0;
		}
		void UpdateScrollBar(ScaleInfoBase scaleInfo, int length) {
			if (this.scrollBar == null)
				this.scrollBar = new EmbeddedScrollBar(this);
			EmbeddedScrollBar.Flags flags = EmbeddedScrollBar.Flags.DrawBox;
			if (IsHorizontal(scaleInfo))
				flags |= EmbeddedScrollBar.Flags.Horz;
			// Position is set before Initialize, and the second argument is the ratio of the
			// scaled span to the data span.
			this.scrollBar.Position = this.minScrollExtent;
			this.scrollBar.Initialize(length, (this.scaledMax - this.scaledMin) / (this.dataMax - this.dataMin), this.scrollExtent, flags);
		}
		/// <summary>
		/// Trims rect by the margins along the axis, then places an 8-pixel strip one pixel away
		/// from the axis line, above or below it (or left or right) depending on the far side. For
		/// example, horizontal, near side and axisPos 300 gives a strip from y 291 to y 298.
		/// </summary>
		void PaintAxisBody(SeriesMarkPainter painter, Rectangle rect, ref AxisPaintInfo info)
		{
			ScaleInfoBase scaleInfo = painter.m_scaleInfo;
			if (!scaleInfo.m_bHorizontal)
			{
				rect.Y += this.endOffset;
				rect.Height -= this.bottomMargin + this.endOffset;
			}
			else
			{
				rect.X += this.bottomMargin;
				rect.Width -= this.bottomMargin + this.endOffset;
			}
			int axisPos = info.xyAxis;
			if (info.bEmbeddedScroll)
				axisPos = !info.bHorz ? axisPos - info.nWall : axisPos + info.nWall;
			bool farSide = this.IsOnFarSide(scaleInfo);
			if (farSide)
			{
				// On the far side the strip is shifted by the 3D depth offset so it follows the
				// back plane.
				rect.Offset(scaleInfo.m_zDesp, -scaleInfo.m_zDesp);
				if (info.bHorz)
					axisPos -= scaleInfo.m_zDesp;
				else
					axisPos += scaleInfo.m_zDesp;
			}
			Rectangle layout;
			if (info.bHorz)
			{
				if (farSide)
					layout = new Rectangle(rect.X, axisPos + 1, rect.Width, 8);
				else
					layout = new Rectangle(rect.X, axisPos - 8 - 1, rect.Width, 8);
			}
			else
			{
				if (farSide)
					layout = new Rectangle(axisPos - 8 - 1, rect.Y, 8, rect.Height);
				else
					layout = new Rectangle(axisPos + 1, rect.Y, 8, rect.Height);
			}
			Color backColor = Ambient.GetElementColor(ElementColor.ScrollBar);
			// A fully transparent scroll-bar color falls back to the background color; the track
			// uses the axis line color when there is one.
			if (backColor.A == 0)
				backColor = Ambient.GetElementColor(ElementColor.Background);
			Color trackColor = this.axisLine != null ? this.axisLine.Color : Ambient.GetElementColor(ElementColor.ScrollTrack);
			this.scrollBar.Paint(painter.m_gx, backColor, trackColor, ref layout);
		}
		/// <summary>
		/// Returns the largest width and height seen over sample dates. If the en-US text of the
		/// sample contains 'M', the next six days are tried and the widest is kept. If it contains
		/// 'D', every month is tried on that day, and if both held, one more date in the widest
		/// month with the widest day's weekday is measured.
		/// </summary>
		Size MeasureLabels(IGraphicsEx g, Font font, ValueFormat format) {
			DateTime date = new DateTime(1970, 12, 21);
			DateTime widestDay = date;
			bool hasDayNames = false;
			Size labelSize = this.MeasureValueText(g, font, DrawingHelpers.ToOleDate(date), 0d, format);
			// A fixed culture keeps the letter checks below independent of the user's locale.
			CultureInfo culture = new CultureInfo("en-US");
			string text = format.FormatDateTime(date, culture);
			if (text.IndexOf('M') != -1) {
				hasDayNames = true;
				for (int day = 0; day < 6; ++day) {
					date = date.AddDays(1d);
					Size daySize = this.MeasureValueText(g, font, DrawingHelpers.ToOleDate(date), 0d, format);
					if (daySize.Width > labelSize.Width)
						widestDay = date;
					labelSize = new Size(Math.Max(daySize.Width, labelSize.Width), Math.Max(daySize.Height, labelSize.Height));
				}
			}
			if (text.IndexOf('D') != -1) {
				DateTime widestMonth = widestDay;
				for (int month = 1; month <= 12; ++month) {
					// widestDay is between 21 and 27 December, so this day number is valid in
					// every month, February included.
					date = new DateTime(widestDay.Year, month, widestDay.Day);
					Size monthSize = this.MeasureValueText(g, font, DrawingHelpers.ToOleDate(date), 0d, format);
					if (monthSize.Width > labelSize.Width)
						widestMonth = date;
					labelSize = new Size(Math.Max(monthSize.Width, labelSize.Width), Math.Max(monthSize.Height, labelSize.Height));
				}
				if (hasDayNames) {
					date = new DateTime(1970, widestMonth.Month, 12);
					// Starts from the 12th and walks at most seven days to reach the widest
					// weekday.
					for (int day = 0; day < 7 && date.DayOfWeek != widestDay.DayOfWeek; ++day)
						date = date.AddDays(1d);
					Size combinedSize = this.MeasureValueText(g, font, DrawingHelpers.ToOleDate(date), 0d, format);
					labelSize = new Size(Math.Max(combinedSize.Width, labelSize.Width), Math.Max(combinedSize.Height, labelSize.Height));
				}
			}
			return labelSize;
		}
		LabelCollection CreateLabelCollection() {
			return new LabelCollection(this.Ambient) {
				UseData = true
			};
		}
		/// <summary>
		/// Leaves the range alone when the step is zero. On a log scale it floors or ceils and
		/// clamps to the data bounds. Otherwise it snaps outward to multiples of step measured from
		/// dataMin: dataMin 0, step 5, 3..17 becomes 0..20.
		/// </summary>
		void AdjustScaleRange() {
			double step = Math.Abs(this.autoStep);
			if (step == 0d)
				return;
			if (this.logBase != 0d) {
				this.scaledMin = Math.Max(this.ToLogValue(this.dataMin), Math.Floor(this.scaledMin));
				this.scaledMax = Math.Min(this.ToLogValue(this.dataMax), Math.Ceiling(this.scaledMax));
				return;
			}
			if (this.dataMin < this.dataMax) {
				this.scaledMin = this.dataMin + GeometryUtils.RoundDownWithTolerance((this.scaledMin - this.dataMin) / step) * step;
				this.scaledMax = this.dataMin + GeometryUtils.RoundUpWithTolerance((this.scaledMax - this.dataMin) / step) * step;
			} else {
				// For a reversed range (dataMin not below dataMax) the rounding directions swap,
				// so the range still widens away from the data.
				this.scaledMin = this.dataMin + GeometryUtils.RoundUpWithTolerance((this.scaledMin - this.dataMin) / step) * step;
				this.scaledMax = this.dataMin + GeometryUtils.RoundDownWithTolerance((this.scaledMax - this.dataMin) / step) * step;
			}
		}
		#endregion Methods

		#region Nested Types
		/// <summary>
		/// Copies the bar's position into ScrollPosition and then raises the user-scroll event;
		/// this cast requires Ambient to be a Chart.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar sb) {
			this.ScrollPosition = sb.Position;
			((Chart)this.Ambient).OnUserScroll(new AxisEventArgs(this));
		}

		void IUIObjPaint.GetPaintLocation(out object paintRef, out Rectangle paintRect) {
			paintRef = ((IContainerX)this.Ambient).Window;
			paintRect = this.bounds;
		}
		#endregion Nested Types
		#region IUIObjectTrack interface
		HitType IHitTestElement.HitType {
			get {
				// While hovered, the axis reports itself as its embedded scroll bar rather than as
				// a plain element.
				return !this.isHovered ? HitType.Element : HitType.AxisEmbeddedScroll;
			}
		}
		object IHitTestElement.ContextData {
			get {
				return extent;
			}
		}
		#endregion
		#region IUIObject interface
		/// <summary>
		/// Syncs the check and enable states of the axis commands, then makes sure sub-command
		/// 29558 is present, placed before the last two entries, only for a primary X axis with a
		/// date format. IgnoreDirty is raised around that edit and then restored to its earlier
		/// value.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			ICommand command = Ambient.GetCommand(CommandId.EditTitle);
			command.Enabled = this.title == null || !this.title.RichText;
			Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
			Ambient.GetCommand(CommandId.Axis2Levels).Checked = this.HasStyle(AxisStyles.Show2Levels);
			Ambient.GetCommand(CommandId.AxisVertical).Checked = this.labelAngle == 90;
			Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;
			command = Ambient.GetCommand(CommandId.ContextMenuAxis);
			int index = command.SubCommands.IndexOf(29558);
			bool showCompact = this.IsPrimaryXAxis() && this.valueFormat.IsDate;
			bool ignoreDirty = command.Commands.IgnoreDirty;
			command.Commands.IgnoreDirty = true;
			if (index < 0)
			{
				if (showCompact)
					command.SubCommands.Insert(command.SubCommands.Count - 2, 29558);
			}
			else if (!showCompact)
				command.SubCommands.RemoveAt(index);
			command.Commands.IgnoreDirty = ignoreDirty;
			return 35;
		}


		/// <summary>
		/// Options and EditTitle open UI and clear dirty. The compact commands only set bContinue
		/// on a primary X date axis, and any unlisted command goes to OnCmdEvent.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool dirty) {
			switch( (CommandId)e.nID) {
				case CommandId.Font:
					this.Font = DrawingHelpers.ShowFontDialog(this.Font, ref dirty);
					break;
				case CommandId.Options:
					dirty = false;
					this.Ambient.ShowPropertiesDialog(this, 2);
					break;
				case CommandId.CompactDay:
				case CommandId.CompactMonth:
				case CommandId.CompactQuarter:
				case CommandId.CompactYear:
					if (this.IsPrimaryXAxis() && this.valueFormat.IsDate)
						e.bContinue = true;
					break;
				case CommandId.AxisInterlaced:
					this.Grids.Interlaced = !this.Grids.Interlaced;
					break;
				case CommandId.Axis2Levels:
					this.Staggered = !this.Staggered;
					break;
				case CommandId.AxisVertical:
					// Any nonzero angle resets to 0; only 0 turns into 90.
					this.LabelAngle = (short)((this.LabelAngle != 0) ? 0 : 90);
					break;
				case CommandId.EditTitle:
					dirty = false;
					this.Title.BeginEdit();
					break;
				case CommandId.AxisVisible:
					this.Visible = !this.Visible;
					break;
				case CommandId.AxisShowLabels:
					if((this.Style & AxisStyles.HideText) != 0)
						this.Style &= ~AxisStyles.HideText;
					else
						this.Style |= AxisStyles.HideText;
					break;
				default:
					OnCmdEvent(sender, e);
					break;
			}
		}

		string IUIObject.GetString(UIString uiFunctionType) {
			switch(uiFunctionType) {
				case UIString.AccDescription:
					if(!double.IsNaN(this.extent) && this.HasLegends) {
						// Label index is (extent - dataMin) / labelValueStep + 0.1, rounded down:
						// with dataMin 0, step 10 and extent 29.5, 3.05 gives label 3.
						int nIndex = (int)GeometryUtils.RoundDownWithTolerance((this.extent - this.dataMin) / this.labelValueStep + 0.1);
						return this.labelCollection[nIndex];
					}
					if(this.title != null)
						return this.title.Text;
					return this.Ambient.GetStringFromTable(this.isYAxis ? "YAxis" : "XAxis");
				case UIString.Identifier:
					AxisY axisY = this as AxisY;
					if (axisY != null)
						return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'Y', axisY.Pane.Index, this.axisIndex);
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'X', this.axisIndex);
			}
			// Any other request type gets null.
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y) {
			return isHovered;
		}
		#endregion

		#region IUIObjectTrack interface
		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y) {
			return this.scrollBar.BeginTrack(x, y);
		}

		void IUIObjectTrack.MouseTracking(int x, int y) {
			this.scrollBar.Track(x, y);
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y) {
			// Ending a drag also clears the hover flag, so hit testing returns to the plain
			// element type.
			this.scrollBar.EndTrack();
			this.isHovered = false;
		}
		#endregion

		#region IHighlightObject Members

		/// <summary>
		/// While hovered nothing highlights. A mouse button selects the axis itself, and a null obj
		/// yields no highlight; otherwise obj is unboxed as the physical position.
		/// </summary>
		bool IHighlightObject.IsHighlight(Chart chart, object obj, HighlightEventArgs e) {
			if (this.isHovered)
				return false;
			if (e.MouseButton != MouseButtons.None)
			{
				e.Resolver = new AxisResolver(this);
				e.Mode |= HighlightModes.Immediate;
				return true;
			}
			if (obj == null)
				return false;

			double physical = (double)obj;
			if (this.ShouldMeasureRange(Ambient.ScaleInfo.m_bUseXData)) {
				IGalleryType gType = chart.GalleryAttributes as IGalleryType;
				double logical;
				double value;
				this.GetScaledRange(out logical, out value, true);
				int nPoints = (int)value;
				// Connected galleries shift the position back half a unit and have one point
				// fewer.
				if ((gType.GetProperties(0) & GalleryProp.Connected) == GalleryProp.Connected) {
					physical -= 0.5;
					nPoints--;
				}
				// The point index is the position rounded up, minus one: 2.3 gives 2, or 1.8 gives
				// 1 after the connected shift. Out-of-range indexes give no highlight.
				int index = (int)GeometryUtils.RoundUpWithTolerance(physical) - 1;
				if (index < 0 || index >= nPoints)
					return false;
				e.Resolver = new SeriesPointResolver(chart, -1, index, false, true, true);
				e.Mode |= HighlightModes.Immediate;
				return true;
			}

			// Elsewhere a value resolver is used, set to a single value when the HighlightValues
			// style is on.
			e.Resolver = new AxisValueResolver(chart, this, physical, (this.axisStyles & AxisStyles.HighlightValues) != 0 ? HighlightCondition.Single : HighlightCondition.Axis, true);
			e.Mode |= HighlightModes.Immediate;
			return true;
		}

		#endregion
	}
}
