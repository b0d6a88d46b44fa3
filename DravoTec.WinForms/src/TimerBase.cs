namespace DravoTec.WinForms
{
	using System;

	/// <summary>
	/// A timer that calls back at an interval until stopped.
	/// </summary>
	internal abstract class TimerBase : IDisposable
	{
		/// <summary>Milliseconds between calls.</summary>
		public abstract int Interval { get; set; }

		public abstract void Start();

		public abstract void Stop();

		public void Dispose()
		{
			Stop();
		}
	}
}
