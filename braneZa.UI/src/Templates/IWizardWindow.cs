/*
 * Abstracts the wizard window. It provides navigation and closing events, toggles for the Next,
 * Back and Finish buttons, header texts, swappable content, and modal show and close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace TorriRa.UI.Templates
{
    public delegate void WizardWindowEventHandler(WizardWindow sender);

    public interface IWizardWindow
    {
        event EventHandler ContentRendered;
        event WizardWindowEventHandler NavigateNext;
        event WizardWindowEventHandler NavigateBack;
        event WizardWindowEventHandler NavigateFinish;
        event System.ComponentModel.CancelEventHandler Closing;

        /// <summary>
        /// Gives the underlying Window where a concrete window is required.
        /// </summary>
        Window ThisObjAsWindow { get; }

        string Title { get; set; }
        Window Owner { get; set; }
        Cursor Cursor { get; set; }

        bool IsNavigateNextEnabled { get; set; }
        bool IsNavigateBackEnabled { get; set; }
        bool IsNavigateFinishEnabled { get; set; }

        /// <summary>
        /// Header texts are write-only: they can be set but not read back.
        /// </summary>
        string FirstHeaderTitleText { set; }
        string SecondHeaderTitleText { set; }

        object WizardWindowContent { get; set; }

        bool? ShowDialog();
        void Close();
    }
}
