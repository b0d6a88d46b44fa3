/*
 * Bar that docks in an IFrame. It joins a frame, paints in bar passes, lays out, answers bar
 * events, and has a dock area, visibility and z-order, on top of IHitTest.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public interface IDockableBar : IHitTest
	{
		object Control { get; }
		int ExternalGap { get; }
		IFrame Frame { get; }
		void AddToFrame(IFrame frame);
		int BarEvent(BarEvent eCode, object lParam);
		/// <summary>
		/// PaintInfo is passed by ref, and the bool result reports the outcome.
		/// </summary>
		bool Paint(PaintBar eBar, ref PaintInfo paintData);
		bool PaintTest(PaintBar eBar);
		void RecalcLayout(BarLayoutEventArgs e);
		DockArea Dock { get; set; }
		bool Visible { get; set; }
		int ZOrder { get; set; }
	}
}
