/*
 * Declares an interactive hit element answering string and value queries, a command menu, mouse
 * tracking and command events.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IUIObject : IHitTestElement
	{
		int GetCommandMenu();
		string GetString(UIString key);
		object GetValue(UIValue key);
		bool MouseTrack(int x, int y);
		void OnCommandEvent(object source, CommandsEventArgs e, ref bool done);
	}
}
