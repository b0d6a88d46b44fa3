namespace DravoTec.WinForms
{
	using System.ComponentModel;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Settings of the chart's 3D view: whether it is on, its angles, clustering and depth.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IPersistable
	{
		// ChartView redraws the surface's cached image; VolumeAttrib hands Cluster to the attributes.
		const RepaintFlags ViewRepaint = RepaintFlags.InitScale | RepaintFlags.Layout | RepaintFlags.ChartView | RepaintFlags.VolumeAttrib;
		Chart chart;
		int angleX;
		int angleY;
		bool cluster;
		bool rotated;
		int boxThickness;
		int depth;

		internal Attributes3D(Chart chart)
		{
			this.chart = chart;
			angleX = 30;
			angleY = 45;
			boxThickness = 8;
			depth = 100;
		}

		/// <summary>
		/// Shows the chart in 3D.
		/// </summary>
		[DefaultValue(false)]
		public bool Enabled
		{
			get { return (chart.AllSeries.Attributes.flags & AttributesFlags.Show3D) != 0; }
			set
			{
				if (value)
					chart.AllSeries.Attributes.flags |= AttributesFlags.Show3D;
				else
					chart.AllSeries.Attributes.flags &= ~AttributesFlags.Show3D;
				chart.Repaint(ViewRepaint);
			}
		}

		[DefaultValue(30)]
		public int AngleX
		{
			get { return angleX; }
			set { angleX = value; chart.Repaint(ViewRepaint); }
		}

		[DefaultValue(45)]
		public int AngleY
		{
			get { return angleY; }
			set { angleY = value; chart.Repaint(ViewRepaint); }
		}

		/// <summary>
		/// Places the series one behind the other instead of side by side.
		/// </summary>
		[DefaultValue(false)]
		public bool Cluster
		{
			get { return cluster; }
			set { cluster = value; chart.Repaint(ViewRepaint); }
		}

		/// <summary>
		/// Uses the angles instead of the oblique projection.
		/// </summary>
		[DefaultValue(false)]
		public bool Rotated
		{
			get { return rotated; }
			set { rotated = value; chart.Repaint(ViewRepaint); }
		}

		[DefaultValue(8)]
		public int BoxThickness
		{
			get { return boxThickness; }
			set { boxThickness = value; chart.Repaint(ViewRepaint); }
		}

		/// <summary>
		/// Depth of the chart as a percentage of its width.
		/// </summary>
		[DefaultValue(100)]
		public int Depth
		{
			get { return depth; }
			set { depth = value; chart.Repaint(ViewRepaint); }
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			chart.AllSeries.Attributes.flags = (AttributesFlags) DrawingHelpers.SerializeFlags(persist, "Enabled", (uint) chart.AllSeries.Attributes.flags, (uint) AttributesFlags.Show3D, false, true);
			persist.Serialize("AngleX", ref angleX, 30);
			persist.Serialize("AngleY", ref angleY, 45);
			persist.Serialize("Cluster", ref cluster, false);
			persist.Serialize("Rotated", ref rotated, false);
			persist.Serialize("BoxThickness", ref boxThickness, 8);
			persist.Serialize("Depth", ref depth, 100);
		}
	}
}
