using System.Windows;
using System.Windows.Controls;

using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
    /// <summary>
    /// Tab over an RDL Visibility element: whether the item starts hidden, and the report item
    /// (a textbox name) that toggles it. Changes are committed as one VisibilityChangeCommand.
    /// </summary>
    public partial class VisibilityTab : TabItem, ITabItem, INotifyChangeExecuted
    {
        private readonly RDL.Visibility _visibility;
        private readonly Window _owner;

        public event RoutedEventHandler ChangeExecuted;

        public VisibilityTab(RDL.Visibility visibility, Window owner)
        {
            InitializeComponent();

            _visibility = visibility;
            _owner = owner;

            // An expression that is not a constant counts as visible here; it stays as it is
            // unless the user picks another state.
            bool hidden = _visibility.Hidden.IsConstant() && _visibility.Hidden.Value;
            this.rbHidden.IsChecked = hidden;
            this.rbVisible.IsChecked = !hidden;

            bool hasToggle = !string.IsNullOrEmpty(_visibility.ToggleItem);
            this.chkToggle.IsChecked = hasToggle;
            this.txtToggleItem.Text = _visibility.ToggleItem ?? string.Empty;
            this.txtToggleItem.IsEnabled = hasToggle;

            this.rbVisible.Checked += ContentChanged;
            this.rbHidden.Checked += ContentChanged;
            this.chkToggle.Checked += ContentChanged;
            this.chkToggle.Unchecked += ContentChanged;
            this.txtToggleItem.TextChanged += ContentChanged;
        }

        public void CommitChanges(ICommandManager cmdMgr)
        {
            bool wasHidden = _visibility.Hidden.IsConstant() && _visibility.Hidden.Value;
            bool hidden = this.rbHidden.IsChecked == true;
            string toggleItem = (this.chkToggle.IsChecked == true) ? this.txtToggleItem.Text.Trim() : string.Empty;
            string oldToggleItem = _visibility.ToggleItem ?? string.Empty;

            bool? newHidden = (hidden != wasHidden) ? (bool?)hidden : null;
            if (newHidden.HasValue && toggleItem != oldToggleItem)
            {
                cmdMgr.DoCommand(new VisibilityChangeCommand(_visibility, newHidden, toggleItem));
            }
            else if (newHidden.HasValue)
            {
                cmdMgr.DoCommand(new VisibilityChangeCommand(_visibility, newHidden));
            }
            else if (toggleItem != oldToggleItem)
            {
                cmdMgr.DoCommand(new VisibilityChangeCommand(_visibility, null, toggleItem));
            }
        }

        private void ContentChanged(object sender, RoutedEventArgs e)
        {
            this.txtToggleItem.IsEnabled = this.chkToggle.IsChecked == true;
            if (ChangeExecuted != null)
            {
                ChangeExecuted(sender, e);
            }
        }
    }
}
