using System.ComponentModel;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.WizardPanes
{
    /// <summary>
    /// This interface is for wizard specific command manager.
    /// </summary>
    internal interface IWizardCommandManager : ICommandManager, INotifyPropertyChanged
    {
        /// <summary>
        /// False means there is nothing for UndoUpToLastMilestone to roll back to.
        /// </summary>
        bool HasMilestones { get; }

        /// <summary>
        /// Marks a checkpoint; commands issued after it can be rolled back together.
        /// </summary>
        void AddMilestone();

        /// <summary>
        /// Revert back to previous known milestone. This will pop all command accumulates since
        /// that milestone (somewhat equavelen to rolling back to a certain checkpoint.) When
        /// "removeMilestone" is true, this will also delete the milestone.
        /// </summary>
        /// <param name="removeMilestone"></param>
        void UndoUpToLastMilestone(bool removeMilestone);

        // Creates a command from the all command accumulated up until last milestone (if any).
        // Accumulated command will be removed.
        IUndoableCommand CreateCommandFromUndoStack();
    }
}
