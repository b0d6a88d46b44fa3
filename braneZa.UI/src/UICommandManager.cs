/*
 * Wraps the base command manager's do, redo and undo in exception handlers. Any exception from the
 * base call is caught and shown to the user as an error message box, then swallowed, so the caller
 * never sees the failure. Each message comes from a resource format string, with the exception's
 * message filled in as its argument.
 */
#region Using Directives

using System;

using TorriRa.BusinessLayer;
using TorriRa.Common;

#endregion

namespace TorriRa.UI
{
    /// <summary>
    /// Subclasses CommandManager to process exceptions commands failing to execute, undo or redo.
    /// </summary>
    internal class UICommandManager : CommandManager
    {
        /// <summary>
        /// Does a command and shows an error message to the user if it fails.
        /// </summary>
        public override void DoCommand(BusinessLayer.IUndoableCommand command)
        {
            try
            {
                base.DoCommand(command);
            }
            catch (Exception exception)
            {
                // The text is looked up by a fixed key, and exception.Message fills its
                // placeholder. Only the message is shown, not the exception type or stack.
                MessageBoxTools.ShowOKMessage(string.Format(CommonResources.GetString("BusinessLayer.Error.CommandManager.FailedToRunCommand"),
                                              exception.Message), MessageBoxTools.MessageBoxType.Error);
            }
        }
        /// <summary>
        /// Uses the same catch-and-report pattern as DoCommand, with its own resource key for redo
        /// failures.
        /// </summary>
        public override void Redo()
        {
            try
            {
                base.Redo();
            }
            catch (Exception exception)
            {
                MessageBoxTools.ShowOKMessage(string.Format(CommonResources.GetString("BusinessLayer.Error.CommandManager.FailedToRedoCommand"),
                                              exception.Message), MessageBoxTools.MessageBoxType.Error);
            }
        }
        /// <summary>
        /// Failed undos are reported the same way, under the undo-specific resource key.
        /// </summary>
        public override void Undo()
        {
            try
            {
                base.Undo();
            }
            catch (Exception exception)
            {
                MessageBoxTools.ShowOKMessage(string.Format(CommonResources.GetString("BusinessLayer.Error.CommandManager.FailedToUndoCommand"),
                                              exception.Message), MessageBoxTools.MessageBoxType.Error);
            }
        }
    }
}
