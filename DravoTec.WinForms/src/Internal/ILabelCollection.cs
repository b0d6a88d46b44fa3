/*
 * Declares an indexed, settable list of strings that can be counted, cleared and measured with a
 * font.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface ILabelCollection
	{
		int Count { get; }
		int CountNotEmpty { get; }
		bool IsEmpty { get; }
		string this[int index] { get; set; }
		void Clear();
		Size GetTextExtent(IGraphicsEx gx, Font font, bool cache, out bool measured);
	}
}
