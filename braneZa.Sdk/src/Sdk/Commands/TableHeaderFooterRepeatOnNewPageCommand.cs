namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that changes the RepeatOnNewPage setting of a table header or footer row section.
	/// </summary>
	public class TableHeaderFooterRepeatOnNewPageCommand : BusinessLayer.IUndoableCommand
	{
		/// <summary>
		/// Defines the rowSection on which the RepeatOnNewPage is to be modified
		/// </summary>
		private BusinessLayer.Report.ITableRowSection _rowSection;
		
		/// <summary>
		/// Defines the new RepeatOnNewPage value for the row section
		/// </summary>
		private bool _newValue;

		/// <summary>
		/// Constructor for modifying the repeat on new page for a Table Footer screen row section
		/// </summary>
		/// <param name="rowSection">The row section to be modified</param>
		/// <param name="newValue">The new repeat on new page value</param>
		public TableHeaderFooterRepeatOnNewPageCommand(RDL.Footer rowSection, bool newValue) : this ((BusinessLayer.Report.ITableRowSection) rowSection, newValue)
		{
		}

		/// <summary>
		/// Constructor for modifying the repeat on new page for a Table Header screen row section
		/// </summary>
		/// <param name="rowSection">The row section to be modified</param>
		/// <param name="newValue">The new repeat on new page value</param>
		public TableHeaderFooterRepeatOnNewPageCommand(RDL.Header rowSection, bool newValue) : this ((BusinessLayer.Report.ITableRowSection) rowSection, newValue)
		{
		}

		/// <summary>
		/// Do not allow the constructor to be called without specifying a row section type
		/// </summary>
		/// <param name="rowSection">The row section to be modified</param>
		/// <param name="newValue">The new repeat on new page value</param>
		private TableHeaderFooterRepeatOnNewPageCommand(BusinessLayer.Report.ITableRowSection rowSection, bool newValue) 
		{
			// Only the Header and Footer constructors reach here, so the section is one of those
			// two types or null.
			_rowSection = rowSection;
			_newValue = newValue;
		}

		/// <summary>
		/// Undo the execution of the command
		/// </summary>
		/// <returns>True - command was executed, false - command could not be executed</returns>
		public bool Unexecute()
		{
			// Undo writes the negation of the requested value rather than a saved earlier value,
			// so it gives back the prior state only when Execute returned true.
			if (_rowSection is RDL.Header)
				((RDL.Header)_rowSection).RepeatOnNewPage = !_newValue;
			
			if (_rowSection is RDL.Footer)
				((RDL.Footer)_rowSection).RepeatOnNewPage = !_newValue;

			// This returns true even when nothing was written, such as for a null section.
			return true;
		}

		/// <summary>
		/// Execute the command
		/// </summary>
		/// <returns>True - command was executed, false - command could not be executed</returns>
		public bool Execute()
		{
			// Execute reports false when the section already holds the requested value, so a
			// caller can tell that nothing changed.
			if (_rowSection is RDL.Header && ((RDL.Header)_rowSection).RepeatOnNewPage != _newValue)
			{
				((RDL.Header)_rowSection).RepeatOnNewPage = _newValue;
				return true;
			}
			
			if (_rowSection is RDL.Footer && ((RDL.Footer)_rowSection).RepeatOnNewPage != _newValue)
			{
				((RDL.Footer)_rowSection).RepeatOnNewPage = _newValue;
				return true;
			}

			return false;
		}
	}
}
