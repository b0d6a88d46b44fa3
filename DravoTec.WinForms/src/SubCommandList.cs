/*
 * Keeps the ordered sub-command IDs of one command in an ArrayList, which boxes each int; the
 * indexer and ToArray unbox them again. SelectedIndex is a plain stored number: adding, inserting
 * or removing IDs never shifts or checks it. ToString shows the owning command.
 */
namespace DravoTec.WinForms
{
	using System.Collections;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The IDs of the sub-commands of a command, and which of them is selected.
	/// </summary>
	internal sealed class SubCommandList : ISubCommandList, IEnumerable
	{
		readonly Command owner;
		readonly ArrayList ids;
		int selectedIndex;

		internal SubCommandList(Command owner)
		{
			this.owner = owner;
			ids = new ArrayList();
		}

		public int Count
		{
			get { return ids.Count; }
		}

		public int this[int index]
		{
			get { return (int) ids[index]; }
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set { selectedIndex = value; }
		}

		public void Add(int id)
		{
			ids.Add(id);
		}

		public void AddRange(int[] items)
		{
			ids.AddRange(items);
		}

		public void Insert(int index, int id)
		{
			ids.Insert(index, id);
		}

		public void RemoveAt(int index)
		{
			ids.RemoveAt(index);
		}

		public int IndexOf(int id)
		{
			return ids.IndexOf(id);
		}

		public int[] ToArray()
		{
			// ToArray(typeof(int)) copies the entries into a typed int array, so every stored
			// entry has to be an int.
			return (int[]) ids.ToArray(typeof(int));
		}

		public IEnumerator GetEnumerator()
		{
			return ids.GetEnumerator();
		}

		public override string ToString()
		{
			return owner.ToString();
		}
	}
}
