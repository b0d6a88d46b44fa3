/*
 * Declares a toolbar with a command collection, items, a dirty flag, and initialization from
 * command ids.
 */
using System;
using System.Collections;

namespace DravoTec.WinForms.Internal
{
	public interface IToolBar
	{
		ICommandCollection Commands { get; set; }
		bool Dirty { get; set; }
		bool HasItems { get; }
		ICollection Items { get; }
		void Init(int[] CommandIds);
	}
}
