/*
 * Wraps the latest semantic element of a query result as a bindable list item. Its name,
 * description, friendly type and publish state are copied into properties that raise
 * PropertyChanged, and they are copied again whenever the query result reports a change.
 * Thumbnails are decoded from the element's thumbnail stream on first access and cached, and the
 * grid thumbnail is a half-size view of the same bitmap. The owner's contact is looked up on first
 * access, and PublishRepoItem publishes the element and reports any failure in an error message
 * box.
 */
using System;
using Microsoft.VisualBasic;
using TorriRa.Common;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.ComponentModel;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Collaboration;

namespace TorriRa.UI.Controls
{
    public class RepoElement : INotifyPropertyChanged
    {
        /// <summary>
        /// The element currently represented. result_PropertyChanged replaces it, so members that
        /// read it directly always see the latest object.
        /// </summary>
        private ISemanticElement _SemanticElement;
        public event PropertyChangedEventHandler PropertyChanged;

        private PeerFriendInfo _friendInfo;
        private string _description;
        private string _elementName;
        private string _elementType;
        private RepositoryObjectState _publishState;

        private BitmapImage _thumbnailImage;
        private TransformedBitmap _gridThumbnailImage;
        private bool _allowDrag = false;
        private Constants.ListViewMode _viewMode;

        /// <summary>
        /// Defaults to dragging disabled and the Detail view mode.
        /// </summary>
        public RepoElement(IQueryResult result) : this(result, false, Constants.ListViewMode.Detail)
        {

        }

        public RepoElement(IQueryResult result, bool allowDrag, Constants.ListViewMode viewMode)
        {
            this._SemanticElement = result.LatestObject;
            this._allowDrag = allowDrag;
            this._viewMode = viewMode;
            // Initial values are copied before the handler is attached, and any later change to
            // the result goes through result_PropertyChanged.
            this.SetupProperties();
            result.PropertyChanged += result_PropertyChanged;
        }

        public bool AllowDrag
        {
            get
            {
                return this._allowDrag;
            }

            set
            {
                this._allowDrag = value;
            }
        }

        public FrameworkElement Thumbnail
        {
            get
            {
                // The bitmap is decoded once and cached. Each get still returns a new Image
                // control that shares the cached bitmap.
                if (_thumbnailImage == null)
                {
                    _thumbnailImage = new BitmapImage();
                    _thumbnailImage.BeginInit();
                    _thumbnailImage.StreamSource = SemanticElement.Thumbnail;
                    _thumbnailImage.EndInit();
                }

                // Stretch.None shows the bitmap at its own pixel size.
                return new Image(){Stretch = System.Windows.Media.Stretch.None, Source = this._thumbnailImage};
            }
        }

        public FrameworkElement GridThumbnail
        {
            get
            {
                if (_gridThumbnailImage == null)
                {
                    // This is the same lazy decode as Thumbnail, so whichever getter runs first
                    // fills the shared bitmap.
                    if (_thumbnailImage == null)
                    {
                        _thumbnailImage = new BitmapImage();
                        _thumbnailImage.BeginInit();
                        _thumbnailImage.StreamSource = SemanticElement.Thumbnail;
                        _thumbnailImage.EndInit();
                    }
                    // Halves both dimensions. For example, a 128x96 thumbnail becomes 64x48.
                    _gridThumbnailImage = new TransformedBitmap(_thumbnailImage, new ScaleTransform(0.5, 0.5));
                }

                // UniformToFill keeps the aspect ratio and fills the cell, cropping any overflow.
                return new Image(){Stretch = System.Windows.Media.Stretch.UniformToFill, Source = this._gridThumbnailImage};
            }
        }

        public PeerFriendInfo OwnerInfo
        {
            get
            {
                // Searches all peers for the owner of the element's repository, and the found
                // group is discarded. If the search leaves _friendInfo null, the lookup runs again
                // on the next get.
                if (_friendInfo == null)
                {
                    PeerGroup temp;
                    PeerFriends.GetInstance().SearchForContact(_SemanticElement.RepositoryObject.OwnerRepository, out _friendInfo, out temp, ContactSearchMode.AllPeers);
                }
                return this._friendInfo;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string ElementName
        {
            get
            {
                return this._elementName;
            }
            set
            {
                this._elementName = value;
                this.OnPropertyChanged("ElementName");
            }
        }


        public string ElementType
        {
            get
            {
                return this._elementType;
            }
            set
            {
                this._elementType = value;
                this.OnPropertyChanged("ElementType");
            }
        }
        /// <summary>
        /// Read from the current element on each access rather than cached.
        /// </summary>
        public IMetaDataProperties MetaDataProperties
        {
            get
            {
                return _SemanticElement.MetaData.Properties;
            }
        }

        public RepositoryObjectState PublishState
        {
            get { return _publishState; }
            // The state changes only through SetupProperties or PublishRepoItem, and both raise
            // the PublishState notification.
            private set
            {
                _publishState = value;
                this.OnPropertyChanged("PublishState");
            }
        }

        public ISemanticElement SemanticElement
        {
            get { return _SemanticElement; }
        }

        public IRepositoryObject RepositoryObject
        {
            get { return _SemanticElement.RepositoryObject; }
        }

        public Constants.ListViewMode ViewMode
        {
            get
            {
                return _viewMode;
            }
        }

        public void PublishRepoItem()
        {
            // Items already published are not published again.
            if (PublishState != RepositoryObjectState.Published)
            {
                try
                {
                    _SemanticElement.Publish();
                    // The state is read back from the repository object after publishing rather
                    // than set to Published directly.
                    PublishState = SemanticElement.RepositoryObject.State;
                }
                catch (Exception ex)
                {
                    // The resource string is a format pattern that receives the exception message.
                    // PublishState stays unchanged, so the user can try again.
                    string strMessage = string.Format(CommonResources.GetString("Designer.Error.UnableToShareTheItem"), ex.Message);
                    MessageBoxTools.ShowOKMessage(strMessage, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        /// <summary>
        /// Runs for every property change of the result, whatever its name. It swaps in the
        /// result's latest object and raises notifications for all four copied properties.
        /// </summary>
        public void result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Serializes refreshes that arrive for this instance at the same time.
            lock(this)
            {
                IQueryResult result = sender as IQueryResult;
                this._SemanticElement = result.LatestObject;
                this.SetupProperties();
            }
        }

        private void OnPropertyChanged(string info)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if subscribers change in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// Each assignment goes through its setter, so four notifications fire on every refresh
        /// even when the values are unchanged.
        /// </summary>
        private void SetupProperties()
        {
            Description = _SemanticElement.RepositoryObject.Description;
            ElementName = _SemanticElement.RepositoryObject.Name;
            ElementType = CommonTools.GetUIFriendlyType(_SemanticElement.RepositoryObject.Type);
            PublishState = _SemanticElement.RepositoryObject.State;
        }
    }
}
