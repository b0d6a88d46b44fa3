using System;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms.Internal
{
	public interface IPropertyPageProvider
	{
		AxisPageBase[] a(ControlFactory factory);
	}
}
