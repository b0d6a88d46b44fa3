/*
 * Display services a frame needs: serialization state, margins and margin updates.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IFrameAmbient : IAmbientDisplay
	{
		bool IsSerializing { get; }
		/// <summary>
		/// Both sizes are filled through ref.
		/// </summary>
		void GetMargins(ref Size borderOut, ref Size borderExternal);
		void UpdateMargin(RepaintFlags invalidateArea);
	}
}
