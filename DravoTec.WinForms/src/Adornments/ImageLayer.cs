namespace DravoTec.WinForms.Adornments
{
	using System.Collections;
	using System.Drawing;

	/// <summary>
	/// One layer of an image border: the pieces for its corners and edges, cut from one image.
	/// </summary>
	internal sealed class ImageLayer
	{
		readonly Image image;
		readonly Hashtable frames;

		internal ImageLayer(Image image)
		{
			this.image = image;
			frames = new Hashtable();
		}

		/// <summary>
		/// Takes the part <paramref name="bounds"/> of the layer's image for a section.
		/// </summary>
		internal void SetFrame(BorderSection section, Rectangle bounds)
		{
			frames[section] = new ImageFrame(image, bounds);
		}

		/// <summary>
		/// The piece of a section; a piece with no image when the layer has none for it.
		/// </summary>
		internal ImageFrame GetFrame(BorderSection section)
		{
			object frame = frames[section];
			return frame == null ? new ImageFrame(null, Rectangle.Empty) : (ImageFrame) frame;
		}

		/// <summary>Whether the layer has no image.</summary>
		internal bool IsEmpty()
		{
			return image == null || frames.Count == 0;
		}
	}
}
