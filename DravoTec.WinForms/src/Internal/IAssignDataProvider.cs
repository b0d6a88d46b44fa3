/*
 * Write-only hook for handing an object its IDataProvider.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IAssignDataProvider
	{
		IDataProvider DataProvider { set; }
	}
}
