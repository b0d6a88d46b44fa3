/*
 * Paints a gradient fill into a rectangle with GDI+ brushes, based on a list of colors and
 * optional lists of positions and factors. RecalcLayout stores the layout area, and Draw later
 * uses it as the rectangle the gradient is laid over. Draw picks one of two blend schemes: a
 * ColorBlend when there are more than two colors, otherwise a factor Blend built from the
 * positions, factors or EffectArea. It then builds a linear, angled or radial brush from the
 * gradient type. Public setters notify the host so it repaints, and ColorFrom and ColorTo fall
 * back to the host's ambient frame colors while unset.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
    [global::System.ComponentModel.TypeConverter(typeof(global::DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
    public class GradientBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment
    {
        /// <summary>
        /// Percentage of the gradient length over which the color changes. The default three-point
        /// blend puts its middle stop here, so 20 means the full change is reached 20% of the way
        /// along.
        /// </summary>
        private const int DefaultEffectArea = 20;

        /// <summary>
        /// Degrees, used only by the Angled gradient type.
        /// </summary>
        private const float DefaultAngle = 45;

        public GradientBackground()
            : this(GradientType.Vertical)
        {
        }

        public GradientBackground(GradientType type)
        {
            // The collection starts empty, so ColorFrom and ColorTo read as Color.Empty and fall
            // back to the host's ambient colors until they are set.
            this.colors_ = new ColorCollection();
            this.type_ = type;
            this.angle_ = DefaultAngle;
            this.effectArea_ = DefaultEffectArea;
        }

        public override string ToString()
        {
            return "Gradient";
        }

        /// <summary>
        /// The same calls serve both directions. Each value is passed in together with its key and
        /// default, and the result is assigned back, so after loading the collections may be new
        /// instances and positions_ or factors_ may be null.
        /// </summary>
        void IPersistable.Serialize(bool serializing, IPersistBase persister)
        {
            this.type_ = (GradientType)persister.Serialize("Type", this.type_, GradientType.Vertical);
            persister.Serialize("Angle", ref this.angle_, DefaultAngle);
            persister.Serialize("EffectArea", ref this.effectArea_, DefaultEffectArea);
            this.colors_ = (ColorCollection)persister.Serialize("Colors", this.colors_, null, ObjFlags.InnerObject | ObjFlags.CreateObject);
            this.positions_ = (FloatCollection)persister.Serialize("Position", this.positions_, null, ObjFlags.InnerObject | ObjFlags.CreateObject);
            this.factors_ = (FloatCollection)persister.Serialize("Factor", this.factors_, null, ObjFlags.InnerObject | ObjFlags.CreateObject);
        }

        /// <summary>
        /// Paints the background.
        /// </summary>
        public void Draw(Graphics g, Rectangle r, Color clrExternal)
        {
            // Wraps the caller's Graphics and routes the fill through the explicit IAdornment.Draw
            // as a Background item, using default AdornmentInfo apart from the external color.
            GraphicsEx gx = new GraphicsEx(g);
            AdornmentInfo info = new AdornmentInfo();
            info.clrExternal = clrExternal;
            PaintInfo paint = new PaintInfo();
            paint.adornment = this;
            paint.gx = gx;
            ((IAdornment)this).Draw(AdornmentItem.Background, gx, ref r, ref info, ref paint);
            // Detaches the caller's Graphics from the wrapper once painting is done.
            gx.Graphics = null;
        }

        AdornmentFlags IAdornment.Draw(AdornmentItem adornment, IGraphicsEx g, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paint)
        {
            // clip is the rectangle that sets the gradient's geometry, while r is the area
            // actually filled. The two differ when layout stored a larger drawing area.
            Rectangle clip = r;
            ColorBlend colorBlend = null;
            // Without PseudoClipping, the stored area keeps its size but its origin is shifted by
            // r and the offset. For example, an area X of 100 with r.X 40 and ptOffset.X 10 gives
            // clip.X 50. With PseudoClipping but not Clipping, the gradient is fitted to r. With
            // both flags set, the stored area is used unchanged.
            if (!this.backgroundArea_.IsEmpty)
            {
                clip = this.backgroundArea_;
                if ((paint.paintBar & PaintBar.PseudoClipping) == PaintBar.None)
                {
                    clip.X = this.backgroundArea_.X - (r.X + info.ptOffset.X);
                    clip.Y = this.backgroundArea_.Y - (r.Y + info.ptOffset.Y);
                }
                else if ((paint.paintBar & PaintBar.Clipping) == PaintBar.None)
                {
                    clip = r;
                }
            }
            // A GDI+ gradient brush cannot be built over a rectangle of zero width or height, so
            // nothing is painted.
            if (clip.Width == 0 || clip.Height == 0)
                return AdornmentFlags.SkipNext;
            Blend blend = null;
            Color[] presetColors = null;
            // With more than two colors, a ColorBlend spreads all of them across the gradient, and
            // the factor Blend path is not used.
            if (this.colors_.Count > 2)
            {
                presetColors = new Color[this.colors_.Count];
                this.colors_.CopyTo(presetColors, 0);
                float[] pos;
                // User positions are used only when there is exactly one per color. Otherwise they
                // are ignored here.
                if (this.positions_ != null && this.positions_.Count == presetColors.Length)
                {
                    pos = new float[this.positions_.Count];
                    this.positions_.CopyTo(pos, 0);
                }
                else
                {
                    pos = new float[presetColors.Length];
                    // Evenly spaced stops. For example, 4 colors give a step of 1/3 and positions
                    // 0, 0.333, 0.667 and 1.
                    float step = 1.0f / (pos.Length - 1);
                    for (int i = 0; i < pos.Length; i++)
                        pos[i] = i * step;
                    // Forces the last stop to exactly 1, since GDI+ requires preset positions to
                    // end at 1.0 and the repeated float step may fall short.
                    pos[pos.Length - 1] = 1;
                }
                colorBlend = new ColorBlend(presetColors.Length);
                colorBlend.Colors = presetColors;
                colorBlend.Positions = pos;
            }
            else
            {
                // With two or fewer colors, the gradient runs from ColorFrom to ColorTo, and an
                // optional Blend shapes how fast it changes.
                float[] pos = null;
                float[] factors = null;
                if (this.positions_ != null)
                {
                    pos = new float[this.positions_.Count];
                    this.positions_.CopyTo(pos, 0);
                }
                else if (this.effectArea_ != 100)
                {
                    // With EffectArea 20 this gives {0, 0.2, 1}. When EffectArea is 100, no
                    // default is made and the brush keeps its plain linear falloff.
                    pos = new float[] { 0, this.effectArea_ / 100f, 1 };
                }
                if (this.factors_ != null)
                {
                    factors = new float[this.factors_.Count];
                    this.factors_.CopyTo(factors, 0);
                }
                else if (this.effectArea_ != 100)
                {
                    // Paired with the default positions, these factors move from the start color
                    // to the end color by the middle stop and then hold the end color.
                    factors = new float[] { 0, 1, 1 };
                }
                // User and default lists may be mixed, but the Blend is applied only when the two
                // lengths match. Otherwise the brush uses its default falloff.
                if (factors != null && pos != null && factors.Length == pos.Length)
                {
                    blend = new Blend(pos.Length);
                    blend.Factors = factors;
                    blend.Positions = pos;
                }
            }
            Brush brush = null;
            // Read through the public properties so that the host's ambient colors apply when the
            // stored colors are empty.
            Color from = this.ColorFrom;
            Color to = this.ColorTo;
            bool radial = false;
            switch (this.type_)
            {
            case GradientType.Horizontal:
            case GradientType.Vertical:
            case GradientType.BackwardDiagonal:
            case GradientType.ForwardDiagonal:
                LinearGradientMode mode = LinearGradientMode.Horizontal;
                switch (this.type_)
                {
                case GradientType.Horizontal: mode = LinearGradientMode.Horizontal; break;
                case GradientType.Vertical: mode = LinearGradientMode.Vertical; break;
                case GradientType.BackwardDiagonal: mode = LinearGradientMode.BackwardDiagonal; break;
                case GradientType.ForwardDiagonal: mode = LinearGradientMode.ForwardDiagonal; break;
                }
                // When a ColorBlend is set below, its colors replace the from/to pair given here.
                LinearGradientBrush linear = new LinearGradientBrush(clip, from, to, mode);
                // Only one of blend and colorBlend can be non-null, since each is built in a
                // separate branch above.
                if (blend != null)
                    linear.Blend = blend;
                else if (colorBlend != null)
                    linear.InterpolationColors = colorBlend;
                brush = linear;
                break;
            case GradientType.Angled:
                // The final true lets the angle scale with the rectangle's aspect ratio.
                LinearGradientBrush corner = new LinearGradientBrush(clip, from, to, this.angle_, true);
                if (blend != null)
                    corner.Blend = blend;
                else if (colorBlend != null)
                    corner.InterpolationColors = colorBlend;
                brush = corner;
                break;
            case GradientType.Radial:
                // The radial brush covers only the ellipse inscribed in clip, so the corners
                // outside it get no color from this brush.
                Rectangle rCircle = clip;
                GraphicsPath path = new GraphicsPath();
                path.AddEllipse(rCircle);
                PathGradientBrush pathGradientBrush = new PathGradientBrush(path);
                if (blend != null)
                    pathGradientBrush.Blend = blend;
                else if (colorBlend != null)
                    pathGradientBrush.InterpolationColors = colorBlend;
                brush = pathGradientBrush;
                // The edge of the ellipse takes the start color and the center takes the end
                // color.
                pathGradientBrush.SurroundColors = new Color[]{from};
                pathGradientBrush.CenterColor = to;
                // The brush has already been built from the path, so the path is released here.
                path.Dispose();
                radial = true;
                break;
            }
            // A gradient type not handled above paints nothing.
            if (brush == null)
                return AdornmentFlags.SkipNext;
            // Fills r with the start color first, so the corners outside the radial ellipse match
            // its edge.
            if (radial)
            {
                SolidBrush solid = new SolidBrush(from);
                g.FillRectangle(solid, r);
                solid.Dispose();
            }
            // Fills r rather than clip, so r shows its part of a gradient laid out over clip.
            g.FillRectangle(brush, r);
            brush.Dispose();
            // Every path through this method returns SkipNext.
            return AdornmentFlags.SkipNext;
        }

        void IAdornment.RecalcLayout(AdornmentItem adornment, ref Rectangle r, ref Rectangle rDraw, int iAdornmentLevel)
        {
            // Records the layout area that Draw uses as its gradient rectangle. Until this runs
            // the field is empty, and Draw fits the gradient to r.
            this.backgroundArea_ = rDraw;
        }

        void IAdornment.GetInternalOffset(IAdornment ad, DockArea dock, out int offset, out int delta)
        {
            // The gradient takes no space, so it adds no offset for any other adornment.
            offset = delta = 0;
        }

        AdornmentFlags IAdornment.Flags
        {
            get { return AdornmentFlags.Default; }
        }

        IAdornmentHost IAdornment.Host
        {
            set
            {
                // The host is passed on to the color collection as well.
                this.host_ = value;
                this.colors_.adornmentHost = value;
            }
            get
            {
                return this.host_;
            }
        }

        /// <summary>
        /// The getter and the setter both use the first color, so setting and reading back
        /// round-trip.
        /// </summary>
        Color IAdornment.Color
        {
            get
            {
                // Unlike the public ColorFrom, this reads the stored first color with no ambient
                // fallback, and its setter does not notify the host.
                return this.colors_.ColorFrom;
            }
            set
            {
                this.colors_.ColorFrom = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string AssemblyName
        {
            get
            {
                // Reports the name of the assembly that defines the runtime type. The setter
                // ignores its value, and ShouldSerializeAssemblyName keeps this out of designer
                // output.
                return this.GetType().Assembly.GetName().Name;
            }
            set
            {
            }
        }



        [global::System.ComponentModel.NotifyParentProperty(true)]
        [EldevexDescription("GradientBackground.ColorFrom")]
        public Color ColorFrom
        {
            get
            {
                // An empty first color means unset, so the host frame's BackColorFrom is returned
                // when a host and an ambient frame exist.
                Color color = this.colors_.ColorFrom;
                if (((color.IsEmpty))
                    && this.host_ != null
                    && this.host_.FrameAmbient != null)
                {
                    return this.host_.FrameAmbient.GetElementColor(ElementColor.BackColorFrom);
                }
                return color;
            }
            set
            {
                // Writes slot 0, adding it if the list is empty, then asks the host to repaint.
                this.colors_.ColorFrom = value;
                if (this.host_ != null)
                    this.host_.OnAdornmentDirty(false, false);
            }
        }

        [global::System.ComponentModel.NotifyParentProperty(true)]
        [EldevexDescription("GradientBackground.ColorTo")]
        public Color ColorTo
        {
            get
            {
                // ColorTo is the last color only when there are at least two. With a single color
                // it reads as empty and falls back to the ambient BackColorTo.
                Color color = this.colors_.ColorTo;
                if (color.IsEmpty
                    && this.host_ != null
                    && this.host_.FrameAmbient != null)
                {
                    return this.host_.FrameAmbient.GetElementColor(ElementColor.BackColorTo);
                }
                return color;
            }
            set
            {
                this.colors_.ColorTo = value;
                if (this.host_ != null)
                    this.host_.OnAdornmentDirty(false, false);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ColorCollection Colors 
        {
            get
            {
                return this.colors_;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public FloatCollection Position
        {
            get
            {
                // Reading this creates an empty collection. With two or fewer colors, an empty
                // positions list gives Draw a zero-length positions array, which replaces the
                // EffectArea default, so no Blend is applied unless Factor is also empty.
                if (this.positions_ == null)
                    this.positions_ = new FloatCollection();
                return this.positions_;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public FloatCollection Factor
        {
            get
            {
                // Created lazily like Position. An empty list likewise replaces the default {0, 1,
                // 1} factors in Draw.
                if (this.factors_ == null)
                    this.factors_ = new FloatCollection();
                return this.factors_;
            }
        }

        /// <summary>
        /// Gets or sets the gradient angle.
        /// </summary>
        [DefaultValue(45f), global::System.ComponentModel.NotifyParentProperty(true)]
        [EldevexDescription("GradientBackground.Angle")]
        public float Angle
        {
            get
            {
                return this.angle_;
            }
            set
            {
                this.angle_ = value;
                if (this.host_ != null)
                    this.host_.OnAdornmentDirty(false, false);
            }
        }

        [DefaultValue(GradientType.Vertical), global::System.ComponentModel.NotifyParentProperty(true)]
        [EldevexDescription("GradientBackground.Type")]
        public GradientType Type
        {
            get
            {
                return this.type_;
            }
            set
            {
                this.type_ = value;
                if (this.host_ != null)
                    this.host_.OnAdornmentDirty(false, false);
            }
        }

        [EldevexDescription("GradientBackground.Type")]
        [DefaultValue(DefaultEffectArea), global::System.ComponentModel.NotifyParentProperty(true)]
        public int EffectArea
        {
            get
            {
                return this.effectArea_;
            }
            set
            {
                // Clamps to the range 0 to 100. For example, 150 becomes 100 and -5 becomes 0.
                this.effectArea_ = Math.Min(value, 100);
                this.effectArea_ = Math.Max(this.effectArea_, 0);
                if (this.host_ != null)
                    this.host_.OnAdornmentDirty(false, false);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeColorFrom()
        {
            // Follows the designer's ShouldSerialize and Reset pattern. The first color is written
            // only when it exists and is not empty.
            if (this.colors_.Count == 0) return false;
            return this.colors_[0] != Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetColorFrom()
        {
            if (this.colors_.Count != 0)
                this.colors_[0] = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeColorTo()
        {
            int count = this.colors_.Count;
            // With fewer than two colors there is no separate end color to write.
            if (count <= 1) return false;
            return this.colors_[count - 1] != Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetColorTo()
        {
            int count = this.colors_.Count;
            // Clears only the last slot, and only when it is distinct from the first.
            if (count > 1)
                this.colors_[count - 1] = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAssemblyName()
        {
            return false;
        }

        /// <summary>
        /// Holds the gradient colors as boxed Color values in an ArrayList. Index 0 is the start
        /// color, and the last item is the end color once there are at least two.
        /// </summary>
        public class ColorCollection : ICollection
        {
            internal IAdornmentHost adornmentHost;
            internal ArrayList items;

            public ColorCollection()
            {
                this.items = new ArrayList();
            }

            /// <summary>
            /// Gets or sets the color by index.
            /// </summary>
            /// <param name="n">Index</param>
            /// <returns>Color</returns>
            public Color this[int n]
            {
                get
                {
                    // Reading past the end returns Color.Empty instead of throwing.
                    if (n < this.items.Count)
                        return (Color)this.items[n];
                    return Color.Empty; // no more
                }
                set
                {
                    // Writing past the end pads with empty colors. For example, setting index 3 on
                    // an empty list adds four items and sets the last one.
                    while (this.items.Count <= n)
                        this.items.Add(Color.Empty);
                    this.items[n] = value;
                }
            }

            internal Color ColorFrom
            {
                get
                {
                    if (this.items.Count > 0)
                        return (Color)this.items[0];
                    return Color.Empty;
                }
                set
                {
                    // Adds the first item when the list is empty, so the start color always lands
                    // at index 0.
                    if (this.items.Count > 0)
                        this.items[0] = value;
                    else
                        this.items.Add(value);
                }
            }

            internal Color ColorTo
            {
                get
                {
                    if (this.items.Count > 1)
                        return (Color)this.items[this.items.Count - 1];
                    return Color.Empty;
                }
                set
                {
                    // An empty list is first padded with an empty start color, so the end color
                    // lands at index 1 and does not become the start color. With one item, the
                    // value is appended. With more, the last item is overwritten: [A, B, C] with X
                    // set gives [A, B, X].
                    if (this.items.Count == 0)
                        this.items.Add(Color.Empty);
                    if (this.items.Count > 1)
                        this.items[this.items.Count - 1] = value;
                    else
                        this.items.Add(value);
                }
            }

            internal Color[] Array
            {
                get
                {
                    // Returns a typed copy of the colors.
                    return (Color[])this.items.ToArray(typeof(Color));
                }
            }
        
            public void Clear()
            {
                this.items.Clear();
            }

            public void Add(Color color)
            {
                this.items.Add(color);
            }

            void ICollection.CopyTo(System.Array array, int index)
            {
                this.items.CopyTo(array, index);
            }

            public int Count
            {
                get
                {
                    return this.items.Count;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return this.items.IsSynchronized;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this.items.SyncRoot;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            /// <summary>
            /// Draw uses this to copy the colors into the array for a ColorBlend. The array must
            /// have room from index onward.
            /// </summary>
            public void CopyTo(Color[] array, int index)
            {
                this.items.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Float list used for blend positions and factors, stored boxed in an ArrayList with the
        /// same padding rules as the color list.
        /// </summary>
        public class FloatCollection : ICollection
        {
            internal ArrayList items;

            public FloatCollection()
            {
                this.items = new ArrayList();
            }

            public float this[int n]
            {
                get
                {
                    if (n < this.items.Count)
                        return (float)this.items[n];
                    return 0; // no more
                }
                set
                {
                    // Writing past the end pads with 0f. For example, setting index 2 on an empty
                    // list gives [0, 0, value].
                    while (this.items.Count <= n)
                        this.items.Add(0f);
                    this.items[n] = value;
                }
            }
        
            public void Clear()
            {
                this.items.Clear();
            }

            public void Add(float f)
            {
                this.items.Add(f);
            }

            void ICollection.CopyTo(Array array, int index)
            {
                this.items.CopyTo(array, index);
            }

            public int Count
            {
                get
                {
                    return this.items.Count;
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return this.items.IsSynchronized;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this.items.SyncRoot;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            public void CopyTo(float[] array, int index)
            {
                this.items.CopyTo(array, index);
            }
        }

        #region Private fields.

        /// <summary>
        /// Color collection
        /// </summary>
        private ColorCollection colors_;

        /// <summary>
        /// Blend positions from 0 to 1. Null until Position is read or a load supplies it, and Draw
        /// then uses its generated defaults.
        /// </summary>
        private FloatCollection positions_;

        /// <summary>
        /// Blend factors paired with the positions. Null means Draw generates defaults from
        /// EffectArea.
        /// </summary>
        private FloatCollection factors_;

        /// <summary>
        /// Last layout area from RecalcLayout. It is empty until layout runs, and Draw then fits
        /// the gradient to its own rectangle.
        /// </summary>
        private Rectangle backgroundArea_;

        /// <summary>
        /// Adornment host.
        /// </summary>
        private IAdornmentHost host_;

        /// <summary>
        /// Gradient type.
        /// </summary>
        private GradientType type_;

        /// <summary>
        /// Gradient angle, as used on Windows GDI+.
        /// </summary>
        private float angle_;

        /// <summary>
        /// Effect area, in percentage.
        /// </summary>
        private int effectArea_;

        #endregion

        /// <summary>
        /// No resources are held between calls, because Draw disposes every brush and path it
        /// creates.
        /// </summary>
        void System.IDisposable.Dispose()
        {
        }

    }
}
