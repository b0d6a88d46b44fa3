/*
 * Shows a command as a standard Windows Forms context menu. `ShowMenu` builds a fresh
 * `ContextMenu` on each call and pops it up at the given point. To build it, the shared
 * `CommandMenuItem` painter is first synced to the command's style, then the items are added. Menu
 * font and check-box size come straight from the system settings.
 */
using DravoTec.WinForms.Internal;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal sealed class ContextMenuCommandUI : Internal.ICommandUI
	{
		/// <summary>
		/// The painter sync comes before `BuildMenu`, so the items are built with the painter
		/// already matching this command's style.
		/// </summary>
		private ContextMenu CreateContextMenu(ICommandCollection collection, ICommand command, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler extraHandler, IUIObject uiObject)
		{
			ContextMenu contextMenu = new ContextMenu();
			CommandMenuItem.SyncPainter(collection, command.Style);
			// The `ExternalHandler` bit of the flags is turned into the plain `isExternal`
			// argument that `BuildMenu` takes.
			CommandMenuItem.BuildMenu(collection, command, contextMenu, handler, !((flags & CommandMenuFlags.ExternalHandler) == 0), extraHandler, uiObject);
			return contextMenu;
		}

		void Internal.ICommandUI.ShowMenu(object owner, Point location, ICommandCollection collection, ICommand command, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler extraHandler, IUIObject uiObject)
		{
			ContextMenu contextMenu = this.CreateContextMenu(collection, command, handler, flags, extraHandler, uiObject);
			// The owner is cast with `as`, so an owner that is not a `Control` reaches `Show` as
			// null.
			contextMenu.Show(owner as Control, location);
		}

		Font Internal.ICommandUI.MenuFont
		{
			get
			{
				return SystemInformation.MenuFont;
			}
		}

		Size Internal.ICommandUI.MenuCheckSize
		{
			get
			{
				return SystemInformation.MenuCheckSize;
			}
		}

		bool Internal.ICommandUI.IsClient
		{
			get
			{
				return true;
			}
		}
	}
}
