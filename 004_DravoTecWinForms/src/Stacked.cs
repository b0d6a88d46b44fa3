using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum Stacked
	{
		None = 0,
		No = 1,
		Normal = 2,
		Stacked100 = 4,
	}
}
