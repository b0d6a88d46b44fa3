using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AxesStyle
	{
		None = 0,
		Math = 1,
		Frame3D = 2,
		FlatFrame = 4,
	}
}
