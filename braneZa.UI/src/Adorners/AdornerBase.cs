namespace TorriRa.UI.Adorners
{
    using System.Windows;
    using System.Windows.Documents;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Base of the designer's adorners. Each adorner tells what kind it is; one that supports
    /// drag and drop hands its mouse input on to the owner report control.
    /// </summary>
    public abstract class AdornerBase : Adorner
    {
        protected AdornerBase(UIElement adornedElement)
            : this(adornedElement, false)
        {
        }

        protected AdornerBase(UIElement adornedElement, bool supportDragAndDrop)
            : base(adornedElement)
        {
            if (supportDragAndDrop)
            {
                DragAndDropUtils.Instance.EnableDragAndDropForAdorner(this);
            }
        }

        /// <summary>
        /// The kind of adorner, used to tell adorners apart on the design surface.
        /// </summary>
        public abstract AdornerType AdornerType { get; }

        /// <summary>
        /// The report control that holds the adorned report item.
        /// </summary>
        public ReportControl OwnerReportControl
        {
            get { return ((IRdlReportChildControl)AdornedElement).OwnerReportControl; }
        }

        /// <summary>
        /// The adorner layer above the adorned element.
        /// </summary>
        protected AdornerLayer _AdornerLayer
        {
            get { return AdornerLayer.GetAdornerLayer(AdornedElement); }
        }
    }
}
