/*
 * Turns doubles into text and back according to a chosen kind (plain, number, currency,
 * scientific, percentage, or one of several date/time kinds), a decimal count and an optional user
 * pattern. The kind and decimals produce a built-in .NET pattern that UpdateFormat stores in
 * customFormat whenever no user pattern is set, so formatting always reads that one field. Date
 * kinds treat the double as an OLE date and route through FormatDateTime. Whenever the kind,
 * decimals or pattern change, UpdateFormat asks the ambient host, if one is attached, to repaint.
 * Loading persisted state clears the old pattern first and rebuilds the built-in one at the end.
 */
using DravoTec.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace DravoTec.WinForms
{
    /// <summary>
    /// <para>This class implements a two-ways formatter for numbers and dates.</para>
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class ValueFormat : IPersistable, IRequiresAmbient
    {
        /// <summary>
        /// Host that receives repaint requests and supplies the ambient culture; while it is null,
        /// changes are applied without any repaint.
        /// </summary>
        IAmbient ambient;

        /// <summary>
        /// Only HasCustomFormat is used; when it is set, customFormat holds a user pattern and
        /// UpdateFormat leaves it alone.
        /// </summary>
        ValueFormatFlags flags;

        AxisFormat format;

        /// <summary>
        /// The pattern in effect: either the user pattern or the built-in one from GetFormatString,
        /// e.g. "C2" for Currency with two decimals.
        /// </summary>
        string customFormat;

        /// <summary>
        /// Appended to the numeric built-in patterns and ignored by the date kinds.
        /// </summary>
        int decimals;

        /// <summary>
        /// Position of the first ';' in a user pattern, or -1; FormatDateTime uses only the text
        /// before it when it is above zero.
        /// </summary>
        int separatorIndex;

        AmbientCulture culture;

        /// <summary>
        /// Extra flags ORed into every repaint request made by UpdateFormat.
        /// </summary>
        RepaintFlags affectedMargins;

        /// <summary>
        /// Constructs a new instance of the ValueFormat class.
        /// </summary>
        public ValueFormat()
        {
            // Builds the built-in pattern at once, so customFormat is not null after construction;
            // no repaint is possible yet.
            this.decimals = 0;
            this.UpdateFormat(false);
            this.separatorIndex = -1;
            this.culture = new AmbientCulture();
        }

        /// <summary>
        /// Used when the owner is known at creation; the public constructor leaves ambient null
        /// until SetAmbient is called.
        /// </summary>
        internal ValueFormat(IAmbient ambient) : this()
        {
            this.ambient = ambient;
        }

        void IPersistable.Serialize(bool saving, IPersistBase persist)
        {
            // Format and Decimals are read before the pattern, since the UpdateFormat call at the
            // end builds the built-in pattern from them.
            this.format = (AxisFormat)persist.Serialize("Format", this.format, AxisFormat.None);
            persist.Serialize("Decimals", ref this.decimals, 0);
            // With no user pattern, null is written, so the built-in pattern held in customFormat
            // is never saved as if it were a user pattern.
            if (saving && (this.flags & ValueFormatFlags.HasCustomFormat) == 0)
            {
                string text = null;
                persist.Serialize("CustomFormat", ref text);
            }
            else
            {
                if (!saving)
                {
                    // Old custom state is cleared before reading, so a stored null or empty
                    // pattern leaves the object on its built-in pattern.
                    customFormat = null;
                    separatorIndex = -1;
                    flags &= ~ValueFormatFlags.HasCustomFormat;
                }
                persist.Serialize("CustomFormat", ref customFormat);
                // An empty loaded pattern leaves HasCustomFormat cleared, so the built-in pattern
                // is rebuilt below.
                if (!saving && !string.IsNullOrEmpty(customFormat))
                {
                    flags |= ValueFormatFlags.HasCustomFormat;
                    separatorIndex = customFormat.IndexOf(';');
                }
            }
            this.culture.Serialize("Culture", saving, persist);
            if (!saving)
            {
                // Rebuilds the built-in pattern from the loaded kind and decimals, without
                // repainting during load.
                UpdateFormat(false);
            }
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
        }

        internal RepaintFlags AffectedMargins
        {
            get
            {
                return this.affectedMargins;
            }
            set
            {
                this.affectedMargins = value;
            }
        }

        /// <summary>
        /// '_' stands for "no pattern", so a first pattern is always seen as a change of kind. An
        /// empty customFormat also counts as no pattern.
        /// </summary>
        internal char FirstFormatChar()
        {
            if (!string.IsNullOrEmpty(customFormat))
            {
                return customFormat[0];
            }
            return '_';
        }

        /// <summary>
        /// When repaint is true, Layout_Positions is requested only if the pattern's first
        /// character changed: None to Number with 2 decimals turns "f2" into "N2" and adds it,
        /// while Decimals 2 to 3 keeps 'f' and does not.
        /// </summary>
        internal void UpdateFormat(bool repaint)
        {
            if ((this.flags & ValueFormatFlags.HasCustomFormat) != 0)
            {
                // The labels are still redrawn, since the custom pattern itself may have changed.
                if (repaint && ambient != null)
                {
                    ambient.Repaint(this.affectedMargins | RepaintFlags.Layout_Margins | RepaintFlags.Formats | RepaintFlags.Layout_Positions);
                }
                return;
            }
            // Read before customFormat is overwritten; after a user pattern is cleared it still
            // holds that pattern, so the comparison is against the pattern last in use.
            char previous = FirstFormatChar();
            customFormat = GetFormatString();
            if (repaint && ambient != null)
            {
                RepaintFlags repaintFlags = this.affectedMargins | RepaintFlags.Layout_Margins | RepaintFlags.Formats;
                if (FirstFormatChar() != previous)
                {
                    repaintFlags |= RepaintFlags.Layout_Positions;
                }
                ambient.Repaint(repaintFlags);
            }
        }

        /// <summary>
        /// Date kinds ignore decimals; an unknown kind falls back to the fixed-point pattern like
        /// None.
        /// </summary>
        string GetFormatString()
        {
            switch (format)
            {
                case AxisFormat.None:
                    return "f" + this.decimals;
                case AxisFormat.Number:
                    return "N" + this.decimals;
                case AxisFormat.Currency:
                    return "C" + this.decimals;
                case AxisFormat.Scientific:
                    return "E" + this.decimals;
                case AxisFormat.Percentage:
                    return "P" + this.decimals;
                case AxisFormat.Date:
                    return "d";
                case AxisFormat.LongDate:
                    return "D";
                case AxisFormat.Time:
                    return "T";
                case AxisFormat.DateTime:
                    return "G";
                default:
                    return "f" + this.decimals;
            }
        }

        string FormatNumber(double value, CultureInfo cultureInfo)
        {
            switch (format)
            {
                case AxisFormat.Percentage:
                    {
                        // CultureInfo.Clone gives a writable copy, so the percent layout change
                        // neither throws on a read-only culture nor alters the one returned by
                        // Culture.
                        cultureInfo = (CultureInfo)cultureInfo.Clone();
                        // Pattern 1 puts '%' straight after the number: 0.125 with "P1" gives
                        // "12.5%" where '.' is the decimal separator.
                        cultureInfo.NumberFormat.PercentPositivePattern = 1;
                        break;
                    }

                case AxisFormat.Date:
                case AxisFormat.LongDate:
                case AxisFormat.Time:
                case AxisFormat.DateTime:
                    {
                        // Date kinds go through FormatDateTime, which uses only the first ';'
                        // section of a user pattern.
                        return FormatDateTime(DrawingHelpers.FromOleDate(value), cultureInfo);
                    }
            }
            // Non-date values use the whole pattern, so a pattern with ';' sections is handled by
            // .NET's own section rules.
            return value.ToString(customFormat, cultureInfo);
        }

        /// <summary>
        /// Reverses FormatNumber for the built-in kinds; user patterns play no part. Invalid text
        /// makes double.Parse or DateTime.Parse throw. Leading whitespace is never allowed, while
        /// parentheses mark a negative, so "(5)" gives -5.
        /// </summary>
        double ParseNumber(string text, CultureInfo cultureInfo)
        {
            double divisor = 1;
            NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint;
            switch (format)
            {
                case AxisFormat.Number:
                    styles |= NumberStyles.AllowThousands;
                    break;
                case AxisFormat.Currency:
                    styles |= NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;
                    break;
                case AxisFormat.Scientific:
                    styles |= NumberStyles.AllowExponent;
                    break;
                case AxisFormat.Percentage:
                    {
                        // Everything from '%' onward is dropped, so "12.5 %" becomes "12.5 ",
                        // trailing white is allowed, and the result is 12.5 / 100 = 0.125.
                        int n = text.IndexOf('%');
                        if (n >= 0)
                        {
                            text = text.Substring(0, n);
                        }
                        styles |= NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands;
                        divisor = 100;
                        break;
                    }

                case AxisFormat.Date:
                case AxisFormat.LongDate:
                case AxisFormat.Time:
                case AxisFormat.DateTime:
                    {
                        // Parsed dates return as OLE dates, matching the doubles that FormatNumber
                        // expects for date kinds.
                        return DrawingHelpers.ToOleDate(DateTime.Parse(text, cultureInfo));
                    }
            }
            return double.Parse(text, styles, cultureInfo) / divisor;
        }

        internal ValueFormat Clone()
        {
            // References are copied, so the copy shares the same AmbientCulture object and ambient
            // host as this instance.
            return (ValueFormat)MemberwiseClone();
        }

        /// <summary>
        /// Formats with the built-in pattern even when a user pattern is set, then puts the user
        /// pattern and its separator index back.
        /// </summary>
        internal string FormatWithPattern(double value)
        {
            string savedFormat = customFormat;
            int savedIndex = this.separatorIndex;
            customFormat = this.GetFormatString();
            this.separatorIndex = -1;
            string result = FormatNumber(value);
            customFormat = savedFormat;
            this.separatorIndex = savedIndex;
            return result;
        }

        public override string ToString()
        {
            // Shows the kind's name, e.g. Currency, rather than the pattern in effect.
            return format.ToString();
        }

        [EldevexDescription("ValueFormat.CustomFormat")]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        public string CustomFormat
        {
            get
            {
                // With no user pattern, "" is returned, so the built-in pattern stored in the same
                // field stays hidden.
                if ((this.flags & ValueFormatFlags.HasCustomFormat) != 0)
                {
                    return customFormat;
                }
                return "";
            }
            set
            {
                // Clearing the pattern leaves its old text in customFormat until UpdateFormat
                // replaces it; null or "" gives '_' as the previous first character, so
                // Layout_Positions is then requested.
                customFormat = value;
                if (string.IsNullOrEmpty(customFormat))
                {
                    flags &= ~ValueFormatFlags.HasCustomFormat;
                    separatorIndex = -1;
                }
                else
                {
                    flags |= ValueFormatFlags.HasCustomFormat;
                    separatorIndex = customFormat.IndexOf(';');
                }
                this.UpdateFormat(true);
            }
        }

        [DefaultValue(AxisFormat.None)]
        [EldevexDescription("ValueFormat.Format")]
        [NotifyParentProperty(true)]
        public AxisFormat Format
        {
            get
            {
                return this.format;
            }
            set
            {
                // No equality check is made, so setting the same value still repaints.
                this.format = value;
                UpdateFormat(true);
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("ValueFormat.Decimals")]
        [DefaultValue(0)]
        public int Decimals
        {
            get
            {
                return decimals;
            }
            set
            {
                this.decimals = value;
                UpdateFormat(true);
            }
        }

        /// <summary>
        /// Converts a number into a string by using this format.
        /// </summary>
        /// <param name="d">The number to be converted.</param>
        /// <returns>A string holding the conversion result.</returns>
        public string FormatNumber(double d)
        {
            return FormatNumber(d, Culture);
        }

        /// <summary>
        /// Converts a DateTime object to a string by using this format.
        /// </summary>
        /// <param name="dt">The DateTime object to be converted.</param>
        /// <returns>A string holding the conversion result.</returns>
        public string FormatDateTime(System.DateTime dt)
        {
            return FormatDateTime(dt, Culture);
        }

        /// <summary>
        /// Converts a DateTime object to a string by using this format.
        /// </summary>
        /// <param name="dt">The DateTime object to be converted.</param>
        /// <param name="format">A provider for culture-specific formatting.</param>
        /// <returns>A string holding the conversion result.</returns>
        public string FormatDateTime(System.DateTime dt, IFormatProvider format)
        {
            // An index of 0, a pattern starting with ';', fails this test, so the whole pattern is
            // used.
            if ((this.separatorIndex > 0))
            {
                return dt.ToString(customFormat.Substring(0, this.separatorIndex), format);
            }
            return dt.ToString(customFormat, format);
        }

        /// <summary>
        /// Converts a number using the current format into a double value.
        /// </summary>
        /// <param name="s">The number as a string.</param>
        /// <returns>A double holding the conversion result.</returns>
        public double Parse(string s)
        {
            return ParseNumber(s, Culture);
        }

        /// <summary>
        /// Gets/sets the culture used to format and parse values.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Globalization.CultureInfo Culture
        {
            get
            {
                // The culture is resolved by AmbientCulture from the current ambient host, so it
                // can differ before and after SetAmbient.
                return this.culture.Get(ambient);
            }
            set
            {
                this.culture.Set(value);
            }
        }

        /// <summary>
        /// Gets whether this format represents either a date or a time.
        /// </summary>
        [Browsable(false)]
        public bool IsDateTime
        {
            get
            {
                // Relies on the declaration order of AxisFormat, with every kind from Date onward
                // being a date or time kind.
                return format >= AxisFormat.Date;
            }
        }

        /// <summary>
        /// Gets whether this format represents a date.
        /// </summary>
        [Browsable(false)]
        public bool IsDate
        {
            get
            {
                return (format == AxisFormat.Date || format == AxisFormat.LongDate);
            }
        }

        /// <summary>
        /// Gets whether this format represents a time.
        /// </summary>
        [Browsable(false)]
        public bool IsTime
        {
            get
            {
                // DateTime counts as a time as well as a date/time kind, while IsDate covers only
                // Date and LongDate.
                return (format == AxisFormat.Time || format == AxisFormat.DateTime);
            }
        }

        /// <summary>
        /// Gets whether this format represents a percentage.
        /// </summary>
        [Browsable(false)]
        public bool IsPercentage
        {
            get
            {
                return format == AxisFormat.Percentage;
            }
        }

        [System.Flags]
        enum ValueFormatFlags
        {
            HasCustomFormat = 1
        }
    }
}
