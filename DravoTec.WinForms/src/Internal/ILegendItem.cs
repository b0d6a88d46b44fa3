/*
 * Declares a legend box item that also exposes point attributes.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendItem : ILegendBoxItem
	{
		PointAttributes Attributes { get; }
	}
}
