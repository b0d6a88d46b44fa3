using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum ChartStateFlags
	{
		Default = 0,
		CurrentVersion = 1,
		ExtensionsDetached = 2,
		PersonalizationApplied = 4,
		Persisting = 8,
		Disposing = 0x10,
		Releasing = 0x20,
		CustomFont = 0x40,
		Serializing = 0x80,
		r = 0x100,
		q = 0x200,
		SuppressVisibleEvents = 0x400,
		SuspendRepaint = 0x800,
		CustomDownload = 0x1000,
		Events = 0x2000,
		Urls = 0x4000,
	}
}
