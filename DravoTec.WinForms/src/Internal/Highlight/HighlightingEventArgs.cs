using System;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Raised before highlighting starts; a handler may replace the Resolver that decides what
	/// is highlighted.
	/// </summary>
	public class HighlightingEventArgs : HitTestEventArgs
	{
		object item;
		IHighlightResolver resolver;

		public HighlightingEventArgs(MouseEventArgs e, IHitTestElement element)
			: base(e, null, element)
		{
			item = element;
		}

		public HighlightingEventArgs(object item)
			: base(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), null, item as IHitTestElement)
		{
			this.item = item;
		}

		public object Item
		{
			get { return item; }
		}

		public IHighlightResolver Resolver
		{
			get { return resolver; }
			set { resolver = value; }
		}
	}
}
