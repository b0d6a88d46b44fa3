using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Shows the sample values of one data field: the field name above the list of its values.
    /// </summary>
    public partial class SampleValueBrowseControl : UserControl
    {
        public SampleValueBrowseControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The field name shown above the list.
        /// </summary>
        public string ValueName
        {
            get { return _valueNameText.Text; }
            set { _valueNameText.Text = value; }
        }

        public ItemsControl SampleValueList
        {
            get { return _sampleValueList; }
        }
    }
}
