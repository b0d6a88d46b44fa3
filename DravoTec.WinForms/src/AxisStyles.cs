/*
 * Axis options that combine with | and are tested by mask, such as (styles & AxisStyles.Inverted)
 * != 0.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AxisStyles
	{
		/// <summary>
		/// None sets no option; every other member takes its own bit from 1 to 0x20000000, so any
		/// combination stays a positive int.
		/// </summary>
		None = 0,
		HideText = 1,
		GridFront = 2,
		Centered = 4,
		ShowEnds = 8,
		LongTick = 0x10,
		AutoLabelAngle = 0x20,
		AutoScale = 0x40,
		Notify = 0x80,
		Show2Levels = 0x100,
		Inverted = 0x200,
		DetectArea = 0x400,
		SingleLine = 0x800,
		FixRightAligned = 0x1000,
		HighlightValues = 0x2000,
		ForceZero = 0x4000,
		AllowHalf = 0x8000,
		AutoMinorStep = 0x10000,
		AutoFirstLabel = 0x20000,
		ShowIntermediateLogLabels = 0x40000,
		Hide = 0x80000,
		AutoLabelLayout = 0x100000,
		RotateText = 0x200000,
		RoundStep = 0x400000,
		IgnoreLabels = 0x800000,
		AutoCenter = 0x1000000,
		NotClipped = 0x2000000,
		BreakZero = 0x4000000,
		LeftAligned = 0x8000000,
		Hidden = 0x10000000,
		DataLabelLines = 0x20000000,
	}
}
