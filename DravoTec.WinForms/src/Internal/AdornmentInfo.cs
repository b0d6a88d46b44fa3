namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// What an adornment needs to know about the place it draws in: the colors inside and outside
	/// of it, the background and outer adornments, the host and the docking side.
	/// </summary>
	public struct AdornmentInfo
	{
		public IAdornmentHost host;
		public IAdornment adornmentBack;
		public IAdornment adornmentOutside;
		public Color clrBack;
		public Color clrExternal;
		public bool bNoBack;
		public bool bNoAdornment;
		public Rectangle rBack;
		public DockBorder dockBorder;
		public Point ptOffset;
		public int nParam;
	}
}
