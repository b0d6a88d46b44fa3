/*
 * Presenter that exposes the FrameworkElement view it drives.
 */
using System.Windows;

namespace TorriRa.UI.Templates
{
    public interface IControlPresenter
    {
        FrameworkElement View { get; }
    }
}
