/*
 * Declares an enum with no named members; its default is 0.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum AxisFlags
	{
	}
}
