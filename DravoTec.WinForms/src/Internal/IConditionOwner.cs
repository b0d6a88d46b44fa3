/*
 * Owner notified through OnConditionChanged when a condition it holds changes.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IConditionOwner
	{
		void OnConditionChanged();
	}
}
