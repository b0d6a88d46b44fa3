using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Command highlight state bits; ICommandPaint.Paint receives them as hiliteFlags.
	/// </summary>
	[Flags]
	public enum HiliteFlags
	{
		None = 0,
		On = 1,
		Off = 2,
		Pushed = 4,
	}
}
