using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Hit test of a sub-gallery at x, y, returning the IUIObject found through out.
	/// </summary>
	public interface IGalleryTypeHitTest
	{
		bool HitTest(int subGallery, PaintMarkBase paint, int x, int y, out IUIObject hit);
	}
}
