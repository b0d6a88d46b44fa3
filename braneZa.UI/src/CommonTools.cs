using System;
using System.Collections;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TorriRa.Sdk.Interop;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;
using System.Windows;
using Color = System.Drawing.Color;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;
using Rectangle = System.Drawing.Rectangle;
using ImageSource = System.Windows.Media.ImageSource;

namespace TorriRa.UI {
    public class CommonTools {
        /// <summary>
        /// Verify whether the given string only contains [a-zA-Z]
        /// </summary>
        public static bool IsAlpha(string strToCheck) {
            // An empty string has nothing outside the class, so it counts as alphabetic. The same
            // holds for the alphanumeric and whole-number checks.
            Regex regex = new Regex("[^a-zA-Z]");
            return !regex.IsMatch(strToCheck);
        }

        /// <summary>
        /// Verify whether the given string only contains [a-zA-Z0-9]
        /// </summary>
        public static bool IsAlphaNumeric(string strToCheck) {
            Regex regex = new Regex("[^a-zA-Z0-9]");
            return !regex.IsMatch(strToCheck);
        }

        /// <summary>
        /// Verify whether the given string contains a valid integer
        /// </summary>
        public static bool IsInteger(string strNumber) {
            Regex objNotIntPattern = new Regex("[^0-9-]");
            // The first pattern rejects any character other than digits and minus. The second
            // requires an optional leading minus followed by at least one digit, so "-" alone and
            // "1-2" fail.
            Regex objIntPattern = new Regex("^-[0-9]+$|^[0-9]+$");
            return !objNotIntPattern.IsMatch(strNumber) && objIntPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// Verify whether the given string contains a valid natural number
        /// </summary>
        public static bool IsNaturalNumber(string strNumber) {
            Regex objNotNaturalPattern = new Regex("[^0-9]");
            // The second pattern is unanchored, so it only requires a nonzero digit somewhere.
            // "007" passes, while "0" and an empty string fail.
            Regex objNaturalPattern = new Regex("0*[1-9][0-9]*");
            return !objNotNaturalPattern.IsMatch(strNumber) && objNaturalPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// Verify whether the given string contains a valid number 
        /// (leading -, integers and decimals)
        /// </summary>
        public static bool IsNumber(string strNumber) {
            Regex objNotNumberPattern = new Regex("[^0-9.-]");
            // These patterns reject a second dot or a second minus anywhere. "1.2.3" and "--1"
            // fail even though the character filter allows them.
            Regex objTwoDotPattern = new Regex("[0-9]*[.][0-9]*[.][0-9]*");
            Regex objTwoMinusPattern = new Regex("[0-9]*[-][0-9]*[-][0-9]*");
            // The real pattern accepts forms such as "-5", ".5", "-.5" and "12.5", and needs at
            // least one digit at the end. "5." does not match it.
            String strValidRealPattern = "^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
            String strValidIntegerPattern = "^[-]?[0-9]+$";
            Regex objNumberPattern = new Regex("(" + strValidRealPattern + ")|(" + strValidIntegerPattern + ")");

            return !objNotNumberPattern.IsMatch(strNumber) &&
                    !objTwoDotPattern.IsMatch(strNumber) &&
                    !objTwoMinusPattern.IsMatch(strNumber) &&
                    objNumberPattern.IsMatch(strNumber);
        }

        /// <summary>
        /// Verify whether the given string contains a valid positive number 
        /// (no leading -, allow integers and decimals)
        /// </summary>
        public static bool IsPositiveNumber(string numberAsString) {
            Regex objNotPositiveNumberPattern = new Regex("[^0-9.]");
            // The second alternative is unanchored at the start, so the character filter and the
            // two-dot check do the remaining rejection.
            Regex objValidPositiveNumberPattern = new Regex("^[.][0-9]+$|[0-9]*[.]*[0-9]+$");
            Regex objTwoDotPattern = new Regex("[0-9]*[.][0-9]*[.][0-9]*");

            return !objNotPositiveNumberPattern.IsMatch(numberAsString) &&
                    objValidPositiveNumberPattern.IsMatch(numberAsString) &&
                    !objTwoDotPattern.IsMatch(numberAsString);
        }

        /// <summary>
        /// Verify whether the given string contains a valid whole number
        /// </summary>
        public static bool IsWholeNumber(string strNumber) {
            Regex objNotWholePattern = new Regex("[^0-9]");
            return !objNotWholePattern.IsMatch(strNumber);
        }

        /// <summary>
        /// Check to see if the given expression type is one of the following numeric expression type:
        /// ExpressionType.Float,
        /// ExpressionType.Integer
        /// </summary>
        public static bool IsNumericType(ExpressionType type) {
            switch (type) {
                case ExpressionType.Float:
                case ExpressionType.Integer:
                    return true;
                case ExpressionType.String:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check to see if the given type name is one of the numeric .NET types
        /// </summary>
        public static bool IsNumericType(String type) {
            if(type != null){
                // Type names are compared as full names such as "System.Int32". Aliases like "int"
                // and type names qualified with an assembly don't match.
                if (type.Equals(typeof(Int16).ToString()) ||
                    type.Equals(typeof(Int32).ToString()) ||
                    type.Equals(typeof(Int64).ToString()) ||
                    type.Equals(typeof(UInt16).ToString()) ||
                    type.Equals(typeof(UInt32).ToString()) ||
                    type.Equals(typeof(UInt64).ToString()) ||
                    type.Equals(typeof(Double).ToString()) ||
                    type.Equals(typeof(Decimal).ToString()) ||
                    type.Equals(typeof(Single).ToString()) ||
                    type.Equals(typeof(Byte).ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsNumericField(Field field) {
            return field != null && IsNumericType(field.TypeName);
        }

        /// <summary>
        /// Measure the specified string drawn with a 12pt Arial font.
        /// </summary>
        /// <param name="measureString">The String to measure.</param>
        /// <returns>This method returns a Size structure that represents the 
        /// size, in the current unit, of the string.</returns>
        public static SizeF MeasureString(string measureString) {
            //create a bitmap to use for the graphics object
            PaintEventArgs e = new PaintEventArgs(Graphics.FromImage(new Bitmap(200, 200)), new Rectangle());
            Font drawFont = new Font("Arial", 12);
            return e.Graphics.MeasureString(measureString, drawFont);
        }

        internal static bool ReverseDictionarySearch<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TValue value, out TKey key) where TValue : class {
            foreach (KeyValuePair<TKey, TValue> kvp in dictionary) {
                // Values are compared by reference because the type is constrained to a class.
                // Equal but distinct objects are not found. The first match in enumeration order
                // wins.
                if (kvp.Value == value) {
                    key = kvp.Key;
                    return true;
                }
            }
            key = default(TKey);
            return false;
        }

        internal static BitmapImage ConvertWin32ImageToWPF(System.Drawing.Image image, ImageFormat imageFormat) {
            BitmapImage result = new BitmapImage();
            // The stream stays open and is handed to the image as its source. Its position is
            // reset to the start after Save.
            Stream ms = new MemoryStream();
            image.Save(ms, imageFormat);
            ms.Position = 0;
            result.BeginInit();
            result.StreamSource = ms;
            result.EndInit();
            return result;
        }

        internal static ImageSource GetImageFromBase64String(string imageString) {
            if (string.IsNullOrEmpty(imageString)) {
                return null;
            }
            // Invalid Base64 throws here rather than returning null.
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(imageString));
            return BitmapFrame.Create(ms);
        }

        internal static string ConvertColorToColorString(Color color) {
            if (color == Color.Empty) {
                return null;
            }
            return ColorTranslator.ToHtml(color);
        }

        internal static string ConvertWPFColorToHtml(System.Windows.Media.Color color) {
            string result = string.Empty;
            string colorString = color.ToString();
            // WPF colours print as "#AARRGGBB". The alpha pair is dropped, so "#FF112233" becomes
            // "#112233".
            if (colorString.Length == 9) {
                result = "#" + colorString.Substring(3, colorString.Length - 3);
            }
            else if (colorString.Length == 7) {
                result = colorString;
            }
            else {
                result = ColorTranslator.ToHtml(Color.Black);
            }
            return result;
        }

        internal static int GetNewSelectedIndexOnListViewItemRemove(int removedItemsCount, int greatestIndex, int newItemsCount) {
            // Worked example: with the last two items selected, greatest index 2 and two removed,
            // (2 + 1) - 2 = 1. That is then capped at the last valid index of the new list.
            greatestIndex = (greatestIndex + 1) - removedItemsCount;//the index of the next item after the last item in the selection
            return greatestIndex < 0 ? -1 : Math.Min(greatestIndex, newItemsCount - 1); //MIN: (on scenario 3-6) if the last two items where selected, then we don't want to go past the end of the list (2 is the greatest Index, with 0 being orgin, and the removedItemsCount at the time of SelectionChanged was 2 -->  (2 + 1) - 2 = 1 
        }

        internal static T FindFirstAncestor<T>(IReportLink reportLink) where T: class, IReportLink
        {
            // The search starts at the parent, so the link itself is never returned. Null means no
            // ancestor of that type exists.
            IReportLink ancestor = reportLink.ParentElement;
            while (ancestor != null)
            {
                if (ancestor is T)
                {
                    break;
                }
                reportLink = ancestor;
                ancestor = reportLink.ParentElement;
            }
            return ancestor as T;
        }

        internal static T FindFirstAncestor<T>(FrameworkElement element) where T : FrameworkElement {
            T ancestor;
            // The element itself is checked first. It is returned when it is already of type T.
            do {
                ancestor = element as T;
                element = element.Parent as FrameworkElement;
            } while (element != null && ancestor == null);
            return ancestor;
        }

        internal static string GetUIFriendlyType(IMetaDataProperty typeProperty) {
            if (typeProperty == null) {
                return null;
            }
            return GetUIFriendlyType(typeProperty.Value.DisplayValue);
        }

        internal static string GetUIFriendlyType(string typeString) {
            if (typeString == null) {
                return null;
            }
            const string RDL_PREFIX = "RDL.";
            string result;
            // A leading "RDL." namespace is removed before the display name is chosen.
            if (typeString.StartsWith(RDL_PREFIX)) {
                result = typeString.Remove(0, RDL_PREFIX.Length);
            }
            else {
                result = typeString;
            }

            switch (result) {
                case "DataSet":
                    return UITags.Query;
                case "DataSource":
                    return UITags.Connection;
            }
            return result;
        }

        internal static bool IsOleDBProviderExist(string providerName) {
            // for the OleDB provider string based in XLS/Text/Access + versions
            bool exist = false;

            try {
                Guid guid;
                // The provider counts as present whenever the lookup doesn't throw. Any exception
                // is read as not installed.
                Win32.CLSIDFromProgID(providerName, out guid);

                // If method above doesn't fail, then I assume that the provider exists
                exist = true;
            } catch {
                // OK, if this fails, chances are that the provider is not installed in the host
                exist = false;
            }

            return exist;
        }

        internal static TitlePosition ConvertRdlTextAlignToTitlePosition(TextAlign textAlign) {
            switch (textAlign) {
                case TextAlign.Right:
                    return TitlePosition.Far;
                case TextAlign.Center:
                    return TitlePosition.Center;
                // General and any unmapped alignment display as Left. The reverse mapping
                // therefore doesn't round-trip General.
                case TextAlign.General:
                case TextAlign.Left:
                default:
                    return TitlePosition.Near;
            }
        }

        internal static TextAlign ConvertRdlTitlePositionToTextAlign(TitlePosition textAlign) {
            switch (textAlign) {
                case TitlePosition.Near:
                    return TextAlign.Left;
                case TitlePosition.Center:
                    return TextAlign.Center;
                case TitlePosition.Far:
                    return TextAlign.Right;
                default:
                    return TextAlign.General;
            }
        }
    }
}
