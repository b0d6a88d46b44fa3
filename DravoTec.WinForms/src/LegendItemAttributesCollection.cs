namespace DravoTec.WinForms
{
	using System;
	using System.Collections;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Attributes of the legend for groups of items (such as the series) and for single items of
	/// a group. Groups that have attributes are listed first, in the order their attributes were
	/// set; the others follow in their own order.
	/// </summary>
	public sealed class LegendItemAttributesCollection : IRequiresAmbient
	{
		IAmbient ambient;
		readonly ArrayList groups;
		readonly Hashtable groupAttributes;
		readonly Hashtable itemAttributes;

		public LegendItemAttributesCollection() : this(null)
		{
		}

		internal LegendItemAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
			groups = new ArrayList();
			groupAttributes = new Hashtable();
			itemAttributes = new Hashtable();
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void Changed()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.UpdateLegend | RepaintFlags.LegendChanged);
		}

		static long Key(object group, int index)
		{
			return ((long) group.GetHashCode() << 32) | (uint) index;
		}

		/// <summary>Attributes of a group of items; null when it has none.</summary>
		public LegendItemAttributes this[ILegendBoxItemCollection group]
		{
			get { return GetAttributes(group); }
			set
			{
				if (value == null)
				{
					groupAttributes.Remove(group);
					groups.Remove(group);
				}
				else
				{
					if (!groupAttributes.ContainsKey(group))
						groups.Add(group);
					groupAttributes[group] = value;
				}
				Changed();
			}
		}

		/// <summary>Attributes of one item of a group; null when it has none.</summary>
		public LegendItemAttributes this[ILegendBoxItemCollection group, int index]
		{
			get { return GetAttributes(group, index); }
			set
			{
				if (value == null)
					itemAttributes.Remove(Key(group, index));
				else
					itemAttributes[Key(group, index)] = value;
				Changed();
			}
		}

		internal LegendItemAttributes GetAttributes(ILegendBoxItemCollection group)
		{
			return (LegendItemAttributes) groupAttributes[group];
		}

		internal LegendItemAttributes GetAttributes(ILegendBoxItemCollection group, int index)
		{
			return (LegendItemAttributes) itemAttributes[Key(group, index)];
		}

		public void Clear()
		{
			groups.Clear();
			groupAttributes.Clear();
			itemAttributes.Clear();
			Changed();
		}

		/// <summary>
		/// Orders groups with attributes first, by when they were set; the others keep the order
		/// the chart lists them in.
		/// </summary>
		internal IComparer GetSortComparer()
		{
			return new GroupComparer(this);
		}

		sealed class GroupComparer : IComparer
		{
			readonly LegendItemAttributesCollection owner;
			readonly ILegendItemCollection[] all;

			internal GroupComparer(LegendItemAttributesCollection owner)
			{
				this.owner = owner;
				all = owner.ambient != null ? owner.ambient.LegendBoxItems : new ILegendItemCollection[0];
			}

			int Rank(object group)
			{
				int index = owner.groups.IndexOf(group);
				if (index >= 0)
					return index;
				return owner.groups.Count + Array.IndexOf(all, group);
			}

			public int Compare(object x, object y)
			{
				return Rank(x).CompareTo(Rank(y));
			}
		}
	}
}
