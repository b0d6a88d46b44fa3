/*
 * Set of commands loaded from a ResourceSet. It raises events for command changes, commands,
 * drawing, measuring and rendering, and it pushes commands and shows command menus. Commands are
 * found either by identifier through the indexer or by position through GetCommandFromIndex.
 */
using System;
using System.Drawing;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	public interface ICommandCollection
	{
		event CommandEventHandler CommandChange;
		event CommandEventHandler CommandEvent;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		event RenderItemCmdEventHandler RenderItem;
		bool IgnoreDirty { get; set; }
		bool Interactive { get; set; }
		ILinkHost LinkHost { get; }
		ICommandPaint Painter { get; set; }
		bool DelayedInit(bool force);
		Command GetCommandFromIndex(int pos);
		/// <summary>
		/// Converts an identifier to the position that GetCommandFromIndex takes.
		/// </summary>
		int GetCommandIndexFromID(int id);
		int GetGroupHead(ICommand cm, out int relGroupHead);
		void Init(ResourceSet r, int imageSize, int first, int last, int reserved, ILinkHost linkHost);
		bool IsReserved(int id);
		Image LoadImage(string name);
		int Merge(ResourceSet r, int added);
		void OnCommandChange(object container, int pos, int id, int col, int row);
		void OnCommandEvent(CommandsEventArgs e);
		void OnDrawItem(Graphics gr, Font font, int id, int state, int x, int y, int w, int h, DrawItemCmdState style, int eval);
		void OnMeasureItem(MeasureItemCmdEventArgs e);
		/// <summary>
		/// OnRederItem pairs with RenderItem, as OnDrawItem and OnMeasureItem pair with DrawItem
		/// and MeasureItem.
		/// </summary>
		void OnRederItem(RenderItemCmdEventArgs e);
		/// <summary>
		/// ProcessPush returns an int and also returns an identifier through out.
		/// </summary>
		int ProcessPush(object container, int top, ICommand cmd, out int id);
		bool PushCommand(object container, int top, ICommand cmd, bool noChange, IUIObject uiObject);
		/// <summary>
		/// Unlike the bool overload, this overload takes a location, handler and menu flags, as
		/// ShowCommandMenu does.
		/// </summary>
		void PushCommand(object container, int top, ICommand cmd, Point loc, CommandEventHandler handler, CommandMenuFlags flags);
		void Remove(int id);
		/// <summary>
		/// ReserveCommands, IsReserved and ResetReserved together handle reserved identifiers.
		/// </summary>
		int ReserveCommands(int count);
		void ResetReserved();
		void ShowCommandMenu(ICommand cmd, int top, object container, Point loc, CommandEventHandler handler, CommandMenuFlags flags, IUIObject uiObject);
		Font Font { get; set; }
		Command this[int id] { get; }
	}
}
