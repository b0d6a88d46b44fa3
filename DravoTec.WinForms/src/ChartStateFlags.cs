using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Chart state; the low 16 bits are persisted, the high bits only live at run time.
	/// </summary>
	[Flags]
	public enum ChartStateFlags
	{
		Default = 1,
		CustomFont = 2,
		PersonalizationApplied = 4,
		Urls = 8,
		CustomDownload = 0x10,
		CurrentVersion = 0x20,
		SkipSeriesSerialization = 0x40,
		SkipSeriesGalleryValidation = 0x80,
		Events = 0x10000,
		Disposing = 0x20000,
		Releasing = 0x40000,
		Serializing = 0x80000,
		Persisting = 0x100000,
		SuspendRepaint = 0x200000,
		SuppressVisibleEvents = 0x400000,
		ExtensionsDetached = 0x800000,
	}
}
