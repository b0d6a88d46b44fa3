/*
 * Bit flags for gallery properties: one distinct bit per member from 1 to 0x40000000, with None as
 * 0.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum GalleryProp
	{
		None = 0,
		CustomLegend = 1,
		OneSeries = 2,
		NeedPen = 4,
		Marker = 8,
		Horz = 0x10,
		Connected = 0x20,
		Axis = 0x40,
		NoMulti = 0x80,
		XY = 0x100,
		AlwaysHorz = 0x200,
		No3D = 0x400,
		No3DView = 0x800,
		Cylinder = 0x1000,
		MustCluster = 0x2000,
		NoCluster = 0x4000,
		ForcesZoom = 0x8000,
		UseIniValues = 0x10000,
		InfoString = 0x20000,
		Percentage = 0x40000,
		Stacked = 0x80000,
		ConnectedZAxis = 0x100000,
		Centered = 0x200000,
		AcumScale = 0x400000,
		SideBySide = 0x800000,
		NoClip = 0x1000000,
		ClipStraight = 0x2000000,
		AcumSeries = 0x4000000,
		ForcePointLabel = 0x8000000,
		/// <summary>
		/// The bit 0x10000000 is skipped; no member uses it.
		/// </summary>
		NoDetect = 0x20000000,
		NoCrossTab = 0x40000000,
	}
}
