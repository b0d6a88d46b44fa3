/*
 * A file reference with read-only Name and Url strings.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public interface IFile
    {
        string Name { get; }
        string Url { get; }
    }
}
