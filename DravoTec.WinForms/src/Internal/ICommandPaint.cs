/*
 * Painter for command items. It measures and draws items for an ICommandCollection, paints one
 * into an IGraphicsEx with HiliteFlags state, and reports full, gap, separator and selector sizes.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface ICommandPaint
	{
		Font Font { get; set; }
		CommandPaintStyle Style { get; set; }
		/// <summary>
		/// Declares Dispose directly instead of extending IDisposable.
		/// </summary>
		void Dispose();
		void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		/// <summary>
		/// The rectangle and the CommandPaint are passed by ref, so Paint may change both.
		/// </summary>
		void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nParam);
		int SelectorBox { get; }
		int SeparatorGap { get; }
		void SetImage(Image img, int wImg, int hImg);
		Size SizeFull { get; }
		Size SizeGap { get; }
		void SyncSystem(bool force, CommandStyles style);
	}
}
