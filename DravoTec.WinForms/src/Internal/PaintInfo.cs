namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// One paint pass of a bar or frame: the graphics, what is painted, the rectangles of the
	/// whole, the client and the main area, and the adornments that frame them.
	/// </summary>
	public struct PaintInfo
	{
		public IGraphicsEx gx;
		public PaintBar paintBar;
		public Rectangle r;
		public Rectangle rAll;
		public Rectangle rClient;
		public Rectangle rMain;
		public IAdornment adornment;
		public IAdornment adornmentBack;
		public AdornmentInfo adornmentInfo;
	}
}
