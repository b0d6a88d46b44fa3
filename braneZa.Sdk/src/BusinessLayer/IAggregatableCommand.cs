namespace TorriRa.BusinessLayer
{
    /// <summary>
    /// Interface to allow commands to be optimized based on knowledge of 
    /// other commands
    /// </summary>
    /// <remarks>
    /// For example if you are building a text editing
    /// command a subsequent command of typing an "a" can be combined
    /// with an immediately proceeding command of typing a "b" to obtain
    /// a command that represents typing "ba".
    /// </remarks>
    public interface IAggregatableCommand
    {
        /// <summary>
        /// Can this command be combined with the given command.
        /// </summary>
        /// <remarks>Usually you would have the type check to make
        /// sure we are comparing to the same type of command.</remarks>
        bool CanAggregateWith(IUndoableCommand lastCommand);

        /// <summary>
        /// Create a new aggregated command that represents 
        /// the execution of both the lastCommand and this one.
        /// </summary>
        /// <param name="lastCommand">Last command to combine into this one.</param>
        /// <remarks>
        /// Should only be called on a command that returns true to a call to 
        /// CanAggregateWith(lastCommand).
        /// </remarks>
        IUndoableCommand AggregateWithCommand(IUndoableCommand lastCommand);
    }
}
