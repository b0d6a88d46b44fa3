/*
 * Declares a lookup from a pixel position to the element found there.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IHitTest
	{
		IHitTestElement HitTest(int x, int y);
	}
}
