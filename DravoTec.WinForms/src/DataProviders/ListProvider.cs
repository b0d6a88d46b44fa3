namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Reads the rows of a list, one after another from a position before the first, and tells
	/// when the list changes.
	/// </summary>
	public abstract class ListProvider : IDataProvider
	{
		int position;
		DataChangedEventHandler dataChanged;

		protected ListProvider()
		{
			position = -1;
		}

		/// <summary>The rows.</summary>
		protected abstract IList List { get; }

		public abstract PropertyDescriptorCollection GetItemProperties();

		/// <summary>
		/// Tells the chart that the rows changed, when the list reports it.
		/// </summary>
		protected void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (dataChanged != null)
				dataChanged(this, new DataChangedEventArgs());
		}

		public event DataChangedEventHandler DataChanged
		{
			add { dataChanged += value; }
			remove { dataChanged -= value; }
		}

		public virtual DataProviderFlags Flags
		{
			get { return DataProviderFlags.ChangedEvent | DataProviderFlags.RequiredDataSize | DataProviderFlags.ColumnNames; }
		}

		public int Count
		{
			get { return List.Count; }
		}

		public object Current
		{
			get { return position >= 0 && position < List.Count ? List[position] : null; }
		}

		public bool MoveNext()
		{
			if (position < List.Count)
				position++;
			return position < List.Count;
		}

		public int Position
		{
			get { return position; }
			set { position = Math.Max(-1, Math.Min(value, List.Count)); }
		}
	}
}
