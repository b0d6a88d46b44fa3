using System;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public interface IDataGridHost
	{
		void Highlight(object sender, HighlightEventArgs e);
		void OnHighlightChange(object sender, HighlightEventArgs highlight);
	}
}
