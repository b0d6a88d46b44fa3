/*
 * Two directions of an attach step: PhysicalToLogical (0) and LogicalToPhysical (1).
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum AttachOperation
	{
		PhysicalToLogical = 0,
		LogicalToPhysical = 1,
	}
}
