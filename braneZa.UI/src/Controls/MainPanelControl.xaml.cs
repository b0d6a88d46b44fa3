namespace TorriRa.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainPanelControl.xaml
    /// </summary>
    public partial class MainPanelControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MainPanelControl()
        {
            // Must run first, since it creates _gridPanel from the XAML.
            this.InitializeComponent();
        }

        /// <summary>
        /// Access the control panel
        /// </summary>
        public Panel ControlPanel
        {
            // Returns the root Grid named _gridPanel, so children added here share its layout; it
            // is null until InitializeComponent has run.
            get { return this._gridPanel; }
        }
    }
}
