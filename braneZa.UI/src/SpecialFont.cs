/*
 * Wraps one installed font family for a font picker, pairing it with a symbol flag and a point
 * size. A drawable Font is built from them on first request and cached in a field, so later reads
 * return the same instance and a different size needs a new SpecialFont.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI
{
    /// <summary>
    /// Summary description for SpecialFont
    /// </summary>
    public class SpecialFont
    {
        /// <summary>
        /// The constructor only stores its arguments and creates no Font, so the cost of building
        /// one is put off until FontType is first read.
        /// </summary>
        public SpecialFont(System.Drawing.FontFamily fontFamily, bool special, int fontSize)
        {
            this._fontFamily = fontFamily;
            this._fontSize = fontSize;
            this._symbol = special;
        }

        /// <summary>
        /// The flag is fixed at construction; ComboFontItems sets it when the family name matches
        /// its symbol-font list.
        /// </summary>
        public bool Symbol
        {
            get
            {
                return this._symbol;
            }
        }

        public System.Drawing.Font FontType
        {
            get
            {
                // The first style the family supports, tried in the order Regular, Bold, Italic,
                // Strikeout, Underline, sets the style of the cached Font; e.g. a family offering
                // only Bold and Italic yields a Bold Font. If none is available, the getter
                // returns null and the next read tries again.
                if (this._font == null)
                {
                    if (_fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                    {
                        // The Font is built from the family name and the integer size, which the
                        // Font constructor takes as points.
                        _font = new Font(FontName, _fontSize);
                    }
                    else if (_fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold))
                    {
                        _font = new Font(FontName, _fontSize, System.Drawing.FontStyle.Bold);
                    }
                    else if (_fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Italic))
                    {
                        _font = new Font(FontName, _fontSize, System.Drawing.FontStyle.Italic);
                    }
                    else if (_fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Strikeout))
                    {
                        _font = new Font(FontName, _fontSize, System.Drawing.FontStyle.Strikeout);
                    }
                    else if (_fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Underline))
                    {
                        _font = new Font(FontName, _fontSize, System.Drawing.FontStyle.Underline);
                    }
                }

                return this._font;
            }
        }

        public string FontName
        {
            get
            {
                return this._fontFamily.Name;
            }
        }

        private System.Drawing.FontFamily _fontFamily;
        private System.Drawing.Font _font;
        private bool _symbol;
        private int _fontSize;
    }
}
