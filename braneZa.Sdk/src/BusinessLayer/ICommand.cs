/*
 * Minimal command contract: Execute runs the command and returns a bool.
 */
namespace TorriRa.BusinessLayer
{
    public interface ICommand
    {
        bool Execute();
    }
}
