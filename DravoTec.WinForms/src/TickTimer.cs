namespace DravoTec.WinForms
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// A timer that calls back on the user interface thread.
	/// </summary>
	internal sealed class TickTimer : TimerBase
	{
		readonly Timer timer;

		internal TickTimer(EventHandler tick, int interval)
		{
			timer = new Timer();
			timer.Interval = Math.Max(1, interval);
			timer.Tick += tick;
		}

		public override int Interval
		{
			get { return timer.Interval; }
			set { timer.Interval = Math.Max(1, value); }
		}

		public override void Start()
		{
			timer.Start();
		}

		public override void Stop()
		{
			timer.Stop();
			timer.Dispose();
		}
	}
}
