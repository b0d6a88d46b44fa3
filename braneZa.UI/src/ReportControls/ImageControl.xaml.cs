/*
 * Displays an image report item on a report design surface as a WPF control. The constructor shows
 * the picture, sets the item as data context, adds bindings for the item and its style, and
 * attaches a context menu and a selection-adorner selector. While the control is loaded, it
 * listens for model property changes and registers its context menu with the owning report
 * control. Position comes from Top/Left dependency properties, and commands go to the owner's
 * command manager.
 */
namespace TorriRa.UI.ReportControls
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using TorriRa.BusinessLayer;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.RDL;
    using static TorriRa.Sdk.Constants;
    using TorriRa.UI.Adorners;
    using TorriRa.UI.ReportContextMenus;

    /// <summary>
    /// Interaction logic for ImageControl.xaml
    /// </summary>
    public partial class ImageControl : IHasStyle, ISelectableControl, IDraggableReportItemControl, ICommandPerformer
    {
        private readonly ReportControl _ownerReportControl;
        private readonly Image _RDLImage;
        private ReportItemCtrlAdornerSelector _adornerSelector;
        private bool _isSelected;

        /// <summary>
        /// Overrides the shared Top and Left metadata for this type only, so that a position change
        /// on an ImageControl runs the generic update handlers with ImageControl as the type
        /// argument.
        /// </summary>
        static ImageControl()
        {
            //Location
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty,
                typeof(ImageControl), new FrameworkPropertyMetadata(ReportItemHelper.UpdateTopHandler<ImageControl>));
            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty,
                typeof(ImageControl), new FrameworkPropertyMetadata(ReportItemHelper.UpdateLeftHandler<ImageControl>));
        }

        public ImageControl(Image img, ReportControl ownerReportControl)
        {
            InitializeComponent();
            _ownerReportControl = ownerReportControl;

            _RDLImage = img;

            // ReloadImage reads the RdlImage property, so it must run after _RDLImage is assigned
            // above.
            ReloadImage(_RDLImage);

            // The model subscription is added on Loaded and removed on Unloaded, so the model's
            // PropertyChanged event holds a reference to this control only while the control is
            // loaded.
            Loaded += ImageControl_Loaded;
            Unloaded += ImageControl_Unloaded;

            DataContext = _RDLImage;
            // The menu is created here, but its handlers are registered with the owner only in the
            // Loaded handler.
            ContextMenu = new ImageCM(this);
            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(RdlStyle, this);

            Cursor = Cursors.SizeAll;

            _adornerSelector = new ReportItemCtrlAdornerSelector(this);
        }

        public ReportControl OwnerReportControl
        {
            get
            {
                return _ownerReportControl;
            }
        }

        public Image RdlImage
        {
            get
            {
                return _RDLImage;
            }
        }

        #region IRdlReportChildControl Members        
        #endregion

        #region IDraggableReportItemControl Members

        public double Top
        {
            get
            {
                return (double)GetValue(ReportItemHelper.TopProperty);
            }

            set
            {
                SetValue(ReportItemHelper.TopProperty, value);
            }
        }

        public double Left
        {
            get
            {
                return (double)GetValue(ReportItemHelper.LeftProperty);
            }

            set
            {
                SetValue(ReportItemHelper.LeftProperty, value);
            }
        }
        #endregion

        #region IRdlReportItemControl Members
        public TorriRa.RDL.Style RdlStyle
        {
            get
            {
                // The style belongs to RdlReportItem, which is the same object as the wrapped
                // image.
                return RdlReportItem.Style;
            }
        }

        public ReportItem RdlReportItem
        {
            get
            {
                return _RDLImage;
            }
        }

        public double? MinHeightInDiUnits
        {
            get
            {
                return ImageDefaults.MinHeight;
            }
        }

        public double? MinWidthInDiUnits
        {
            get
            {
                return ImageDefaults.MinWidth;
            }
        }
        #endregion

        #region ISelectableControl Members

        /// <summary>
        /// Setting this flag only stores it and triggers nothing else here.
        /// </summary>
        public bool SelectionState
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
            }
        }

        public System.Collections.Generic.IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            // The adorners come from the selector built at the end of the constructor.
            return _adornerSelector.SelectAdorners();
        }

        public IDropPreviewAdorner GetDropPreviewAdorner()
        {
            // Each call builds a new preview adorner tied to this control and its owner.
            return new DropPreviewAdorner(this, this.OwnerReportControl);
        }

        #endregion

        public ICommandManager GetCommandManager()
        {
            return _ownerReportControl.GetCommandManager();
        }

        #region Event Handlers
        private void ImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            RdlImage.PropertyChanged += RdlImage_PropertyChanged;
            OwnerReportControl.RegisterContextMenuEventHandlers(ContextMenu);
        }

        private void ImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            RdlImage.PropertyChanged -= RdlImage_PropertyChanged;
            OwnerReportControl.UnregisterContextMenuEventHandlers(ContextMenu);
        }

        /// <summary>
        /// A change to Source or Value reloads the picture, and any other property name is ignored
        /// here.
        /// </summary>
        private void RdlImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                case "Value":
                    ReloadImage(_RDLImage);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Every call here passes _RDLImage, so the source kind that is switched on and the data
        /// that is decoded come from the same item. The result is written to the control's own
        /// Source.
        /// </summary>
        private void ReloadImage(Image rdlImage)
        {
            switch (RdlImage.Source)
            {
                case ImageSource.Database:
                    // Database images have no data in the design view, so the displayed picture is
                    // cleared.
                    Source = null;
                    break;
                case ImageSource.Embedded:
                    // Decodes the base64 embedded data into the displayed picture.
                    Source = CommonTools.GetImageFromBase64String(rdlImage.EmbeddedImage.ImageData);
                    break;
                case ImageSource.External:
                    // Source is left untouched, so switching an item from Embedded to External
                    // keeps showing the previously decoded picture.
                    break;
            }
        }
    }
}
