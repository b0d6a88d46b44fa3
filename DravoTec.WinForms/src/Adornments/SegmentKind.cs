/*
 * Gives the kind of a BorderSegment; the enum declares no named values.
 */
using System;

namespace DravoTec.WinForms.Adornments
{
	public enum SegmentKind
	{
	}
}
