using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Hands the drawing surface and the area being painted to PrePaint and PostPaint handlers.
	/// </summary>
	public class CustomPaintEventArgs : EventArgs
	{
		Graphics graphics;
		Rectangle rectangle;
		bool handled;

		public CustomPaintEventArgs(Graphics graphics, Rectangle rectangle)
		{
			this.graphics = graphics;
			this.rectangle = rectangle;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public Rectangle Rectangle
		{
			get { return rectangle; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
