/*
 * Declares a legend item collection whose items are walked with a paint mark: BeforeLoop and
 * AfterLoop take the mark, and NextItem returns a bool while handing back key, text, item and
 * index through out parameters, alongside counting, line drawing, highlight and measuring calls.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendItemCollection : ILegendBoxItemCollection
	{
		bool HasKeyLegends { get; }
		ILabelCollection Labels { get; }
		bool ShowInLegend { get; }
		void AfterLoop(PaintMarkBase paint);
		void BeforeLoop(PaintMarkBase paint, bool reverse, bool visibleOnly, ref bool extra);
		int CountVisible();
		bool DrawLine(PaintMarkBase paint);
		bool GetHighlightArgs(Chart chart, int index, HighlightEventArgs args);
		Size GetTextExtent(IGraphicsEx graphics, Font font, out bool extentFlag, out Size keySize);
		bool NextItem(PaintMarkBase paint, bool flag, out string key, out string text, out ILegendBoxItem item, out int index);
	}
}
