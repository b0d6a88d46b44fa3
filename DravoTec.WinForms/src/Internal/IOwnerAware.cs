/*
 * Declares an object that can be given its owning attributes collection.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IOwnerAware
	{
		void SetOwner(IAttributesCollection owner);
	}
}
