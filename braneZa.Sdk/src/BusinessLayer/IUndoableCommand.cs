/*
 * Extends ICommand with Unexecute, a bool-returning counterpart to Execute.
 */
namespace TorriRa.BusinessLayer
{
    public interface IUndoableCommand : ICommand
    {
        bool Unexecute();
    }
}
