/*
 * Platform side of command menus: menu font and check size, and showing a menu for a command at a
 * location.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface ICommandUI
	{
		bool IsClient { get; }
		Size MenuCheckSize { get; }
		Font MenuFont { get; }
		/// <summary>
		/// Takes a handler and a separate extraHandler, plus the UI object involved.
		/// </summary>
		void ShowMenu(object owner, Point location, ICommandCollection collection, ICommand command, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler extraHandler, IUIObject uiObject);
	}
}
