namespace TorriRa.UI.WizardPanes {
	using System.Collections.Generic;
	using System.Windows;
    using TorriRa.BusinessLayer;

	// implements a command manager to be used with the table wizard that gives it milestone capabilities (a feature that i don't want to
	// pollute the base command manager with)
	internal class WizardCommandManager : UICommandManager, IWizardCommandManager {
		/// <summary>
		/// Each entry is the index of the last command on the undo list when the milestone was set;
		/// the newest milestone is on top.
		/// </summary>
		private Stack<int>		_milestoneIndices;

		#region Constructor
		public WizardCommandManager() {
			// this is set to a high arbitrary number to ensure that the wizard function has undo ability all the way back to the start of the wizard
			this.UndoLevel	= int.MaxValue;

			_milestoneIndices	= new Stack<int>();
		}
		#endregion Constructor

		#region Public properties
        public bool HasMilestones {
            get {
                return (_milestoneIndices.Count > 0);
            }
        }
		#endregion Public properties

		#region Public methods - IWizardCommandManager implementation
        public override void Clear() {
            base.Clear();
            _milestoneIndices.Clear();
        }

		public void AddMilestone() {
			// A milestone set on an empty undo list stores -1, so undoing to it removes every
			// command.
			_milestoneIndices.Push( UndoListLength - 1 );
		}

		/// <summary>
		/// Undoes commands until the undo list ends at the milestone command. When removeMilestone
		/// is false the milestone stays, so the same point can be undone to again.
		/// </summary>
		public void UndoUpToLastMilestone( bool removeMilestone ) {
			if ( HasMilestones == false ) {
				return;
			}

            int milestoneIndex = (removeMilestone) ? _milestoneIndices.Pop() : _milestoneIndices.Peek();
            // If the list is already shorter than the milestone, for example after an earlier
            // undo, there is nothing to undo.
            if ( milestoneIndex >= UndoListLength ) {
                return;
            }

			// Example: milestone index 2 with 5 commands on the list undoes two commands, leaving
			// indices 0..2.
			while ( milestoneIndex < (UndoListLength - 1) ) {
				// Stops early if the base manager can no longer undo, so the loop cannot run
				// forever.
				if ( CanUndo == false ) {
					return;
				}

				Undo();
			}
		}

		/// <summary>
		/// Returns null for an empty list and the single command itself when there is only one.
		/// Otherwise it wraps every non-null command in one composite so the whole wizard run can
		/// be undone as a single step.
		/// </summary>
		public IUndoableCommand CreateCommandFromUndoStack() {

			if ( UndoListLength <= 0 ) {
				return null;
			}

			if ( UndoListLength == 1 ) {
				return LastUndoCommand;
			}

			CompositeCommand composite	= new CompositeCommand( UndoListLength );
			foreach ( IUndoableCommand cmd in UndoList ) {
				if ( cmd != null ) {
				    composite.Add( cmd );
				}
			}

			return composite;
		}
		#endregion Public methods - IWizardCommandManager implementation

	}
}
