/*
 * Declares read-only license state: serial, trial and expiry flags, remaining days, and message
 * texts.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILicense
	{
		int DaysRemaining { get; }
		bool Expired { get; }
		string Extra { get; }
		string Message { get; }
		string Serial { get; }
		bool Trial { get; }
	}
}
