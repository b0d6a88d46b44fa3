namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Settings shared by an axis and the sections of its range: the grid and the text color.
	/// </summary>
	public abstract class AxisSectionBase
	{
		IAmbient ambient;
		readonly Grids grids;
		AmbientColor textColor;
		int repaintDisable;

		protected AxisSectionBase()
		{
			grids = new Grids();
			textColor = new AmbientColor(ElementColor.Text);
		}

		protected internal IAmbient Ambient
		{
			get { return ambient; }
		}

		protected void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			AmbientUtils.SetAmbient(grids, ambient);
		}

		/// <summary>
		/// While above zero, changes ask the chart for no repaint.
		/// </summary>
		internal int RepaintDisable
		{
			get { return repaintDisable; }
			set { repaintDisable = value; }
		}

		protected internal void Repaint(RepaintFlags flags)
		{
			if (ambient != null && repaintDisable == 0)
				ambient.Repaint(flags);
		}

		protected void Repaint()
		{
			Repaint(RepaintFlags.Invalidate);
		}

		/// <summary>The grid lines and interlaced bands.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public Grids Grids
		{
			get { return grids; }
		}

		/// <summary>Color of the labels; empty uses the chart's text color.</summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return textColor.Get(ambient); }
			set
			{
				textColor.Set(value);
				Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public bool ShouldSerializeTextColor()
		{
			return !textColor.IsFromAmbient;
		}

		protected void SerializeSection(bool saving, IPersistBase persist)
		{
			persist.Serialize("Grids", grids, "Grids", ObjFlags.None);
			textColor.Serialize("TextColor", saving, persist);
		}
	}
}
