using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Asks for the tooltip text of the object under the mouse; a handler may change Text.
	/// </summary>
	public class GetTipEventArgs : EventArgs
	{
		IUIObject obj;
		string text;

		public GetTipEventArgs(IUIObject obj, string text)
		{
			this.obj = obj;
			this.text = text;
		}

		public IUIObject Object
		{
			get { return obj; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}
}
