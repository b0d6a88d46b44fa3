/*
 * Declares an empty marker interface for collections of legend box items.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendBoxItemCollection
	{
	}
}
