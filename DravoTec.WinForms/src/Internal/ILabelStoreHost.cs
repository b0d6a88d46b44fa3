/*
 * Declares an owner-aware host that exposes a readable and writable text.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILabelStoreHost : IOwnerAware
	{
		string Text { get; set; }
	}
}
