using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using TorriRa.Logging;

namespace TorriRa.BusinessLayer
{
    /// <summary>
    /// Keeps undo and redo stacks of commands, caps undo depth, tracks whether there are unsaved
    /// changes, and raises PropertyChanged for CanUndo and CanRedo only when their value flips.
    /// </summary>
    public class CommandManager : ICommandManager, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private static ILogger LOGGER = SDK.GetLogger(typeof(CommandManager));


        private int _undoLevel;
        /// <summary>
        /// Counts net steps away from the last save: each command done or redone adds 1 and each
        /// undo subtracts 1. Example: save, do 2, undo 2 returns to 0 and clean; save, undo 1 gives
        /// -1, still dirty.
        /// </summary>
        private int _cleanCount;  // when object is dirty, this is > 0, when clean, == 0, if command objects are reversed, first _cleanCount == -1, then < 0
        private CommandList _undoList;
        private CommandList _redoList;
        /// <summary>
        /// Last values reported for CanUndo/CanRedo, so list changes that don't flip them raise no
        /// event.
        /// </summary>
        private bool previousCanUndo;
        private bool previousCanRedo;

        public CommandManager()
        {
            // The undo stack keeps at most 100 commands unless UndoLevel is changed.
            _undoLevel = 100;
            _undoList = new CommandList();
            _redoList = new CommandList();
            _undoList.CollectionChanged += new NotifyCollectionChangedEventHandler(_undoList_CollectionChanged);
            _redoList.CollectionChanged += new NotifyCollectionChangedEventHandler(_redoList_CollectionChanged);

            previousCanRedo = false;
            previousCanUndo = false;
        }

        public bool CanUndo
        {
            get { return _undoList.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoList.Count > 0; }
        }

        public int UndoLevel
        {
            get { return _undoLevel; }
            // A new value takes effect on the next AddUndo, which drops only one oldest command at
            // a time; lowering it does not trim an already longer list at once.
            set { _undoLevel = value; }
        }

        public bool IsDirty
        {
            // positive and negative both measn dirty
            get { return _cleanCount != 0; }
        }

        protected int UndoListLength
        {
            get { return _undoList.Count; }
        }

        protected int RedoListLength
        {
            get { return _redoList.Count; }
        }

        protected IUndoableCommand LastUndoCommand
        {
            get { return _undoList.Last == null ? null : _undoList.Last.Value; }
        }

        protected IUndoableCommand LastRedoCommand
        {
            get { return _redoList.Last == null ? null : _redoList.Last.Value; }
        }

        protected IEnumerable UndoList
        {
            get { return _undoList; }
        }

        protected IEnumerable RedoList
        {
            get { return _redoList; }
        }

        /// <summary>
        /// Empties history but marks changes as unsaved, as there is no way back to the saved state
        /// any more.
        /// </summary>
        public virtual void ClearAndSetDirty()
        {
            this.ClearUndoList();
            this.ClearRedoList();
            // Forced to 1 rather than incremented, so IsDirty is true whatever the count was
            // before.
            _cleanCount = 1;
        }

        /// <summary>
        /// Do a command by calling its execute method, and adding it to we undo list
        /// </summary>
        public virtual void DoCommand(IUndoableCommand command)
        {
            bool wasAggregated = false;

            if ( command == null )
            {
                if(LOGGER.IsWarnEnabled)
                    LOGGER.Warn("DoCommand: command is null.");
                throw new ArgumentNullException("command");
            }

            // Any new command drops the redo history, since those commands were undone from a
            // state that no longer follows.
            this.ClearRedoList();

            // An aggregatable command can merge with the top of the undo stack, so a run of small
            // edits becomes one undo step.
            if ( command is IAggregatableCommand && LastUndoCommand != null)
            {
                if ( ((IAggregatableCommand)command).CanAggregateWith(LastUndoCommand) )
                {
                    command = ((IAggregatableCommand)command).AggregateWithCommand(LastUndoCommand);
                    wasAggregated = true;
                }
            }

            try
            {
                // A command returning false changed nothing, so it is not recorded and the dirty
                // count stays as it was.
                if ( command.Execute() )
                {
                    if ( wasAggregated )
                    {
                        // The merged command replaces the old top instead of being added, so the
                        // stack size and dirty count do not change.
                        _undoList.RemoveLast();
                        _undoList.AddLast(command);
                    }
                    else
                        this.AddUndo(command);
                }
            }
            catch ( Exception e )
            { // we leave somethig in an unknown state, so we must do whatever we can
                // to make to give the object model a valid state
                LOGGER.Error("DoCommand: Exception caught while executing the command",
                    e);
                try
                {
                    // Rolls back whatever part ran before the failure, then rethrows so the caller
                    // still sees the error.
                    command.Unexecute();
                }
                catch(Exception e2)
                {
                    LOGGER.Error("DoCommand: Exception caught while unexecuting the command",
                        e2);
                }
                throw;
            }
        }

        /// <summary>
        /// Add a command to the undo list to be executed and unexecuted later
        /// 
        /// IMPORTANT: this function will NOT call the command's Execute() method
        /// </summary>
        public void DoCommandNonExecute(IUndoableCommand command)
        {
            if ( command == null )
            {
                if(LOGGER.IsWarnEnabled)
                    LOGGER.Warn("DoCommandNonExecute: command is null.");
                throw new ArgumentNullException("command");
            }

            this.ClearRedoList();
            // Counts as a change: the dirty count goes up and the redo list is cleared just as in
            // DoCommand.
            this.AddUndo(command);
        }

        /// <summary>
        /// Undo the last command on the undo list, and add it to the redo list
        /// </summary>
        public virtual void Undo()
        {
            if ( this.CanUndo )
            {
                IUndoableCommand command = this.LastUndoCommand;
                // Removed before Unexecute runs, so a command that returns false or throws is not
                // kept on either stack.
                _undoList.RemoveLast();
                try
                {
                    if ( command.Unexecute() )
                        this.AddRedo(command);
                }
                catch(Exception e)
                {
                    // we leave somethig in an unknown state, so we must clear the urrent
                    // command sets, and leave the mode in its current state assure them
                    // what changes were already made
                    LOGGER.Error("Undo: Exception caught while undoing, clearing undo and redo stack.",
                        e);

                    // After a failed undo the model state is unknown, so both stacks are dropped
                    // rather than replaying commands against it.
                    this.ClearUndoList();
                    this.ClearRedoList();
                    throw;
                }
            }
        }

        /// <summary>
        /// Redo the last undone command, and add it back onto the undo list
        /// </summary>
        public virtual void Redo()
        {
            if ( this.CanRedo )
            {
                IUndoableCommand command = this.LastRedoCommand;
                // Same as Undo: taken off first, and put on the undo list only when Execute
                // returns true.
                _redoList.RemoveLast();
                try
                {
                    if ( command.Execute() )
                        this.AddUndo(command);
                }
                catch(Exception e)
                {
                    // we leave somethig in an unknown state, so we must clear the urrent
                    // command sets, and leave the mode in its current state assure them
                    // what changes were already made
                    LOGGER.Error("Undo: Exception caught while redoing, clearing undo and redo stack.",
                        e);
                    this.ClearUndoList();
                    this.ClearRedoList();
                    throw;
                }
            }
        }


        /// <summary>
        /// Clear all the undo / redo commands
        /// </summary>
        public virtual void Clear()
        {
            // Unlike ClearAndSetDirty, this leaves the dirty count as it is.
            this.ClearUndoList();
            this.ClearRedoList();
        }

        /// <summary>
        /// Call after saving; the current state becomes the clean reference point.
        /// </summary>
        public void SetClean()
        {
            _cleanCount = 0;
        }

        private void _undoList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ( this.CanUndo != previousCanUndo )
            {
                previousCanUndo = this.CanUndo;
                RaiseEvent_PropertyChanged("CanUndo");
            }
        }

        private void _redoList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ( this.CanRedo != previousCanRedo )
            {
                previousCanRedo = this.CanRedo;
                RaiseEvent_PropertyChanged("CanRedo");
            }
        }


        /// <summary>
        /// When the stack is full the oldest command is dropped, so the most recent ones stay
        /// undoable. Example: with UndoLevel 100 and 100 entries, the first is removed before the
        /// 101st is added.
        /// </summary>
        private void AddUndo(IUndoableCommand command)
        {
            // we add to the end of the undo list, and remove from the  beginning
            // of the undo list so we know that the fewest number commands
            // are removed... i.e. we remove teh oldest instead of the newest
            if ( _undoList.Count > 0 && _undoList.Count >= _undoLevel )
                _undoList.RemoveFirst();
            _undoList.AddLast(command);
            // Raised even when an old command was dropped, so the count tracks steps away from
            // saved, not list length.
            _cleanCount++;
        }

        private void AddRedo(IUndoableCommand command)
        {
            _redoList.AddLast(command);
            _cleanCount--;
        }

        private void ClearUndoList()
        {
            this.ClearCommandList(_undoList);
        }

        private void ClearRedoList()
        {
            // The saved state lay in the redo history; once dropped, no sequence of undos can reach it.
            if ( _cleanCount < 0 )
                _cleanCount = _undoList.Count + 1;
            this.ClearCommandList(_redoList);
        }

        private void ClearCommandList(CommandList pList)
        {
            pList.Clear();
        }

        private void RaiseEvent_PropertyChanged(string propName)
        {
            if ( this.PropertyChanged != null )
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    // this class is to encapsulate the fact that we have two linkedlist things that may have to
    // interact the same way... one for undo, one for redo
    internal class CommandList: LinkedList<IUndoableCommand>, INotifyCollectionChanged
    {
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private static string _NotifyObjectNotUsed = string.Empty;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Each base mutator is hidden with "new" so it also raises CollectionChanged. The hiding
        /// only applies through a CommandList reference; calls made through a LinkedList reference
        /// skip the event.
        /// </summary>
        public new void Remove(LinkedListNode<IUndoableCommand> node)
        {
            base.Remove(node);
            this.RaiseEvent_CollectionChanged();
        }


        /// <summary>
        /// Raises the event only when something was actually removed.
        /// </summary>
        public new bool Remove(IUndoableCommand value)
        {
            bool returnValue = base.Remove(value);
            if ( returnValue )
                this.RaiseEvent_CollectionChanged();
            return returnValue;
        }

        public new void RemoveFirst()
        {
            base.RemoveFirst();
            this.RaiseEvent_CollectionChanged();
        }

        public new void RemoveLast()
        {
            base.RemoveLast();
            this.RaiseEvent_CollectionChanged();
        }

        public new void AddAfter(LinkedListNode<IUndoableCommand> node, LinkedListNode<IUndoableCommand> newNode)
        {
            base.AddAfter(node, newNode);
            this.RaiseEvent_CollectionChanged();
        }

        public new LinkedListNode<IUndoableCommand> AddAfter(LinkedListNode<IUndoableCommand> node, IUndoableCommand value)
        {
            LinkedListNode<IUndoableCommand> returnValue = base.AddAfter(node, value);
            this.RaiseEvent_CollectionChanged();
            return returnValue;
        }

        public new void AddBefore(LinkedListNode<IUndoableCommand> node, LinkedListNode<IUndoableCommand> newNode)
        {
            base.AddBefore(node, newNode);
            this.RaiseEvent_CollectionChanged();
        }

        public new LinkedListNode<IUndoableCommand> AddBefore(LinkedListNode<IUndoableCommand> node, IUndoableCommand value)
        {
            LinkedListNode<IUndoableCommand> returnValue = base.AddBefore(node, value);
            this.RaiseEvent_CollectionChanged();
            return returnValue;
        }

        public new void AddFirst(LinkedListNode<IUndoableCommand> node)
        {
            base.AddFirst(node);
            this.RaiseEvent_CollectionChanged();
        }

        public new LinkedListNode<IUndoableCommand> AddFirst(IUndoableCommand value)
        {
            LinkedListNode<IUndoableCommand> returnValue = base.AddFirst(value);
            this.RaiseEvent_CollectionChanged();
            return returnValue;
        }

        public new void AddLast(LinkedListNode<IUndoableCommand> node)
        {
            base.AddLast(node);
            this.RaiseEvent_CollectionChanged();
        }

        public new LinkedListNode<IUndoableCommand> AddLast(IUndoableCommand value)
        {
            LinkedListNode<IUndoableCommand> returnValue = base.AddLast(value);
            this.RaiseEvent_CollectionChanged();
            return returnValue;
        }

        public new void Clear()
        {
            base.Clear();
            this.RaiseEvent_CollectionChanged();
        }

        /// <summary>
        /// Sends null args: listeners learn only that the list changed, and must re-read counts, as
        /// CommandManager does.
        /// </summary>
        private void RaiseEvent_CollectionChanged()
        {
            if ( this.CollectionChanged != null )
                this.CollectionChanged(this, null);
        }


    }
}

namespace TorriRa.BusinessLayer.Report
{
    public struct ObjectReplacement
    {
        public TorriRa.BusinessLayer.Report.ReportElementType  type;
        public string oldName, newName;
        public ObjectReplacement(TorriRa.BusinessLayer.Report.ReportElementType  inType, string inOldName, string inNewName)
        {
            type = inType;
            oldName = inOldName;
            newName = inNewName;
        }
    }
}
