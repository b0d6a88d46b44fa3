namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// Layout of one pane worked out by the scale: its client area, the number of series it
	/// shows, and their depth and side-by-side counts.
	/// </summary>
	public struct PaneScaleInfo
	{
		public Rectangle bounds;
		public int count;
		public int depth;
		public int sideBySide;
	}
}
