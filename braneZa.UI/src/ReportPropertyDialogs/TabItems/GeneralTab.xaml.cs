/*
 * Tab page for a report item's general properties: its display name, its tooltip and, for data
 * regions, the dataset it reads from. The constructor fills the controls from the item, and the
 * owning dialog later calls CommitChanges with its command manager to apply edits. Label edits
 * raise ChangeExecuted so the owner can react, and a label left blank is restored when it loses
 * focus.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;

using TorriRa.Common;
using TorriRa.Sdk.Commands;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
    /// <summary>
    /// Interaction logic for GeneralTab.xaml
    /// </summary>
    public partial class GeneralTab : TabItem, ITabItem, INotifyChangeExecuted
    {
        private readonly ReportItem _rdlObject;
        private readonly ReportControl _parentReport;
        private readonly Window _owner;

        public event RoutedEventHandler ChangeExecuted;

        public GeneralTab(ReportItem rdlObject, ReportControl parentReport, Window owner)
        {
            InitializeComponent();

            _rdlObject = rdlObject;
            _parentReport = parentReport;
            _owner = owner;

            this.txtLabel.Text = _rdlObject.DisplayName;
            // Whether renaming is allowed for this item is decided by the ribbon presenter.
            txtLabel.IsEnabled = RibbonControlPresenter.IsRenameReportItemEnabled(rdlObject);
            txtLabel.TextChanged += new TextChangedEventHandler(ContentChanged);
            txtLabel.LostFocus += new RoutedEventHandler(txtLabel_LostFocus);

            this.txtTooltip.Text = _rdlObject.ToolTip.Source;

            if (rdlObject is DataRegion)
            {
                this.panDataSet.Visibility = Visibility.Visible;
                this.PopulateDataSet();
                DataRegion region = (rdlObject as DataRegion);
                // The first entry whose text exactly equals the region's dataset display name is
                // selected; with no match nothing is selected.
                foreach (ComboBoxItem item in this.cbbDataSetSource.Items)
                {
                    if (item.Content.ToString().Equals(region.DataSetDisplayName))
                    {
                        item.IsSelected = true;
                        break;
                    }
                }                
            }
            // The tooltip box and its builder button are disabled for every item type, after the
            // text has been loaded.
            this.txtTooltip.IsEnabled = false;
            this.btnBuildTooltipExpression.IsEnabled = false;
        }

        private void PopulateDataSet()
        {
            Report rdlReport = _parentReport.RDLReport;
            foreach (DataSet dataSet in rdlReport.DataSets)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = dataSet.DisplayName;                
                this.cbbDataSetSource.Items.Add(item);
            }
            
        }

        public void CommitChanges(BusinessLayer.ICommandManager cmdMgr)
        {          
            DataRegion region = (_rdlObject as DataRegion);
            // The dataset choice is assigned directly to the region, outside the command batch
            // below, and only when some text is selected.
            if (_rdlObject is DataRegion &&
                this.cbbDataSetSource.Text != null &&
                this.cbbDataSetSource.Text != string.Empty)
            {
                region.DataSetDisplayName = this.cbbDataSetSource.Text;
            }
            string newText = txtLabel.Text.Trim();

            CompositeCommand execCmd = new CompositeCommand();

            //set the text if changed
            if (!newText.Equals(_rdlObject.DisplayName) && !newText.Equals(string.Empty))
            {
                // A blank label is never committed, which matches the reset done on lost focus.
                execCmd.Add(new DisplayNameChangeCommand(_rdlObject, newText));
            }

            //set the tooltip if changed
            if (!txtTooltip.Text.Trim().Equals(_rdlObject.ToolTip.Source))
            {
                execCmd.Add(new TooltipChangeCommand(_rdlObject, txtTooltip.Text.Trim()));
            }

            //if there are any commands then run them
            if (execCmd.Count > 0)
            {
                // All changes go through the manager as one composite, so they undo together;
                // nothing is sent when nothing changed.
                cmdMgr.DoCommand(execCmd);
            }
                   
        }//CommitChanges

        private void HandleBuildTooltipExpression(object sender, RoutedEventArgs e)
        {
            ExpressionEditorControl dialog = new ExpressionEditorControl(txtTooltip.Text, _parentReport.ExpressionList, _rdlObject);
            // The editor is owned by the hosting window, so it opens on top of it.
            dialog.Owner = _owner;

            bool? dialogResult = dialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                this.txtTooltip.Text = dialog.ExpressionString;
            }            
        }//HandleBuildTooltipExpression

        private void ContentChanged(object sender, RoutedEventArgs e)
        {
            if (ChangeExecuted != null)
            {
                ChangeExecuted(sender, e);
            }
        }

        private void txtLabel_LostFocus(object sender, RoutedEventArgs e)
        {
            // A label that trims to empty is rejected with a warning and reset to the item's
            // current display name.
            if (txtLabel.Text.Trim().Equals(string.Empty))
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString(@"UIControl.GeneralTabl.InvalidName"),                    
                    CommonResources.GetString("RibbonControl.ApplicationTitle"),
                    MessageBoxTools.MessageBoxType.Warning);
                txtLabel.Text = _rdlObject.DisplayName;
            }
        }
    }//end of class GeneralTab
}
