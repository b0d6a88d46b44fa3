/*
 * Kinds of ImageBorder; Solid, the only member, is the one ImageBorder defaults to.
 */
using System;

namespace DravoTec.WinForms
{
	public enum ImageBorderType
	{
		Solid = 0,
	}
}
