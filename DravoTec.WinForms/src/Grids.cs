namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The grid of an axis or an axis section: its major and minor lines and the interlaced bands
	/// drawn between major lines.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Grids : IPersistable, IRequiresAmbient
	{
		IAmbient ambient;
		readonly GridLine major;
		readonly GridLine minor;
		bool interlaced;
		AmbientColor interlacedColor;

		internal Grids()
		{
			major = new GridLine(null, false, TickMark.Outside);
			minor = new GridLine(null, false, TickMark.None);
			interlacedColor = new AmbientColor(ElementColor.Color1);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			AmbientUtils.SetAmbient(major, ambient);
			AmbientUtils.SetAmbient(minor, ambient);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Major", major, "GridLine", ObjFlags.None);
			persist.Serialize("Minor", minor, "GridLine", ObjFlags.None);
			persist.Serialize("Interlaced", ref interlaced, false);
			interlacedColor.Serialize("InterlacedColor", saving, persist);
		}

		/// <summary>The lines at the major steps, where the labels are.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public GridLine Major
		{
			get { return major; }
		}

		/// <summary>The lines at the minor steps.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public GridLine Minor
		{
			get { return minor; }
		}

		/// <summary>Whether every other band between major lines is filled.</summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Interlaced
		{
			get { return interlaced; }
			set
			{
				interlaced = value;
				if (ambient != null)
					ambient.Repaint(RepaintFlags.ColorsStyles);
			}
		}

		/// <summary>Color of the interlaced bands.</summary>
		[NotifyParentProperty(true)]
		public Color InterlacedColor
		{
			get { return interlacedColor.Get(ambient); }
			set
			{
				interlacedColor.Set(value);
				if (ambient != null)
					ambient.Repaint(RepaintFlags.ColorsStyles);
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
