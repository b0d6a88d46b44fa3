namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Reads the rows of a data reader once, from the first to the last; each column is a field,
	/// read from a copy of the current row.
	/// </summary>
	public class DataReaderProvider : IDataProvider
	{
		readonly IDataReader reader;
		int position;
		object[] current;

		public DataReaderProvider(IDataReader reader)
		{
			this.reader = reader;
			position = -1;
		}

		/// <summary>Never raised: the rows of a reader do not change once read.</summary>
#pragma warning disable 67
		public event DataChangedEventHandler DataChanged;
#pragma warning restore 67

		public DataProviderFlags Flags
		{
			get { return DataProviderFlags.ColumnNames; }
		}

		/// <summary>Rows read so far; the total is not known before the last row.</summary>
		public int Count
		{
			get { return position + 1; }
		}

		public object Current
		{
			get { return position >= 0 ? current : null; }
		}

		public bool MoveNext()
		{
			if (!reader.Read())
				return false;
			position++;
			current = new object[reader.FieldCount];
			reader.GetValues(current);
			return true;
		}

		/// <summary>
		/// A reader reads forward only; the position can only be moved back to before the
		/// first row while nothing has been read.
		/// </summary>
		public int Position
		{
			get { return position; }
			set
			{
				if (value != position && !(value == -1 && position == -1))
					throw new NotSupportedException();
			}
		}

		public PropertyDescriptorCollection GetItemProperties()
		{
			PropertyDescriptor[] fields = new PropertyDescriptor[reader.FieldCount];
			for (int i = 0; i < fields.Length; i++)
				fields[i] = new ArrayFieldDescriptor(reader.GetName(i), i, reader.GetFieldType(i));
			return new PropertyDescriptorCollection(fields);
		}
	}
}
