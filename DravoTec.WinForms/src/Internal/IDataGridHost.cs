/*
 * Host told of highlight changes through a method with the HighlightEventHandler signature.
 */
using System;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public interface IDataGridHost
	{
		void OnHighlightChange(object sender, HighlightEventArgs e);
	}
}
