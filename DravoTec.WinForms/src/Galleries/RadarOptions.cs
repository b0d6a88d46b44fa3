using System;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// The options of the radar gallery, one bit each (the bits Radar.Serialize stores by name);
	/// Default2 holds the options whose properties default to true.
	/// </summary>
	[Flags]
	public enum RadarOptions
	{
		Default2 = ShowLines | Closed | Clockwise,
		ShowLines = 1,
		FillArea = 2,
		Circular = 4,
		Closed = 8,
		Shadows = 16,
		Clockwise = 32,
	}
}
