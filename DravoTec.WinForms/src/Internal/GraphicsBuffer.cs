namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// An off-screen surface that a frame paints into before the result is shown or saved.
	/// </summary>
	internal abstract class GraphicsBuffer : IDisposable
	{
		/// <summary>
		/// Graphics of a buffer of the given size, for the given control or for none.
		/// </summary>
		public abstract Graphics RequestBuffer(Control control, int width, int height);

		/// <summary>
		/// The painted buffer; detach hands the bitmap to the caller, who then disposes it.
		/// </summary>
		public abstract Bitmap PaintBuffer(bool detach);

		public abstract void Dispose();
	}
}
