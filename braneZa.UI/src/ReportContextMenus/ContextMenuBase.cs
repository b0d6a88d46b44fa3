using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.UI.Appearance;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportPropertyDialogs;

namespace TorriRa.UI.ReportContextMenus
{
    /// <summary>
    /// Base of the report items' context menus. It builds the default items (cut, copy, paste,
    /// delete, properties and hyperlink) and then adds what each menu sets up for its own item.
    /// </summary>
    internal abstract class ContextMenuBase : ContextMenu, IDisposable
    {
        #region member vars
        protected readonly FrameworkElement _ownerUIElement;
        protected readonly ReportItem _reportItem;
        protected readonly ReportControl _parentReport;

        private readonly MenuItem _cut = new MenuItem();
        private readonly MenuItem _copy = new MenuItem();
        private readonly MenuItem _paste = new MenuItem();
        private readonly MenuItem _delete = new MenuItem();
        private readonly MenuItem _properties = new MenuItem();
        private readonly MenuItem _hyperlink = new MenuItem();
        private bool _disposed;
        #endregion

        protected ContextMenuBase(FrameworkElement ownerUIElement, ReportItem reportItem, ReportControl parentReport)
        {
            _ownerUIElement = ownerUIElement;
            _reportItem = reportItem;
            _parentReport = parentReport;
            this.Style = Styles.Office2007ContextMenuStyle;

            AddDefaultItem(_cut, "Designer.Cut", (s, e) => DoCut(s, e));
            AddDefaultItem(_copy, "Designer.Copy", (s, e) => DoCopy(s, e));
            AddDefaultItem(_paste, "Designer.Paste", (s, e) => DoPaste(s, e));
            AddDefaultItem(_delete, "Designer.Delete", (s, e) => DoDelete(s, e));
            Items.Add(new Separator());
            AddDefaultItem(_properties, "Designer.Properties", (s, e) => DoProperties(s, e));

            // Hyperlinks are offered only by items that can carry one; like the ribbon's
            // Hyperlink command they have no editor yet, so the entry is shown disabled.
            if (HasHyperlink())
            {
                _hyperlink.Header = CommonResources.GetString("Designer.Hyperlink");
                _hyperlink.IsEnabled = false;
                Items.Add(_hyperlink);
            }

            List<object> specificItems = SetupSpecificMenuItems();
            if (specificItems != null)
            {
                foreach (object item in specificItems)
                {
                    Items.Add(item);
                }
            }

            this.Opened += HandleOpened;
        }

        #region Properties
        public FrameworkElement OwnerUIElement
        {
            get { return _ownerUIElement; }
        }

        protected MenuItem Delete
        {
            get { return _delete; }
        }
        #endregion

        #region Overridables
        /// <summary>
        /// The items that only this kind of report item offers, or null for none.
        /// </summary>
        protected abstract List<object> SetupSpecificMenuItems();

        protected abstract bool HasHyperlink();

        protected virtual void DoCut(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Cut(_ownerUIElement);
        }

        protected virtual void DoCopy(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Copy(_ownerUIElement);
        }

        protected virtual void DoPaste(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Paste();
        }

        protected virtual void DoDelete(object sender, RoutedEventArgs e)
        {
            _parentReport.ClipBoardManager.Delete(_ownerUIElement);
        }

        protected virtual void DoProperties(object sender, RoutedEventArgs e)
        {
            PropertiesDialog dialog = new PropertiesDialog(_reportItem, _parentReport);
            _parentReport.UIEngine.AssociateDialogToParentWindow(dialog);
            dialog.ShowDialog();
        }

        protected virtual void DisposeManagedResourcesOverride()
        {
        }
        #endregion

        /// <summary>
        /// Turns off cut, copy, paste, delete and properties; menus for rows and columns enable
        /// again what they support.
        /// </summary>
        protected void DisableAllDefaultMenuItems()
        {
            _cut.IsEnabled = false;
            _copy.IsEnabled = false;
            _paste.IsEnabled = false;
            _delete.IsEnabled = false;
            _properties.IsEnabled = false;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            this.Opened -= HandleOpened;
            DisposeManagedResourcesOverride();
        }

        private void AddDefaultItem(MenuItem item, string resourceKey, RoutedEventHandler handler)
        {
            item.Header = CommonResources.GetString(resourceKey);
            item.Click += handler;
            Items.Add(item);
        }

        /// <summary>
        /// Paste is offered only while the clipboard holds report items, for menus whose default
        /// items are on.
        /// </summary>
        private void HandleOpened(object sender, RoutedEventArgs e)
        {
            if (_cut.IsEnabled)
            {
                _paste.IsEnabled = _parentReport.ClipBoardManager.ValidPasteObjectOnClipBoard();
            }
        }
    }
}
