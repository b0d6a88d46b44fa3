using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Formats a chart is exported to and imported from.
	/// </summary>
	public enum FileFormat
	{
		Binary = 0,
		BinaryTemplate = 1,
		Native = 2,
		Xml = 3,
		Text = 4,
		Bitmap = 5,
		Metafile = 6,
	}
}
