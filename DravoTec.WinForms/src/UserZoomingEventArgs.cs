using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Raised when the user zooms into a part of the plot area; a handler may cancel it.
	/// </summary>
	public class UserZoomingEventArgs : EventArgs
	{
		Rectangle area;
		bool cancel;

		public UserZoomingEventArgs(Rectangle area)
		{
			this.area = area;
		}

		public Rectangle Area
		{
			get { return area; }
		}

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
