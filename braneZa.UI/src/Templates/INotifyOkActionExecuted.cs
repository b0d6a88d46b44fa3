/*
 * Exposes an OKActionExecuted event that carries keyboard event arguments.
 */
using System.Windows;
using System.Windows.Input;

namespace TorriRa.UI.Templates
{
    public interface INotifyOkActionExecuted
    {
        event KeyEventHandler OKActionExecuted;
    }
}
