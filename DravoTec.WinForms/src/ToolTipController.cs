namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the tooltips of a control: the text its source gives for the point under the mouse,
	/// or a text shown on demand.
	/// </summary>
	internal sealed class ToolTipController : IDisposable
	{
		readonly Control host;
		readonly IToolTipSource source;
		readonly ToolTip toolTip;
		string shown;

		internal ToolTipController(Control host, IToolTipSource source, int initialDelay, int autoPopDelay)
		{
			this.host = host;
			this.source = source;
			toolTip = new ToolTip();
			toolTip.InitialDelay = initialDelay;
			toolTip.AutoPopDelay = autoPopDelay;
			toolTip.ShowAlways = true;
		}

		/// <summary>
		/// Whether a text shown on demand is up, so the mouse should not change the tip.
		/// </summary>
		internal bool IsShowing
		{
			get { return shown != null; }
		}

		/// <summary>
		/// Shows <paramref name="text"/> at the mouse until hidden.
		/// </summary>
		internal void Show(string text)
		{
			shown = text;
			Point point = host.PointToClient(Control.MousePosition);
			toolTip.Show(text, host, point.X + 16, point.Y + 16);
		}

		/// <summary>
		/// Changes the text shown on demand, or the tip of the control.
		/// </summary>
		internal void Update(string text)
		{
			if (shown != null)
				Show(text);
			else
				toolTip.SetToolTip(host, text);
		}

		internal void Hide()
		{
			shown = null;
			toolTip.Hide(host);
		}

		/// <summary>
		/// The mouse entered <paramref name="control"/>: its tip comes from
		/// <paramref name="tipSource"/> at the mouse.
		/// </summary>
		internal void Enter(Control control, IToolTipSource tipSource)
		{
			if (!tipSource.IsToolTipEnabled())
				return;
			string text = tipSource.GetToolTipText(control.PointToClient(Control.MousePosition));
			// Where nothing has a tip, none stays up.
			if (string.IsNullOrEmpty(text))
				toolTip.Hide(control);
			toolTip.SetToolTip(control, text);
		}

		/// <summary>
		/// The mouse left the control: its tip goes away.
		/// </summary>
		internal void Leave()
		{
			shown = null;
			toolTip.SetToolTip(host, null);
			toolTip.Hide(host);
		}

		/// <summary>
		/// The control lost its window: no tip stays up.
		/// </summary>
		internal void HandleDestroyed(EventArgs e)
		{
			shown = null;
			toolTip.RemoveAll();
		}

		public void Dispose()
		{
			toolTip.Dispose();
		}
	}
}
