using System;

namespace DravoTec.WinForms
{
	public enum AdornmentFlags
	{
		None = 0,
		Drawn = 1,
		TraditionalBorder = 2,
		Has3DEnvironment = 3,
		SkipNext = 4,
		Default = 5,
		SkipInternal = 6,
		Border = 7,
		StrongBorder = 8,
		Handled = 9,
	}
}
