/*
 * Reads a painter's layout and style settings from a sectioned stream into fields that subclasses
 * use when they implement CreateContext and Dispose. Load opens a section, reads its flags first,
 * and those flags decide which optional entries appear; every Take call advances the reader, so
 * the fixed run of texts, rectangles, segments and element drawers must be read in exactly the
 * order they were written. LoadCore lets a subclass read its own trailing data while the section
 * is still open. ReadFlags reads only the flags of a section, skipping the entry they make
 * present.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
namespace DravoTec.WinForms.Adornments
{
	internal abstract class AdornmentPainter : IDisposable
	{ // members
		// properties
		internal Rectangle MarginRect  = Rectangle.Empty;
		internal Rectangle ContentRect = Rectangle.Empty;
		internal Rectangle BorderRect  = Rectangle.Empty;
		internal Rectangle ShadowRect  = Rectangle.Empty;
		internal Rectangle PaddingRect = Rectangle.Empty;
		internal Rectangle BoundsRect  = Rectangle.Empty;
		internal Rectangle ClientRect  = Rectangle.Empty;
		internal int Thickness;
		internal int Radius;
		internal string PrimaryText;
		internal string SecondaryText;
		internal PainterFlags Flags;
		internal AdornmentElementDrawer[] Elements;
		internal BorderSegment[] Segments;
		internal Rectangle InnerRect			= Rectangle.Empty;
		internal Rectangle OffsetRect			= Rectangle.Empty;
		internal SimpleBorderType BorderType;
		internal BorderSegment[] EdgeSegments;
		internal LinearGradientMode GradientMode;
		internal Internal.ElementColor GradientColorKind;
		internal Color FillColor;
		internal Internal.ElementColor BorderColorKind = Internal.ElementColor.DataPlot;

		// methods
		#region Construction
		public AdornmentPainter()
		{}
		#endregion

		#region Family
		
		/// <summary>
		/// Gets a rectangle object from the specified stream.
		/// </summary>
		/// <param name="stm">The stream.</param>
		/// <returns>Rectangle.</returns>
		internal static Rectangle ReadRectangle(IStreamReader stm)
		{
			// Each rectangle takes four Int32 values in the order left, top, width, height.
			int l = stm.TakeInt32();
			int t = stm.TakeInt32();
			int w = stm.TakeInt32();
			int h = stm.TakeInt32();
			return new Rectangle(l, t, w, h);
		}

		internal static Color ParseColor(string s)
		{
			// Null and empty text both give Transparent, while any other count of comma-separated
			// parts gives Color.Empty; for example "255,0,0" is opaque red and "128,255,0,0" is
			// the same red at alpha 128. int.Parse throws on non-numeric parts, and Color.FromArgb
			// throws for values outside 0 to 255.
			if (s == null)
				return Color.Transparent;
			if (s.Length == 0)
				return Color.Transparent;
			string[] comps = s.Split(',');
			if (comps.Length == 3) 
			{
				int r = int.Parse(comps[0], NumberFormatInfo.InvariantInfo);
				int g = int.Parse(comps[1], NumberFormatInfo.InvariantInfo);
				int b = int.Parse(comps[2], NumberFormatInfo.InvariantInfo);
				// Three components give an opaque colour; the four-part form "a,r,g,b" carries
				// its own alpha.
				return Color.FromArgb(r, g, b);
			}				
			else if (comps.Length == 4) 
			{
				int ca = int.Parse(comps[0], NumberFormatInfo.InvariantInfo);
				int r = int.Parse(comps[1], NumberFormatInfo.InvariantInfo);
				int g = int.Parse(comps[2], NumberFormatInfo.InvariantInfo);
				int b = int.Parse(comps[3], NumberFormatInfo.InvariantInfo);
				return Color.FromArgb(ca, r, g, b);
			}			
			return Color.Empty;
		}

		internal static Color ReadColor(IStreamReader stm)
		{
			return ParseColor(stm.TakeString());
		}

		internal static BorderSegment[] ReadSegments(IStreamReader stm)
		{
			int nSize;
			BorderSegment[] segments;
			// A count of zero returns null rather than an empty array, so Segments and
			// EdgeSegments may be null after loading; otherwise each entry consumes five Int32
			// values: kind, x, y, width, height.
			nSize = stm.TakeInt32();
            if (nSize == 0)
                return null;
			segments = new BorderSegment[nSize];
			for(int i = 0; i < nSize; i++) 
			{
				segments[i].Kind = (SegmentKind)stm.TakeInt32();
				segments[i].X = stm.TakeInt32();
				segments[i].Y = stm.TakeInt32();
				segments[i].Width = stm.TakeInt32();
				segments[i].Height = stm.TakeInt32();
			}
			return segments;
		}

		private static Enum TakeEnum(IStreamReader stm, Type enumType)
		{
			string sFlags = stm.TakeString();
			// Parsing ignores case and throws on an unknown name; for a flags enum,
			// comma-separated names combine.
			return (Enum)Enum.Parse(enumType, sFlags, true);
		}

		protected void Load(IStreamReader stm, string file, string section)
		{
			if (stm == null)
				return;

			// With no section name given, the name itself is taken from the stream using the file
			// name, the ".txt" extension and the image callback.
			if (section == null)
				section = stm.TakeString(null, file, ".txt", ImageRetriever.Callback);

			// If the section is absent, every field keeps its previous value and LoadCore is not
			// called.
			if (!stm.BeginSection(section))
				return;

			this.Flags = (PainterFlags)TakeEnum(stm, typeof(PainterFlags));
			// The border type is stored only when InternalRectObj is set; ReadFlags must skip the
			// same entry to stay aligned.
			if ((this.Flags & PainterFlags.InternalRectObj) != 0)
				this.BorderType = (SimpleBorderType)TakeEnum(stm, typeof(SimpleBorderType));

			if ((this.Flags & PainterFlags.BorderColor) != 0)
			{
				string sColor = stm.TakeString();
				// Text with no comma names an ElementColor; text with commas is an explicit colour
				// that goes into FillColor and leaves BorderColorKind at its DataPlot default.
				if (sColor.IndexOf(',') == -1)
					this.BorderColorKind = (Internal.ElementColor)Enum.Parse(typeof(Internal.ElementColor), sColor, true);
				else
					this.FillColor = ParseColor(sColor);
			}

			this.SecondaryText = stm.TakeString();
			this.PrimaryText = stm.TakeString();
			this.ContentRect = ReadRectangle(stm);
			this.BorderRect = ReadRectangle(stm);
			this.PaddingRect = ReadRectangle(stm);
			this.MarginRect = ReadRectangle(stm);
			this.ClientRect = ReadRectangle(stm);
			this.Thickness = stm.TakeInt32();
			this.BoundsRect = ReadRectangle(stm);
			this.Radius = stm.TakeInt32();
			this.InnerRect = ReadRectangle(stm);
			this.OffsetRect = ReadRectangle(stm);
			this.Segments = ReadSegments(stm);
			this.ShadowRect = ReadRectangle(stm);
			int count;
			count = stm.TakeInt32();
			// A zero count leaves Elements as it was, and each element drawer reads its own data
			// from the stream.
			if (count != 0)
			{
				this.Elements = new AdornmentElementDrawer[count];
				for (int n = 0; n < count; n++) 
					this.Elements[n] = new AdornmentElementDrawer(stm);
			}

			// The gradient mode, colour kind and edge segments follow only when GradientList is
			// set.
			if ((this.Flags & PainterFlags.GradientList) != 0)
			{
				this.GradientMode = (LinearGradientMode)TakeEnum(stm, typeof(LinearGradientMode));
				this.GradientColorKind = (Internal.ElementColor)TakeEnum(stm, typeof(Internal.ElementColor));
				this.EdgeSegments = ReadSegments(stm);
			}

			// LoadCore runs before EndSection so a subclass reads its data inside the same
			// section.
			this.LoadCore(stm);
			stm.EndSection();
		}

        protected virtual void LoadCore(IStreamReader stm)
        {}

		/// <summary>
		/// Returns 0 when the section is absent; file is set to null and is not assigned again
		/// here.
		/// </summary>
		public static PainterFlags ReadFlags(IStreamReader stm, string section, out string file)
		{
            PainterFlags wFlags;

            wFlags = 0;
            file = null;

		    if (stm.BeginSection(section))
		    {
                wFlags = (PainterFlags)TakeEnum(stm, typeof(PainterFlags));
                if ((wFlags & PainterFlags.InternalRectObj) != 0)
                {
                    // The border-type string is read and discarded so that EndSection is reached
                    // at the right position.
                    stm.TakeString();
                }
                stm.EndSection();
            }
            return wFlags;
        }
		#endregion

		#region IDisposable

		public abstract void Dispose();

		#endregion

		#region Abstract
		public abstract BorderRenderer CreateContext();
		#endregion
	}
}
