/*
 * Carries a chart mouse event together with the element found under the mouse. It copies the
 * button, click count, position and wheel delta from the original event. HitType and Object read
 * through the element, and fall back to HitType.None and null when no element was hit.
 */
using System;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A mouse event on the chart with the element under the mouse.
	/// </summary>
	public class HitTestEventArgs : MouseEventArgs
	{
		object control;
		IHitTestElement element;
		bool handled;

		public HitTestEventArgs(MouseEventArgs e, object control, IHitTestElement element)
			: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			this.control = control;
			this.element = element;
		}

		public object Control
		{
			get { return control; }
		}

		public IHitTestElement Element
		{
			get { return element; }
		}

		public HitType HitType
		{
			get { return element == null ? HitType.None : element.HitType; }
		}

		public object Object
		{
			get { return element == null ? null : element.ContextData; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
