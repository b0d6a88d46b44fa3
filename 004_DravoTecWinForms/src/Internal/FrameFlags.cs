using System;

namespace DravoTec.WinForms.Internal
{
	public enum FrameFlags
	{
		FullBorder = 0,
		HasSize = 1,
		LayoutPending = 2,
		DoesPartialBorder = 4,
	}
}
