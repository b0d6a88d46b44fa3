namespace DravoTec.WinForms.Adornments
{
	using System.Drawing;

	/// <summary>
	/// One piece of a border image: the image and the part of it the piece takes.
	/// </summary>
	internal struct ImageFrame
	{
		public Rectangle Bounds;
		public Image Image;

		public ImageFrame(Image image, Rectangle bounds)
		{
			Image = image;
			Bounds = bounds;
		}
	}
}
