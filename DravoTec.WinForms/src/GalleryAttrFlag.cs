/*
 * Names two gallery attribute flags: XData as 0 and IniData as 1.
 */
using System;

namespace DravoTec.WinForms
{
	public enum GalleryAttrFlag
	{
		XData = 0,
		IniData = 1,
	}
}
