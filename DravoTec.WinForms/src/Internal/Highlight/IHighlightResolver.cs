using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Decides what may be highlighted and in what state. HighlightingEventArgs lets handlers
	/// replace it.
	/// </summary>
	public interface IHighlightResolver
	{
		Highlightable CanHighlight(HighlightType itemType, object item);
		HighlightingEventArgs GetHighlightingEventArgs();
		HighlightState GetState(HighlightType itemType, object item);
		/// <summary>
		/// Key presses and releases both arrive here, told apart by down.
		/// </summary>
		bool OnKey(bool down, KeyEventArgs args);
	}
}
