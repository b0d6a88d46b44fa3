namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Sample data for a chart that has none yet: rows of random values, one value per series.
	/// When the chart is bound to a data source at design time, the sample has that source's
	/// columns: random numbers for the numeric ones and sample texts for the others.
	/// </summary>
	public sealed class ColumnDataProvider : ListProvider
	{
		readonly ArrayList rows;
		readonly PropertyDescriptorCollection fields;
		readonly bool columnNames;

		public ColumnDataProvider(IDataAmbient ambient, int seriesCount, int pointCount, PropertyDescriptorCollection columns)
		{
			// The same sizes always give the same sample, so the chart does not change between
			// repaints.
			Random random = new Random(seriesCount * 7919 + pointCount);
			ArrayList descriptors = new ArrayList();
			columnNames = columns != null && columns.Count > 0;
			if (columnNames)
			{
				for (int i = 0; i < columns.Count; i++)
					descriptors.Add(new ArrayFieldDescriptor(columns[i].Name, i, IsNumeric(columns[i].PropertyType) ? typeof(double) : typeof(string)));
			}
			else
			{
				for (int i = 0; i < seriesCount; i++)
					descriptors.Add(new ArrayFieldDescriptor("Series" + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), i, typeof(double)));
			}
			fields = new PropertyDescriptorCollection((PropertyDescriptor[]) descriptors.ToArray(typeof(PropertyDescriptor)));
			rows = new ArrayList();
			for (int p = 0; p < pointCount; p++)
			{
				object[] row = new object[fields.Count];
				for (int f = 0; f < row.Length; f++)
					row[f] = fields[f].PropertyType == typeof(double)
						? Math.Round(10 + random.NextDouble() * 90, 1)
						: fields[f].Name + " " + (p + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
				rows.Add(row);
			}
		}

		static bool IsNumeric(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.SByte:
				case TypeCode.Single:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return true;
				default:
					return false;
			}
		}

		protected override IList List
		{
			get { return rows; }
		}

		public override PropertyDescriptorCollection GetItemProperties()
		{
			return fields;
		}

		/// <summary>
		/// Only a data source's columns name the series; the made-up names of a sample without
		/// one stay out of the legend, which then numbers every series, however many there are.
		/// </summary>
		public override DataProviderFlags Flags
		{
			get { return columnNames ? base.Flags : base.Flags & ~DataProviderFlags.ColumnNames; }
		}
	}
}
