/*
 * Query builder wizard window: cursor, owner, closing event, and a method that swaps in a step's
 * view as an object.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using TorriRa.UI.Templates;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryBuilderWizardWindow
    {
        event System.ComponentModel.CancelEventHandler Closing;

        Cursor Cursor { get; set; }
        Window Owner { get; set; }

        void SetWizardWindowView(
            object newView
            );
    }
}
