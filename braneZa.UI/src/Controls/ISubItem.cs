/*
 * Minimal contract for an item that exposes a read-only name.
 */
namespace TorriRa.UI.Controls
{
    public interface ISubItem
    {
        string Name { get; }
    }
}
