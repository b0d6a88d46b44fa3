namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// A part of an image border: what it is, and where it lies in the border image.
	/// </summary>
	internal struct BorderSegment
	{
		public SegmentKind Kind;
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}
}
