/*
 * Holds the sort state, the detail-view columns and the filtered collection view that the
 * LibraryBrowserControl handlers share, plus the delegate used to hand result lists to the UI
 * thread.
 */
namespace TorriRa.UI.Controls
{
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using TorriRa.BusinessLayer.Repository;
    using TorriRa.Collaboration;
    using TorriRa.Common;

    public partial class LibraryBrowserControl
    {
        #region Private Fields

        private GridView _gridView;

        private GridViewColumn _nameColumn;

        private GridViewColumn _descriptionColumn;

        private GridViewColumn _ownerColumn;

        private GridViewColumn _typeColumn;

        private GridViewColumn _lastGridViewHeaderClicked;

        private Button _lastHeaderButtonClicked;

        /// <summary>
        /// Starts as Ascending, so the first toggle from it yields Descending.
        /// </summary>
        private ListSortDirection _lastDirection;

        /// <summary>
        /// Assigned in ChangeDisplayedItems and null until then.
        /// </summary>
        private ListCollectionView _elementObjectsCollectionView;

        #endregion Private Fields

        #region Private Delegates

        private delegate void RepoElementListDelegate(IList list, bool allowDrag);

        #endregion Private Delegates
    }
}
