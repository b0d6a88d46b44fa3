using System;
using System.Drawing;


namespace DravoTec.WinForms
{
	[System.Runtime.InteropServices.ComVisible( false )]
	public class ColorBlender
	{
		#region Data (private)
		private float r1, g1, b1;
		private float cr, cg, cb;
		private float dr, dg, db;
		private int  alpha;
		#endregion Data (private)

		#region ColorBlender (constructor)
		/// <summary>
		/// Provides the ability to generate a series of colors that blend gradually from one color to another.
		/// </summary>
		/// <param name="fromColor">The Color used at the beginning of the blend.</param>
		/// <param name="toColor">The Color used at the end of the blend.</param>
		/// <param name="steps">The number of steps, or colors, that should make up this blend.</param>
		public ColorBlender( Color fromColor, Color toColor, int steps )
		{
			if ( steps <= 0 )
				throw new System.ArgumentException( Chart.GetResourceString( "ErrSteps" ) );

			// The alpha of fromColor is used for every color, and the alpha of toColor is ignored.
			this.alpha = fromColor.A;
			// Subtract one so that the last of the requested colors lands on toColor rather than
			// one step short.
			steps -= 1;
			
			int fromRed = fromColor.R;
			int fromGreen = fromColor.G;
			int fromBlue = fromColor.B;
			int toRed = toColor.R;
			int toGreen = toColor.G;
			int toBlue = toColor.B;
			// For example, red going from 0 to 255 over 6 steps gives a step of 51, so the colors
			// run 0, 51, 102, 153, 204, 255.
			this.dr = (float)( toRed - fromRed ) / steps;
			this.dg = (float)( toGreen - fromGreen ) / steps;
			this.db = (float)( toBlue - fromBlue ) / steps;
			this.r1 = fromRed;
			this.g1 = fromGreen;
			this.b1 = fromBlue;
			StartBlending();
		}
		#endregion ColorBlender (constructor)

		#region StartBlending ()
		/// <summary>
		/// Resets the blend to the beginning.
		/// </summary>
		public void StartBlending()
		{
			cr=r1;
			cg=g1;
			cb=b1;
		}
		#endregion StartBlending ()

		#region NextColor ()
		/// <summary>
		/// Returns a Color that has been blended.
		/// </summary>
		/// <returns>The next Color in the blend.</returns>
		public Color NextColor()
        {
            // Each channel is truncated, not rounded. Calling this more than steps times moves
            // past toColor, and FromArgb throws once a channel leaves 0 to 255.
            Color newColor = System.Drawing.Color.FromArgb(this.alpha, (int)cr, (int)cg, (int)cb);
            cr += dr;
            cg += dg;
            cb += db;
            return newColor;
        }
		#endregion NextColor ()
	}
}
