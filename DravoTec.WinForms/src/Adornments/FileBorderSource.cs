namespace DravoTec.WinForms.Adornments
{
	using System.Drawing;

	/// <summary>
	/// An image border read from a border file: the shared layout, then the names of the leading
	/// and trailing images and, for each section in the order of <see cref="Sections"/>, the part
	/// of both images it takes.
	/// </summary>
	internal sealed class FileBorderSource : AdornmentPainter
	{
		internal static readonly BorderSection[] Sections =
		{
			BorderSection.TopLeft, BorderSection.TopRight, BorderSection.BottomLeft, BorderSection.BottomRight,
			BorderSection.Top, BorderSection.b, BorderSection.Bottom, BorderSection.Left, BorderSection.Right,
			BorderSection.al, BorderSection.an, BorderSection.ao, BorderSection.ap, BorderSection.aq, BorderSection.@as,
		};

		readonly string file;
		Image leadingImage;
		Image trailingImage;
		internal ImageLayer LeadingLayer;
		internal ImageLayer TrailingLayer;

		internal FileBorderSource(IStreamReader reader, string file, string section)
		{
			this.file = file;
			Load(reader, file, section);
			if (LeadingLayer == null)
				LeadingLayer = new ImageLayer(null);
			if (TrailingLayer == null)
				TrailingLayer = new ImageLayer(null);
		}

		Image ReadImage(IStreamReader reader)
		{
			string path = reader.TakeString(null, file, ".png", ImageRetriever.Callback);
			return string.IsNullOrEmpty(path) ? null : Image.FromFile(path);
		}

		protected override void LoadCore(IStreamReader reader)
		{
			leadingImage = ReadImage(reader);
			trailingImage = ReadImage(reader);
			LeadingLayer = new ImageLayer(leadingImage);
			TrailingLayer = new ImageLayer(trailingImage);
			foreach (BorderSection section in Sections)
			{
				LeadingLayer.SetFrame(section, ReadRectangle(reader));
				TrailingLayer.SetFrame(section, ReadRectangle(reader));
			}
		}

		public override BorderRenderer CreateContext()
		{
			return new ImageAdornmentPainter(this);
		}

		public override void Dispose()
		{
			if (leadingImage != null)
				leadingImage.Dispose();
			if (trailingImage != null)
				trailingImage.Dispose();
			leadingImage = trailingImage = null;
		}
	}
}
