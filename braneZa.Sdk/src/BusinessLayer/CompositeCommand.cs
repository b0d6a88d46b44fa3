/*
 * Groups child commands into one undoable unit. Execute runs the children in list order and
 * Unexecute runs them from last to first, so CommandManager can push, undo and redo the whole
 * group as one entry. Both methods return true when at least one child returned true, and
 * CommandManager's DoCommand and Redo add a command to the undo list only on that true result.
 * Null children are logged and skipped. When a child throws during Unexecute, the children already
 * undone are re-executed through ForceExecute before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.BusinessLayer
{
    /// <summary>
    /// Being a List, the group is filled through Add before it is handed to the command manager;
    /// null entries are tolerated because both passes check for them.
    /// </summary>
    public class CompositeCommand : List<IUndoableCommand>, IUndoableCommand
    {
        public CompositeCommand(): base()
        {}

        public CompositeCommand(int capacity): base(capacity)
        {}

        /// <summary>
        /// Walks from the highest index down, the reverse of Execute. Returns false for an empty
        /// list or when no child returned true; for children returning false, true, false the
        /// result is true.
        /// </summary>
        public bool Unexecute()
        {
            int i = this.Count - 1; // if a child's Unexecute throws, this is the index of that child
            bool result = false;
            if ( this.Count > 0 )
            {
                try
                {
                    // unexecute all the child commands
                    for ( i = this.Count - 1; i >= 0; i-- )
                    {
                        // A null child is only logged at debug level; it neither stops the loop
                        // nor changes the result.
                        if ( this[i] == null )
                            Logger.Debug("Unexecute() child command #" + i + " is null!");
                        else if ( this[i].Unexecute() )
                            result = true;
                        else if(Logger.IsInfoEnabled)
                            Logger.Info("Unexecute() child command #" + i + " did not unexecute.");
                    }
                }
                catch(Exception e)
                {
                    // Example: with four children, if child #1 throws, children #3 and #2 were
                    // already undone, and ForceExecute(2) runs them again; if child #3 throws
                    // first, ForceExecute(4) returns at once.
                    if ( Logger.IsErrorEnabled )
                        Logger.Error(e.GetType().ToString() + " is caught when unexecuting child command #" + i + ": " + e.Message);
                    // Re-executes from the child after the failed one to the end so the already undone children
                    // are redone and state goes back to fully executed before rethrowing.
                    ForceExecute(i + 1);
                    // The bare throw rethrows the child's original exception with its stack, after
                    // the re-execution pass has run.
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs children from index 0 upward; returns true if any child returned true, and false
        /// for an empty list or when none did.
        /// </summary>
        public bool Execute()
        {
            int i = 0;
            bool result = false;
            if ( this.Count > 0 )
            {
                try
                {
                    // execute all the child commands
                    for ( i = 0; i < this.Count; i++ )
                    {
                        if ( this[i] == null )
                            Logger.Debug("Execute() child command #" + i + " is null!");
                        else if ( this[i].Execute() )
                            result = true;
                        else if(Logger.IsInfoEnabled)
                            Logger.Info("Execute() child command #" + i + " did not execute.");
                    }
                }
                catch(Exception e)
                {
                    // Logs the index of the throwing child and rethrows; the children before that
                    // index keep their executed state.
                    if ( Logger.IsErrorEnabled )
                        Logger.Error(e.GetType().ToString() + " is caught when executing child command #" + i + ": " + e.Message);
                    throw;
                }
            }
            return result;
        }

        private void ForceUnexecute(int index)
        {
            if ( 0 > index ) return;
            for ( int i = index; i >= 0; i-- )
            {
                if ( this[i] == null )
                    Logger.Error("ForceUnexecute() child command #" + i + " is null!");
                else
                {
                    try
                    {
                        if ( !this[i].Unexecute() )
                        {
                            if ( Logger.IsErrorEnabled )
                                Logger.Error("ForceUnexecute(): failed to unexecute child command #" + i);
                        }
                    }
                    catch(Exception e)
                    {
                        if ( Logger.IsErrorEnabled )
                            Logger.Error("ForceUnexecute(): " + e.GetType().ToString() + " is caught when unexecuting child command #" + i + ": " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Re-executes from index to the end. An index at or past Count does nothing, and each
        /// child's false result or exception is logged while the loop moves on, so one failure does
        /// not stop the rest.
        /// </summary>
        private void ForceExecute(int index)
        {
            if ( this.Count <= index ) return;
            for ( int i = index; i < this.Count; i++ )
            {
                if ( this[i] == null )
                    Logger.Error("ForceExecute() child command #" + i + " is null!");
                else
                {
                    try
                    {
                        if ( !this[i].Execute() )
                        {
                            if ( Logger.IsErrorEnabled )
                                Logger.Error("ForceExecute(): failed to execute child command #" + i);
                        }
                    }
                    catch(Exception e)
                    {
                        if ( Logger.IsErrorEnabled )
                            Logger.Error("ForceExecute(): " + e.GetType().ToString() + " is caught when executing child command #" + i + ": " + e.Message);
                    }
                }
            }
        }

        private static ILogger Logger = SDK.GetLogger(typeof(CompositeCommand));
    }
}
