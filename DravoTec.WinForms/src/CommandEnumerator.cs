namespace DravoTec.WinForms
{
	using System;
	using System.Collections;

	/// <summary>
	/// Enumerates the commands of a command collection, creating built-in ones as they are reached.
	/// </summary>
	internal sealed class CommandEnumerator : IEnumerator
	{
		readonly CommandCollection commands;
		int index;

		internal CommandEnumerator(CommandCollection commands)
		{
			this.commands = commands;
			index = -1;
		}

		public object Current
		{
			get
			{
				if (index < 0 || index >= commands.Count)
					throw new InvalidOperationException();
				return commands.GetOrCreateCommand(index);
			}
		}

		public bool MoveNext()
		{
			if (index < commands.Count)
				index++;
			return index < commands.Count;
		}

		public void Reset()
		{
			index = -1;
		}
	}
}
