namespace DravoTec.WinForms.Adornments
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Helpers shared by the borders.
	/// </summary>
	internal static class BorderHelper
	{
		internal static bool IsHorizontal(DockArea dock)
		{
			return dock == DockArea.Top || dock == DockArea.Bottom;
		}

		internal static bool IsVertical(DockArea dock)
		{
			return dock == DockArea.Left || dock == DockArea.Right;
		}

		/// <summary>
		/// Fills the inside of a border with the background adornment, or with the color when
		/// there is none.
		/// </summary>
		internal static void AdornmentFillBack(ref PaintInfo paintInfo, ref Rectangle r, IAdornment background, Color color)
		{
			if (background != null)
			{
				background.Draw(AdornmentItem.Background, paintInfo.gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
				return;
			}
			if (color.IsEmpty || color.A == 0)
				return;
			using (Brush brush = new SolidBrush(color))
				paintInfo.gx.FillRectangle(brush, r);
		}
	}
}
