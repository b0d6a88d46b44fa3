/*
 * Declares a link that exposes its final URL and an emptiness flag.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILink
	{
		string FinalUrl { get; }
		bool IsEmpty { get; }
	}
}
