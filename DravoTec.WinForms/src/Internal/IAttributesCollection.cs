/*
 * Lets a collection rename the item at a given index.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IAttributesCollection
	{
		void SetName(int index, string text);
	}
}
