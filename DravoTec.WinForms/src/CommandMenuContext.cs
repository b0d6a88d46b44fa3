/*
 * Holds the state for one command shown as a menu: its collection, handlers, owner UI object, id
 * and the paint flags. The paint flags and the owner-draw switch are worked out once in the
 * constructor from the command's style. Because `Style` and `Id` are copied there, later changes
 * to the command's style are not seen by this object.
 */
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	internal sealed class CommandMenuContext
	{
		internal CommandStyles Style;
		internal ICommandCollection Collection;
		internal CommandPaintFlags PaintFlags;
		internal ICommand Command;
		internal CommandEventHandler Handler;
		internal CommandEventHandler ExtraHandler;
		internal int Id;
		internal bool IsOwnerDraw;
		internal bool IsExternal;
		internal IUIObject UIObject;
		public CommandMenuContext(ICommandCollection collection, ICommand command, CommandEventHandler handler, bool isExternal, CommandEventHandler extraHandler, IUIObject uiObject)
		{
			this.Collection = collection;
			this.Command = command;
			this.Style = command.Style;
			this.Handler = handler;
			this.ExtraHandler = extraHandler;
			this.Id = command.ID;
			// `VirtualList` forces owner draw further down, even when the `OwnerDraw` style bit is
			// clear.
			this.IsOwnerDraw = ((this.Style & CommandStyles.OwnerDraw) != 0);
			this.IsExternal = isExternal;
			this.UIObject = uiObject;
			// Every menu starts from these four flags. Virtual lists then add `NoImage` and other
			// menus add `ComboEdit`; a handler adds `NoListSel`, and `PreferImage` adds
			// `MenuFixes` and clears `MenuEnd`.
			this.PaintFlags = (CommandPaintFlags.List | CommandPaintFlags.NoSelector | CommandPaintFlags.MenuBar | CommandPaintFlags.Text);
			if ((this.Style & CommandStyles.VirtualList) != 0)
			{
				this.PaintFlags |= CommandPaintFlags.NoImage;
				this.IsOwnerDraw = true;
			}
			else
			{
				this.PaintFlags |= CommandPaintFlags.ComboEdit;
			}
			if (this.Handler != null)
			{
				this.PaintFlags |= CommandPaintFlags.NoListSel;
			}
			if ((this.Style & CommandStyles.PreferImage) != 0)
			{
				this.PaintFlags |= CommandPaintFlags.MenuFixes;
				this.PaintFlags &= ~CommandPaintFlags.MenuEnd;
			}
		}
	}
}
