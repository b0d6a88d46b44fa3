namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Attributes of single points. An entry for series -1 applies to the point in every series;
	/// an entry for one series overrides it.
	/// </summary>
	public sealed class PointAttributesCollection : IListPersist, IRequiresAmbient, IEnumerable
	{
		IAmbient ambient;
		readonly Hashtable items;

		public PointAttributesCollection() : this(null)
		{
		}

		internal PointAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
			items = new Hashtable();
		}

		static long Key(int series, int point)
		{
			return ((long) series << 32) | (uint) point;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (PointAttributes item in items.Values)
				AmbientUtils.SetAmbient(item, ambient);
		}

		void Changed()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.PointAttributes | RepaintFlags.UpdateLegend);
		}

		/// <summary>Number of points with attributes of their own.</summary>
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// The attributes of the point in every series, created on first access.
		/// </summary>
		public PointAttributes this[int point]
		{
			get { return this[-1, point]; }
			set { this[-1, point] = value; }
		}

		/// <summary>
		/// The attributes of one point of one series, created on first access. Setting null removes them.
		/// </summary>
		public PointAttributes this[int series, int point]
		{
			get
			{
				PointAttributes attributes = Find(series, point);
				if (attributes == null)
				{
					attributes = new PointAttributes(ambient);
					items[Key(series, point)] = attributes;
				}
				return attributes;
			}
			set
			{
				if (value == null)
					items.Remove(Key(series, point));
				else
				{
					AmbientUtils.SetAmbient(value, ambient);
					items[Key(series, point)] = value;
				}
				Changed();
			}
		}

		/// <summary>
		/// The attributes stored for a point, or null.
		/// </summary>
		public PointAttributes Find(int series, int point)
		{
			return (PointAttributes) items[Key(series, point)];
		}

		public void Clear()
		{
			items.Clear();
			Changed();
		}

		public void RemoveAt(int series, int point)
		{
			items.Remove(Key(series, point));
			Changed();
		}

		/// <summary>
		/// Applies the attributes of the point in every series, then those of the point in the
		/// series. True when any was applied.
		/// </summary>
		internal bool LoadAttributes(int series, int point, AttributesBase attributes)
		{
			bool applied = false;
			PointAttributes all = Find(-1, point);
			if (all != null)
				applied = all.Apply(attributes);
			if (series != -1)
			{
				PointAttributes own = Find(series, point);
				if (own != null)
					applied |= own.Apply(attributes);
			}
			return applied;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "series", "point" };
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object item)
		{
			items[Key(indexes[0], indexes[1])] = item;
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value)
		{
			indexes = new int[2];
			value = item;
			foreach (DictionaryEntry entry in items)
			{
				if (entry.Value == item)
				{
					long key = (long) entry.Key;
					indexes[0] = (int) (key >> 32);
					indexes[1] = (int) (key & 0xFFFFFFFF);
					break;
				}
			}
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			return this[indexes[0], indexes[1]];
		}
	}
}
