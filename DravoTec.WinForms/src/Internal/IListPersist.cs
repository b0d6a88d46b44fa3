/*
 * Declares how a list maps items to and from arrays of integer indexes for persistence.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IListPersist
	{
		void EnumeratedItemToIndex(object item, out int[] indexes, out object value);
		int GetIndexes(out string[] names);
		object ItemFromIndex(int[] indexes);
		void SetItem(int[] indexes, object item);
	}
}
