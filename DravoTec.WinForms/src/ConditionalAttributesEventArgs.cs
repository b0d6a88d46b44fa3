using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Asks which conditional attributes apply to a point; Attributes holds the index of the
	/// matching entry, or -1 for none, and a handler may change it.
	/// </summary>
	public class ConditionalAttributesEventArgs : EventArgs
	{
		int series;
		int point;
		int attributes = -1;

		public ConditionalAttributesEventArgs(int series, int point)
		{
			this.series = series;
			this.point = point;
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public int Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}
	}
}
