/*
 * Declares a generic callback that receives one item of type T.
 */
namespace TorriRa.Sdk.Commands
{
    public delegate void CustomItemUpdateCallback<T>(T item);
}
