/*
 * Declares an enumerable, editable list of integer command ids with indexed lookup, insertion,
 * removal and a selected index.
 */
using System;
using System.Collections;

namespace DravoTec.WinForms.Internal
{
	public interface ISubCommandList : IEnumerable
	{
		int Count { get; }
		int this[int index] { get; }
		int IndexOf(int id);
		void Insert(int index, int id);
		void RemoveAt(int index);
		void AddRange(int[] ids);
		int SelectedIndex { get; set; }
	}
}
