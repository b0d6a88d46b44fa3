/*
 * Query builder properties page: navigation events, a Finish button toggle, dataset name and label
 * texts, and an event raised when the label changes.
 */
namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryBuilderWizardStateSetPropertiesView
    {
        event QueryBuilderWizardEventHandler NavigateNext;
        event QueryBuilderWizardEventHandler NavigateBack;
        event QueryBuilderWizardEventHandler NavigateFinish;

        event QueryBuilderWizardEventHandler DatasetLabelChanged;

        bool FinishButtonIsEnabled { get; set; }
        
        string DatasetNameText { get; set; }
        string DatasetLabelText { get; set; }
    }
}
