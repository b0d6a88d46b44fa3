/*
 * Declares a serial number lookup by type and stored value, reporting flags by reference.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILicenseLookup
	{
		string GetSerialNumber(Type type, string regValue, ref LicenseFlags error);
	}
}
