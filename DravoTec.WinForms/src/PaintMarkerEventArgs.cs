using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Raised around the painting of a marker; setting Handled in PrePaintMarker keeps the
	/// default marker from being painted.
	/// </summary>
	public class PaintMarkerEventArgs : EventArgs
	{
		Graphics graphics;
		int series;
		int point;
		Point location;
		bool handled;

		public PaintMarkerEventArgs(Graphics graphics, int series, int point, Point location)
		{
			this.graphics = graphics;
			this.series = series;
			this.point = point;
			this.location = location;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public Point Location
		{
			get { return location; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
