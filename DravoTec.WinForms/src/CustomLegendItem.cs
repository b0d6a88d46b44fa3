namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// An entry of the legend that names no series or point: a text with a marker drawn in the
	/// item's color and shape.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class CustomLegendItem : PointAttributes, ILegendItem, ILabelStoreHost, IPersistable, IRequiresIndex
	{
		IAttributesCollection owner;
		int index;

		public CustomLegendItem()
		{
		}

		public CustomLegendItem(string text, Color color) : this()
		{
			Text = text;
			Color = color;
		}

		PointAttributes ILegendItem.Attributes
		{
			get { return this; }
		}

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		void IOwnerAware.SetOwner(IAttributesCollection owner)
		{
			this.owner = owner;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			SerializeAttributes(saving, persist);
		}

		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// Renaming the item renames its entry in the owning collection.
			if (owner != null && attributeCode == AttributeCode.Text)
				owner.SetName(index, (string) attributeValue);
			return base.SetAttribute(attributeCode, attributeValue);
		}

		public override string ToString()
		{
			return Text ?? string.Empty;
		}
	}
}
