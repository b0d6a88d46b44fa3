using System.ComponentModel;

namespace TorriRa.BusinessLayer
{
    /// <summary>
    /// Tracks undo and redo history and the dirty state, and raises property change events so bound
    /// UI can refresh.
    /// </summary>
    public interface ICommandManager : INotifyPropertyChanged
    {
        bool CanRedo
        {
            get;
        }

        bool CanUndo
        {
            get;
        }

        void Clear();

        /// <summary>
        /// Executes the command and records it so Undo can reverse it.
        /// </summary>
        void DoCommand(IUndoableCommand command);

        /// <summary>
        ///  Adds the given command to the undo stack without
        ///  executing it.
        /// </summary>
        /// <param name="command">command to record</param>
        void DoCommandNonExecute(IUndoableCommand command);

        /// <summary>
        /// Has effect only when CanRedo is true.
        /// </summary>
        void Redo();

        /// <summary>
        /// Called right after document is saved.  Records the current position in that
        /// document and indicates that the document is no longer dirty.
        /// </summary>
        void SetClean();

        /// <summary>
        /// Has effect only when CanUndo is true.
        /// </summary>
        void Undo();

        int UndoLevel
        {
            get;
            set;
        }

        bool IsDirty
        {
            get;
        }

        /// <summary>
        /// Empties the history but leaves the document marked dirty, unlike SetClean.
        /// </summary>
        void ClearAndSetDirty();
    }

    public interface ICommandPerformer
    {
        ICommandManager GetCommandManager();
    }

}
