using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Test that lets an object say whether it matches a highlight on a chart.
	/// </summary>
	public interface IHighlightObject
	{
		bool IsHighlight(Chart chart, object obj, HighlightEventArgs e);
	}
}
