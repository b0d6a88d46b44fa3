using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// One command of an ICommandCollection, with text, image index, check, enabled state and
	/// style, plus any sub-commands.
	/// </summary>
	public interface ICommand
	{
		bool Checked { get; set; }
		ICommandCollection Commands { get; }
		bool Enabled { get; set; }
		int ID { get; }
		int ImageIndex { get; set; }
		/// <summary>
		/// ParentIndex and Position can be read but not set here.
		/// </summary>
		int ParentIndex { get; }
		int Position { get; }
		CommandStates State { get; set; }
		CommandStyles Style { get; set; }
		ISubCommandList SubCommands { get; }
		string Text { get; set; }
	}
}
