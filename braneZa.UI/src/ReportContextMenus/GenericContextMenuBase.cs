/*
 * Base for WPF context menus tied to one item of type T: it keeps that item for subclasses and
 * applies the shared Office 2007 context-menu style.
 */
using System.Windows;
using System.Windows.Controls;

using TorriRa.Common;
using TorriRa.UI.Appearance;

namespace TorriRa.UI.ReportContextMenus
{
    internal class GenericContextMenuBase<T> : ContextMenu
    {
        protected readonly T _OwnerItem;

        internal GenericContextMenuBase(T item)
        {            
            this._OwnerItem = item;
            this.Style = Styles.Office2007ContextMenuStyle;
        }//constructor
    }//end of class GenericContextMenuBase<T>
}
