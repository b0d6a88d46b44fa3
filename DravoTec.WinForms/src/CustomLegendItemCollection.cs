/*
 * Holds the legend's custom entries, creating a CustomLegendItem whenever the base collection
 * needs a new item, and offering typed Add, Insert, Remove and a read-only indexer over the base
 * collection; the base is given the UpdateLegend and LegendChanged repaint flags for its changes.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The custom entries of the legend.
	/// </summary>
	public sealed class CustomLegendItemCollection : PointAttributesAwareCollection
	{
		public CustomLegendItemCollection() : this(null)
		{
		}

		internal CustomLegendItemCollection(IAmbient ambient) : base(ambient, RepaintFlags.UpdateLegend | RepaintFlags.LegendChanged)
		{
		}

		protected override object NewItem()
		{
			return new CustomLegendItem();
		}

		public new CustomLegendItem this[int index]
		{
			get { return (CustomLegendItem) base[index]; }
		}

		public void Add(CustomLegendItem item)
		{
			base.Add(item);
		}

		public void Insert(int index, CustomLegendItem item)
		{
			base.Insert(index, item);
		}

		public void Remove(CustomLegendItem item)
		{
			base.Remove(item);
		}
	}
}
