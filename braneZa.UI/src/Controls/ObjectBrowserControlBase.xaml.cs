using System.Windows;
using System.Windows.Controls;

namespace TorriRa.UI.Controls
{
    public partial class ObjectBrowserControlBase : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ObjectBrowserControlBase"/> class.
        /// </summary>
        public ObjectBrowserControlBase()
        {
            // InitializeComponent must run first because it creates _resultsListView. The style
            // lookup reads only this control's own Resources dictionary, not parent or application
            // resources.
            InitializeComponent();
            ResultListView.Style = (System.Windows.Style)this.Resources["IconListViewStyle"];
        }

        /// <summary>
        /// Gets or sets the main group box header.
        /// </summary>
        /// <value>The main group box header.</value>
        public object MainGroupBoxHeader
        {
            get { return _mainGroupBox.Header; }
            set { _mainGroupBox.Header = value; }
        }

        /// <summary>
        /// Gets the ResultListView component.
        /// </summary>
        /// <value>The ResultListView</value>
        /// <remarks>This exposes the results listview that this control contains.</remarks>
        protected System.Windows.Controls.ListView ResultListView
        {
            // Protected so derived controls can set the template, style and handlers of the one
            // list view.
            get { return _resultsListView; }
        }
    }
}
