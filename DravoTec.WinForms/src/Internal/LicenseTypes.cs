/*
 * Bit flags marking a license invalid, trial or expired, combinable together.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum LicenseTypes
	{
		Invalid = 1,
		Trial = 2,
		Expired = 4,
	}
}
