/*
 * Mouse handling for a dockable bar; down, move and up return bool, while enter, hover, leave and
 * cancel return nothing.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public interface IDockableBarMouse
	{
		void OnCancel();
		bool OnMouseDown(MouseEventArgs e);
		void OnMouseEnter();
		void OnMouseHover();
		void OnMouseLeave();
		bool OnMouseMove(MouseEventArgs e);
		bool OnMouseUp(MouseEventArgs e);
	}
}
