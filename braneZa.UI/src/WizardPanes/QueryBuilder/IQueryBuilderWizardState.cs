/*
 * A query builder wizard step. Every method except InvalidateStateData is passed the
 * QueryBuilderWizard it acts on.
 */
using System.ComponentModel;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public delegate void QueryBuilderWizardEventHandler(object sender);

    public interface IQueryBuilderWizardState
    {
        void EnterQueryBuilderWizardState(QueryBuilderWizard queryBuilder);

        void InvalidateStateData();
        /// <summary>
        /// The CancelEventArgs lets the state cancel the window closing.
        /// </summary>
        void HandleWizardWindowClosing(QueryBuilderWizard queryBuilder, object sender, CancelEventArgs e);
        void CleanupAfterClose(QueryBuilderWizard queryBuilder);
    }
}
