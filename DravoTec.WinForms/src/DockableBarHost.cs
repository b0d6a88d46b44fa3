/*
 * Hosts a dockable bar as a control: it paints the bar, reports resizes to it as a client change,
 * and sends each mouse event first to the bar when the bar implements IDockableBarMouse, then to
 * the chart host when the bar does not return true. The chart host is null until
 * SetAmbientForeColor is called, so until then mouse events reach only the bar. The tip controller
 * belongs to this control and is disposed with it.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The control a dockable bar (legend, toolbar, data grid) draws in. It paints the bar, shows its tips and
	/// passes the mouse on to it, then to the chart host.
	/// </summary>
	internal sealed class DockableBarHost : Control
	{
		readonly DockableBar bar;
		readonly ToolTipController toolTips;
		IChartHost chartHost;
		bool mouseInside;

		internal DockableBarHost(DockableBar bar)
		{
			this.bar = bar;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			TabStop = false;
			toolTips = new ToolTipController(this, bar, 2000, 30000);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTips.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Takes the fore color from the chart, and passes mouse events on to it.
		/// </summary>
		internal void SetAmbientForeColor(IChartHost host)
		{
			chartHost = host;
			Control control = host as Control;
			if (control != null)
				ForeColor = control.ForeColor;
		}

		/// <summary>
		/// Starts mouse tracking afresh.
		/// </summary>
		internal void Init()
		{
			// Clearing mouseInside makes the next mouse move report an enter to the bar again.
			mouseInside = false;
			Capture = false;
		}

		internal void SetDoubleBuffered(bool value)
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
		}

		internal IHitTest GetHitTestSource()
		{
			return bar;
		}

		/// <summary>
		/// Null when the bar does not implement IDockableBarMouse; every handler then skips the
		/// bar.
		/// </summary>
		IDockableBarMouse Mouse
		{
			get { return bar as IDockableBarMouse; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Borders and the print and export parts are left out of on-screen painting.
			using (GraphicsEx gx = new GraphicsEx(e.Graphics))
				bar.PaintWithInfo(gx, PaintBar.All & ~(PaintBar.Borders | PaintBar.Print | PaintBar.Export));
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			((IDockableBar)bar).BarEvent(BarEvent.ChangeClient, false);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			bar.PaintBackgroundArea(new GraphicsEx(e.Graphics), e.ClipRectangle);
		}

		HitTestEventArgs HitArgs(MouseEventArgs e)
		{
			IHitTest source = GetHitTestSource();
			// A bar that is not a hit-test source gives a null hit result to the chart host.
			return new HitTestEventArgs(e, this, source == null ? null : source.HitTest(e.X, e.Y));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (Mouse != null && Mouse.OnMouseDown(e))
				return;
			if (chartHost != null)
				chartHost.OnMouseDown(HitArgs(e));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// The first move after Init or a leave is turned into an enter notice, as WinForms
			// raises no enter call to the bar here.
			if (!mouseInside)
			{
				mouseInside = true;
				if (Mouse != null)
					Mouse.OnMouseEnter();
			}
			// The bar takes the move before the tip is updated, and a true return keeps the move
			// from the chart.
			bool handled = Mouse != null && Mouse.OnMouseMove(e);
			// The bar's tip is the one for the point the bar has just taken in.
			toolTips.Enter(this, bar);
			if (handled)
				return;
			if (chartHost != null)
				chartHost.OnMouseMove(HitArgs(e));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (Mouse != null && Mouse.OnMouseUp(e))
				return;
			if (chartHost != null)
				chartHost.OnMouseUp(HitArgs(e));
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Clicks and double-clicks bypass the bar and go only to the chart host.
			if (chartHost != null)
				chartHost.OnMouseClick(HitArgs(e));
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (chartHost != null)
				chartHost.OnMouseDoubleClick(HitArgs(e));
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (Mouse != null)
				Mouse.OnMouseHover();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			mouseInside = false;
			toolTips.Leave();
			if (Mouse != null)
				Mouse.OnMouseLeave();
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			// When capture is lost, the bar is told to cancel whatever drag or press it was
			// tracking.
			if (!Capture && Mouse != null)
				Mouse.OnCancel();
		}
	}
}
