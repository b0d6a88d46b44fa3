using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendItem
	{
		PointAttributes Attributes { get; }
	}
}
