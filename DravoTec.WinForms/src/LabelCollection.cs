namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The texts shown for the points of an axis, one per point. Points past the end, and points
	/// set to null, have an empty label.
	/// </summary>
	public sealed class LabelCollection : ILabelCollection, IRequiresAmbient, IPersistable, IEnumerable
	{
		IAmbient ambient;
		readonly ArrayList labels;
		Size cachedSize;
		Font cachedFont;
		bool useData;

		public LabelCollection()
		{
			labels = new ArrayList();
		}

		internal LabelCollection(IAmbient ambient) : this()
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// When set, the labels name the data points, so a change also redraws the legend and the
		/// data editor.
		/// </summary>
		internal bool UseData
		{
			get { return useData; }
			set { useData = value; }
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			int count = labels.Count;
			persist.Serialize("Count", ref count, 0);
			for (int i = 0; i < count; i++)
			{
				string text = saving ? (string) labels[i] : null;
				persist.Serialize("Label" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), ref text);
				if (!saving)
					this[i] = text;
			}
		}

		void Changed()
		{
			cachedFont = null;
			if (ambient == null)
				return;
			RepaintFlags flags = RepaintFlags.LabelsChanged | RepaintFlags.Layout;
			if (useData)
				flags |= RepaintFlags.LegendChanged | RepaintFlags.DataEditorChanged;
			ambient.Repaint(flags);
		}

		public int Count
		{
			get { return labels.Count; }
		}

		/// <summary>Number of labels with text.</summary>
		public int CountNotEmpty
		{
			get
			{
				int count = 0;
				foreach (string label in labels)
					if (!string.IsNullOrEmpty(label))
						count++;
				return count;
			}
		}

		public bool IsEmpty
		{
			get { return CountNotEmpty == 0; }
		}

		public string this[int index]
		{
			get
			{
				if (index < 0 || index >= labels.Count)
					return string.Empty;
				return (string) labels[index] ?? string.Empty;
			}
			set
			{
				while (labels.Count <= index)
					labels.Add(null);
				labels[index] = value;
				Changed();
			}
		}

		public void Add(string label)
		{
			labels.Add(label);
			Changed();
		}

		public void Clear()
		{
			labels.Clear();
			Changed();
		}

		public void RemoveAt(int index)
		{
			labels.RemoveAt(index);
			Changed();
		}

		/// <summary>
		/// Width of the widest label and height of the tallest. With <paramref name="cache"/> the
		/// last size measured with the same font is returned without measuring again.
		/// </summary>
		public Size GetTextExtent(IGraphicsEx gx, Font font, bool cache, out bool measured)
		{
			if (cache && cachedFont == font)
			{
				measured = false;
				return cachedSize;
			}
			Size size = Size.Empty;
			foreach (string label in labels)
			{
				if (string.IsNullOrEmpty(label))
					continue;
				SizeF extent = gx.MeasureString(label, font);
				size.Width = Math.Max(size.Width, (int) Math.Ceiling(extent.Width));
				size.Height = Math.Max(size.Height, (int) Math.Ceiling(extent.Height));
			}
			cachedSize = size;
			cachedFont = font;
			measured = true;
			return size;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return labels.GetEnumerator();
		}
	}
}
