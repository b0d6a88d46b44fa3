/*
 * Holds a report element's style: each style property is kept in an expression or sub-object that
 * is created only when first read or parsed, and is paired with a flag saying whether the property
 * applies to the parent element. The flags are set from the parent link's runtime type name before
 * any XML is read, and the XML constructor sends each child element to its property, reporting
 * elements whose flag is off. Property setters subscribe to the child's change events and re-raise
 * them under the style property name; FontSize and FontFamily changes also resize an owning
 * Textbox. Writing, IsDefault, Clone, UpdateOwner and UpdateNamedReferences walk the same fields
 * and mostly skip children never created, though some writing and default tests read through
 * getters and so create defaults first.
 */
using System;

using System.Collections.Generic;


using System.Xml;

using System.ComponentModel;


using System.Diagnostics;

namespace TorriRa.RDL

{
    /// <summary>

    /// RDL contains definitions of one or more reusable styles in a report. Styles may be referenced by a report

    /// item element or by another style. A report item or style inherits the defined style properties of its

    /// referenced style.

    /// </summary>

    [Serializable]

    public sealed class Style : ReportLink

    {

        /// <summary>
        /// Created on the first read of BorderColor or from a BorderColor element; while it is
        /// null, IsDefault counts it as default and WriteElementRDL, Clone, UpdateOwner and
        /// UpdateNamedReferences all skip it.
        /// </summary>
        private BorderColor _BorderColor;

        /// <summary>
        /// Skipped while null like _BorderColor, but once it exists WriteElementRDL writes it with
        /// no emptiness or default test.
        /// </summary>
        private BorderStyle _BorderStyle;

        private BorderWidth _BorderWidth;

        /// <summary>
        /// Background colour expression; an empty Source means no colour, and both IsDefault and
        /// WritePropertyRDL treat that as unset.
        /// </summary>
        private Expression<RDLColor> _BackgroundColor;

        /// <summary>
        /// Each Enabled flag says whether its property applies to the parent element.
        /// EnableProperties only turns flags on, Clone copies all of them, and the public
        /// properties let callers change them later. A false flag makes the XML constructor report
        /// the matching element (BackgroundImage excepted) and makes IsDefault and the writers
        /// ignore the property whatever it holds.
        /// </summary>
        private bool _BackgroundColorEnabled;

        private Expression<BusinessLayer.Report.BackgroundGradientType> _BackgroundGradientType;

        private bool _BackgroundGradientTypeEnabled;

        private Expression<RDLColor> _BackgroundGradientEndColor;

        private bool _BackgroundGradientEndColorEnabled;

        private BackgroundImage _BackgroundImage;

        /// <summary>
        /// Unlike the other flags this one is not tested while parsing: a BackgroundImage element
        /// is always read, but it is written, and counted by IsDefault, only while this flag is
        /// true.
        /// </summary>
        private bool _BackgroundImageEnabled;

        private Expression<BusinessLayer.Report.FontStyle> _FontStyle;

        private bool _FontStyleEnabled;

        /// <summary>
        /// Replaced by a new Expression when parsed rather than updated in place; when first read
        /// without XML it defaults to the source "Arial".
        /// </summary>
        private Expression _FontFamily;

        private bool _FontFamilyEnabled;

        /// <summary>
        /// Its Source changes drive LineHeight and, under a Textbox, the box's height; the XML
        /// constructor also reads this field directly after every child element to check the unit.
        /// </summary>
        private Expression<RDLSize> _FontSize;

        private bool _FontSizeEnabled;

        private Expression<BusinessLayer.Report.FontWeight> _FontWeight;

        private bool _FontWeightEnabled;

        private Expression _Format;

        private bool _FormatEnabled;

        private Expression<BusinessLayer.Report.TextDecoration> _TextDecoration;

        private bool _TextDecorationEnabled;

        private Expression<BusinessLayer.Report.TextAlign> _TextAlign;

        private bool _TextAlignEnabled;

        private Expression<BusinessLayer.Report.VerticalAlign> _VerticalAlign;

        private bool _VerticalAlignEnabled;

        private Expression<RDLColor> _Color;

        private bool _ColorEnabled;

        /// <summary>
        /// The four padding fields are read through their getters by IsDefault and WritePropertyRDL
        /// whenever the matching flag is on, so they usually exist after either call even if
        /// nothing was set.
        /// </summary>
        private Expression<RDLSize> _PaddingLeft;

        private bool _PaddingLeftEnabled;

        private Expression<RDLSize> _PaddingRight;

        private bool _PaddingRightEnabled;

        private Expression<RDLSize> _PaddingTop;

        private bool _PaddingTopEnabled;

        private Expression<RDLSize> _PaddingBottom;

        private bool _PaddingBottomEnabled;

        /// <summary>
        /// Created from the current font size, capped at LineHeightMax, the first time it is read,
        /// and overwritten whenever FontSize's source changes.
        /// </summary>
        private Expression<RDLSize> _LineHeight;

        private bool _LineHeightEnabled;

        private Expression<BusinessLayer.Report.Direction> _Direction;

        private bool _DirectionEnabled;

        private Expression<BusinessLayer.Report.WritingMode> _WritingMode;

        private bool _WritingModeEnabled;

        /// <summary>
        /// Language and NumeralLanguage are plain String expressions whose default source is
        /// "English"; that exact text is what IsDefault and the writer treat as default.
        /// </summary>
        private Expression _Language;

        private bool _LanguageEnabled;

        private Expression<BusinessLayer.Report.UnicodeBidirectional> _UnicodeBidirectional;

        private bool _UnicodeBidirectionalEnabled;

        /// <summary>
        /// Calendar defaults to an empty source; IsDefault and the writer compare its parsed Value
        /// with Gregorian rather than its text.
        /// </summary>
        private Expression<BusinessLayer.Report.CalendarType> _Calendar;

        private bool _CalendarEnabled;

        private Expression _NumeralLanguage;

        private bool _NumeralLanguageEnabled;

        /// <summary>
        /// Integer expression with default source "1"; IsDefault and the writer compare its parsed
        /// Value with 1.
        /// </summary>
        private Expression<int> _NumeralVariant;

        private bool _NumeralVariantEnabled;

        /// <summary>
        /// Guid.Empty, the initial value, means no identifier: WritePropertyRDL writes ObjectId
        /// only when this is non-empty.
        /// </summary>
        private Guid _ObjectId;

        /// <summary>
        /// Null or empty text is left out of the output.
        /// </summary>
        private string _MetaData;

        /// <summary>

        /// Display size of the normal font in points.

        /// The minimum allowable value is 1 pt. The maximum allowable value is 200 pt.

        /// </summary>

        internal static double FontSizeMax = 200;

        internal static double FontSizeMin = 1;



        /// <summary>

        /// Amount of space to put between the left edge of the report item and the contained data.

        /// Does not affect the rendering of images.

        /// The minimum allowable value is 0 pt. The maximum allowable value is 1000 pt.

        /// </summary>

        internal static double PaddingMax = 1000;

        internal static double PaddingMin = 0;



        /// <summary>

        /// The space between the tops of successive lines of text In points.

        /// The minimum allowable value is 1 pt. The maximum allowable value is limited by the height of the

        /// report item border. If line height is larger than the distance between the top and the bottom of the report

        /// item, taking into account all padding and border, only one line of text will be displayed.

        /// </summary>

        internal static double LineHeightMin = 1;

        /// <summary>
        /// Caps both the LineHeight created on first read and the value pushed into LineHeight when
        /// FontSize changes. Example: a 250pt font fails 250 &lt;= 200, so LineHeight gets the
        /// string of 200 instead of the font's own size.
        /// </summary>
        internal static double LineHeightMax = 200;



        internal static BusinessLayer.Report.RdlUnitType UnitType = BusinessLayer.Report.RdlUnitType.Points;



        /// <summary>
        /// Creates a style with no XML; which properties apply is decided by the parent link's
        /// type.
        /// </summary>
        public Style(Report r, ReportLink p)

            : base(r, p)

        {

            // Skipped for copies: Clone passes Report.ReportForClone and then assigns every
            // Enabled flag from the source style, which would overwrite anything EnableProperties
            // set here.
            if (r != Report.ReportForClone)

                EnableProperties(p);

        }



        // Create a style element and singles constraint 

        //   <xsd:group name="StyleData">

        //     <xsd:sequence>

        //       <xsd:element name="BorderColor" type="Color" minOccurs="0"/>

        //          <xsd:element name="BorderStyle" type="BorderStyle" minOccurs="0"/>

        //           <xsd:element name="BorderWidth" type="Size" minOccurs="0"/>

        //           <xsd:element name="BackgroundColor" type="ColorOrNone" minOccurs="0"/>

        //           <xsd:element name="BackgroundGradientType" type="BackgroundGradientType" minOccurs="0"/>

        //           <xsd:element name="BackgroundGradientEndColor" type="Color" minOccurs="0"/>

        //           <xsd:element name="BackgroundImage" type="BackgroundImage" minOccurs="0"/>

        //          <xsd:element name="FontStyle" type="FontStyle" minOccurs="0"/>

        //          <xsd:element name="FontFamily" type="String" minOccurs="0"/>

        //           <xsd:element name="FontSize" type="FontSize" minOccurs="0"/>

        //           <xsd:element name="FontWeight" type="FontWeight" minOccurs="0"/>

        //           <xsd:element name="Format" type="String" minOccurs="0"/>

        //           <xsd:element name="TextDecoration" type="TextDecoration" minOccurs="0"/>

        //           <xsd:element name="TextAlign" type="TextAlign" minOccurs="0"/>

        //           <xsd:element name="VerticalAlign" type="VerticalAlign" minOccurs="0"/>

        //           <xsd:element name="Color" type="Color" minOccurs="0"/>

        //           <xsd:element name="PaddingLeft" type="Padding" minOccurs="0"/>

        //            <xsd:element name="PaddingRight" type="Padding" minOccurs="0"/>

        //            <xsd:element name="PaddingTop" type="Padding" minOccurs="0"/>

        //            <xsd:element name="PaddingBottom" type="Padding" minOccurs="0"/>

        //            <xsd:element name="LineHeight" type="LineHeight" minOccurs="0" default="1"/>

        //            <xsd:element name="Direction" type="Direction" minOccurs="0"/>

        //            <xsd:element name="WritingMode" type="WritingMode" minOccurs="0"/>

        //            <xsd:element name="Language" type="String" minOccurs="0"/>

        //            <xsd:element name="UnicodeBiDi" type="UnicodeBiDi" minOccurs="0"/>

        //            <xsd:element name="Calendar" type="CalendarType" minOccurs="0"/>

        //          <xsd:element name="NumeralLanguage" type="String" minOccurs="0"/>

        //          <xsd:element name="NumeralVariant" type="Integer" minOccurs="0"/>

        //     </xsd:sequence>

        //   </xsd:group>

        public Style(Report r, ReportLink p, XmlNode xNode)

            : base(r, p)

        {

            // Label passed as the element kind to every does-not-apply report below; it is a fixed
            // string, not the parent's type name.
            string nodeType = "TestStyle";

            // Must run before the loop, since every gated case tests a flag that starts false;
            // unlike the other constructor this call is not skipped for Report.ReportForClone.
            EnableProperties(p);

            // Children are handled in document order and a repeated element is applied again:
            // gated expressions get their source replaced by the later text, while border, image,
            // FontFamily and FontSize elements build a new object that replaces the earlier one.
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)

            {

                // Whitespace, comments, text and other non-element nodes carry no style data and
                // are passed over.
                if (xNodeLoop.NodeType != XmlNodeType.Element)

                    continue;



                switch (xNodeLoop.Name)

                {

                    // Border elements are not gated by any flag, so every parent type accepts
                    // them; each builds a new object from the element and the setter hooks its
                    // change event.
                    case "BorderColor":

                        BorderColor = new BorderColor(r, this, xNodeLoop);

                        break;

                    case "BorderStyle":

                        BorderStyle = new BorderStyle(r, this, xNodeLoop);

                        break;

                    case "BorderWidth":

                        BorderWidth = new BorderWidth(r, this, xNodeLoop);

                        break;

                    // Pattern shared by all gated cases: when the parent type does not enable the
                    // property, the element name goes to RDLExceptionHelper and, if that call
                    // returns, the element's text is dropped and the loop moves to the next child.
                    case "BackgroundColor":

                        if (!_BackgroundColorEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // Reading BackgroundColor creates its empty default expression if needed,
                        // and then its source is replaced by the trimmed element text, so " Red "
                        // is stored as "Red".
                        BackgroundColor.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    // Not tested against _BackgroundImageEnabled, so the image is kept even under
                    // parents such as Line whose flag stays false; WriteElementRDL then does not
                    // write it back out.
                    case "BackgroundImage":

                        BackgroundImage = new BackgroundImage(r, this, xNodeLoop);

                        break;

                    case "BackgroundGradientType":

                        if (!_BackgroundGradientTypeEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        BackgroundGradientType.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "BackgroundGradientEndColor":

                        if (!_BackgroundGradientEndColorEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        BackgroundGradientEndColor.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "FontStyle":

                        if (!_FontStyleEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        FontStyle.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "FontFamily":

                        if (!_FontFamilyEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // Builds a new String expression instead of updating one, so the "Arial"
                        // default is never created; the FontFamily setter then attaches
                        // _FontFamily_PropertyChanged to the new object.
                        FontFamily = new Expression(OwnerReport, this, xNodeLoop.InnerText.Trim(), BusinessLayer.Report.ExpressionType.String);

                        break;

                    case "FontSize":

                        if (!_FontSizeEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // Also built new, with the Font expression type. The setter subscribes
                        // only after construction, so nothing raised while building it reaches
                        // _FontSize_PropertyChanged and parsing a FontSize does not rewrite
                        // LineHeight; a LineHeight not yet created is later derived from this size
                        // when first read.
                        FontSize = new Expression<RDLSize>(OwnerReport, this, xNodeLoop.InnerText.Trim(), BusinessLayer.Report.ExpressionType.Font);

                        break;

                    case "FontWeight":

                        if (!_FontWeightEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        FontWeight.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "Format":

                        if (!_FormatEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // Format's default source is empty, so reading it here only creates a
                        // placeholder that the element text then replaces.
                        Format.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "TextDecoration":

                        if (!_TextDecorationEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        TextDecoration.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "TextAlign":

                        if (!_TextAlignEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        TextAlign.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "VerticalAlign":

                        if (!_VerticalAlignEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        VerticalAlign.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "Color":

                        if (!_ColorEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        Color.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "PaddingLeft":

                        if (!_PaddingLeftEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // The four padding cases share this shape: each getter first creates a "0
                        // pt" Padding expression, which the element text then replaces.
                        PaddingLeft.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "PaddingRight":

                        if (!_PaddingRightEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        PaddingRight.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "PaddingTop":

                        if (!_PaddingTopEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        PaddingTop.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "PaddingBottom":

                        if (!_PaddingBottomEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        PaddingBottom.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "LineHeight":

                        if (!_LineHeightEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        // If no LineHeight exists yet, the getter first builds one from FontSize,
                        // creating a 10pt FontSize default when none has been read, and the
                        // element text then replaces it.
                        LineHeight.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "Direction":

                        if (!_DirectionEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        Direction.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "WritingMode":

                        if (!_WritingModeEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        WritingMode.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "Language":

                        if (!_LanguageEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        Language.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    // The RDL element is named UnicodeBiDi while the property is
                    // UnicodeBidirectional.
                    case "UnicodeBiDi":

                        if (!_UnicodeBidirectionalEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        UnicodeBidirectional.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "Calendar":

                        if (!_CalendarEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        Calendar.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "NumeralLanguage":

                        if (!_NumeralLanguageEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        NumeralLanguage.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    case "NumeralVariant":

                        if (!_NumeralVariantEnabled)

                        {

                            RDLExceptionHelper.WriteStyleItemDoesNotApply(xNodeLoop.Name, nodeType);

                            break;

                        }

                        NumeralVariant.SetSourceAndValidate(xNodeLoop.InnerText.Trim());

                        break;

                    // Accepted with or without the nds: prefix; the text must parse as a Guid, and
                    // the Guid constructor throws FormatException otherwise. Assigning through
                    // ObjectId raises a change event only when the value differs.
                    case "ObjectId":

                    case "nds:ObjectId":

                        ObjectId = new Guid(xNodeLoop.InnerText.Trim());

                        break;

                    // Also accepted with or without the nds: prefix; the trimmed text is stored as
                    // it is.
                    case "MetaData":

                    case "nds:MetaData":

                        MetaData = xNodeLoop.InnerText.Trim();

                        break;

                    // Any element name without a case here goes to the inherited
                    // ProcessUnknownElement.
                    default:

                        ProcessUnknownElement(xNodeLoop);

                        break;

                }

                // Checked after every child rather than once at the end: after a FontSize with a
                // unit other than points has been read, the report is issued again for that
                // element and for each later sibling.
                if (_FontSize != null && _FontSize.Value.UnitType != BusinessLayer.Report.RdlUnitType.Points)

                    RDLExceptionHelper.WriteFontSizeTypeDoesNotApply("Points");

            }

        }



        void _BackgroundColor_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("BackgroundColor");

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// Like the other named handlers below, this forwards only changes to the expression's
        /// Source, re-raising them under the style property name; changes to any other property of
        /// the expression are not passed on.
        /// </summary>
        void _TextDecoration_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("TextDecoration");

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// Runs when the Source of the attached FontSize expression changes.
        /// </summary>
        void _FontSize_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("FontSize");

                    // Keeps LineHeight in step with the font whatever LineHeightEnabled says: a
                    // size of at most LineHeightMax points is copied across as its own string,
                    // anything larger becomes the string of LineHeightMax. This overwrites any
                    // LineHeight set earlier, and reading LineHeight here creates it if absent.
                    if (FontSize.Value.Points <= LineHeightMax)

                        LineHeight.SetSourceAndValidate(FontSize.Value.ToString());

                    else

                        LineHeight.SetSourceAndValidate(Style.LineHeightMax.ToString());



                    // handle FontSize change when in Textbox

                    object p = ((Expression)sender).ParentElement.ParentElement;

                    // Two ParentElement steps up from the sender is the element that owns this
                    // style; only when that is a Textbox is its content height recomputed and its
                    // height reset to the default, after the FontSize event has already been
                    // raised.
                    if (p is Textbox)

                    {

                        Textbox tb = (Textbox)p;

                        tb.ContentHeight.Import(tb.TextBoxContentHeight());

                        tb.Height.Points = tb.GetDefaultHeight().Points;

                    }

                    break;

                default:

                    break;

            }

        }



        void _PaddingLeft_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("PaddingLeft");

                    break;

                default:

                    break;

            }

        }



        void _PaddingRight_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("PaddingRight");

                    break;

                default:

                    break;

            }

        }



        void _PaddingTop_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("PaddingTop");

                    break;

                default:

                    break;

            }

        }



        void _PaddingBottom_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("PaddingBottom");

                    break;

                default:

                    break;

            }

        }



        void _LineHeight_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("LineHeight");

                    break;

                default:

                    break;

            }

        }



        void _Color_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("Color");

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// BackgroundGradientType and BackgroundGradientEndColor use these Source-only handlers,
        /// whereas BackgroundColor and the border and image objects forward every change through
        /// anonymous delegates in their setters.
        /// </summary>
        void _BackgroundGradientEndColor_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("BackgroundGradientEndColor");

                    break;

                default:

                    break;

            }

        }



        void _BackgroundGradientType_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("BackgroundGradientType");

                    break;

                default:

                    break;

            }

        }



        void _FontStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("FontStyle");

                    break;

                default:

                    break;

            }

        }



        void _FontFamily_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                // Unlike the FontSize handler, this resizes an owning Textbox before raising
                // FontFamily, so FontFamily listeners see the new ContentHeight and Height, while
                // FontSize listeners run before the resize.
                case "Source":

                    // handle FontFamily change when in Textbox

                    object p = ((Expression)sender).ParentElement.ParentElement;

                    if (p is Textbox)

                    {

                        Textbox tb = (Textbox)p;

                        tb.ContentHeight.Import(tb.TextBoxContentHeight());

                        tb.Height.Points = tb.GetDefaultHeight().Points;

                    }

                    OnPropertyChanged("FontFamily");

                    break;

                default:

                    break;

            }

        }



        void _FontWeight_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("FontWeight");

                    break;

                default:

                    break;

            }

        }



        void _NumeralLanguage_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("NumeralLanguage");

                    break;

                default:

                    break;

            }

        }



        void _NumeralVariant_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("NumeralVariant");

                    break;

                default:

                    break;

            }

        }



        void _Format_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("Format");

                    break;

                default:

                    break;

            }

        }



        void _Direction_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("Direction");

                    break;

                default:

                    break;

            }

        }



        void _TextAlign_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("TextAlign");

                    break;

                default:

                    break;

            }

        }



        void _VerticalAlign_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("VerticalAlign");

                    break;

                default:

                    break;

            }

        }



        void _WritingMode_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("WritingMode");

                    break;

                default:

                    break;

            }

        }



        void _Language_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("Language");

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// Raises the name "UnicodeBiDi", the RDL element name, not the property name
        /// UnicodeBidirectional, so listeners must match on that string.
        /// </summary>
        void _UnicodeBiDi_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("UnicodeBiDi");

                    break;

                default:

                    break;

            }

        }



        void _Calendar_PropertyChanged(object sender, PropertyChangedEventArgs e)

        {



            switch (e.PropertyName)

            {

                case "Source":

                    OnPropertyChanged("Calendar");

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// The flag properties are plain accessors with no change event and no check; turning one
        /// on after construction makes IsDefault and the writers consider the property, and turning
        /// one off hides an existing value from both without discarding it.
        /// </summary>
        public bool BackgroundColorEnabled

        {

            get { return _BackgroundColorEnabled; }

            set { _BackgroundColorEnabled = value; }

        }



        public bool BackgroundGradientEndColorEnabled

        {

            get { return _BackgroundGradientEndColorEnabled; }

            set { _BackgroundGradientEndColorEnabled = value; }

        }



        public bool BackgroundGradientTypeEnabled

        {

            get { return _BackgroundGradientTypeEnabled; }

            set { _BackgroundGradientTypeEnabled = value; }

        }



        public bool BackgroundImageEnabled

        {

            get { return _BackgroundImageEnabled; }

            set { _BackgroundImageEnabled = value; }

        }



        public bool CalendarEnabled

        {

            get { return _CalendarEnabled; }

            set { _CalendarEnabled = value; }

        }



        public bool ColorEnabled

        {

            get { return _ColorEnabled; }

            set { _ColorEnabled = value; }

        }



        public bool DirectionEnabled

        {

            get { return _DirectionEnabled; }

            set { _DirectionEnabled = value; }

        }



        public bool FontFamilyEnabled

        {

            get { return _FontFamilyEnabled; }

            set { _FontFamilyEnabled = value; }

        }



        public bool FontSizeEnabled

        {

            get { return _FontSizeEnabled; }

            set { _FontSizeEnabled = value; }

        }



        public bool FontStyleEnabled

        {

            get { return _FontStyleEnabled; }

            set { _FontStyleEnabled = value; }

        }



        public bool FontWeightEnabled

        {

            get { return _FontWeightEnabled; }

            set { _FontWeightEnabled = value; }

        }



        public bool FormatEnabled

        {

            get { return _FormatEnabled; }

            set { _FormatEnabled = value; }

        }



        public bool LanguageEnabled

        {

            get { return _LanguageEnabled; }

            set { _LanguageEnabled = value; }

        }



        /// <summary>
        /// Does not stop _FontSize_PropertyChanged from rewriting LineHeight; it only governs
        /// parsing, IsDefault and writing.
        /// </summary>
        public bool LineHeightEnabled

        {

            get { return _LineHeightEnabled; }

            set { _LineHeightEnabled = value; }

        }



        public bool NumeralLanguageEnabled

        {

            get { return _NumeralLanguageEnabled; }

            set { _NumeralLanguageEnabled = value; }

        }



        public bool NumeralVariantEnabled

        {

            get { return _NumeralVariantEnabled; }

            set { _NumeralVariantEnabled = value; }

        }



        public bool PaddingBottomEnabled

        {

            get { return _PaddingBottomEnabled; }

            set { _PaddingBottomEnabled = value; }

        }



        public bool PaddingLeftEnabled

        {

            get { return _PaddingLeftEnabled; }

            set { _PaddingLeftEnabled = value; }

        }



        public bool PaddingRightEnabled

        {

            get { return _PaddingRightEnabled; }

            set { _PaddingRightEnabled = value; }

        }



        public bool PaddingTopEnabled

        {

            get { return _PaddingTopEnabled; }

            set { _PaddingTopEnabled = value; }

        }



        public bool TextAlignEnabled

        {

            get { return _TextAlignEnabled; }

            set { _TextAlignEnabled = value; }

        }



        public bool TextDecorationEnabled

        {

            get { return _TextDecorationEnabled; }

            set { _TextDecorationEnabled = value; }

        }



        public bool UnicodeBidirectionalEnabled

        {

            get { return _UnicodeBidirectionalEnabled; }

            set { _UnicodeBidirectionalEnabled = value; }

        }



        public bool VerticalAlignEnabled

        {

            get { return _VerticalAlignEnabled; }

            set { _VerticalAlignEnabled = value; }

        }



        public bool WritingModeEnabled

        {

            get { return _WritingModeEnabled; }

            set { _WritingModeEnabled = value; }

        }



        /// <summary>
        /// True once the PaddingLeft expression exists, whether it came from XML or from the
        /// getter's default; IsDefault and WritePropertyRDL read PaddingLeft whenever its flag is
        /// on, so after either call this is true.
        /// </summary>
        public bool HasPaddingLeft

        {

            get

            {

                return (_PaddingLeft == null) ? false : true;

            }

        }



        public bool HasPaddingRight

        {

            get

            {

                return (_PaddingRight == null) ? false : true;

            }

        }



        public bool HasPaddingTop

        {

            get

            {

                return (_PaddingTop == null) ? false : true;

            }

        }



        public bool HasPaddingBottom

        {

            get

            {

                return (_PaddingBottom == null) ? false : true;

            }

        }



        /// <summary>
        /// Likewise true as soon as the BackgroundImage getter has run, since that getter builds a
        /// placeholder image when none exists.
        /// </summary>
        public bool HasBackgroundImage

        {

            get

            {

                return (_BackgroundImage == null) ? false : true;

            }

        }



        public BorderColor BorderColor

        {

            get

            {

                // Created on demand so callers never see null; the setter is private, so only this
                // class replaces the object.
                if (_BorderColor == null)

                    BorderColor = new BorderColor(OwnerReport, this);

                return _BorderColor;

            }

            private set

            {

                _BorderColor = value;

                // Forwards any property change of the border object, whatever its name, as a
                // BorderColor change. Each assignment subscribes to the new object only, and
                // nothing unsubscribes from a replaced one.
                _BorderColor.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BorderColor"); };

            }

        }



        public BorderStyle BorderStyle

        {

            get

            {

                // Same on-demand pattern as BorderColor; because WriteElementRDL has no default
                // test for it, a BorderStyle created only by reading this getter is still written.
                if (_BorderStyle == null)

                    BorderStyle = new BorderStyle(OwnerReport, this);

                return _BorderStyle;

            }

            private set

            {

                _BorderStyle = value;

                _BorderStyle.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BorderStyle"); };

            }

        }



        public BorderWidth BorderWidth

        {

            get

            {

                if (_BorderWidth == null)

                    BorderWidth = new BorderWidth(OwnerReport, this);

                return _BorderWidth;

            }

            private set

            {

                _BorderWidth = value;

                _BorderWidth.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BorderWidth"); };

            }

        }



        public BackgroundImage BackgroundImage

        {

            get

            {

                // The placeholder counts as an image for HasBackgroundImage, and while images are
                // enabled it also makes IsDefault return false.
                if (_BackgroundImage == null)

                    // we have to create a dumymy object to enable the properties in order to get a new BackgroundImage

                    BackgroundImage = new BackgroundImage(OwnerReport, this, "dummyimage");

                return _BackgroundImage;

            }

            private set

            {

                _BackgroundImage = value;

                _BackgroundImage.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BackgroundImage"); };

            }

        }



        public Expression<RDLColor> BackgroundColor

        {

            get

            {

                // The default has an empty source, which IsDefault and WritePropertyRDL both read
                // as no background colour, so creating it on demand changes neither result.
                if (_BackgroundColor == null)

                    BackgroundColor = new Expression<RDLColor>(OwnerReport, this, "", BusinessLayer.Report.ExpressionType.String);

                return _BackgroundColor;

            }

            private set

            {

                _BackgroundColor = value;

                // Unlike most expression properties, BackgroundColor forwards every property
                // change, not only Source changes, through an anonymous delegate.
                _BackgroundColor.PropertyChanged += delegate(object s, PropertyChangedEventArgs e) { OnPropertyChanged("BackgroundColor"); };

            }

        }



        public Expression<BusinessLayer.Report.BackgroundGradientType> BackgroundGradientType

        {

            get

            {

                // The default source is the name of BackgroundGradientType.None, which is not
                // empty, so once this getter has run on a style with gradients enabled, IsDefault
                // returns false and WritePropertyRDL writes the element.
                if (_BackgroundGradientType == null)

                    BackgroundGradientType = new Expression<BusinessLayer.Report.BackgroundGradientType>(OwnerReport, this, BusinessLayer.Report.BackgroundGradientType.None.ToString());

                return _BackgroundGradientType;

            }

            private set

            {

                _BackgroundGradientType = value;

                _BackgroundGradientType.PropertyChanged += new PropertyChangedEventHandler(_BackgroundGradientType_PropertyChanged);

            }

        }



        public Expression<RDLColor> BackgroundGradientEndColor

        {

            get

            {

                if (_BackgroundGradientEndColor == null)

                    BackgroundGradientEndColor = new Expression<RDLColor>(OwnerReport, this, "", BusinessLayer.Report.ExpressionType.String);

                return _BackgroundGradientEndColor;

            }

            private set

            {

                _BackgroundGradientEndColor = value;

                _BackgroundGradientEndColor.PropertyChanged += new PropertyChangedEventHandler(_BackgroundGradientEndColor_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.FontStyle> FontStyle

        {

            get

            {

                // Default Normal; WritePropertyRDL compares the parsed Value with Normal, while
                // IsDefault compares the Source text with Normal's name or with empty.
                if (_FontStyle == null)

                    FontStyle = new Expression<BusinessLayer.Report.FontStyle>(OwnerReport, this, BusinessLayer.Report.FontStyle.Normal.ToString());

                return _FontStyle;

            }

            private set

            {

                _FontStyle = value;

                _FontStyle.PropertyChanged += new PropertyChangedEventHandler(_FontStyle_PropertyChanged);

            }

        }



        public Expression FontFamily

        {

            get

            {

                // Default source "Arial", which WritePropertyRDL leaves out of the output.
                if (_FontFamily == null)

                    FontFamily = new Expression(OwnerReport, this, "Arial", BusinessLayer.Report.ExpressionType.String);

                return _FontFamily;

            }

            private set

            {

                _FontFamily = value;

                _FontFamily.PropertyChanged += new PropertyChangedEventHandler(_FontFamily_PropertyChanged);

            }

        }



        public Expression<RDLSize> FontSize

        {

            get

            {

                // Default "10pt" with the Font expression type. WritePropertyRDL skips only the
                // exact source text "10pt", while IsDefault tests Value.Points == 10.
                if (_FontSize == null)

                    FontSize = new Expression<RDLSize>(OwnerReport, this, "10pt", BusinessLayer.Report.ExpressionType.Font);

                return _FontSize;

            }

            private set

            {

                _FontSize = value;

                _FontSize.PropertyChanged += new PropertyChangedEventHandler(_FontSize_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.FontWeight> FontWeight

        {

            get

            {

                // Default Normal; IsDefault and WritePropertyRDL both compare the source text with
                // Normal's enum name.
                if (_FontWeight == null)

                    FontWeight = new Expression<BusinessLayer.Report.FontWeight>(OwnerReport, this, BusinessLayer.Report.FontWeight.Normal.ToString());

                return _FontWeight;

            }

            private set

            {

                _FontWeight = value;

                _FontWeight.PropertyChanged += new PropertyChangedEventHandler(_FontWeight_PropertyChanged);

            }

        }



        public Expression Format

        {

            get

            {

                // Empty by default; IsDefault and WritePropertyRDL treat only the source "No
                // formatting" as the default value.
                if (_Format == null)

                    Format = new Expression(OwnerReport, this, string.Empty, BusinessLayer.Report.ExpressionType.String);

                return _Format;

            }

            private set

            {

                _Format = value;

                _Format.PropertyChanged += new PropertyChangedEventHandler(_Format_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.TextDecoration> TextDecoration

        {

            get

            {

                // Default None; the writer compares the parsed Value with None, IsDefault the
                // source text with None's name.
                if (_TextDecoration == null)

                    TextDecoration = new Expression<BusinessLayer.Report.TextDecoration>(OwnerReport, this, BusinessLayer.Report.TextDecoration.None.ToString());

                return _TextDecoration;

            }

            private set

            {

                _TextDecoration = value;

                _TextDecoration.PropertyChanged += new PropertyChangedEventHandler(_TextDecoration_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.TextAlign> TextAlign

        {

            get

            {

                // Default General; IsDefault compares with the literal "General", the writer with
                // General's enum name.
                if (_TextAlign == null)

                    TextAlign = new Expression<BusinessLayer.Report.TextAlign>(OwnerReport, this, BusinessLayer.Report.TextAlign.General.ToString());

                return _TextAlign;

            }

             private set

             {

                 _TextAlign = value;

                 _TextAlign.PropertyChanged += new PropertyChangedEventHandler(_TextAlign_PropertyChanged);

             }

        }



        public Expression<BusinessLayer.Report.VerticalAlign> VerticalAlign

        {

            get

            {

                // Default Top, and "Top" is the text both IsDefault and the writer treat as
                // default.
                if (_VerticalAlign == null)

                    VerticalAlign = new Expression<BusinessLayer.Report.VerticalAlign>(OwnerReport, this, BusinessLayer.Report.VerticalAlign.Top.ToString());

                return _VerticalAlign;

            }

            private set

            {

                _VerticalAlign = value;

                _VerticalAlign.PropertyChanged += new PropertyChangedEventHandler(_VerticalAlign_PropertyChanged);

            }

        }



        public Expression<RDLColor> Color

        {

            get

            {

                // Default "Black"; the writer and IsDefault compare source text exactly, so any
                // other spelling or casing is written out.
                if (_Color == null)

                    Color = new Expression<RDLColor>(OwnerReport, this, "Black", BusinessLayer.Report.ExpressionType.String);

                return _Color;

            }

            private set

            {

                _Color = value;

                _Color.PropertyChanged += new PropertyChangedEventHandler(_Color_PropertyChanged);

            }

        }



        public Expression<RDLSize> PaddingLeft

        {

            get

            {

                // Default "0 pt" as a Padding expression; IsDefault compares Value.Points with 0,
                // while WritePropertyRDL leaves the element out only when the source text is
                // exactly "0pt".
                if (_PaddingLeft == null)

                    PaddingLeft = new Expression<RDLSize>(OwnerReport, this, "0 pt", BusinessLayer.Report.ExpressionType.Padding);

                return _PaddingLeft;

            }

            private set

            {

                _PaddingLeft = value;

                _PaddingLeft.PropertyChanged += new PropertyChangedEventHandler(_PaddingLeft_PropertyChanged);

            }

        }



        public Expression<RDLSize> PaddingRight

        {

            get

            {

                if (_PaddingRight == null)

                    PaddingRight = new Expression<RDLSize>(OwnerReport, this, "0 pt", BusinessLayer.Report.ExpressionType.Padding);

                return _PaddingRight;

            }

            private set

            {

                _PaddingRight = value;

                _PaddingRight.PropertyChanged += new PropertyChangedEventHandler(_PaddingRight_PropertyChanged);

            }

        }



        public Expression<RDLSize> PaddingTop

        {

            get

            {

                if (_PaddingTop == null)

                    PaddingTop = new Expression<RDLSize>(OwnerReport, this, "0 pt", BusinessLayer.Report.ExpressionType.Padding);

                return _PaddingTop;

            }

            private set

            {

                _PaddingTop = value;

                _PaddingTop.PropertyChanged += new PropertyChangedEventHandler(_PaddingTop_PropertyChanged);

            }

        }



        public Expression<RDLSize> PaddingBottom

        {

            get

            {

                if (_PaddingBottom == null)

                    PaddingBottom = new Expression<RDLSize>(OwnerReport, this, "0 pt", BusinessLayer.Report.ExpressionType.Padding);

                return _PaddingBottom;

            }

            private set

            {

                _PaddingBottom = value;

                _PaddingBottom.PropertyChanged += new PropertyChangedEventHandler(_PaddingBottom_PropertyChanged);

            }

        }



        public Expression<RDLSize> LineHeight

        {

            get

            {

                // Initiallzie default value to font height

                if (_LineHeight == null)

                {

                    string lh;

                    // Example: with a 12pt FontSize the new LineHeight gets FontSize.Value's
                    // string; with 300pt, 300 <= 200 fails and it gets the string of
                    // LineHeightMax. Reading FontSize here creates its 10pt default when none
                    // exists.
                    if (FontSize.Value.Points <= LineHeightMax)

                        lh = FontSize.Value.ToString();

                    else

                        lh = Style.LineHeightMax.ToString();



                    // Uses the LineHeight expression type, distinct from the Font type used for
                    // FontSize.
                    LineHeight = new Expression<RDLSize>(OwnerReport, this, lh, BusinessLayer.Report.ExpressionType.LineHeight);

                }

                return _LineHeight;

            }

            private set

            {

                _LineHeight = value;

                _LineHeight.PropertyChanged += new PropertyChangedEventHandler(_LineHeight_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.Direction> Direction

        {

            get

            {

                // The default text comes from RDLUtil.ConvertToString, and IsDefault compares with
                // the same conversion; the writer instead compares the parsed Value with
                // LeftToRight.
                if (_Direction == null)

                    Direction = new Expression<BusinessLayer.Report.Direction>(OwnerReport, this, RDLUtil.ConvertToString(BusinessLayer.Report.Direction.LeftToRight));

                return _Direction;

            }

            private set

            {

                _Direction = value;

                _Direction.PropertyChanged += new PropertyChangedEventHandler(_Direction_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.WritingMode> WritingMode

        {

            get

            {

                // "lr-tb" is both the default source and the text IsDefault and WritePropertyRDL
                // treat as default.
                if (_WritingMode == null)

                    WritingMode = new Expression<BusinessLayer.Report.WritingMode>(OwnerReport, this, "lr-tb");

                return _WritingMode;

            }

            private set

            {

                _WritingMode = value;

                _WritingMode.PropertyChanged += new PropertyChangedEventHandler(_WritingMode_PropertyChanged);

            }

        }



        public Expression Language

        {

            get

            {

                // Default "English", compared as exact source text by IsDefault and the writer.
                if (_Language == null)

                    Language = new Expression(OwnerReport, this, "English", BusinessLayer.Report.ExpressionType.String);

                return _Language;

            }

            private set

            {

               _Language = value;

               _Language.PropertyChanged += new PropertyChangedEventHandler(_Language_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.UnicodeBidirectional> UnicodeBidirectional

        {

            get

            {

                // Default source is empty; IsDefault and the writer compare the parsed Value with
                // Normal, not the text.
                if (_UnicodeBidirectional == null)

                    UnicodeBidirectional = new Expression<BusinessLayer.Report.UnicodeBidirectional>(OwnerReport, this, string.Empty);

                return _UnicodeBidirectional;

            }

            private set

            {

                _UnicodeBidirectional = value;

                _UnicodeBidirectional.PropertyChanged += new PropertyChangedEventHandler(_UnicodeBiDi_PropertyChanged);

            }

        }



        public Expression<BusinessLayer.Report.CalendarType> Calendar

        {

            get

            {

                // Empty default source, compared by parsed Value with Gregorian in IsDefault and
                // the writer.
                if (_Calendar == null)

                    Calendar = new Expression<BusinessLayer.Report.CalendarType>(OwnerReport, this, string.Empty);

                return _Calendar;

            }

            private set

            {

                _Calendar = value;

                _Calendar.PropertyChanged += new PropertyChangedEventHandler(_Calendar_PropertyChanged);

            }

        }



        public Expression NumeralLanguage

        {

            get

            {

                // Default "English", the text IsDefault and the writer treat as default.
                if (_NumeralLanguage == null)

                    NumeralLanguage = new Expression(OwnerReport, this, "English", BusinessLayer.Report.ExpressionType.String);

                return _NumeralLanguage;

            }

            private set

            {

               _NumeralLanguage = value;

               _NumeralLanguage.PropertyChanged += new PropertyChangedEventHandler(_NumeralLanguage_PropertyChanged);

            }

        }



        /// <summary>

        /// Contains an integer corresponding to the Unicode defined variant language for digits.

        /// </summary>

        public Expression<int> NumeralVariant

        {

            get

            {

                // Default "1", matched by parsed Value in IsDefault and the writer.
                if (_NumeralVariant == null)

                    NumeralVariant = new Expression<int>(OwnerReport, this, "1");

                return _NumeralVariant;

            }

            private set

            {

               _NumeralVariant = value;

               _NumeralVariant.PropertyChanged += new PropertyChangedEventHandler(_NumeralVariant_PropertyChanged);

            }

        }



        public Guid ObjectId

        {

            get { return _ObjectId; }

            set

            {

                // Raises ObjectId only on a real change; Guid.Empty keeps the element out of the
                // output.
                if (_ObjectId != value)

                {

                    _ObjectId = value;

                    OnPropertyChanged("ObjectId");

                }

            }

        }



        public string MetaData

        {

            get { return _MetaData; }

            set

            {

                // Compared by string value, so setting the same text again raises nothing; null or
                // empty text is not written.
                if (_MetaData != value)

                {

                    _MetaData = value;

                    OnPropertyChanged("MetaData");

                }

            }

        }



        /// <summary>
        /// Returns true only when every enabled property is absent or holds its default, every
        /// created border part reports default, and no background image exists while images are
        /// enabled; disabled properties are ignored whatever they hold.
        /// </summary>
        protected internal override bool IsDefault()

        {

            // The tests run left to right and stop at the first failure, so later getters then do
            // not run. When all run on a Textbox style with nothing set, the padding getters
            // create "0 pt" defaults and the LineHeight getter creates a 10pt FontSize to size
            // itself from, so those fields are non-null afterwards although nothing was assigned.
            if ((_BackgroundColorEnabled == false || _BackgroundColor == null || string.IsNullOrEmpty(_BackgroundColor.Source)) &&

                (_BackgroundGradientTypeEnabled == false || _BackgroundGradientType == null || string.IsNullOrEmpty(_BackgroundGradientType.Source)) &&

                (_BackgroundGradientEndColorEnabled == false || _BackgroundGradientEndColor == null || string.IsNullOrEmpty(_BackgroundGradientEndColor.Source)) &&

                (_FontStyleEnabled == false || _FontStyle == null || (string.IsNullOrEmpty(_FontStyle.Source) || _FontStyle.Source == BusinessLayer.Report.FontStyle.Normal.ToString())) &&

                (_FontFamilyEnabled == false || _FontFamily == null || string.IsNullOrEmpty(_FontFamily.Source)) &&

                (FontSizeEnabled == false || _FontSize == null || FontSize.Value.Points == 10) &&

                (FontWeightEnabled == false || _FontWeight == null || _FontWeight.Source == BusinessLayer.Report.FontWeight.Normal.ToString()) &&

                (FormatEnabled == false || _Format == null || _Format.Source == "No formatting") &&

                (TextDecorationEnabled == false || _TextDecoration == null || _TextDecoration.Source == BusinessLayer.Report.TextDecoration.None.ToString()) &&

                (TextAlignEnabled == false || _TextAlign == null || _TextAlign.Source == "General") &&

                (VerticalAlignEnabled == false || _VerticalAlign == null || _VerticalAlign.Source == "Top") &&

                (ColorEnabled == false || _Color == null || _Color.Source == "Black") &&

                (PaddingLeftEnabled == false || PaddingLeft.Value.Points == 0) &&

                (PaddingRightEnabled == false || PaddingRight.Value.Points == 0) &&

                (PaddingTopEnabled == false || PaddingTop.Value.Points == 0) &&

                (PaddingBottomEnabled == false || PaddingBottom.Value.Points == 0) &&

                (!LineHeightEnabled || LineHeight.Value.Points == 10) &&

                (_DirectionEnabled == false || _Direction == null || _Direction.Source == RDLUtil.ConvertToString(BusinessLayer.Report.Direction.LeftToRight)) &&

                (_WritingModeEnabled == false || _WritingMode == null || _WritingMode.Source == "lr-tb") &&

                (_LanguageEnabled == false || _Language == null || Language.Source == "English") &&

                (_UnicodeBidirectionalEnabled == false || _UnicodeBidirectional == null || UnicodeBidirectional.Value == BusinessLayer.Report.UnicodeBidirectional.Normal) &&

                (_CalendarEnabled == false || _Calendar == null || Calendar.Value == BusinessLayer.Report.CalendarType.Gregorian) &&

                (_NumeralLanguageEnabled == false || _NumeralLanguage == null || _NumeralLanguage.Source == "English") &&

                (_NumeralVariantEnabled == false || _NumeralVariant == null || _NumeralVariant.Value == 1) &&

                (_BorderColor == null || _BorderColor.IsDefault()) &&

                (_BorderStyle == null || _BorderStyle.IsDefault()) &&

                (_BorderWidth == null || _BorderWidth.IsDefault()) &&

                (_BackgroundImageEnabled == false || _BackgroundImage == null))

            {

                return true;

            }

            return false;

        }





        /// <summary>
        /// Matches the parent's simple runtime type name, so only these exact class names enable
        /// anything; any other parent, including a subclass with a different name, falls to default
        /// with every flag false, and then every gated element is reported as not applying. A null
        /// parent throws NullReferenceException at GetType. Flags are only ever turned on here.
        /// </summary>
        private void EnableProperties(ReportLink reportLink)

        {

            // Enable properties based on ReportLink

            switch (reportLink.GetType().Name)

            {

                // Axis and DataLabel parents get the text formatting properties but no background,
                // padding, line height or language settings.
                case "Axis":

                case "DataLabel":

                    _FontStyleEnabled = true;

                    _FontFamilyEnabled = true;

                    _FontSizeEnabled = true;

                    _FontWeightEnabled = true;

                    _FormatEnabled = true;

                    _TextDecorationEnabled = true;

                    _TextAlignEnabled = true;

                    _VerticalAlignEnabled = true;

                    _ColorEnabled = true;

                    break;

                // DataPoint gets background colour and gradient but no background image.
                case "DataPoint":

                    _BackgroundColorEnabled = true;

                    _BackgroundGradientTypeEnabled = true;

                    _BackgroundGradientEndColorEnabled = true;

                    break;

                case "List":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                case "Marker":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true; // Not specified in Microsoft, but seems to be valid

                    break;

                case "Matrix":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                case "PageFooter":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                case "Table":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                case "PageHeader":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                // Line, Image and Subreport parents enable nothing, so any gated StyleData element
                // under them is reported.
                case "Line":

                    break;

                case "Textbox":

                    EnableTextboxProperties();

                    break;

                case "Image":

                    break;

                case "Rectangle":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    break;

                case "PlotArea":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    _BackgroundGradientTypeEnabled = true;

                    _BackgroundGradientEndColorEnabled = true;

                    break;

                case "Chart":

                    _BackgroundColorEnabled = true;

                    _BackgroundGradientTypeEnabled = true;

                    _BackgroundGradientEndColorEnabled = true;

                    break;

                case "Subreport":

                    break;

                // Body is the only parent outside the Textbox group that also enables Language.
                case "Body":

                    _BackgroundColorEnabled = true;

                    _BackgroundImageEnabled = true;

                    _LanguageEnabled = true;

                    break;

                // Legend and Title share the Textbox set of properties.
                case "Legend":

                    EnableTextboxProperties();

                    break;

                case "Title":

                    EnableTextboxProperties();

                    break;

                default:

                    break;

            }

        }



        /// <summary>
        /// Turns on every flag except the two gradient ones, BackgroundGradientType and
        /// BackgroundGradientEndColor.
        /// </summary>
        private void EnableTextboxProperties()

        {

            this._BackgroundColorEnabled = true;

            this._BackgroundImageEnabled = true;

            this._FontStyleEnabled = true;

            this._FontFamilyEnabled = true;

            this._FontSizeEnabled = true;

            this._FontWeightEnabled = true;

            this._FormatEnabled = true;

            this._TextDecorationEnabled = true;

            this._TextAlignEnabled = true;

            this._VerticalAlignEnabled = true;

            this._ColorEnabled = true;

            this._PaddingLeftEnabled = true;

            this._PaddingRightEnabled = true;

            this._PaddingTopEnabled = true;

            this._PaddingBottomEnabled = true;

            this._LineHeightEnabled = true;

            this._DirectionEnabled = true;

            this._WritingModeEnabled = true;

            this._LanguageEnabled = true;

            this._UnicodeBidirectionalEnabled = true;

            this._CalendarEnabled = true;

            this._NumeralLanguageEnabled = true;

            this._NumeralVariantEnabled = true;

        }

        // Write Style <xsd:element name="Style" type="StyleClass">

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)

        {

            // Border parts and the background image are written as nested elements. BorderColor is
            // left out when EmptyBorderColor says it has nothing to write; BorderStyle and
            // BorderWidth are written whenever they exist, even at their defaults.
            if (_BorderColor != null && !_BorderColor.EmptyBorderColor())

                _BorderColor.WriteRdl(rdlWriter);

            if (_BorderStyle != null)

                _BorderStyle.WriteRdl(rdlWriter);

            if (_BorderWidth != null)

                _BorderWidth.WriteRdl(rdlWriter);

            // The image is written only when its source is non-empty and images apply to the
            // parent, so an image parsed under a parent that disables images is dropped here.
            if (_BackgroundImage != null && !String.IsNullOrEmpty(_BackgroundImage.Value.Source) && BackgroundImageEnabled)

                _BackgroundImage.WriteRdl(rdlWriter);

        }

        // Write StyleData Elements <xsd:group name="StyleData">

        //     <xsd:sequence>

        //     </xsd:sequence>

        //   </xsd:group>

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)

        {

            // Goes through the public getter, which creates an empty expression when none exists;
            // the empty test then keeps it out of the output.
            if (BackgroundColorEnabled && BackgroundColor != null && !String.IsNullOrEmpty(BackgroundColor.Source))

                rdlWriter.WriteElementString("BackgroundColor", RDLUtil.ToString(BackgroundColor.Source));

            if (_BackgroundGradientTypeEnabled && _BackgroundGradientType != null && !string.IsNullOrEmpty(_BackgroundGradientType.Source))

                rdlWriter.WriteElementString("BackgroundGradientType", RDLUtil.ToString(_BackgroundGradientType.Source));

            if (_BackgroundGradientEndColorEnabled && _BackgroundGradientEndColor != null && !string.IsNullOrEmpty(_BackgroundGradientEndColor.Source))

                rdlWriter.WriteElementString("BackgroundGradientEndColor", RDLUtil.ToString(BackgroundGradientEndColor.Source));

            // FontStyle and TextDecoration go through their getters, creating defaults, and
            // compare the parsed Value rather than the source text.
            if (FontStyleEnabled && FontStyle.Value!=BusinessLayer.Report.FontStyle.Normal)

                rdlWriter.WriteElementString("FontStyle", RDLUtil.ToString(FontStyle.Value));

            if (_FontFamilyEnabled && _FontFamily != null && _FontFamily.Source != "Arial")

                rdlWriter.WriteElementString("FontFamily", RDLUtil.ToString(FontFamily.Source));

            // Compared as source text, so only the exact string "10pt" is left out; IsDefault
            // instead looks at the size in points.
            if (FontSizeEnabled && _FontSize != null && _FontSize.Source != "10pt")

                rdlWriter.WriteElementString("FontSize", RDLUtil.ToString(_FontSize.Source));

            // FontWeight is written as its raw source, without RDLUtil.ToString.
            if (_FontWeightEnabled && _FontWeight != null && _FontWeight.Source != BusinessLayer.Report.FontWeight.Normal.ToString())

                rdlWriter.WriteElementString("FontWeight", _FontWeight.Source);

            if (FormatEnabled && _Format != null && _Format.Source != "No formatting")

                rdlWriter.WriteElementString("Format", RDLUtil.ToString(_Format.Source));

            if (TextDecorationEnabled && TextDecoration.Value!=BusinessLayer.Report.TextDecoration.None)

                rdlWriter.WriteElementString("TextDecoration", RDLUtil.ToString(TextDecoration.Value));

            

            if (TextAlignEnabled && _TextAlign != null && _TextAlign.Source != BusinessLayer.Report.TextAlign.General.ToString())

                rdlWriter.WriteElementString("TextAlign", RDLUtil.ToString(TextAlign.Source));

            if (VerticalAlignEnabled && _VerticalAlign != null && _VerticalAlign.Source != BusinessLayer.Report.VerticalAlign.Top.ToString())

                rdlWriter.WriteElementString("VerticalAlign", RDLUtil.ToString(VerticalAlign.Source));

            // Exact, case-sensitive text compare: only "Black" is left out.
            if (ColorEnabled && _Color != null && _Color.Source != "Black")

                rdlWriter.WriteElementString("Color", RDLUtil.ToString(_Color.Source));

            // Padding getters create their defaults when absent; the element is left out only when
            // the source text is exactly "0pt".
            if (PaddingLeftEnabled && PaddingLeft.Source != "0pt")

                rdlWriter.WriteElementString("PaddingLeft", RDLUtil.ToString(PaddingLeft.Source));

            if (PaddingRightEnabled && PaddingRight.Source != "0pt")

                rdlWriter.WriteElementString("PaddingRight", RDLUtil.ToString(PaddingRight.Source));

            if (PaddingTopEnabled && PaddingTop.Source != "0pt")

                rdlWriter.WriteElementString("PaddingTop", RDLUtil.ToString(PaddingTop.Source));

            if (PaddingBottomEnabled && PaddingBottom.Source != "0pt")

                rdlWriter.WriteElementString("PaddingBottom", RDLUtil.ToString(PaddingBottom.Source));

            // Direction is compared by parsed Value but written as its raw source text.
            if (_DirectionEnabled && _Direction != null && _Direction.Value!=BusinessLayer.Report.Direction.LeftToRight)

                rdlWriter.WriteElementString("Direction", _Direction.Source);

            if (_WritingModeEnabled && _WritingMode != null && _WritingMode.Source != "lr-tb")

                rdlWriter.WriteElementString("WritingMode", _WritingMode.Source);

            // Written from RDLUtil.ToString applied to the Language expression itself rather than
            // to its Source.
            if (_LanguageEnabled && _Language != null && Language.Source != "English")

                rdlWriter.WriteElementString("Language", RDLUtil.ToString(Language));

            // UnicodeBidirectional and Calendar go through their getters, so empty-source defaults
            // are created, and are compared by parsed Value with Normal and Gregorian.
            if (_UnicodeBidirectionalEnabled && UnicodeBidirectional.Value!=BusinessLayer.Report.UnicodeBidirectional.Normal)

                rdlWriter.WriteElementString("UnicodeBiDi", _UnicodeBidirectional.Source);

            if (_CalendarEnabled && Calendar.Value!=BusinessLayer.Report.CalendarType.Gregorian)

                rdlWriter.WriteElementString("Calendar", _Calendar.Source);

            if (_NumeralLanguageEnabled && _NumeralLanguage != null && _NumeralLanguage.Source != "English")

                rdlWriter.WriteElementString("NumeralLanguage", NumeralLanguage.Source);

            // Compared by parsed Value, written as source text.
            if (_NumeralVariantEnabled && _NumeralVariant != null && _NumeralVariant.Value != 1)

                rdlWriter.WriteElementString("NumeralVariant", NumeralVariant.Source);

            // Written under the owner report's NDSNamespace prefix; the parser accepts the name
            // with an nds: prefix or with none.
            if (ObjectId != Guid.Empty)

                rdlWriter.WriteElementString(this.OwnerReport.NDSNamespace + "ObjectId", RDLUtil.ToString(ObjectId));

            if (MetaData != null && MetaData != "")

                rdlWriter.WriteElementString(this.OwnerReport.NDSNamespace + "MetaData", RDLUtil.ToString(MetaData));

        }



        /// <summary>
        /// Builds the copy through the Report.ReportForClone constructor, so no flags are set from
        /// the parent type, then copies each value and flag explicitly; the copy's owner is
        /// ReportForClone until UpdateOwner re-points it and its children.
        /// </summary>
        internal override object Clone(BusinessLayer.Report.IReportLink parentLink)

        {

            // construct exact kind of style

            Style s = new Style(Report.ReportForClone, (ReportLink)parentLink);

            // Each child that exists is cloned with the new style as parent and assigned through
            // the private setter, which attaches the change handlers on the copy; children never
            // created stay null and are rebuilt with defaults when first read.
            if (_BorderColor != null)

                s.BorderColor = (BorderColor)_BorderColor.Clone(s);

            if (_BorderStyle != null)

                s.BorderStyle = (BorderStyle)_BorderStyle.Clone(s);

            if (_BorderWidth != null)

                s.BorderWidth = (BorderWidth)_BorderWidth.Clone(s);

            if (_BackgroundColor != null)

                s.BackgroundColor = (Expression<RDLColor>)_BackgroundColor.Clone(s);

            // Flags are copied whether or not the matching value exists, since the ReportForClone
            // constructor set none of them.
            s._BackgroundColorEnabled = _BackgroundColorEnabled;

            if (_BackgroundGradientType != null)

                s.BackgroundGradientType = (Expression<BusinessLayer.Report.BackgroundGradientType>)_BackgroundGradientType.Clone(s);

            s._BackgroundGradientTypeEnabled = _BackgroundGradientTypeEnabled;

            if (_BackgroundGradientEndColor != null)

                s.BackgroundGradientEndColor = (Expression<RDLColor>)_BackgroundGradientEndColor.Clone(s);

            s._BackgroundGradientEndColorEnabled = _BackgroundGradientEndColorEnabled;

            if (_BackgroundImage != null)

                s.BackgroundImage = (BackgroundImage)_BackgroundImage.Clone(s);

            s._BackgroundImageEnabled = _BackgroundImageEnabled;

            if (_FontStyle != null)

                s.FontStyle = (Expression<BusinessLayer.Report.FontStyle>)_FontStyle.Clone(s);

            s._FontStyleEnabled = _FontStyleEnabled;

            if (_FontFamily != null)

                s.FontFamily = (Expression)_FontFamily.Clone(s);

            s._FontFamilyEnabled = _FontFamilyEnabled;

            if (_FontSize != null)

                s.FontSize = (Expression<RDLSize>)_FontSize.Clone(s);

            s._FontSizeEnabled = _FontSizeEnabled;

            if (_FontWeight != null)

                s.FontWeight = (Expression<BusinessLayer.Report.FontWeight>)_FontWeight.Clone(s);

            s._FontWeightEnabled = _FontWeightEnabled;

            if (_Format != null)

                s.Format = (Expression)_Format.Clone(s);

            s._FormatEnabled = _FormatEnabled;

            if (_TextDecoration != null)

                s.TextDecoration = (Expression<BusinessLayer.Report.TextDecoration>)_TextDecoration.Clone(s);

            s._TextDecorationEnabled = _TextDecorationEnabled;

            if (_TextAlign != null)

                s.TextAlign = (Expression<BusinessLayer.Report.TextAlign>)_TextAlign.Clone(s);

            s._TextAlignEnabled = _TextAlignEnabled;

            if (_VerticalAlign != null)

                s.VerticalAlign = (Expression<BusinessLayer.Report.VerticalAlign>)_VerticalAlign.Clone(s);

            s._VerticalAlignEnabled = _VerticalAlignEnabled;

            if (_Color != null)

                s.Color = (Expression<RDLColor>)_Color.Clone(s);

            s._ColorEnabled = _ColorEnabled;

            if (_PaddingLeft != null)

                s.PaddingLeft = (Expression<RDLSize>)_PaddingLeft.Clone(s);

            s._PaddingLeftEnabled = _PaddingLeftEnabled;

            if (_PaddingRight != null)

                s.PaddingRight = (Expression<RDLSize>)_PaddingRight.Clone(s);

            s._PaddingRightEnabled = _PaddingRightEnabled;

            if (_PaddingTop != null)

                s.PaddingTop = (Expression<RDLSize>)_PaddingTop.Clone(s);

            s._PaddingTopEnabled = _PaddingTopEnabled;

            if (_PaddingBottom != null)

                s.PaddingBottom = (Expression<RDLSize>)_PaddingBottom.Clone(s);

            s._PaddingBottomEnabled = _PaddingBottomEnabled;

            if (_LineHeight != null)

                s.LineHeight = (Expression<RDLSize>)_LineHeight.Clone(s);

            s._LineHeightEnabled = _LineHeightEnabled;

            if (_Direction != null)

                s.Direction = (Expression<BusinessLayer.Report.Direction>)_Direction.Clone(s);

            s._DirectionEnabled = _DirectionEnabled;

            if (_WritingMode != null)

                s.WritingMode = (Expression<BusinessLayer.Report.WritingMode>)_WritingMode.Clone(s);

            s._WritingModeEnabled = _WritingModeEnabled;

            if (_Language != null)

                s.Language = (Expression)_Language.Clone(s);

            s._LanguageEnabled = _LanguageEnabled;

            if (_UnicodeBidirectional != null)

                s.UnicodeBidirectional = (Expression<BusinessLayer.Report.UnicodeBidirectional>)_UnicodeBidirectional.Clone(s);

            s._UnicodeBidirectionalEnabled = _UnicodeBidirectionalEnabled;

            if (_Calendar != null)

                s.Calendar = (Expression<BusinessLayer.Report.CalendarType>)_Calendar.Clone(s);

            s._CalendarEnabled = _CalendarEnabled;

            if (_NumeralLanguage != null)

                s.NumeralLanguage = (Expression)_NumeralLanguage.Clone(s);

            s._NumeralLanguageEnabled = _NumeralLanguageEnabled;

            if (_NumeralVariant != null)

                s.NumeralVariant = (Expression<int>)_NumeralVariant.Clone(s);

            s._NumeralVariantEnabled = _NumeralVariantEnabled;

            // ObjectId and MetaData are assigned to the fields directly, so the copy raises no
            // change events for them.
            s._ObjectId = _ObjectId;

            s._MetaData = _MetaData;



            return s;

        }



        /// <summary>
        /// Calls the base first, then passes the new report to each child that exists; children
        /// created later pick up the current OwnerReport through their getters.
        /// </summary>
        internal override void UpdateOwner(Report ownerReport)

        {

            base.UpdateOwner(ownerReport);



            if (_BorderColor != null)

                _BorderColor.UpdateOwner(ownerReport);

            if (_BorderStyle != null)

                _BorderStyle.UpdateOwner(ownerReport);

            if (_BorderWidth != null)

                _BorderWidth.UpdateOwner(ownerReport);

            if (_BackgroundColor != null)

                _BackgroundColor.UpdateOwner(ownerReport);



            if (_BackgroundGradientType != null)

                _BackgroundGradientType.UpdateOwner(ownerReport);

            if (_BackgroundImage != null)

                _BackgroundImage.UpdateOwner(ownerReport);

            if (_BackgroundGradientEndColor != null)

                _BackgroundGradientEndColor.UpdateOwner(ownerReport);

            if (_FontStyle != null)

                _FontStyle.UpdateOwner(ownerReport);

            if (_FontFamily != null)

                _FontFamily.UpdateOwner(ownerReport);

            if (_FontSize != null)

                _FontSize.UpdateOwner(ownerReport);

            if (_FontWeight != null)

                _FontWeight.UpdateOwner(ownerReport);

            if (_Format != null)

                _Format.UpdateOwner(ownerReport);

            if (_TextDecoration != null)

                _TextDecoration.UpdateOwner(ownerReport);

            if (_TextAlign != null)

                _TextAlign.UpdateOwner(ownerReport);

            if (_VerticalAlign != null)

                _VerticalAlign.UpdateOwner(ownerReport);

            if (_Color != null)

                _Color.UpdateOwner(ownerReport);

            if (_PaddingLeft != null)

                _PaddingLeft.UpdateOwner(ownerReport);

            if (_PaddingRight != null)

                _PaddingRight.UpdateOwner(ownerReport);

            if (_PaddingTop != null)

                _PaddingTop.UpdateOwner(ownerReport);

            if (_PaddingBottom != null)

                _PaddingBottom.UpdateOwner(ownerReport);

            if (_LineHeight != null)

                _LineHeight.UpdateOwner(ownerReport);

            if (_Direction != null)

                _Direction.UpdateOwner(ownerReport);

            if (_WritingMode != null)

                _WritingMode.UpdateOwner(ownerReport);

            if (_Language != null)

                _Language.UpdateOwner(ownerReport);

            if (_UnicodeBidirectional != null)

                _UnicodeBidirectional.UpdateOwner(ownerReport);

            if (_Calendar != null)

                _Calendar.UpdateOwner(ownerReport);

            if (_NumeralLanguage != null)

                _NumeralLanguage.UpdateOwner(ownerReport);

            if (_NumeralVariant != null)

                _NumeralVariant.UpdateOwner(ownerReport);

        }

        

        /// <summary>
        /// Revalidates each existing expression with Validate(true), then lets border parts and the
        /// image refresh their own references. Fields are tested for null first so that no default
        /// is created just to be validated.
        /// </summary>
        public override void UpdateNamedReferences()

        {

            base.UpdateNamedReferences();



            if (_BackgroundColor != null)

                _BackgroundColor.Validate(true);

            if (_BackgroundGradientType != null)

                BackgroundGradientType.Validate(true);

            if (_BackgroundGradientEndColor != null)

                BackgroundGradientEndColor.Validate(true);



            if (_FontStyle != null)

                FontStyle.Validate(true);

            if (_FontFamily != null)

                FontFamily.Validate(true);

            if (_FontSize != null)

                FontSize.Validate(true);

            if (_FontWeight != null)

                FontWeight.Validate(true);

            if (_Format != null)

                Format.Validate(true);

            if (_TextDecoration != null)

                TextDecoration.Validate(true);

            if (_TextAlign != null)

                TextAlign.Validate(true);

            if (_VerticalAlign != null)

                VerticalAlign.Validate(true);

            if (_Color != null)

                Color.Validate(true);

            if (_PaddingLeft != null)

                PaddingLeft.Validate(true);

            if (_PaddingRight != null)

                PaddingRight.Validate(true);

            if (_PaddingTop != null)

                PaddingTop.Validate(true);

            if (_PaddingBottom != null)

                PaddingBottom.Validate(true);

            if (_LineHeight != null)

                LineHeight.Validate(true);

            if (_Direction != null)

                Direction.Validate(true);

            if (_WritingMode != null)

                WritingMode.Validate(true);

            if (_Language != null)

                Language.Validate(true);

            if (_UnicodeBidirectional != null)

                UnicodeBidirectional.Validate(true);

            if (_Calendar != null)

                Calendar.Validate(true);

            if (_NumeralLanguage != null)

                NumeralLanguage.Validate(true);

            if (_NumeralVariant != null)

                NumeralVariant.Validate(true);



            if (_BorderColor != null)

                this.BorderColor.UpdateNamedReferences();

            if (_BorderStyle != null)

                this.BorderStyle.UpdateNamedReferences();

            if (_BorderWidth != null)

                this.BorderWidth.UpdateNamedReferences();

            if (_BackgroundImage != null)

                this.BackgroundImage.UpdateNamedReferences();



        }



        /// <summary>
        /// Writes a Trace line naming this element's tag and the method that called
        /// DEBUGConstraint, taken from stack frame 1; Trace.WriteLine produces output only in
        /// builds that define TRACE.
        /// </summary>
        protected override void DEBUGConstraint()

        {

            string calledFrom = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;

            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + calledFrom);

        }

    }



} // end of RDL namespace
