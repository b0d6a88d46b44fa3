namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// The look of the highlighted cells of the data grid during one paint, and the highlight
	/// manager that tells which cells are highlighted.
	/// </summary>
	internal sealed class CellStyle
	{
		readonly IHighlightManager manager;
		Font ownFont;

		internal CellStyle(IHighlightManager manager)
		{
			this.manager = manager;
		}

		internal IHighlightManager HighlightManager
		{
			get { return manager; }
		}

		internal Font Font;
		internal Color TextColor;
		internal Brush Brush;
		internal Pen Pen;

		/// <summary>Whether cells that are not highlighted are drawn dimmed.</summary>
		internal bool DimText;

		/// <summary>A font made for the style; released with it.</summary>
		internal void SetFont(Font font)
		{
			ownFont = Font = font;
		}

		internal void Release()
		{
			if (Brush != null)
				Brush.Dispose();
			if (Pen != null)
				Pen.Dispose();
			if (ownFont != null)
				ownFont.Dispose();
			Brush = null;
			Pen = null;
			ownFont = null;
		}
	}
}
