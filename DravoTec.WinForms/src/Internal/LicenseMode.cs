/*
 * Four license modes numbered zero to three.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum LicenseMode
	{
		d = 0,
		a = 1,
		c = 2,
		b = 3,
	}
}
