/*
 * Contract for a category that exposes a read-only name, shaped like ISubItem.
 */
namespace TorriRa.UI.Controls
{
    public interface ITypeCategory
    {
        string Name { get; }
    }
}
