/*
 * Info string selectors: None is 0, Title is 1, Url is 2; no Flags attribute.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum GetInfoStringFlag
	{
		None = 0,
		Title = 1,
		Url = 2,
	}
}
