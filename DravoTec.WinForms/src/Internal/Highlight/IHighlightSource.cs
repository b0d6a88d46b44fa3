using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Item that tests a chart point for highlighting and can reset its mouse state.
	/// </summary>
	public interface IHighlightSource
	{
		bool IsHighlight(Chart chart, Point p, HighlightEventArgs e);
		void ResetMouse();
	}
}
