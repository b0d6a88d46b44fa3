/*
 * Presents grouping options for a table group, or visibility options for a table row, as tabs in
 * one sized tab control used as a modal dialog's view. Each public constructor first runs the
 * private one, which creates and sizes the tab control, and then adds its tabs. OKAction has every
 * tab that implements ITabItem commit its edits through the shared command manager, always returns
 * true, and no object is handed back.
 */
using System.Windows;
using System.Windows.Controls;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.UI.ReportPropertyDialogs.TabItems;
using TorriRa.UI.Templates;
using System.Windows.Data;

namespace TorriRa.UI.Controls
{
    sealed class TableGroupingOptionsPresenter : IModalDialogPresenter, IControlPresenter
    {
        readonly TabControl _tabCtrl;
        readonly ICommandManager _cmdMgr;

        public TableGroupingOptionsPresenter(TableGroup tableGroup, ICommandManager cmdMgr, Window ownerWnd)
            : this()
        {
            _cmdMgr = cmdMgr;

            // A group gets its general tab before its visibility tab, so the tabs appear in that
            // order.
            _tabCtrl.Items.Add(new GroupingGeneralTab(tableGroup, ownerWnd));
            _tabCtrl.Items.Add(new VisibilityTab(tableGroup.Visibility, ownerWnd));
        }

        public TableGroupingOptionsPresenter(TableRow tableRow, ICommandManager cmdMgr, Window ownerWnd)
            : this()
        {
            _cmdMgr = cmdMgr;

            // A row has no general settings, so it gets only a visibility tab.
            _tabCtrl.Items.Add(new VisibilityTab(tableRow.Visibility, ownerWnd));
        }

        TableGroupingOptionsPresenter()
        {
            _tabCtrl = new TabControl();
            _tabCtrl.Height = Constants.TableGroupingOptionsTabControlHeight;
            _tabCtrl.Width = Constants.TableGroupingOptionsTabControlWidth;
            _tabCtrl.MinHeight = Constants.TableGroupingOptionsTabControlMinimumHeight;
            _tabCtrl.MinWidth = Constants.TableGroupingOptionsTabControlMinimumWidth;
        }

        public BindingBase GetDialogTitleBinding()
        {
            return new Binding { Source = CommonResources.GetString("Designer.TableGroupOptions.Title") };
        }

        public bool IsReturning
        {
            get { return true; }
        }

        public object ObjectToBeReturned
        {
            get { return null; }
        }

        public FrameworkElement View
        {
            get { return _tabCtrl; }
        }

        public bool OKAction()
        {
            foreach (object tabObj in _tabCtrl.Items)
            {
                // Items that are not ITabItem are skipped instead of making the commit fail.
                ITabItem tabItem = tabObj as ITabItem;
                if (tabItem != null)
                {
                    tabItem.CommitChanges(_cmdMgr);
                }
            }

            return true;
        }

        public void TryFocus()
        {
        }
    }
}
