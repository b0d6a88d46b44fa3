using System;

namespace DravoTec.WinForms.Galleries
{
	[Flags]
	public enum PoinInfoClippedFlags
	{
		None = 0,
	}
}
