namespace TorriRa.UI
{
    /// <summary>
    /// A drag source registered through DragAndDropUtils.RegisterDragInitiator. It turns the mouse
    /// events of one element into drags by asking its IDragInitiatorImpl; the caller keeps it as
    /// the handle of that registration.
    /// </summary>
    public interface IDragInitiator
    {
    }
}
