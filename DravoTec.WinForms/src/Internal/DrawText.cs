/*
 * Draws plain or tag-marked rich text through an IGraphicsEx, optionally rotated, using a
 * StringFormat and brush that the DrawText instance owns. When the RichText style is set, the
 * string is wrapped in a root element and parsed as XML into a RichTextLayout of fragments, each
 * with its own font, brush and measured width. The public DrawString overloads then place those
 * fragments left to right from an aligned start. Plain text goes to the private DrawString
 * helpers, which call DrawStringAngle whenever the angle is nonzero. Several overloads change sf
 * or brush for one call and restore them afterwards, so overlapping calls on one instance would
 * see each other's temporary settings. Dispose releases the brush, the format and any cached
 * layout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DravoTec.WinForms.Internal
{
    public class DrawText : IDisposable
    {
        #region private

        /// <summary>
        /// Shared by every draw and measure call; overloads change Alignment or LineAlignment for
        /// one call and then put the old value back.
        /// </summary>
        private StringFormat sf;
        /// <summary>
        /// Default text brush, replaced by the Color setter and swapped out for one call by the
        /// DrawString overload that takes a colour.
        /// </summary>
        private SolidBrush brush;
        /// <summary>
        /// Layout of the last rich text; SetTextFragments reuses it when the text matches, and the
        /// rich drawing paths release and null it after each draw.
        /// </summary>
        private RichTextLayout textFragments;
        /// <summary>
        /// Rotation in degrees, set from escapement as negated tenths, so an escapement of 900
        /// gives -90.
        /// </summary>
        private float angle;
        /// <summary>
        /// When true and angle is nonzero, rectangle drawing rotates about the rectangle's centre
        /// instead of the plain DrawStringAngle call.
        /// </summary>
        private bool rotateCenter;
        private bool richtext;

        /// <summary>
        /// Splits a marked-up string into an ordered list of fragments; the total width is the sum
        /// of fragment widths and the height is the tallest fragment. Enumeration yields
        /// TextFragment objects in source order.
        /// </summary>
        private class RichTextLayout : IEnumerable
        {
            private ArrayList fragments;
            private Size fullSize;
            private string text;
            private Font baseFont;

            /// <summary>
            /// Recognised tags are i, b, u and s, which add a style to the current font, and font,
            /// whose color and face attributes change brush and family. A start tag saves the
            /// current state on a stack and the matching end tag restores it. Wrapping the text in
            /// an "a" element lets several top-level runs parse as one document. On malformed
            /// input, the XmlException ends parsing and the fragments read so far are kept.
            /// </summary>
            public RichTextLayout(string text, Brush brush, Font font, IGraphicsEx gx)
            {
                // parse the text
                XmlTextReader xtr = new XmlTextReader(new StringReader(@"<a>" + text + "</a>"));

                // A font tag pushes the brush and then the font, so its end tag pops the font
                // first and then the brush; style tags push only a font.
                Stack stack = new Stack();

                this.baseFont = font;
                this.text = text;
                this.fragments = new ArrayList();
                this.fullSize = new Size(0, 0);

                // Lowercasing with the invariant culture makes tag matching independent of case
                // and UI culture, so "<B>" is treated as "b".
                var ci = System.Globalization.CultureInfo.InvariantCulture;

                try
                {
                    while (xtr.Read())
                    {
                        // Skips declarations so that Name is empty only for text and whitespace
                        // nodes, which become fragments.
                        if (xtr.NodeType != XmlNodeType.Whitespace && xtr.NodeType != XmlNodeType.SignificantWhitespace)
                            xtr.MoveToContent();
                        // The wrapping "a" element also has a name, so it reaches the else branch,
                        // matches no tag and is ignored.
                        string tag = xtr.Name.ToLower(ci);
                        // An empty name marks a text or whitespace node, which becomes a fragment
                        // with the font and brush active at that point.
                        if (tag.Length == 0)
                        {
                            TextFragment fragment = new TextFragment();
                            fragment.text = xtr.Value;
                            fragment.font = font;
                            fragment.brush = brush;

                            // calculate info about text fragment
                            Size size = this.Measure(gx.Graphics, fragment.text, font);
                            // Only the width is kept per fragment, because fragments are laid side
                            // by side and the total width is their sum.
                            fragment.width = size.Width;

                            // add fragment to index
                            this.fragments.Add(fragment);

                            // add width to total size
                            fullSize.Width += fragment.width;
                            // Height is the tallest fragment; for example, runs of heights 14 and
                            // 18 give 18.
                            if (size.Height > fullSize.Height)
                                fullSize.Height = size.Height;
                        }
                        else if (!xtr.IsEmptyElement)
                        {
                            // Self-closing elements such as "<b/>" are skipped by the check above,
                            // so they push nothing and cannot unbalance the stack.
                            if (tag == "i")
                                this.ApplyStyle(xtr, stack, ref font, FontStyle.Italic);
                            else if (tag == "b")
                                this.ApplyStyle(xtr, stack, ref font, FontStyle.Bold);
                            else if (tag == "u")
                                this.ApplyStyle(xtr, stack, ref font, FontStyle.Underline);
                            else if (tag == "s")
                                this.ApplyStyle(xtr, stack, ref font, FontStyle.Strikeout);
                            else if (tag == "font")
                            {
                                // End tags take the else branch and restore the state saved by
                                // their start tag.
                                if (xtr.IsStartElement())
                                {
                                    string color = xtr.GetAttribute("color");
                                    stack.Push(brush);
                                    stack.Push(font);
                                    if (color != null)
                                    {
                                        try
                                        {
                                            // If ParseColor throws XmlException, the enclosing
                                            // brush stays in use for this element.
                                            Color clr = DrawingHelpers.ParseColor(color);
                                            brush = new SolidBrush(clr);
                                        }
                                        catch (XmlException)
                                        {
                                        }
                                    }

                                    string face = xtr.GetAttribute("face");
                                    if (face != null)
                                    {
                                        // Keeps the current point size and style and changes only
                                        // the family.
                                        font = new Font(face, font.SizeInPoints, font.Style);
                                    }
                                }
                                else
                                {
                                    font = (Font)stack.Pop();
                                    brush = (Brush)stack.Pop();
                                }
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                }
                // Reached both after a full read and after a parse error.
                xtr.Close();
            }

            /// <summary>
            /// Disposes each fragment font that is not the caller's base font, which belongs to the
            /// caller. Setting fragments to null makes a second call do nothing.
            /// </summary>
            public void Release()
            {
                if (fragments != null)
                {
                    foreach (TextFragment f in fragments)
                    {
                        if (f.font != baseFont)
                            f.font.Dispose();
                    }
                    fragments = null;
                }
            }

            /// <summary>
            /// On a start tag, the style is ORed into a new font derived from the current one, so
            /// nested "&lt;b&gt;&lt;i&gt;" yields bold italic. On an end tag, the font saved by the
            /// start tag comes back off the stack.
            /// </summary>
            private void ApplyStyle(XmlTextReader xtr, Stack stack, ref Font font, FontStyle fontStyle)
            {
                if (xtr.IsStartElement())
                {
                    stack.Push(font);
                    font = new Font(font, font.Style | fontStyle);
                }
                else
                {
                    font = (Font)stack.Pop();
                }
            }

            /// <summary>
            /// Measures the whole string as one character range with trailing spaces counted, so a
            /// fragment ending in a space keeps that space's width and the next fragment starts
            /// after it. Empty text returns Size.Empty and adds nothing to the layout.
            /// </summary>
            private Size Measure(Graphics gx, string text, Font font)
            {
                if (text.Length == 0)
                    return Size.Empty;
                StringFormat sf = new StringFormat();
                sf.Trimming = StringTrimming.None;
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                RectangleF rect = new RectangleF(0, 0, 1000, 1000);
                CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, text.Length) };
                Region[] regions = new Region[1];

                sf.SetMeasurableCharacterRanges(ranges);

                regions = gx.MeasureCharacterRanges(text, font, rect, sf);
                rect = regions[0].GetBounds(gx);
                // Adding 1 before truncating gives a whole-pixel size at least as large as the
                // bounds; for example, a right edge of 42.3 becomes 43.
                return new Size((int)(rect.Right + 1), (int)(rect.Bottom + 1));
            }

            public Size TextSize
            {
                get
                {
                    return this.fullSize;
                }
            }

            public string SourceText
            {
                get
                {
                    return this.text;
                }
            }

            /// <summary>
            /// Must not be used after Release, which sets the list to null.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return fragments.GetEnumerator();
            }

            #region TextFragment

            public class TextFragment
            {
                public string text;
                public Brush brush;
                public Font font;
                /// <summary>
                /// Pixel width from Measure, used to advance the x position of the next fragment.
                /// </summary>
                public int width;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Copies angle, rotation mode, rich-text flag and a clone of the format, but creates a new
        /// brush of the given colour; the cached layout is not carried over.
        /// </summary>
        public DrawText(DrawText reference, System.Drawing.Color clr)
        {
            angle = reference.angle;
            rotateCenter = reference.rotateCenter;
            sf = (StringFormat)reference.sf.Clone();
            brush = new SolidBrush(clr);
            richtext = reference.richtext;
        }

        public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment,
           DrawTextStyles styles, int escapement, int orientation)
        {
            // Escapement is in tenths of a degree and negated; for example, 450 gives -45.
            this.angle = (float)(-escapement / 10.0);
            this.rotateCenter = false;

            this.richtext = ((styles & DrawTextStyles.RichText) != 0);

            // Only right alignment with RightAlignBug and no rotation uses a GenericTypographic
            // base with FitBlackBox, LineLimit and NoClip cleared. Every other combination starts
            // from a default StringFormat.
            if ((alignment == StringAlignment.Far) && ((styles & DrawTextStyles.RightAlignBug) != 0) && (this.angle == 0))
            {
                sf = new StringFormat(StringFormat.GenericTypographic);
                sf.FormatFlags &= ~(StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit | StringFormatFlags.NoClip);
            }
            else if ((alignment == StringAlignment.Far) && ((styles & DrawTextStyles.RightAlignBug) != 0) && angle != 0)
                sf = new StringFormat();
            else
                sf = new StringFormat();

            sf.Alignment = alignment;
            sf.Trimming = StringTrimming.None;
            if ((styles & DrawTextStyles.NoClipping) != 0)
                sf.FormatFlags |= StringFormatFlags.NoClip;

            // NoWrap is set unless WordBreak is given without SingleLine, so WordBreak together
            // with SingleLine still does not wrap.
            if ((styles & DrawTextStyles.SingleLine) != 0 || (styles & DrawTextStyles.WordBreak) == 0)
                sf.FormatFlags |= StringFormatFlags.NoWrap;
            sf.LineAlignment = lineAlignment;

            this.brush = new SolidBrush(color);
        }
        /// <summary>
        /// Defaults to single-line text with no rotation.
        /// </summary>
        public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment) :
                this(color, alignment, lineAlignment, DrawTextStyles.SingleLine)
        {
        }
        public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment,
           DrawTextStyles styles) :
                this(color, alignment, lineAlignment, styles, 0, 0)
        {
        }

        public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment,
           DrawTextStyles style, int escapement, int orientation, bool rotateCenter) :
                this(color, alignment, lineAlignment, style, escapement, orientation)
        {
            // Assigned after the chained constructor, which sets rotateCenter to false.
            this.rotateCenter = rotateCenter;
        }

        public Color Color
        {
            get
            {
                return this.brush.Color;
            }
            set
            {
                // The brush is replaced only when the colour changes, and the old brush is
                // disposed first.
                if ((this.brush == null) || (this.brush.Color != value))
                {
                    if (this.brush != null)
                        this.brush.Dispose();
                    this.brush = new SolidBrush(value);
                }
            }
        }

        public StringAlignment Alignment
        {
            get
            {
                return sf.Alignment;
            }
        }

        public StringAlignment LineAlignment
        {
            get
            {
                return sf.LineAlignment;
            }
        }

        public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r, Color clrText)
        {
            // An empty colour draws with the current brush; any other colour gets a temporary
            // brush, which is disposed afterwards before the original brush is restored.
            if (!clrText.IsEmpty)
            {
                var brushWas = this.brush;
                this.brush = new SolidBrush(clrText);
                this.DrawString(gx, font, s, ref r);
                this.brush.Dispose();
                this.brush = brushWas;
            }
            else
            {
                this.DrawString(gx, font, s, ref r);
            }
        }

        public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r, StringAlignment newlineAlignment)
        {
            // LineAlignment is overridden for this call only and restored afterwards.
            StringAlignment previousAlignment = sf.LineAlignment;
            sf.LineAlignment = newlineAlignment;
            DrawString(gx, font, s, ref r);
            sf.LineAlignment = previousAlignment;
        }

        public void DrawString(IGraphicsEx gx, Font font, string s, Point p, StringAlignment newlineAlignment)
        {
            StringAlignment previousAlignment = sf.LineAlignment;
            sf.LineAlignment = newlineAlignment;
            DrawString(gx, font, s, p);
            sf.LineAlignment = previousAlignment;
        }

        private void DrawString(IGraphicsEx gx, Font font, Brush textBrush, string text, Point pt)
        {
            // A nonzero angle sends the text through DrawStringAngle at the point; zero uses the
            // ordinary point DrawString.
            if (angle != 0)
            {
                gx.DrawStringAngle(text, font, textBrush, pt, this.sf, angle);
            }
            else
            {
                gx.DrawString(text, font, textBrush, pt.X, pt.Y, this.sf);
            }
        }
        public void DrawString(IGraphicsEx gx, Font font, string text, Point pt)
        {
            // Rich text is laid out as one block aligned at pt, and each fragment is drawn with
            // DrawStringAngle, passing pt, even when the angle is zero.
            if (this.richtext && text.Length > 0)
            {
                SetTextFragments(text, this.brush, font, gx);
                Rectangle r;
                // Must run before Alignment is forced to Near below, because CalcAlignment reads
                // the caller's alignment.
                this.CalcAlignment(pt, this.textFragments.TextSize, out r);
                StringAlignment alignment = this.sf.Alignment;
                // Each fragment rectangle is exactly as wide as its text, so Near keeps runs from
                // shifting inside their own rectangles.
                this.sf.Alignment = StringAlignment.Near;

                foreach (RichTextLayout.TextFragment fragment in this.textFragments)
                {
                    r.Width = fragment.width;
                    gx.DrawStringAngle(fragment.text, fragment.font,
                        fragment.brush, r, this.sf, angle, pt);
                    r.X += fragment.width;
                }
                this.sf.Alignment = alignment;
                // The layout is released after the draw. A layout left cached by GetTextBounds for
                // the same text is reused by SetTextFragments.
                this.textFragments.Release();
                this.textFragments = null;
            }
            else
                this.DrawString(gx, font, this.brush, text, pt);
        }

        /// <summary>
        /// The block keeps r's vertical position and height, while its x position comes from the
        /// alignment. For example, with r.X 10, r.Right 110 and width 40, centring gives (120 - 40)
        /// / 2 = 40. Far alignment puts the right edge at r.Right, and Near leaves r.X unchanged.
        /// </summary>
        public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle r)
        {
            if (this.richtext && text.Length > 0)
            {
                SetTextFragments(text, this.brush, font, gx);
                Rectangle rect = r;
                Size size = this.textFragments.TextSize;
                rect.Width = size.Width;
                StringAlignment alignment = this.sf.Alignment;

                switch (alignment)
                {
                    case StringAlignment.Center:
                        rect.X = (r.X + r.Right - rect.Width) / 2;
                        break;
                    case StringAlignment.Far:
                        rect.X = r.Right - rect.Width;
                        break;
                }

                Point pt;
                // The pivot is r's centre only when rotated with rotateCenter; otherwise
                // Point.Empty selects the private rectangle helper for each fragment.
                if (this.angle != 0 && this.rotateCenter)
                {
                    pt = new Point((r.X + r.Right) / 2, (r.Y + r.Bottom) / 2);
                }
                else
                    pt = Point.Empty;

                this.sf.Alignment = StringAlignment.Near;

                foreach (RichTextLayout.TextFragment fragment in this.textFragments)
                {
                    rect.Width = fragment.width;
                    if (pt.IsEmpty)
                        this.DrawString(gx, fragment.font, fragment.brush, fragment.text, rect);
                    else
                        gx.DrawStringAngle(fragment.text, fragment.font,
                           fragment.brush, rect, this.sf, angle, pt);
                    // Advances by the measured width so the next fragment starts where this one
                    // ended.
                    rect.X += fragment.width;
                }
                this.sf.Alignment = alignment;
                this.textFragments.Release();
                this.textFragments = null;
            }
            else
                this.DrawString(gx, font, this.brush, text, r);
        }

        private void DrawString(IGraphicsEx gx, Font font, Brush textBrush, string text, Rectangle rect)
        {
            // With rotateCenter, the pivot is the rectangle's centre; otherwise DrawStringAngle is
            // called without a pivot.
            if (this.angle != 0)
            {
                if (this.rotateCenter)
                {
                    Point center = new Point((rect.X + rect.Right) / 2, (rect.Y + rect.Bottom) / 2);
                    gx.DrawStringAngle(text, font, textBrush, rect, this.sf, this.angle, center);
                }
                else
                {
                    gx.DrawStringAngle(text, font, textBrush, rect, this.sf, this.angle);
                }
            }
            else
            {
                gx.DrawString(text, font, textBrush, rect, this.sf);
            }
        }
        /// <summary>
        /// A new layout is built only when none is cached or the text differs, and the old one is
        /// released first. Reuse is keyed on the text string alone.
        /// </summary>
        private void SetTextFragments(string text, Brush textBrush, Font font, IGraphicsEx gx)
        {
            if (!(this.textFragments != null && textFragments.SourceText == text))
            {
                if (this.textFragments != null)
                {
                    this.textFragments.Release();
                }
                this.textFragments = new RichTextLayout(text, textBrush, font, gx);
            }
        }

        /// <summary>
        /// Size comes from the rich layout or from MeasureString, and CalcAlignment places it
        /// around pt in boundingRectangle. Returns null when unrotated; otherwise returns the four
        /// corners, clockwise from top-left, rotated by angle about pt. For rich text the layout
        /// stays cached.
        /// </summary>
        public Point[] GetTextBounds(IGraphicsEx gx, Font font, string text, Point pt, out Rectangle boundingRectangle)
        {
            Size size;
            if (richtext)
            {
                SetTextFragments(text, this.brush, font, gx);
                size = this.textFragments.TextSize;
            }
            else
            {
                SizeF szF = gx.MeasureString(text, font);
                size = szF.ToSize();
            }
            this.CalcAlignment(pt, size, out boundingRectangle);
            
            if (angle == 0)
                return null;

            Point[] outline = new Point[4];

            // top left
            outline[0] = new Point(boundingRectangle.Left, boundingRectangle.Top);
            // top right
            outline[1] = new Point(boundingRectangle.Right, boundingRectangle.Top);
            // bottom right
            outline[2] = new Point(boundingRectangle.Right, boundingRectangle.Bottom);
            // bottom left
            outline[3] = new Point(boundingRectangle.Left, boundingRectangle.Bottom);

            Matrix rotation = new Matrix();

            // Translating to pt, rotating and translating back rotates the corners about pt rather
            // than about the origin.
            rotation.Translate(pt.X, pt.Y);
            rotation.Rotate(angle);
            rotation.Translate(-pt.X, -pt.Y);
            rotation.TransformPoints(outline);
            rotation.Dispose();
            return outline;
        }

        /// <summary>
        /// Places a box of the given size relative to pt according to both alignments. For example,
        /// pt (100, 50), size 41x20 and Center on both axes give x = 100 - 21 = 79 and y = 50 - 10
        /// = 40.
        /// </summary>
        private void CalcAlignment(Point pt, Size size, out Rectangle rect)
        {
            rect = new Rectangle(0, 0, size.Width, size.Height);
            var alignment = sf.Alignment;
            switch (alignment)
            {
                case StringAlignment.Near:
                    rect.X = pt.X;
                    break;
                case StringAlignment.Center:
                    rect.X = pt.X - (size.Width + 1) / 2;
                    break;
                case StringAlignment.Far:
                    rect.X = pt.X - size.Width;
                    break;
            }

            var lineAlignment = sf.LineAlignment;
            switch (lineAlignment)
            {
                case StringAlignment.Near:
                    rect.Y = pt.Y;
                    break;
                case StringAlignment.Center:
                    rect.Y = pt.Y - (size.Height + 1) / 2;
                    break;
                case StringAlignment.Far:
                    rect.Y = pt.Y - size.Height;
                    break;
            }
        }

        /// <summary>
        /// Drops everything from each '&lt;' through the next '&gt;' and copies all other
        /// characters, so "a&lt;b&gt;c&lt;/b&gt;" gives "ac". A '&lt;' with no later '&gt;' ends
        /// the output there, and entities are left as written.
        /// </summary>
        public static string RichTextToPlainText(string text)
        {
            int length = text.Length;

            StringBuilder sb = new StringBuilder(length);

            int i = 0;
            while (i < length)
            {
                char c = text[i];
                if (c == '<')
                {
                    int tagEnd = text.IndexOf('>', i + 1);
                    if (tagEnd >= 0)
                        i = tagEnd;
                    else
                        break;
                }
                else
                    sb.Append(c);
                i++;
            }
            return sb.ToString();
        }


        #region IDisposable Support

        /// <summary>
        /// Fonts passed in by callers are not disposed here, because Release skips each layout's
        /// base font.
        /// </summary>
        public void Dispose()
        {
            if (this.brush != null)
            {
                this.brush.Dispose();
            }
            if (sf != null)
            {
                this.sf.Dispose();
            }
            if (this.textFragments != null)
            {
                textFragments.Release();
            }
        }

        #endregion IDisposable Support
    }
}
