/*
 * Says how the image names in a border file are resolved; FileBorderSource passes Callback.
 */
using System;

namespace DravoTec.WinForms.Adornments
{
	public enum ImageRetriever
	{
		Callback = 0,
	}
}
