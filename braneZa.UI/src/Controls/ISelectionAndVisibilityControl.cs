/*
 * Exposes a WPF TreeView through which callers reach the control's tree content.
 */
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    public interface ISelectionAndVisibilityControl
    {
        TreeView TreeContent { get; }
    }
}
