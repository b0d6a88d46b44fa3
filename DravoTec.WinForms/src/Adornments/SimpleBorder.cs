using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// <para>Defines a flat-like border.</para>
	/// </summary>
	[TypeConverter(typeof(SimpleBorderTypeConverter))]
	public sealed class SimpleBorder : MarshalByRefObject, IAdornment, IPersistable, IBorderAdornment
	{
		private SimpleBorderType type;
		private Color color;
		private bool internalOpposite;
		private IAdornmentHost host;

		/// <summary>
		///  Initializes a new instance of the <see cref='DravoTec.WinForms.Adornments.SimpleBorder'/> class.
		/// </summary>
		public SimpleBorder() : this(SimpleBorderType.Color)
		{
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='DravoTec.WinForms.Adornments.SimpleBorder'/> class.
		/// </summary>
		/// <param name="type"><see cref="SimpleBorderType"/> to set as border.</param>
		/// <param name="clr"><see cref="Color"/> to set for border.</param>
		public SimpleBorder(SimpleBorderType type, Color clr)
		{
			this.type = type;
			color = clr;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='DravoTec.WinForms.Adornments.SimpleBorder'/> class.
		/// </summary>
		/// <param name="type"><see cref="SimpleBorderType"/> to set as border.</param>
		public SimpleBorder(SimpleBorderType type) : this(type, Color.Empty)
		{
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			type = (SimpleBorderType)persist.Serialize("Type", type, SimpleBorderType.Color);
			persist.Serialize("Color", ref color);
			persist.Serialize("InternalOpposite", ref internalOpposite, false);
		}

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				AdornmentFlags flags = AdornmentFlags.Border;
				switch (type)
				{
					case SimpleBorderType.Color:
					case SimpleBorderType.Dark:
					case SimpleBorderType.Light:
					case SimpleBorderType.SunkenOuter:
						flags |= AdornmentFlags.StrongBorder;
						break;
				}
				return flags;
			}
		}

		IAdornmentHost IAdornment.Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}

		/// <summary>
		/// <para>Draws border.</para>
		/// </summary>
		/// <param name="g"><see cref="Graphics"/> to draw at.</param>
		/// <param name="r"><see cref="Rectangle"/> specifying border position.</param>
		/// <param name="clrExternal"><see cref="Color"/> as background external frame color.</param>
		/// <remarks>
		/// <para>This method uses <b>GraphicsEx</b> linked to standard .NET's <b>Graphics</b>
		/// and thus does not create any exceptional resources.</para>
		/// </remarks>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			GraphicsEx gx = new GraphicsEx(g);
			AdornmentInfo adornmentInfo = default(AdornmentInfo);
			adornmentInfo.clrExternal = clrExternal;
			adornmentInfo.bNoBack = true;
			PaintInfo paintInfo = default(PaintInfo);
			paintInfo.adornment = this;
			paintInfo.gx = gx;
			((IAdornment)this).Draw(AdornmentItem.Body, gx, ref r, ref adornmentInfo, ref paintInfo);
			gx.Graphics = null;
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx cgxDraw, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			// SimpleBorderType.None draws no edge and reserves no room here; only the background
			// fill below still runs, so a None border paints nothing of its own in this method.
			if (type != SimpleBorderType.None)
			{
				DockArea docking = (DockArea)info.nParam;
				BorderCoreFlag flags = GetFlags(item, docking);
				BorderCoreType borderCoreType = GetBorderType();
				Color clr = Color;
				if (clr.IsEmpty)
				{
					clr = info.clrExternal;
				}
				switch (item)
				{
					case AdornmentItem.Body:
						SimpleBorderCore.DrawEdge(cgxDraw, ref r, borderCoreType, flags, clr, false);
						break;
					case AdornmentItem.Border:
						{
							Rectangle bandSize = new Rectangle(0, 0, 0, 0);
							Rectangle band = r;
							bool bOffset = true;
							// Etched and Bump keep their two edge layers on one side only, with no
							// offset from an outer adornment, so the two tones read as a single
							// groove or ridge along the docked edge.
							if (borderCoreType == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) || borderCoreType == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter))
							{
								bOffset = false;
								flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
							}
							else if ((borderCoreType & BorderCoreType.Flat) != 0)
							{
								flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
							}
							else
							{
								// Raised and sunken single edges swap their light and dark sides
								// on a docked border, so the band faces the docked content rather
								// than the outside.
								flags |= BorderCoreFlag.Swap;
							}
							// CalcEdge runs on an empty rectangle, so bandSize ends up with negative
							// size equal to the band thickness; negating it gives width and
							// height, for example a two-layer edge shrinks bandSize to -2 and gives a
							// band 2 pixels thick.
							SimpleBorderCore.CalcEdge(ref bandSize, borderCoreType, flags, true);
							int width = -bandSize.Width;
							int height = -bandSize.Height;
							if (BorderHelper.IsVertical(docking))
							{
								// A left-docked area draws its band against its right side, next
								// to the content, so the band starts at Right minus the thickness.
								if (docking == DockArea.Left)
								{
									band.X = band.Right - width;
								}
								band.Width = width;
							}
							else
							{
								if (docking == DockArea.Top)
								{
									band.Y = band.Bottom - height;
								}
								band.Height = height;
							}
							// The outer adornment reports how far its own edge reaches in, and the
							// band is stretched by that amount at both ends so it meets the outer
							// frame without a gap.
							if (info.adornmentOutside != null && bOffset)
							{
								int offsetX;
								int offsetY;
								info.adornmentOutside.GetInternalOffset(this, docking, out offsetX, out offsetY);
								if (BorderHelper.IsVertical(docking))
								{
									band.Y -= offsetX;
									band.Height += offsetX + offsetY;
								}
								else
								{
									band.X -= offsetX;
									band.Width += offsetX + offsetY;
								}
							}
							SimpleBorderCore.DrawEdge(cgxDraw, ref band, borderCoreType, flags, clr, false);
							// r is shrunk by the band on return so the caller lays out the
							// remaining area inside it; the side removed is the same side the band
							// was drawn on.
							if (BorderHelper.IsVertical(docking))
							{
								if (docking == DockArea.Right)
								{
									r.X += width;
								}
								r.Width -= width;
							}
							else
							{
								if (docking == DockArea.Bottom)
								{
									r.Y += height;
								}
								r.Height -= height;
							}
							break;
						}
					case AdornmentItem.Face:
						{
							BorderCoreType reverseType = GetReverseType();
							// With InternalOpposite the face uses only the reverse edge; otherwise
							// a non-flat face draws the reverse edge first and then the normal
							// edge inside it, giving two edges.
							if (internalOpposite)
							{
								borderCoreType = reverseType;
							}
							else if ((borderCoreType & BorderCoreType.Flat) == 0)
							{
								SimpleBorderCore.DrawEdge(cgxDraw, ref r, reverseType, flags, clr, false);
							}
							SimpleBorderCore.DrawEdge(cgxDraw, ref r, borderCoreType, flags, clr, false);
							break;
						}
				}
			}
			// The background is filled when the caller did not ask to skip it, or for a top-docked
			// border whose back color differs from the outer color and is not transparent, but
			// only while the bar is being painted in its accept state.
			bool fillBack = info.dockBorder == DockBorder.Top && info.clrBack != info.clrExternal && info.clrBack != Color.Transparent;
			if (!info.bNoBack || (fillBack && (paintInfo.paintBar & PaintBar.AcceptState) != 0))
			{
				BorderHelper.AdornmentFillBack(ref paintInfo, ref r, paintInfo.adornmentBack, info.clrBack);
			}
			return AdornmentFlags.Handled;
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rcBox, ref Rectangle rcPlot, int nParam)
		{
			if (type != SimpleBorderType.None)
			{
				DockArea docking = (DockArea)nParam;
				BorderCoreFlag flags = GetFlags(item, docking);
				BorderCoreType borderCoreType = GetBorderType();
				Rectangle original = rcBox;
				if (item == AdornmentItem.Border)
				{
					if (borderCoreType == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) || borderCoreType == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter) || (borderCoreType & BorderCoreType.Flat) != 0)
					{
						flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
					}
				}
				// Layout must shrink rcBox by the same edges Draw paints, so the flag trimming for
				// Border above has to match the trimming in Draw.
				SimpleBorderCore.CalcEdge(ref rcBox, borderCoreType, flags, true);
				if (item == AdornmentItem.Border)
				{
					switch (docking)
					{
						// For Left and Top only the far side is kept shrunk; the near coordinate
						// goes back to its original value, matching where Draw places the band.
						case DockArea.Left:
							rcBox.X = original.X;
							break;
						case DockArea.Top:
							rcBox.Y = original.Y;
							break;
					}
				}
				else if (item == AdornmentItem.Face && !internalOpposite && (borderCoreType & BorderCoreType.Flat) == 0)
				{
					SimpleBorderCore.CalcEdge(ref rcBox, borderCoreType, flags, true);
				}
			}
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea docking, out int x, out int y)
		{
			BorderCoreType borderCoreType = GetBorderType();
			int offset = 0;
			// The offset counts edge layers: 1 for a single outer or inner edge, 2 for both; a
			// horizontal dock gives one less on the far end.
			if ((borderCoreType & BorderCoreType.Outer) != 0)
			{
				offset++;
			}
			if ((borderCoreType & BorderCoreType.Inner) != 0)
			{
				offset++;
			}
			x = offset;
			y = offset;
			if (BorderHelper.IsHorizontal(docking))
			{
				y = y - 1;
			}
		}

		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// <para>Converts <see cref="DravoTec.WinForms.Adornments.SimpleBorder"/> to <see cref='System.String'/>.</para>
		/// </summary>
		/// <returns> A <see cref='System.String'/> that represents the implementing class.</returns>
		public override string ToString()
		{
			return "Simple Border";
		}

		/// <summary>
		/// <para>Obtains or sets the <see cref='System.String'/> that represents the executing assembly name.</para>
		/// </summary>
		/// <value>The assembly name.</value>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get
			{
				// The setter ignores its value; the name always comes from the assembly that holds
				// this type.
				return GetType().Assembly.GetName().Name;
			}
			set
			{
			}
		}

		/// <summary>
		/// <para>Obtains or sets the color of border.</para>
		/// </summary>
		/// <value>The color to set as border color.</value>
		[EldevexDescriptionAttribute("SimpleBorder.Color")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color Color
		{
			get
			{
				// An empty color falls back to the host frame's first element color; with no host
				// the empty color is returned and Draw then uses the outer color.
				if (!color.IsEmpty)
				{
					return color;
				}
				if (host != null)
				{
					return host.FrameAmbient.GetElementColor(ElementColor.Color1);
				}
				return color;
			}
			set
			{
				// Color and InternalOpposite changes tell the host to neither recalculate nor
				// redraw, while a Type change asks for both, since the type changes how much room
				// the border takes.
				color = value;
				if (host != null)
				{
					host.OnAdornmentDirty(lazyRecalc: false, redraw: false);
				}
			}
		}

		/// <summary>
		/// <para>Obtains or sets whether to switch colors on opposite sides of a border.</para>
		/// </summary>
		[DefaultValue(false)]
		[EldevexDescriptionAttribute("SimpleBorder.InternalOpposite")]
		public bool InternalOpposite
		{
			get
			{
				return internalOpposite;
			}
			set
			{
				internalOpposite = value;
				if (host != null)
				{
					host.OnAdornmentDirty(lazyRecalc: false, redraw: false);
				}
			}
		}

		/// <summary>
		/// <para>Gets or sets <see cref="DravoTec.WinForms.Adornments.SimpleBorderType"/>.</para>
		/// </summary>
		/// <value>The value to set as <see cref="DravoTec.WinForms.Adornments.SimpleBorderType"/>.</value>
		[NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("SimpleBorder.Type")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(SimpleBorderType.Color)]
		public SimpleBorderType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				if (host != null)
				{
					host.OnAdornmentDirty(lazyRecalc: true, redraw: true);
				}
			}
		}

		/// <summary>
		/// <para>Indicates whether the value of <see cref='DravoTec.WinForms.Adornments.SimpleBorder.Color'/> property
		/// should be persisted.</para>
		/// </summary>
		/// <returns>true if <see cref='DravoTec.WinForms.Adornments.SimpleBorder.Color'/> property should be persisted; otherwise, false.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			// Only an explicitly set color is persisted; the host's fallback color never is.
			return !color.IsEmpty;
		}

		/// <summary>
		/// A Border item draws only the two edges across its docking direction; any other item or
		/// dock area gets all four sides.
		/// </summary>
		private BorderCoreFlag GetFlags(AdornmentItem item, DockArea docking)
		{
			if (item == AdornmentItem.Border)
			{
				switch (docking)
				{
					case DockArea.Left:
					case DockArea.Right:
						return BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Adjust;
					case DockArea.Top:
					case DockArea.Bottom:
						return BorderCoreFlag.Top | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
				}
			}
			return BorderCoreFlag.Top | BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
		}

		private BorderCoreType GetBorderType()
		{
			// Light and Dark map to single light or dark outer edges and have no reversed form;
			// any unknown type maps to an empty edge type.
			if (type == SimpleBorderType.Light)
			{
				return BorderCoreType.LightOuter;
			}
			switch (type)
			{
				case SimpleBorderType.Color:
					return BorderCoreType.Outer | BorderCoreType.Flat;
				case SimpleBorderType.Dark:
					return BorderCoreType.DarkOuter;
				case SimpleBorderType.SunkenOuter:
					return BorderCoreType.SunkenOuter;
				case SimpleBorderType.SunkenInner:
					return BorderCoreType.SunkenInner;
				case SimpleBorderType.RaisedOuter:
					return BorderCoreType.RaisedOuter;
				case SimpleBorderType.RaisedInner:
					return BorderCoreType.RaisedInner;
				case SimpleBorderType.Raised:
					return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.Etched:
					return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.Bump:
					return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.Sunken:
					return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;
				default:
					return default(BorderCoreType);
			}
		}

		/// <summary>
		/// Reverse types swap raised and sunken for each layer; Etched and Bump map to themselves,
		/// so InternalOpposite leaves them unchanged.
		/// </summary>
		private BorderCoreType GetReverseType()
		{
			if (type == SimpleBorderType.Light)
			{
				return BorderCoreType.LightOuter;
			}
			switch (type)
			{
				case SimpleBorderType.Color:
					return BorderCoreType.Outer | BorderCoreType.Flat;
				case SimpleBorderType.Dark:
					return BorderCoreType.DarkOuter;
				case SimpleBorderType.SunkenOuter:
					return BorderCoreType.RaisedOuter;
				case SimpleBorderType.SunkenInner:
					return BorderCoreType.RaisedInner;
				case SimpleBorderType.RaisedOuter:
					return BorderCoreType.SunkenOuter;
				case SimpleBorderType.RaisedInner:
					return BorderCoreType.SunkenInner;
				case SimpleBorderType.Raised:
					return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.Etched:
					return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.Bump:
					return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.Sunken:
					return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;
				default:
					return default(BorderCoreType);
			}
		}
	}
}
