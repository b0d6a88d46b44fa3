namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A group of the attributes of a series or point (border, line, labels), read and written
	/// through its owner; a change repaints the chart with the group's repaint flags.
	/// </summary>
	public abstract class PointAttributesPart
	{
		readonly PointAttributes owner;
		readonly RepaintFlags repaint;

		internal PointAttributesPart(PointAttributes owner, RepaintFlags repaint)
		{
			this.owner = owner;
			this.repaint = repaint;
		}

		internal object Get(AttributeCode code)
		{
			return owner.GetAttribute(code, true);
		}

		internal void Set(AttributeCode code, object value)
		{
			owner.SetAttribute(code, value);
			owner.Invalidate(repaint);
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
