namespace DravoTec.WinForms
{
	using System.Collections;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The look of single cells of the data grid. An entry for point -1 applies to every cell of
	/// its series, one for series -1 to every cell of its point; an entry for the cell itself
	/// overrides both.
	/// </summary>
	public sealed class CellAttributesCollection : IRequiresAmbient
	{
		IAmbient ambient;
		readonly Hashtable items;

		public CellAttributesCollection() : this(null)
		{
		}

		internal CellAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
			items = new Hashtable();
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		static long Key(int series, int point)
		{
			return ((long) series << 32) | (uint) point;
		}

		/// <summary>The attributes of a cell, created on first access.</summary>
		public CellAttributes this[int series, int point]
		{
			get
			{
				CellAttributes attributes = (CellAttributes) items[Key(series, point)];
				if (attributes == null)
				{
					attributes = new CellAttributes();
					items[Key(series, point)] = attributes;
					if (ambient != null)
						ambient.Repaint(RepaintFlags.DataEditorChanged);
				}
				return attributes;
			}
		}

		public int Count
		{
			get { return items.Count; }
		}

		public void Clear()
		{
			items.Clear();
			if (ambient != null)
				ambient.Repaint(RepaintFlags.DataEditorChanged);
		}

		/// <summary>
		/// Copies into <paramref name="attributes"/> the settings of the series, the point and the
		/// cell, in that order. False when none has any.
		/// </summary>
		internal bool GetAttributes(CellAttributes attributes, int series, int point)
		{
			bool found = false;
			foreach (long key in new long[] { Key(series, -1), Key(-1, point), Key(series, point) })
			{
				CellAttributes entry = (CellAttributes) items[key];
				if (entry != null)
				{
					entry.ApplyTo(attributes);
					found = true;
				}
			}
			return found;
		}
	}
}
