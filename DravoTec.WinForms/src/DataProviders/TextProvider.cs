namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;

	/// <summary>
	/// Rows read from a text file: the first line names the columns, every other line is a row.
	/// Values are separated by tabs, or by commas when a line has no tab. A column whose values
	/// are all numbers (in the invariant culture) is numeric; the others are texts.
	/// </summary>
	public sealed class TextProvider : ListProvider
	{
		readonly ArrayList rows;
		readonly PropertyDescriptorCollection fields;

		public TextProvider(string fileName)
		{
			string[] lines = File.ReadAllLines(fileName);
			ArrayList cells = new ArrayList();
			foreach (string line in lines)
				if (line.Trim().Length != 0)
					cells.Add(Split(line));
			string[] names = cells.Count == 0 ? new string[0] : (string[]) cells[0];
			bool[] numeric = new bool[names.Length];
			for (int c = 0; c < names.Length; c++)
			{
				numeric[c] = cells.Count > 1;
				for (int r = 1; r < cells.Count && numeric[c]; r++)
				{
					string[] row = (string[]) cells[r];
					double value;
					numeric[c] = c >= row.Length || row[c].Length == 0 || double.TryParse(row[c], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
				}
			}
			PropertyDescriptor[] descriptors = new PropertyDescriptor[names.Length];
			for (int c = 0; c < names.Length; c++)
				descriptors[c] = new ArrayFieldDescriptor(names[c], c, numeric[c] ? typeof(double) : typeof(string));
			fields = new PropertyDescriptorCollection(descriptors);
			rows = new ArrayList();
			for (int r = 1; r < cells.Count; r++)
			{
				string[] row = (string[]) cells[r];
				object[] values = new object[names.Length];
				for (int c = 0; c < names.Length; c++)
				{
					string text = c < row.Length ? row[c] : string.Empty;
					if (!numeric[c])
						values[c] = text;
					else if (text.Length == 0)
						values[c] = DataValues.Hidden;
					else
						values[c] = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				rows.Add(values);
			}
		}

		static string[] Split(string line)
		{
			string[] parts = line.Split(line.IndexOf('\t') >= 0 ? '\t' : ',');
			for (int i = 0; i < parts.Length; i++)
				parts[i] = parts[i].Trim();
			return parts;
		}

		protected override IList List
		{
			get { return rows; }
		}

		public override PropertyDescriptorCollection GetItemProperties()
		{
			return fields;
		}
	}
}
