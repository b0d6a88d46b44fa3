namespace DravoTec.WinForms.Internal
{
	using System.ComponentModel;

	/// <summary>
	/// Margins in pixels between the plot area and the chart's edges. A zero margin is
	/// automatic: the layout measures the axes and titles on that side instead.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Margins : IPersistable, IRequiresAmbient
	{
		IAmbient ambient;
		int left;
		int top;
		int right;
		int bottom;

		public Margins()
		{
		}

		internal Margins(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
		}

		[DefaultValue(0)]
		public int Left
		{
			get { return left; }
			set { Set(ref left, value, RepaintFlags.PlotAreaLeft); }
		}

		[DefaultValue(0)]
		public int Top
		{
			get { return top; }
			set { Set(ref top, value, RepaintFlags.PlotAreaTop); }
		}

		[DefaultValue(0)]
		public int Right
		{
			get { return right; }
			set { Set(ref right, value, RepaintFlags.PlotAreaRight); }
		}

		[DefaultValue(0)]
		public int Bottom
		{
			get { return bottom; }
			set { Set(ref bottom, value, RepaintFlags.PlotAreaBottom); }
		}

		/// <summary>
		/// True while every side is automatic.
		/// </summary>
		[Browsable(false)]
		public bool Auto
		{
			get { return left == 0 && top == 0 && right == 0 && bottom == 0; }
		}

		/// <summary>
		/// Makes every side automatic again.
		/// </summary>
		public void Reset()
		{
			Left = Top = Right = Bottom = 0;
		}

		void Set(ref int field, int value, RepaintFlags flag)
		{
			if (field == value)
				return;
			field = value;
			if (ambient != null)
				ambient.Repaint(flag | RepaintFlags.Layout | RepaintFlags.InitScale);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Left", ref left, 0);
			persist.Serialize("Top", ref top, 0);
			persist.Serialize("Right", ref right, 0);
			persist.Serialize("Bottom", ref bottom, 0);
		}
	}
}
