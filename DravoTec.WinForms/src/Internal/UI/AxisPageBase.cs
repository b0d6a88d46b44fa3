/*
 * Base tab page for axis property pages; every member is an empty or always-true default for
 * subclasses.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.UI;

internal class AxisPageBase : TabPage
{
    public new virtual void Refresh()
    {
    }

    public virtual bool IsValid()
    {
        return true;
    }

    public virtual void Bind(object chartObject, IUIObject uiObject, ControlFactory factory)
    {
    }
}
