using System.Windows;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Interaction logic for QueryBuilderWizardWindow.xaml
    /// This is the UI code for the window that holds the wizard
    /// </summary>
    public partial class QueryBuilderWizardWindow : Window, IQueryBuilderWizardWindow
    {
        /// <summary>
        /// The XAML defines no content, so nothing shows until a step view is set.
        /// </summary>
        public QueryBuilderWizardWindow()
        {
            InitializeComponent();
        }
        
        #region IQueryBuilderWizardWindow
        public void SetWizardWindowView(object newView)
        {
            // Replaces the whole window content, so the previous step view is dropped; a null view
            // leaves the window blank.
            Content = newView;
        }


        #endregion
    }
}
