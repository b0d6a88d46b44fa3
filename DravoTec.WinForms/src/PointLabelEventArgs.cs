using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Carries the text of a point label (or of a value the user typed) with its series, point
	/// and axis; a handler that sets Text replaces the text.
	/// </summary>
	public class PointLabelEventArgs : EventArgs
	{
		string text;
		int series;
		int point;
		Axis axis;
		bool textChanged;
		bool handled;

		public PointLabelEventArgs(string text, int series, int point, Axis axis)
		{
			this.text = text;
			this.series = series;
			this.point = point;
			this.axis = axis;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				textChanged = true;
			}
		}

		public bool TextChanged
		{
			get { return textChanged; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public Axis Axis
		{
			get { return axis; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
