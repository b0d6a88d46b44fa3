using System;
using System.Windows;
using System.Windows.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;
using DataSourceProvider = TorriRa.UI.Controls.DataSourceProvider;

namespace TorriRa.UI.ValueConverters
{
    public abstract class DataSourceTypeConverter : IValueConverter
    {
        #region IValueConverter Members
        public abstract object GetObjForUnknownTypes();
        public abstract object GetObjForNone();
        public abstract object GetObjForSQL();
        public abstract object GetObjForOracle();
        public abstract object GetObjForODBC();
        public abstract object GetObjForXML();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataProviderType src;

            
            try
            {
                // An unboxing cast: a null value or any non-DataProviderType value throws and is
                // mapped to the unknown-type result.
                src = (DataProviderType)value;
            }
            catch (Exception)
            {
                return GetObjForUnknownTypes();
            }


            object retValue=null;
            // GetObjForNone is never chosen here; None and OLEDB both fall to the default case.
            switch (src)
            {
                case DataProviderType.ODBC:
                    retValue = GetObjForODBC();
                    break;
                case DataProviderType.ORACLE:
                    retValue = GetObjForOracle();
                    break;
                case DataProviderType.SQL:
                    retValue = GetObjForSQL();
                    break;
                case DataProviderType.XML:
                    retValue = GetObjForXML();
                    break;
                default:
                    retValue = GetObjForUnknownTypes();
                    break;
            }
            return retValue;
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region Constructor
        protected DataSourceTypeConverter()
        {
        }
        #endregion

    }
    /// <summary>
    /// Captions are read from resources once, when the single Instance is built, so a later culture
    /// change is not reflected.
    /// </summary>
    public class DataSourceTypeToTextConverter:DataSourceTypeConverter
    {
        public static readonly IValueConverter Instance = new DataSourceTypeToTextConverter();
        private string _txtForUnknownTypes;
        private string _txtForSQL;
        private string _txtForOracle;
        private string _txtForODBC;
        private string _txtForXML;
        private string _txtForNone;

        private DataSourceTypeToTextConverter()
        {
            _txtForUnknownTypes = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.UnknownTypes");
            _txtForSQL = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.SQL");
            _txtForOracle = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.Oracle");
            _txtForODBC = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.ODBC");
            _txtForXML = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.XML");
            _txtForNone = global::TorriRa.Common.CommonResources.GetString("Designer.DataSourceType.None");
        }


        #region Implemented Abstract Methods
        public override object GetObjForUnknownTypes()
        {
            return _txtForUnknownTypes;
        }
        public override object GetObjForNone()
        {
            return _txtForNone;
        }
        public override object GetObjForSQL()
        {
            return _txtForSQL;
        }
        public override object GetObjForOracle()
        {
            return _txtForOracle;
        }
        public override object GetObjForODBC()
        {
            return _txtForODBC;
        }
        public override object GetObjForXML()
        {
            return _txtForXML;
        }
        #endregion
    }

    /// <summary>
    /// Every call builds a new Image control, since a WPF element can have only one visual parent.
    /// </summary>
    public class DataSourceTypeToImgConverter:DataSourceTypeConverter
    {
        public static readonly IValueConverter Instance = new DataSourceTypeToImgConverter();
        
        private DataSourceTypeToImgConverter(){}

        #region Implemented Abstract Methods
        public override object GetObjForUnknownTypes()
        {
            // Unknown, None, ODBC and XML all share the generic data source icon.
            return CreateImageControl(TorriRa.Sdk.Properties.Resources.datasource);
        }
        public override object GetObjForNone()
        {
            return CreateImageControl(Sdk.Properties.Resources.datasource);
        }
        public override object GetObjForSQL()
        {
            return CreateImageControl(TorriRa.UI.Properties.Resources.SQLConnection32x32);
        }
        public override object GetObjForOracle()
        {
            return CreateImageControl(TorriRa.UI.Properties.Resources.OLEDBConnection32x32);
        }
        public override object GetObjForODBC()
        {
            return CreateImageControl(Sdk.Properties.Resources.datasource);
        }
        public override object GetObjForXML()
        {
            return CreateImageControl(TorriRa.Sdk.Properties.Resources.datasource);
        }
        #endregion

        #region Private Methods
        private System.Windows.Controls.Image CreateImageControl(System.Drawing.Bitmap bmp)
        {
            if (bmp != null)
            {
                var img = new System.Windows.Controls.Image();
                // Converts the GDI+ bitmap through PNG so WPF can show it; a null bitmap gives a
                // null result instead of an empty Image.
                img.Source = CommonTools.ConvertWin32ImageToWPF(bmp, System.Drawing.Imaging.ImageFormat.Png);
                return img;
            }
            return null;
        }
        #endregion
    }

    public abstract class DataSourceProviderConverter: IValueConverter
    {
        #region IValueConverter Members
        public abstract object GetObjForUnknownTypes();
        public abstract object GetObjForOleDBAccess();
        public abstract object GetObjForOleDBOracle();
        public abstract object GetObjForSQL();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataSourceProvider src;

            try
            {
                // A null or non-DataSourceProvider value throws on the cast and is reported as
                // unknown.
                src = (DataSourceProvider)value;
            }
            catch (Exception)
            {
                return GetObjForUnknownTypes();
            }

            
            object retValue = null;
            switch (src.DataProviderType)
            {
                case DataProviderType.OLEDB:
                    // An OLEDB provider that is neither Access nor Oracle leaves retValue null, so
                    // the binding receives null rather than the unknown-type result.
                    if (src.OleDBProvider.Equals(Constants.AccessOleDBProviderName))
                        retValue = GetObjForOleDBAccess();
                    else if (src.OleDBProvider.Equals(Constants.OracleOleDBProviderName))
                        retValue = GetObjForOleDBOracle();
                    break;
                case DataProviderType.SQL:
                    retValue = GetObjForSQL();
                    break;
                default:
                    retValue = GetObjForUnknownTypes();
                    break;
            }
            return retValue;
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
        protected DataSourceProviderConverter()
        {
        }
    }

    public class DataSourceProviderToTextConverter : DataSourceProviderConverter
    {
        public static readonly IValueConverter Instance = new DataSourceProviderToTextConverter();
        private string _txtForUnknownTypes;
        private string _txtForSQL;
        private string _txtForOleDBAccess;
        private string _txtForOleDBOracle;

        private DataSourceProviderToTextConverter()
        {
            // These captions are fixed English text and are not read from resources, unlike the
            // other text converters.
            _txtForUnknownTypes = "Unknown";
            _txtForSQL = "SQL Connection";
            _txtForOleDBAccess = "Access - OLEDB Connection";
            _txtForOleDBOracle = "Oracle - OLEDB Connection";
 
        }
        #region Implemented Abstract Methods
        public override object GetObjForUnknownTypes()
        {
            return _txtForUnknownTypes;
        }
        public override object GetObjForOleDBAccess()
        {
            return _txtForOleDBAccess;
        }
        public override object GetObjForOleDBOracle()
        {
            return _txtForOleDBOracle;
        }
        public override object GetObjForSQL()
        {
            return _txtForSQL;
        }
        #endregion
    }
    public class DataSourceProviderToImgConverter : DataSourceProviderConverter
    {
        public static readonly IValueConverter Instance = new DataSourceProviderToImgConverter();

        private DataSourceProviderToImgConverter() { }

        #region Implemented Abstract Methods
        public override object GetObjForUnknownTypes()
        {
            return CreateImageControl(TorriRa.Sdk.Properties.Resources.datasource);
        }
        public override object GetObjForOleDBAccess()
        {
            return CreateImageControl(Sdk.Properties.Resources.datasource);
        }
        public override object GetObjForOleDBOracle()
        {
            return CreateImageControl(TorriRa.UI.Properties.Resources.OLEDBConnection32x32);
        }
        public override object GetObjForSQL()
        {
            return CreateImageControl(TorriRa.UI.Properties.Resources.SQLConnection32x32);
        }
        #endregion
        #region Private Methods
        private System.Windows.Controls.Image CreateImageControl(System.Drawing.Bitmap bmp)
        {
            if (bmp != null)
            {
                var img = new System.Windows.Controls.Image();
                img.Source = CommonTools.ConvertWin32ImageToWPF(bmp, System.Drawing.Imaging.ImageFormat.Png);
                return img;
            }
            return null;
        }
        #endregion

    }
    
    /// <summary>
    /// A converter which gets a Expression represented as an RDL string and returns a string which wraps the expression in  
    /// a <c>Convert</c> statement. <br />
    /// <para>
    /// It compensate  for the fact that Expression class knows only how to wrap a <c>CDate</c> conversion statement in a <c>Convert</c> statement. <br />
    /// It compensates by gets as an extra argument a <see cref="DateTimeFieldOperation"/> which is by convention equal to "CDate" in the case of such a conversion.<br />
    /// Another case it applies is that it knows how to convert the "Nothing" keyword to "NULL". The Expression class converts any
    /// expression of the following format =Function(XXX)  to  =Convert(XXX) but when Function is Nothing nothing is converted.It doesn't check for  a function name .
    /// </para>
    /// </summary>
    /// <example>
    /// <code>
    /// <![CDATA[
    /// RdlToWPFExpressionConverter converter=new RdlToWPFExpressionConverter();
    /// Assert.AreEqual("12/7/2008",converter.Convert("=CDate('12/7/2008')",null,null,null));
    /// Assert.AreEqual("NULL", converter.Convert("=Nothing", null, null, null));
    /// ]]>
    /// </code>
    /// </example>
    public sealed class RdlExpressionConverter: IValueConverter
    {
        /// <summary>
        /// Group 1 is the function name and group 2 is everything inside the outer parentheses,
        /// e.g. "=CInt( 3 )" gives "CInt" and "3"; the greedy group can keep trailing spaces.
        /// </summary>
        internal static readonly System.Text.RegularExpressions.Regex RdlExpressionFmt = new System.Text.RegularExpressions.Regex(@"^\s*=(\w+)\(\s*(.*)\s*\)\s*$",System.Text.RegularExpressions.RegexOptions.Compiled);
        /// <summary>
        /// Because of the "{0}" part, the pattern needs the value to end with a double quote and
        /// hold at least one double quote inside.
        /// </summary>
        static readonly System.Text.RegularExpressions.Regex SingleQuotedStringFmt = new System.Text.RegularExpressions.Regex("\"(.*?\"{0}.*?)\"$",
                                                                           System.Text.RegularExpressions.
                                                                               RegexOptions.Compiled);
    /// <summary>
    /// A converter which gets a Expression represented as an RDL string and returns a string which wraps the expression in  
    /// a <c>Convert</c> statement. <br />
    /// <para>
    /// It compensate  for the fact that Expression class knows only how to wrap a <c>CDate</c> conversion statement in a <c>Convert</c> statement. <br />
    /// It compensates by gets as an extra argument a <see cref="DateTimeFieldOperation"/> which is by convention equal to "CDate" in the case of such a conversion.<br />
    /// Another case it applies is that it knows how to convert the "Nothing" keyword to "NULL". The Expression class converts any
    /// expression of the following format =Function(XXX)  to  =Convert(XXX) but when Function is Nothing nothing is converted.It doesn't check for  a function name .
    /// </para>
    /// </summary>
    /// <example>
    /// <code>
    /// <![CDATA[
    /// RdlToWPFExpressionConverter converter=new RdlToWPFExpressionConverter();
    /// Assert.AreEqual("12/7/2008",converter.Convert("=CDate('12/7/2008')",null,null,null));
    /// Assert.AreEqual("NULL", converter.Convert("=Nothing", null, null, null));
    /// ]]>
    /// </code>
    /// </example>
    /// <remarks>It assumes that its parameter is of the following format: <c>=Z(XXX)</c> where Z is any string
    /// </remarks>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null value throws NullReferenceException here.
        string input = value.ToString();
        var match = RdlExpressionFmt.Match(input);
        if (match.Success && match.Groups.Count == 3)
        {
            string wrapper = match.Groups[1].ToString();
            string wrappedExpr = match.Groups[2].ToString();
            switch (wrapper)
            {
                case "CDate":
                    if (SingleQuotedStringFmt.IsMatch(wrappedExpr))
                    {
                        // Removes every double quote, not only the outer pair, so quotes inside
                        // the text are lost too.
                        return wrappedExpr.Replace("\"", string.Empty);
                    }
                    break;
                case "CInt":
                    int intValue;
                    // Month and weekday numbers are turned into names only when the date part
                    // comes in as the parameter; otherwise the bare number text is returned.
                    if (parameter!=null &&int.TryParse(wrappedExpr,out intValue))
                    {
                        if (parameter.ToString()==DateTimeFieldOperation.Month.ToString())
                        {
                            // MonthName accepts only 1 to 12 and throws for other numbers;
                            // WeekdayName below accepts only 1 to 7.
                            return Microsoft.VisualBasic.DateAndTime.MonthName(intValue);
                            
                        }
                        if (parameter.ToString() == DateTimeFieldOperation.Weekday.ToString())
                        {
                            return Microsoft.VisualBasic.DateAndTime.WeekdayName(intValue);

                        }
                    }
                    return wrappedExpr;
                case "CShort":
                case "CLng":
                case "CBool":
                case "CSng":
                case "CDbl":
                case "CDec":
                case "CChar":
                case "CByte":
                    return wrappedExpr;
                default:
                    // An unknown wrapper function returns the whole original expression, not its
                    // argument.
                    return value;
                    
            }
            // Reached only by CDate whose argument does not end in a double quote; the inner text
            // is returned as is.
            return wrappedExpr;
        }
        // Nothing is matched only as the whole input, ignoring case, and only when it did not
        // match the function pattern.
        if (string.Equals(input, "=Nothing", StringComparison.InvariantCultureIgnoreCase))
        {
            return Constants.NullValueString;
        }
        return value;
    }
        

    /// <summary>
    /// Not implemented
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    public static readonly IValueConverter Instance = new RdlExpressionConverter();

    }

    /// <summary>
    /// Takes it first parameter which is a <see cref="TorriRa.RDL.Expression"/> and if its expression is not empty returns the expression or else returns the localized empty expression text
    /// </summary>
    /// <seealso cref="UI.Controls.DataGrouping.GridLikeGroupControl.GRID_EXPRESSION_CONVERTER"/>
    public class ExpressionConverter:IMultiValueConverter
    {
        public static readonly IMultiValueConverter Instance = new ExpressionConverter();
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be non-null; a null or unset binding value throws here.
            var data=values[0].ToString();
            if (targetType==typeof(string))
            {
                if (string.IsNullOrEmpty(data))
                    return global::TorriRa.Common.CommonResources.GetString("Designer.GroupingTab.EmptyExpressionDisplayValue");
                return data;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class FriendlyExpressionNameConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new FriendlyExpressionNameConverter();

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var expr = value as TorriRa.RDL.Expression;
        // A value that is not an Expression becomes null and throws on this call.
        return expr.GetDisplayText();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
    }
    internal class ExpressionMenuItemHeaderConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new ExpressionMenuItemHeaderConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ExpressionSubType)
            {
                string msgFmt;
                string typeName;
                var subType = (ExpressionSubType)value;
                //Every sub type configures the 'expression' property of the Textbox
                msgFmt = global::TorriRa.Common.CommonResources.GetString("Designer.Textbox.EditFormat");
                typeName = ReportItemHelper.GetLocalizedSubtypeName(subType);
                return string.Format(msgFmt, typeName);
            }
            else
            {
                // Any non-ExpressionSubType value, including null, gets the generic expression
                // caption.
                return global::TorriRa.Common.CommonResources.GetString("Designer.TextBox.Expression");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }

        #endregion
    }
}
