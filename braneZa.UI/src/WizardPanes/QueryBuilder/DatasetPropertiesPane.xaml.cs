/*
 * Shows the dataset's name and editable label as the last query builder page. Back, Finish and
 * every label edit are forwarded to the wizard state as events that carry the pane.
 */
using System.Windows.Controls;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Interaction logic for DatasetPropertiesPane.xaml
    /// </summary>
    public partial class DatasetPropertiesPane : DockPanel, IQueryBuilderWizardStateSetPropertiesView
    {
        /// <summary>
        /// The last wizard page: shows the dataset's name and lets the user edit its label.
        /// </summary>
        public DatasetPropertiesPane()
        {
            InitializeComponent();

            // IsCancel lets the Escape key press Cancel.
            this.CancelButton.IsCancel = true;
            this.BackButton.Click += delegate { Raise(this.NavigateBack); };
            this.FinishButton.Click += delegate { Raise(this.NavigateFinish); };
            // TextChanged fires on each keystroke and also when DatasetLabelText is set from code,
            // so the state also hears its own writes.
            this.DatasetLabelTextBox.TextChanged += delegate { Raise(this.DatasetLabelChanged); };
        }

        public event QueryBuilderWizardEventHandler NavigateNext;
        public event QueryBuilderWizardEventHandler NavigateBack;
        public event QueryBuilderWizardEventHandler NavigateFinish;
        public event QueryBuilderWizardEventHandler DatasetLabelChanged;

        public bool FinishButtonIsEnabled
        {
            get { return this.FinishButton.IsEnabled; }
            set { this.FinishButton.IsEnabled = value; }
        }

        public string DatasetNameText
        {
            get { return this.DatasetNameTextBox.Text; }
            set { this.DatasetNameTextBox.Text = value; }
        }

        public string DatasetLabelText
        {
            get { return this.DatasetLabelTextBox.Text; }
            set { this.DatasetLabelTextBox.Text = value; }
        }

        /// <summary>
        /// Same pattern as the data type pane: the handler is passed in as a value, so the null
        /// check and the call use one delegate.
        /// </summary>
        private void Raise(QueryBuilderWizardEventHandler handler)
        {
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
