using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Carries the text of an axis label; a handler that sets Text replaces the label.
	/// </summary>
	public class AxisLabelEventArgs : EventArgs
	{
		Axis axis;
		string text;
		bool textChanged;
		bool handled;

		public AxisLabelEventArgs(Axis axis, string text)
		{
			this.axis = axis;
			this.text = text;
		}

		public Axis Axis
		{
			get { return axis; }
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

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
