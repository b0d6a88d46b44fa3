/*
 * Disposable modal dialog presenter that exposes its view as a FrameworkElement.
 */
using System;
using System.Windows;

namespace TorriRa.UI.Templates
{
    public interface ICmdDrivenModalDialogPresenter : IDisposable
    {
        FrameworkElement ViewAsFrameworkElement { get; }
    }
}
