/*
 * Services an adornment reaches through its Host: drawing elements, storing and reading element
 * info, painting the background, and asking for layout or repaint.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAdornmentHost
	{
		IFrameAmbient FrameAmbient { get; }
		/// <summary>
		/// rUsed is passed by ref, so the host may change it while drawing the element.
		/// </summary>
		void DrawElement(IGraphicsEx graphicsEx, AdornmentElement element, ref Rectangle rUsed);
		object GetElementInfo(IGraphicsEx gx, AdornmentElement element);
		void OnAdornmentDirty(bool lazyRecalc, bool redraw);
		void PaintBackground(ref PaintInfo info, ref Rectangle total, DockBorder border);
		void RecalcLayout(bool line);
		void SetElementInfo(AdornmentElement element, object value);
	}
}
