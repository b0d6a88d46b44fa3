/*
 * Supplies the number and date format choices for a format combo box and converts between those
 * choices and .NET format strings. FormatUtils holds parallel lists of types, labels, examples and
 * images, which ComboFormatItems zips by index into FormatItem entries. FormatUtils also maps a
 * FormatType to a standard format string and back, recognises simple custom patterns such as
 * "$#,###.00" or "#,###.00%", builds tooltips by formatting a sample value, and counts decimal
 * places. Each list property builds a fresh ArrayList on every read.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Media;

using TorriRa.UI.Properties;

namespace TorriRa.UI
{
	/// <summary>
	/// Summary description for FormatItem.
	/// </summary>
	public class FormatItem
	{
	    public static readonly int ImageSizeForDisplay = 24;

        private FormatUtils.FormatType _formatType;
        private string _formatName;
        private string _formatExample;
        private Image _formatImage;

		public FormatItem(FormatUtils.FormatType formatType, string formatName, string formatExample, Image formatImage)
		{
            this._formatType = formatType;
            this._formatName = formatName;
            this._formatExample = formatExample;
            this._formatImage = formatImage;
		}

        public FormatUtils.FormatType FormatType
        {
            get
            {
                return this._formatType;
            }
        }

        public string FormatName
        {
            get
            {
                return this._formatName;
            }
        }

        public string FormatExample
        {
            get
            {
                return this._formatExample;
            }
        }

        public Image FormatImage
        {
            get
            {
                return this._formatImage;
            }
            set
            {
                _formatImage = value;
            }
        }
	}
	
	public class ComboFormatItems
	{
        private ArrayList _comboFormatItems;
        
        public ComboFormatItems()
        {
            _comboFormatItems = new ArrayList();
            CreateComboFormatItems();
        }
        
        public ArrayList ComboFormats
        {
            get
            {
                return _comboFormatItems;
            }
        }
        
        /// <summary>
        /// The count comes from the display-name list while the other three lists are read at the
        /// same index, so all four must keep the same length and order. Custom has no entry and
        /// never becomes a combo item. Each list property rebuilds its ArrayList, so every pass
        /// allocates four new lists.
        /// </summary>
        private void CreateComboFormatItems()
        {
            for (int i = 0; i < FormatUtils.FormatDisplayNameList.Count; i++)
            {
                _comboFormatItems.Add(new FormatItem((FormatUtils.FormatType)FormatUtils.FormatTypeList[i],
                                                        (string)FormatUtils.FormatDisplayNameList[i],
                                                        (string)FormatUtils.FormatExampleList[i],
                                                        (System.Drawing.Image)FormatUtils.FormatImageList[i]));
            }
        }
    }

    /// <summary>
    /// Summary description for FormatUtils.
    /// </summary>
    public static class FormatUtils
    {
        /// <summary>
        /// Custom is the fallback that ConvertFormatToFormatType returns for a string it cannot
        /// classify.
        /// </summary>
        public enum FormatType
        {
            General,
            Number,
            Currency,
            Percentage,
            Scientific,
            LongDate,
            ShortDate,
            LongTime,
            ShortTime,
            Expression,
            Custom
        }

        public static ArrayList FormatDisplayNameList
        {
            get
            {
                // ShortDate comes before LongDate here, matching FormatTypeList and
                // FormatImageList rather than the enum order.
                string[] displayNameList = { 
                    "General",
                    "Number",
                    "Currency",
                    "Percentage",
                    "Scientific",
                    "Short Date",
                    "Long Date",
                    "Short Time",
                    "Long Time",
                    "Expression..."       
                };

                return new ArrayList(displayNameList);
            }
        }

        public static ArrayList FormatExampleList
        {
            get
            {
                // The examples are fixed strings shown beside each label, not produced by
                // formatting a value.
                string[] exampleList = { 
                    "No Specific Format",
                    "3.10",
                    "$3.10",
                    "309.51%",
                    "3.10E+00",
                    "1/3/1900",
                    "Tuesday,January 03,1900",
                    "2:16 AM",
                    "2:16:59 AM",
                    "Expression..."
                };

                return new ArrayList(exampleList);
            }
        }

        public static ArrayList FormatTypeList
        {
            get
            {
                FormatType[] typeList = { FormatType.General,
                                            FormatType.Number,
                                            FormatType.Currency,
                                            FormatType.Percentage,
                                            FormatType.Scientific,
                                            FormatType.ShortDate,
                                            FormatType.LongDate,
                                            FormatType.ShortTime,
                                            FormatType.LongTime,
                                            FormatType.Expression,
                                            };

                return new ArrayList(typeList);
            }
        }

        public static ArrayList FormatImageList
        {
            get
            {
                // Short Time and Long Time share one image.
                System.Drawing.Image[] imageList = { 
                                            Resources.General32x32,
                                            Resources.Number32x32,
                                            Resources.Currency32x32,
                                            Resources.Percentage32x32,
                                            Resources.Scientific32x32,
                                            Resources.ShortDate32x32,
                                            Resources.LongDate32x32,
                                            Resources.Time32x32,
                                            Resources.Time32x32,
                                            Resources.Expression32x32
                                        };
                return new ArrayList(imageList);
            }
        }

        /// <summary>
        /// Gives the spaced label for the two-word types and Expression. Other values use the enum
        /// name; e.g. Number gives "Number" and Custom gives "Custom".
        /// </summary>
        public static string GetFormatDisplayName(FormatType formatType)
        {
            switch (formatType)
            {
                case FormatType.ShortDate:
                    return "Short Date";
                case FormatType.LongDate:
                    return "Long Date";
                case FormatType.ShortTime:
                    return "Short Time";
                case FormatType.LongTime:
                    return "Long Time";
                case FormatType.Expression:
                    return "Expression...";
                default:
                    return formatType.ToString();
            }
        }

        /// <summary>
        /// Maps to a single-letter standard specifier. General, Expression and Custom all give an
        /// empty string, which ConvertFormatToFormatType reads back as General.
        /// </summary>
        public static string ConvertFormatTypeToFormat(FormatType formatType)
        {
            switch (formatType)
            {
                case FormatType.General:
                    return "";
                case FormatType.Currency:
                    return "C";
                case FormatType.Scientific:
                    return "E";
                case FormatType.Number:
                    return "N";
                case FormatType.Percentage:
                    return "P";
                case FormatType.LongDate:
                    return "D";
                case FormatType.ShortDate:
                    return "d";
                case FormatType.LongTime:
                    return "T";
                case FormatType.ShortTime:
                    return "t";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Standard specifiers are matched first. Case matters where date and time letters differ:
        /// "d" is ShortDate and "D" is LongDate, while "D0" and "d0" count as Number. A string
        /// starting with "=" is Expression. Anything else is trimmed and tested as a simple
        /// pattern; e.g. "$ #,###.00" loses the "$", trims to "#,###.00", passes isNumeric and
        /// gives Currency.
        /// </summary>
        public static FormatType ConvertFormatToFormatType(string format)
        {
            switch(format)
            {
                case "G":
                case "g":
                case "":
                    return FormatType.General;
                case "C":
                case "c":
                    return FormatType.Currency;
                case "E":
                case "e":
                    return FormatType.Scientific;
                case "N":
                case "n":
                case "F":
                case "f":
                case "D0":
                case "d0":
                    return FormatType.Number;
                case "P":
                case "p":
                case "P0":
                case "p0":
                    return FormatType.Percentage;
                case "d":
                    return FormatType.ShortDate;
                case "D":
                    return FormatType.LongDate;
                case "t":
                    return FormatType.ShortTime;
                case "T":
                    return FormatType.LongTime;
                default:
                    if (isExpression(format))
                    {
                        return FormatType.Expression;
                    }
                    break;
            }
            
            // ok could be a custom row format... check for 
            // $#,###      - Currency
            // $#,###.00   - Currency
            // #,###       - Number
            // #,###.00    - Number            
            // #,###.00%   - Percentage
            format = format.Trim();

            // Only one marker is tried: a string starting with "$" is never tested as a plain
            // Number, so "$abc" falls through to Custom.
            if (format.StartsWith("$"))
            {
                format = format.Substring(1);
                format = format.Trim();

                if (isNumeric(format))
                {
                    return FormatType.Currency;
                }
            }
            else if (format.EndsWith("%"))
            {
                // Remove drops only the final character; e.g. "#,###.00 %" becomes "#,###.00"
                // after trimming and gives Percentage.
                format = format.Remove(format.Length - 1);
                format = format.Trim();

                if (isNumeric(format))
                {
                    return FormatType.Percentage;
                }
            }
            else if (isNumeric(format))
            {
                return FormatType.Number;
            }
            
            return FormatType.Custom;
        }

        /// <summary>
        /// Expands standard numeric specifiers, compared in upper case, into patterns that
        /// splitNumeric can count decimals in; e.g. "c" gives "#,###.00" (two places) and "P0"
        /// gives "#,###" (none). Other strings come back unchanged.
        /// </summary>
        public static string ConvertFormatToCustomFormatString(string format)
        {
            switch(format.ToUpper())
            {
                case "C":
                    return "#,###.00";
                case "N":
                    return "#,###.00";
                case "F":
                    return "#,00";
                case "D0":
                    return "#";
                case "P":
                    return "#,###.00";
                case "P0":
                    return "#,###";
                default:
                    return format;
            }
        }

        /// <summary>
        /// Splits at the first "." only. With no dot, secondPart keeps the value the caller passed
        /// in, so callers pass string.Empty; e.g. "#,###.00" gives "#,###" and "00".
        /// </summary>
        public static void splitNumeric(string format, ref string firstPart, ref string secondPart)
        {
            if (format.Equals(string.Empty))
            {
                firstPart = string.Empty;
                secondPart = string.Empty;
            }
            else
            {
                int i = format.IndexOf(".");

                if (i == -1)
                {
                    firstPart = format;
                }
                else
                {
                    firstPart = format.Substring(0, i);
                    secondPart = format.Substring(i+1);
                }
            }
        }

        /// <summary>
        /// Returns the label of the detected type, followed by an example unless the type is
        /// General or Expression. The letters D, T, F and U in any case format the current date and
        /// time. Every other format is applied to the integer 1234, and any exception from
        /// string.Format just drops the example; e.g. "N" gives "Number (eg. 1,234.00)" under a
        /// culture that groups with commas.
        /// </summary>
        public static string GetFormatTooltip(string format)
        {
            // The format is embedded in a composite format item; e.g. "N" becomes "{0:N}".
            string formatString = "{0:" + format + "}";
            FormatType formatType = ConvertFormatToFormatType(format);
            string exampleString = string.Empty;

            if (!formatType.Equals(FormatType.General) && !formatType.Equals(FormatType.Expression))
            {
                switch(format.ToUpper())
                {
                    case "D":
                    case "T":
                    case "F":                        
                    case "U":
                        // use date and time for example
                        exampleString = string.Format(formatString, System.DateTime.Now);
                        exampleString = "(eg. " + exampleString + ")";
                        break;
                    default:
                        try
                        {
                            exampleString = string.Format(formatString, 1234);
                            exampleString = "(eg. " + exampleString + ")";
                        }
                        catch
                        {
                            exampleString = string.Empty;
                        }
                        break;
                }
                
            }

            if (!exampleString.Equals(string.Empty))
            {
                return GetFormatDisplayName(formatType) + " " + exampleString;
            }

            return GetFormatDisplayName(formatType);
        }
        
        /// <summary>
        /// Counts decimal places only for Currency, Number and Percentage and returns 0 otherwise.
        /// The format is trimmed, expanded, stripped of a trailing "%" and split at the dot; e.g.
        /// "C" gives "#,###.00" and 2, "#,###.00%" gives 2, and "$#,###.000" gives 3.
        /// </summary>
        public static int getFormatDecimalPlaces(string format)
        {
            format = format.Trim();
            FormatType formatType = FormatUtils.ConvertFormatToFormatType(format);

            if (formatType.Equals(FormatType.Currency) ||
                        formatType.Equals(FormatType.Number) ||
                        formatType.Equals(FormatType.Percentage))
            {
                format = ConvertFormatToCustomFormatString(format).TrimEnd('%').TrimEnd();
                string formatFirst = string.Empty;
                string formatSecond = string.Empty;
                FormatUtils.splitNumeric(format, ref formatFirst, ref formatSecond);

                return formatSecond.Length;
            }

            return 0;
        }

        /// <summary>
        /// A string counts as an expression when its first character is "=".
        /// </summary>
        private static bool isExpression(string expression)
        {
            expression.Trim();

            if (expression.Substring(0,1).Equals("="))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Accepts an integer part of exactly "#" or "#,###", optionally followed by a fractional
        /// part checked by the loop. For example, "#", "#,###" and "#,###.00" pass, while "0.00"
        /// and "##,###" fail on their integer part.
        /// </summary>
        private static bool isNumeric(string format)
        {
            string formatFirst = string.Empty;
            string formatSecond = string.Empty;
            splitNumeric(format, ref formatFirst, ref formatSecond);

            if (formatFirst.Equals("#")  || formatFirst.Equals("#,###"))
            {
                if (formatSecond.Equals(string.Empty))
                {
                    // # or #,###
                    return true;
                }
                else
                {
                    for (int i = 0; i < formatSecond.Length-1; i++)
                    {
                        if (!formatSecond.Substring(i, 1).Equals("0"))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            
            return false;
        }
    }
}
