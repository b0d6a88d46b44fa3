/*
 * Supplies the pages ShowPropertyFrame shows when its owner control implements it.
 */
using System;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms.Internal
{
	internal interface IPropertyPageProvider
	{
		AxisPageBase[] CreatePages(ControlFactory factory);
	}
}
