/*
 * Client area of a frame: it reports adornment info, lays out and paints the client region.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IFrameClient : IFrameAmbient
	{
		void GetAdornmentInfo(ref AdornmentInfo info);
		void LayoutClient(BarLayoutEventArgs args, LayoutClientState state);
		void PaintClient(PaintBar pb, IGraphicsEx g, ref Rectangle rc);
	}
}
