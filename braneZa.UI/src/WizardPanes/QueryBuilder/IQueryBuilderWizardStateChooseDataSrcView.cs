/*
 * View for choosing a data source. It raises navigation events plus one that opens a data source
 * browser, offers a Next button toggle, and holds the RDL DataSources list with its selected index
 * and item.
 */
using TorriRa.RDL;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryBuilderWizardStateChooseDataSrcView
    {
        event QueryBuilderWizardEventHandler NavigateNext;
        event QueryBuilderWizardEventHandler NavigateBack;
        event QueryBuilderWizardEventHandler NavigateFinish;
        event QueryBuilderWizardEventHandler NavigateDataSourceBrowser;
        
        bool NextButtonIsEnabled { get; set; }

        DataSources DataSourceCollectionItemsSource { get; set; } 
        int DataSourceCollectionSelectedIndex { get; set; }
        DataSource DataSourceCollectionSelectedItem { get; set; }
    }
}
