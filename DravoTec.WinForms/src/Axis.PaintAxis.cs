/*
 * Draws one chart axis, or hit-tests it when the painter is in detection mode, in the same pass.
 * It returns None early when the axis has no valid maximum or zero inner spacing. Otherwise it
 * builds an AxisPaintInfo record that carries layout state through every helper, then handles, in
 * order, the scroll bar, section and area detection, grid and labels, title and custom grid lines.
 * Stages add flags to paintInfo.axisPaintRet, and the result tells the caller which parts were
 * drawn or hit; a detection hit can end the pass early.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// Base on which all types of axes are derived.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Process and detect axis render.
		/// </summary>
		/// <param name="pm">Painted/mouse detection info object.</param>
		/// <param name="rcBounds">Axis bounds.</param>
		/// <param name="repaintFlags">Axis repaint flags.</param>
		/// <param name="axisPaint">Enumeration of axis parts to process.</param>
		/// <param name="axisSection">Axis section.</param>
		/// <returns>Enumeration of successfully rendered/detected axis parts.</returns>
		internal AxisPaint PaintAxis(SeriesMarkPainter pm, Rectangle[] rcBounds, ref RepaintFlags repaintFlags, AxisPaint axisPaint,
			out AxisSection axisSection)
		{
			// The out parameter is cleared first, so every early return leaves it null.
			axisSection = null;
			if (!HasValidMax())
				return AxisPaint.None;

			if (innerSpacing == 0)
				return AxisPaint.None;

			IsLabelsOnTop = false;

			// scaling info and locals
			ScaleInfoBase sii = pm.m_scaleInfo;
			IGraphicsEx gx = pm.m_gx;
			bool shadows = pm.IsFlag(AttributesFlags.Show3D);
			AxisPaintInfo paintInfo = BuildPaintInfo(sii, gx, shadows, rcBounds);

			if (paintInfo.scrollBarVisible)
			{
				// In detection mode a hit on the scroll bar returns Before at once, and no other
				// part is tested; when painting, the body is drawn with this axis as the graphics'
				// current object, which is then cleared.
				if (pm.m_bDetecting)
				{
					if (scrollBar.IsHit(pm.m_xDetect, pm.m_yDetect))
						return AxisPaint.Before;
				}
				else
				{
					gx.CurrentObject = this;
					PaintAxisBody(pm, rcBounds[5], ref paintInfo);
					gx.CurrentObject = null;
				}
			}
			else
				scrollBar = null;

			HighlightState highlight = HighlightState.Normal;
			bool areaDetected = false;

			if (pm.m_bDetecting)
			{
				// Sections are tested only when the detect point lies inside the chart rectangle;
				// a found section has skipHighlight cleared and ends detection with Detected.
				if (sections != null && pm.m_rcChart.Contains(pm.m_xDetect, pm.m_yDetect))
				{
					axisSection = FindSectionAt(pm.m_xDetect, pm.m_yDetect);
					if (axisSection != null)
					{
						axisSection.skipHighlight = false;
						return AxisPaint.Detected;
					}
				}

				// detect axis area
				if (!pm.m_rotatedView && (axisStyles & AxisStyles.DetectArea) != AxisStyles.None)
				{
					// Area detection replaces the return flags with the hit-test result, and
					// areaDetected then skips the grid and label stage.
					paintInfo.axisPaintRet = HitTest(pm, ref axisSection);
					areaDetected = true;
				}
			}

			// if requested, process the grid and labels
			if (!areaDetected && (axisPaint & (AxisPaint.Grid | AxisPaint.Labels)) != AxisPaint.None)
			{
				// bFirstInGroup is true while the matching repaint flag is still unset: AxisX or
				// AxisY for a bAxis2 axis, the shadow flag otherwise. The axis line is drawn only
				// when this is false and no scroll bar is shown.
				if (paintInfo.bHorz)
					paintInfo.bFirstInGroup = (repaintFlags & RepaintFlags.AxisX) == RepaintFlags.None && paintInfo.bAxis2 ||
						(repaintFlags & RepaintFlags.AxisXShadow) == RepaintFlags.None && !paintInfo.bAxis2;
				else
					paintInfo.bFirstInGroup = (repaintFlags & RepaintFlags.AxisY) == RepaintFlags.None && paintInfo.bAxis2 ||
						(repaintFlags & RepaintFlags.AxisYShadow) == RepaintFlags.None && !paintInfo.bAxis2;

				if (!paintInfo.scrollBarVisible && !paintInfo.bFirstInGroup)
					DrawAxisLine(pm, rcBounds, ref paintInfo);

				Color clrTxt;
				if (!pm.IsStyle(ChartStyles.Monochrome))
					clrTxt = TextColor;
				else
					clrTxt = Color.Black;

				Color clrTxtInt = clrTxt;
				Color textColorBeforeHighlight = clrTxtInt;
				Color gridInterlacedColor = Grids.InterlacedColor;
				// GetHighlightState may change the text and interlaced colours, so the plain text
				// colour is kept for the value label; a Highlighted result counts as Normal for
				// the grid.
				highlight = GetHighlightState(pm, ref clrTxtInt, ref gridInterlacedColor);
				paintInfo.highlightGridState = highlight;

				if (paintInfo.highlightGridState == HighlightState.Highlighted)
					paintInfo.highlightGridState = HighlightState.Normal;

				DrawTextStyles dts;
				int textFlags = ComputeLabelAngle(pm, rcBounds, ref paintInfo, out dts);
				Size szText = ComputeLabelSize(innerSpacing, paintInfo.clipped, paintInfo.bHorz, paintInfo.useTwoLevels,
					paintInfo.szLabel);

				paintInfo.rcLabel = GetTextBounds(paintInfo.alignment, paintInfo.lineAlignment, szText);

				// Labels are single-line with the SingleLine style, with no labels or with
				// two-level labels; otherwise clipped labels wrap. Unclipped labels also skip
				// clipping.
				if ((axisStyles & AxisStyles.SingleLine) != AxisStyles.None || !paintInfo.hasLabels || paintInfo.useTwoLevels)
				{
					dts |= DrawTextStyles.SingleLine;
				}
				else if (paintInfo.clipped)
				{
					dts |= DrawTextStyles.WordBreak;
				}

				if (!paintInfo.clipped)
				{
					dts |= DrawTextStyles.NoClipping;
				}

				if (paintInfo.hasLabels && (axisStyles & AxisStyles.FixRightAligned) != AxisStyles.None)
				{
					dts |= DrawTextStyles.RightAlignBug;
				}

				// back is true when Before is requested; with GridFront, Grid and After are then
				// added to the return flags.
				paintInfo.back = !((axisPaint & AxisPaint.Before) == AxisPaint.None);
				if (paintInfo.back)
				{
					if ((axisStyles & AxisStyles.GridFront) != AxisStyles.None)
					{
						paintInfo.axisPaintRet = paintInfo.axisPaintRet | (AxisPaint.Grid | AxisPaint.After);
					}
				}

				// paint grid lines
				double apu, apv;
				GetScaledRange(out apu, out apv, true);

				SectionAttributes drawTextParams = default(SectionAttributes);
				drawTextParams.drawText = new DrawText(clrTxtInt, paintInfo.alignment, paintInfo.lineAlignment, dts, textFlags,
					textFlags);
				drawTextParams.font = ambientFont.Get(this.Ambient);
				drawTextParams.colorInterlaced = gridInterlacedColor;
				drawTextParams.interlaced = Grids.Interlaced;

				PaintAxis(pm, rcBounds, repaintFlags, axisPaint, ref drawTextParams, ref paintInfo, apu, apv);

				// Any section found by the inner overload is copied out, and the text colour goes
				// back to its pre-highlight value before the value label is drawn.
				axisSection = paintInfo.axisSection;
				drawTextParams.drawText.Color = textColorBeforeHighlight;
				PaintValueLabel(pm, ref paintInfo, ref drawTextParams, paintInfo.xAct, paintInfo.yAct);

				drawTextParams.drawText.Dispose();
			}

			// A detection hit ends the pass before label layout and the title.
			if (pm.m_bDetecting && (paintInfo.axisPaintRet & AxisPaint.Detected) != AxisPaint.None)
				return paintInfo.axisPaintRet;

			LayoutLabelRect(rcBounds, ref paintInfo);

			// This axis's own repaint flags are merged into the caller's accumulated flags.
			repaintFlags |= this.repaintFlags;
			if ((axisPaint & AxisPaint.Title) != AxisPaint.None)
			{
				PaintTitle(pm, bounds, ref paintInfo, highlight);

				if (pm.m_bDetecting)
				{
					// A hit on the title adds After and, with DetectArea, removes the Axis flag.
					if (pm.DetectCheck())
					{
						paintInfo.axisPaintRet = paintInfo.axisPaintRet | AxisPaint.After;
						if ((axisStyles & AxisStyles.DetectArea) != AxisStyles.None)
							paintInfo.axisPaintRet = paintInfo.axisPaintRet & ~AxisPaint.Axis;
					}
				}
			}

			gx.CurrentObject = null;

			// Custom grid lines are painted only outside detection, and the Before flag is passed
			// to tell them which pass this is.
			if (!pm.m_bDetecting && customGridLines != null && (axisPaint & AxisPaint.CustomGrid) != AxisPaint.None)
			{
				customGridLines.Paint(pm, this, (axisPaint & AxisPaint.Before) != AxisPaint.None);
				paintInfo.axisPaintRet = paintInfo.axisPaintRet | (AxisPaint.CustomGrid | AxisPaint.After);
			}

			return paintInfo.axisPaintRet;
		}
	}
}
