namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	/// <summary>
	/// Makes the items of a bar, such as the legend, highlight the series and points they stand
	/// for: the mouse over the bar is passed to the chart's highlight manager, and the bar is
	/// repainted when the highlight changes.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HighlightLegendAttributes : IRequiresAmbient, IPersistable
	{
		IAmbient ambient;
		IHighlightSource target;
		Control control;
		bool enabled;

		internal HighlightLegendAttributes(IHighlightSource target)
		{
			this.target = target;
			enabled = true;
		}

		public HighlightLegendAttributes() : this(null)
		{
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			Serialize(saving, persist);
		}

		protected virtual void Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Enabled", ref enabled, true);
		}

		/// <summary>Whether the mouse over the bar highlights the chart.</summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>The bar whose items highlight the chart.</summary>
		internal IHighlightSource Target
		{
			get { return target; }
			set { target = value; }
		}

		/// <summary>The control the bar draws in; repainted when the highlight changes.</summary>
		internal Control Control
		{
			get { return control; }
			set { control = value; }
		}

		/// <summary>The chart's highlight manager; null before the bar is in a chart.</summary>
		internal IHighlightManager HighlightManager
		{
			get { return ambient == null ? null : ambient.HighlightManager; }
		}

		bool Active
		{
			get { return enabled && target != null && HighlightManager != null; }
		}

		internal virtual void OnMouseMove(MouseEventArgs e, IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseMove(e.X, e.Y, source);
		}

		internal virtual void OnMouseUp(MouseEventArgs e, IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseMove(e.X, e.Y, source);
		}

		internal void OnMouseEnter(IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseEnter(source);
		}

		internal void OnMouseHover(IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseHover(control, source);
		}

		internal void OnMouseLeave(IHighlightSource source)
		{
			if (Active)
				HighlightManager.OnMouseLeave(source);
		}

		internal void DoMouseMove(MouseEventArgs e, IHighlightSource source)
		{
			OnMouseMove(e, source);
		}

		internal void DoMouseUp(MouseEventArgs e, IHighlightSource source)
		{
			OnMouseUp(e, source);
		}

		internal void DoMouseEnter(IHighlightSource source)
		{
			OnMouseEnter(source);
		}

		internal void DoMouseHover(IHighlightSource source)
		{
			OnMouseHover(source);
		}

		internal void DoMouseLeave(IHighlightSource source)
		{
			OnMouseLeave(source);
		}

		/// <summary>
		/// A hidden bar stops highlighting what it highlighted.
		/// </summary>
		internal void OnVisibleChange(bool visible)
		{
			if (!visible && HighlightManager != null)
				HighlightManager.ClearHighlight(target);
		}

		internal void SetVisible(bool visible)
		{
			OnVisibleChange(visible);
		}

		/// <summary>
		/// Repaints the bar when the chart's highlight changes.
		/// </summary>
		internal void OnHighlightChange(HighlightModes mode)
		{
			if (control != null)
				control.Invalidate();
		}

		internal void SetMode(HighlightModes mode)
		{
			OnHighlightChange(mode);
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
