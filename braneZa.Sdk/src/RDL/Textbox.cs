/*
 * Represents a report textbox whose content is an Expression. It is built from the designer,
 * internally, or by parsing an RDL element, and written back out through the WritePropertyRDL and
 * WriteElementRDL overrides. Edits to the expression's Source raise PropertyChanged, which
 * remeasures the content height and pulls the expression's sub type into the textbox. The SubType
 * setter can switch off growing and shrinking, and can rename the textbox after its field, global
 * or parameter. Line counting and pre-wrapping measure text with GDI+ against the box width minus
 * padding and a fixed margin; soft breaks are marked with a lone "\r".
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using TorriRa.Common;

namespace TorriRa.RDL
{
    [Serializable()]
    public sealed class Textbox : ReportItem
    {
        /// <summary>
        /// Measured height of the text in pixels; the ContentHeight getter recomputes it whenever
        /// its Size is zero.
        /// </summary>
        private RDLSize _ContentHeight = new RDLSize();

        private Expression _Value;
        private bool _CanGrow = false;
        private bool _CanShrink = false;
        /// <summary>
        /// RDL HideDuplicates text; it is written out only when non-empty.
        /// </summary>
        private string _HideDuplicates;
        private ToggleImage _ToggleImage;
        private DataElementStyleTextBox _DataElementStyle;
        private UserSort _UserSort;
        private ExpressionSubType _SubType;
        /// <summary>
        /// Holds the last result of the DisplayValue getter; Clone copies it.
        /// </summary>
        private string _DisplayValue;
        /// <summary>
        /// True only while the XML constructor runs. It stops the SubType setter from switching off
        /// CanGrow/CanShrink, and it is passed to Value.SetSourceAndValidate.
        /// </summary>
        private bool IsLoadingTextbox = false;

        /// <summary>
        /// Static, so every textbox shares it; the SubType setter holds it true only while it
        /// renames a textbox.
        /// </summary>
        static internal bool _NeedRenameTextBox = false;
        /// <summary>
        /// Pixel margin taken off the usable width when lines are counted and wrapped, and added to
        /// the minimum-width clamp.
        /// </summary>
        static private int offset = 10;

        
        /// <summary>
        /// Constructor to create from Gui
        /// </summary>
        internal Textbox(Report r, IReportLink p):
            base(r, p)
        {
            // Designer-created boxes start as empty Text that can grow and shrink. Reading Value
            // here creates the expression and hooks its change handler.
            Value.Source = string.Empty;
            SubType = ExpressionSubType.Text;
            CanGrow = true;
            CanShrink = true;
            ContentHeight.Import(TextBoxContentHeight());
        }

        /// <summary>
        /// Constructor used internal only
        /// </summary>
        internal Textbox(Report r) :
            base(r, null)
        {
            // Internally created boxes start with growing and shrinking off, and unlike the
            // designer constructor they have no parent link.
            Value.Source = "";
            SubType = ExpressionSubType.Text;
            CanGrow = false;
            CanShrink = false;
            ContentHeight.Import(TextBoxContentHeight());
        }

        /// <summary>
        /// Reads the element in three passes. DisplayName is known before SubType, and SubType
        /// before Value, so SetSubType after loading Value sees the stored sub type. A loaded
        /// Calculation is therefore never overwritten by the expression's own sub type.
        /// </summary>
        public Textbox(Report r, IReportLink p, XmlNode xNode) :
            base(r, p, xNode)
        {

            // Must be set before any setter below runs, so a sub type change during loading keeps
            // the stored CanGrow and CanShrink.
            IsLoadingTextbox = true;

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "DisplayName":
                    case "nds:DisplayName":
                        DisplayName = xNodeLoop.InnerText.Trim();
                        break;
                    default:
                        break;
                }
            }

            // With no DisplayName in the XML, the element's Name is used instead;
            // Report.NameNeedResolving is raised only around that one assignment.
            if (string.IsNullOrEmpty(ProtectedDisplayName))
            {
                Report.NameNeedResolving = true;

                DisplayName = Name;

                Report.NameNeedResolving = false;
            }


            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                switch (xNodeLoop.Name)
                {
                    case "SubType":
                    case "nds:SubType":
                        string sSubType = xNodeLoop.InnerText.Trim();
                        // Enum.IsDefined is case-sensitive, so only an exact enum name is accepted
                        // even though Parse ignores case; any other text leaves _SubType
                        // unchanged. Assigning the field directly skips the setter's renaming and
                        // CanGrow/CanShrink handling.
                        if (Enum.IsDefined(typeof(ExpressionSubType), sSubType))
                        {
                            _SubType = (ExpressionSubType)Enum.Parse(typeof(ExpressionSubType), sSubType, true);
                        }                       
                        break;
                    default:                      
                        break;
                }
            }

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        // The plain SubType element was already handled in the second pass and is
                        // skipped here.
                        case "SubType":
                            break;
                        case "Value":
                            
                            string val = xNodeLoop.InnerText;

                            // Normalises line ends to CRLF. "a\nb" becomes "a\r\nb". "a\r\nb"
                            // first becomes "a\r\r\nb", and the second Replace folds it back to
                            // "a\r\nb".
                            val = val.Replace("\n", "\r\n");
                            val = val.Replace("\r\r\n", "\r\n");
                            
                            Value.SetSourceAndValidate(val, IsLoadingTextbox);

                            // Aligns the textbox sub type with the one the expression reports
                            // after validation, unless the box was loaded as Calculation.
                            SetSubType();

                            break;
                        case "CanGrow":
                            // The flags go straight into the fields, so loading raises no change
                            // events and does not touch Height.
                            _CanGrow = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                            break;
                        case "CanShrink":
                            _CanShrink = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
                            break;
                        case "HideDuplicates":
                            HideDuplicates = xNodeLoop.InnerText.Trim();
                            break;
                        case "ToggleImage":
                            _ToggleImage = new ToggleImage(r, this, xNodeLoop);
                            break;
                        case "DataElementStyle":
                            DataElementStyle = RDLUtil.ConvertToEnum<DataElementStyleTextBox>(xNodeLoop);
                            break;
                        case "UserSort":
                            _UserSort = new UserSort(r, this, xNodeLoop);
                            break;
                        default:
                            // Elements the textbox does not own are passed to the base report item
                            // parser.
                            ParseReportItemElements(xNodeLoop);
                            break;
                    }
                }
            }
            // Logs, rather than throws, when _Value is still null after parsing.
            if (_Value == null)
            {
                RDLExceptionHelper.WriteTagNotSpecifiedLoggingException("Value", GetType().Name);
            }

            // Content height is measured only after every child element is parsed, because it
            // depends on Width, Style padding, font and SubType.
            ContentHeight.Import(TextBoxContentHeight());

            //resize the heights after loading.
            //even when there is no child textbox, loading textbox still needs to resize
            Height.Points = GetDefaultHeight().Points;         

            // Cleared last, so later sub type changes once again switch off growing and shrinking.
            IsLoadingTextbox = false;

        }

        /// <summary>
        /// Attached once, when the Value getter creates the expression.
        /// </summary>
        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A new Source changes the measured text, so the content height is recomputed
                // before the sub type is resynced.
                case "Source":
                    ContentHeight.Import(TextBoxContentHeight());

                    //resize the heights after changing source.
                    //even when there is no child textbox, loading textbox still needs to resize
                    Height.Points = GetDefaultHeight().Points;

                    SetSubType();
                    break;
                case "SubType":
                    SetSubType();
                    break;
            }
        }

        /// <summary>
        /// Lazily creates a Variant expression owned by this textbox, with empty source.
        /// Value_PropertyChanged is subscribed only in the creating branch, so it is attached
        /// exactly once per expression.
        /// </summary>
        public Expression Value
	    {
            get 
            {
                try
                {
                    if (_Value == null)
                    {
                        _Value = new Expression(base.OwnerReport, this, "", ExpressionType.Variant);
                        _Value.PropertyChanged += new PropertyChangedEventHandler(Value_PropertyChanged);
                    }
                }
                catch
                {                  
                    _Value.SubType = ExpressionSubType.Text;
                }
                
                return _Value; 
            }
	    }

        public string DisplayValue
        {
            get
            {
                // When CanGrow is set, the returned text carries a "\r" at each soft wrap computed
                // by PreWrappedText; otherwise the raw Source is returned. Either result is also
                // cached in _DisplayValue.
                if (CanGrow)
                {
                    _DisplayValue = PreWrappedText(Value.Source);
                }
                else
                {
                    _DisplayValue = Value.Source;
                }
                return _DisplayValue;
            }
            set
            {
                string sValue = value;
                // Removes every "\r", which drops both the getter's soft-wrap marks and the CR of
                // each CRLF, then restores CRLF. For example, "ab\rcd\r\nef" becomes "abcd\nef"
                // and then "abcd\r\nef".
                sValue = sValue.Replace("\r", "");
                sValue = sValue.Replace("\n", "\r\n");
                _Value.Source = sValue;
            }
        }

        public ExpressionSubType SubType
        {
            get { return _SubType; }
            internal set
            {
                // Outside loading, leaving Text for any other sub type turns growing and shrinking
                // off, and each of those setters reassigns Height.
                if (_SubType == ExpressionSubType.Text && value != ExpressionSubType.Text && IsLoadingTextbox == false)
                {
                    CanGrow = false;
                    CanShrink = false;
                }

                _SubType = value;

                // Only field, summary field, global and parameter sub types rename the box. They
                // do so only when its display name is empty, or differs from the display text once
                // trailing number suffixes are stripped from both. A display name of "Amount_2"
                // against a display text of "Amount" counts as equal, so no rename happens.
                if (_SubType == ExpressionSubType.Field || _SubType == ExpressionSubType.SummaryField || _SubType == ExpressionSubType.Global ||
                    _SubType == ExpressionSubType.Parameter)
                {
                    if (string.IsNullOrEmpty(ProtectedDisplayName) || StripAppendixNumber(ProtectedDisplayName) != StripAppendixNumber(GetDisplayText()))
                    {
                        _NeedRenameTextBox = true;

                        // Boxes in the factory or clone report get the name written straight into
                        // ProtectedDisplayName, bypassing the DisplayName setter.
                        if (OwnerReport == Report.ReportForFactory || OwnerReport == Report.ReportForClone)
                        {
                            ProtectedDisplayName = GetDisplayText();
                        }
                        else
                        {
                            string sDisplayName = GetDisplayText();

                            // A display text ending in digits gets "_" appended, so "Qty2" is
                            // assigned as "Qty2_".
                            if (Regex.IsMatch(sDisplayName, "\\d+$"))
                            {
                                sDisplayName += "_";
                            }

                            DisplayName = sDisplayName;
                        }

                        _NeedRenameTextBox = false;

                    }
                }

                // Raised on every set, even when the value did not change.
                OnPropertyChanged("SubType");
            }
        }

        public bool CanGrow
        {
            get { return _CanGrow; }
	        set
            {
                // Only a real change raises the event and reassigns the height.
                if (_CanGrow != value)
                {
                    _CanGrow = value;
                    OnPropertyChanged("CanGrow");
                    //resize the heights after changing boolean value
                    Height.Points = GetDefaultHeight().Points;
                }
            }
        }
        public bool CanShrink
        {
            get { return _CanShrink; }
	        set
            {
                if (_CanShrink != value)
                {
                    _CanShrink = value;
                    OnPropertyChanged("CanShrink");
                    //resize the heights after changing boolean value
                    Height.Points = GetDefaultHeight().Points;
                }
            }
        }
        public string HideDuplicates
        {
            get { return _HideDuplicates; }
	        set
            {
                if (_HideDuplicates != value)
                {
                    _HideDuplicates = value;
                    OnPropertyChanged("HideDuplicates");
                }
            }
        }
        /// <summary>
        /// Tests the field, so unlike the ToggleImage getter it never creates one. Use it wherever
        /// creating an empty toggle image would cause it to be written out.
        /// </summary>
        public bool HasToggleImage
        {
            get
            {
                return _ToggleImage != null;
            }
        }
        /// <summary>
        /// Creates an empty ToggleImage on first read; once it exists, WriteElementRDL writes it.
        /// </summary>
        public ToggleImage ToggleImage
        {
            get
            {
                if (_ToggleImage == null)
                {
                    _ToggleImage = new ToggleImage(OwnerReport, this);                    
                }
                return _ToggleImage;
            }
        }
        public DataElementStyleTextBox DataElementStyle
        {
            get { return _DataElementStyle; }
	        set
            {
                if (_DataElementStyle != value)
                {
                    _DataElementStyle = value;
                    OnPropertyChanged("DataElementStyle");
                }
            }
        }
        /// <summary>
        /// Tests the field, so unlike the UserSort getter it never creates one.
        /// </summary>
        public bool HasUserSort
        {
            get
            {
                return _UserSort != null;
            }
        }
        /// <summary>
        /// Creates an empty UserSort on first read; once it exists, WriteElementRDL writes it.
        /// </summary>
        public UserSort UserSort
        {
            get
            {
                if (_UserSort == null)
                {
                    _UserSort = new UserSort(OwnerReport, this);                    
                }
                return _UserSort;
            }
        }
        /// <summary>
        /// Recomputes whenever Size is zero, which covers both a height not yet imported and a
        /// measurement that came out as zero.
        /// </summary>
        internal RDLSize ContentHeight
        {
            get
            {
                //loading
                if (_ContentHeight.Size == 0)
                {
                    _ContentHeight.Import(TextBoxContentHeight());
                }
                return _ContentHeight;
            }
        }

        /// <summary>
        /// Switches on the base-class property groups a textbox supports; LinkToChild is the only
        /// one left off.
        /// </summary>
        protected override void InitializeProperties()
        {
            ActionEnabled = true;
            BookmarkEnabled = true;
            CustomEnabled = true;
            DataElementNameEnabled = true;
            DataElementOutputEnabled = true;
            LabelEnabled = true;
            LinkToChildEnabled = false;
            RepeatWidthEnabled = true;
            ToolTipEnabled = true;
            WidthEnabled = true;
        }

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            base.WritePropertyRDL(rdlWriter);
            // Value is always written. CanGrow and CanShrink appear only when true, so an absent
            // element reads back as the false the fields start with.
            rdlWriter.WriteElementString("Value", RDLUtil.ToString(_Value.Source));
            if (CanGrow == true)
            {
                rdlWriter.WriteElementString("CanGrow", RDLUtil.ToString(CanGrow));
            }
            if (CanShrink == true)
            {
                rdlWriter.WriteElementString("CanShrink", RDLUtil.ToString(CanShrink));
            }
            if (!string.IsNullOrEmpty(HideDuplicates))
            {
                rdlWriter.WriteElementString("HideDuplicates", _HideDuplicates);
            }
            // DataElementStyle is written only when it differs from Auto.
            if (DataElementStyle != DataElementStyleTextBox.Auto)
            {
                rdlWriter.WriteElementString("DataElementStyle", RDLUtil.ToString(DataElementStyle));
            }
            // SubType is always emitted, under the report's NDS namespace prefix.
            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "SubType", RDLUtil.ToString(_SubType));
        }

        protected override void WriteElementRDL(XmlTextWriter rdlWriter)
        {
            base.WriteElementRDL(rdlWriter);
            // Children are written only if they exist; reading the ToggleImage or UserSort
            // property beforehand makes them exist.
            if (_ToggleImage != null)
            {
                _ToggleImage.WriteRdl(rdlWriter);
            }
            if (_UserSort != null)
            {
                _UserSort.WriteRdl(rdlWriter);
            }
        }

        internal override object Clone(IReportLink parentLink)
        {

            // Traces the call before cloning.
            DEBUGConstraint();

            // Builds the copy in ReportForClone through the designer constructor. Fields are then
            // assigned directly, so setter side effects such as renaming and height changes do not
            // run for the copied flags.
            Textbox newTextbox = new Textbox(Report.ReportForClone, parentLink);

            newTextbox = (Textbox)base.Clone(newTextbox, parentLink);

            // Setting Source triggers the new box's change handler, which remeasures and resyncs
            // its sub type. The fields copied afterwards, including _SubType, overwrite what that
            // handler produced.
            newTextbox.Value.Source = ((Expression)Value.Clone(newTextbox)).Source;
            newTextbox._CanGrow = _CanGrow;
            newTextbox._CanShrink = _CanShrink;
            newTextbox._HideDuplicates = _HideDuplicates;
            newTextbox._SubType = _SubType;
            newTextbox._DisplayValue = _DisplayValue;
            if (_UserSort != null)
            {
                newTextbox._UserSort = (UserSort)_UserSort.Clone(newTextbox);
            }
            if (_ToggleImage != null)
            {
                newTextbox._ToggleImage = (ToggleImage)_ToggleImage.Clone(newTextbox);
            }
            newTextbox._DataElementStyle = _DataElementStyle;
            // Copies the measured height last, so it replaces the value computed during
            // construction and the Source assignment.
            newTextbox.ContentHeight.Import(_ContentHeight);
            return newTextbox;

        }

        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();
            // The base item is moved first; then the expression and any existing children follow
            // to the new owner.
            base.UpdateOwner(ownerReport);

            _Value.UpdateOwner(ownerReport);

            if (_ToggleImage != null)
            {
                _ToggleImage.UpdateOwner(ownerReport);
            }

            if (_UserSort != null)
            {
                _UserSort.UpdateOwner(ownerReport);
            }
        }

        protected override void DEBUGConstraint()
        {
            base.DEBUGConstraint();
            // Takes the calling method's name from stack frame 1 and traces it, after the base
            // check has run.
            string sCaller = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + sCaller);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Child references are refreshed only when the children already exist. This is checked
            // through the fields, so the getters do not create them.
            if (_Value != null)
            {
                Value.Validate(true);
            }
            if (_ToggleImage != null)
            {
                this.ToggleImage.UpdateNamedReferences();
            }
            if (_UserSort != null)
            {
                this.UserSort.UpdateNamedReferences();
            }
        }

        internal void SetSubType()
        {
            // Copies the expression's sub type unless the box is a Calculation, which is never
            // overwritten from here, or the two already match. Going through the SubType setter
            // applies its renaming and CanGrow/CanShrink rules.
            if (_SubType != ExpressionSubType.Calculation &&
                _SubType != _Value.SubType)
            {
                this.SubType = _Value.SubType;
            }
        }

        /// <summary>
        /// Returns the display text.
        /// </summary>
        /// <returns>Value as a string</returns>
        public string GetDisplayText()
        {          
            // Delegates to RDLUtil with the sub type, the parsed expression, the raw source and
            // the display name.
            return RDLUtil.GetDisplayText(_SubType, _Value.InternalExpression, _Value.Source, DisplayName);
        }

        public void ForceSubType(ExpressionSubType exp)
        {
            // Public route to the internal SubType setter, with all its side effects; unlike
            // SetSubType it can also set or replace Calculation.
            this.SubType = exp;
        }

        /// <summary>
        /// Measures the width of the text in pixels.
        /// </summary>
        public static int MeasureDisplayStringWidth(System.Drawing.Graphics graphics, string text, System.Drawing.Font font)
        {
            // Measures the whole string as one character range, laid out in a 1000 by 1000
            // rectangle. It returns the right edge of the range's bounds plus one, truncated, so a
            // right edge of 41.6 gives 42.
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(0f, 0f, 1000f, 1000f);
            System.Drawing.CharacterRange[] ranges = { new System.Drawing.CharacterRange(0, text.Length) };
            System.Drawing.Region[] regions = new System.Drawing.Region[1];
            format.SetMeasurableCharacterRanges(ranges);
            regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);
            return (int)(rect.Right + 1f);
        }

        public string PreWrappedText(string text)
        {
            // Builds a font from the style's family and point size, then measures "W" on a scratch
            // 200 by 200 bitmap. The W width sets the minimum usable width, and its height is the
            // line height.
            Font stringFont = new Font(Style.FontFamily.ToString(), (float)Style.FontSize.Value.Points);

            PaintEventArgs firstline = new PaintEventArgs(Graphics.FromImage(new Bitmap(200, 200)), new System.Drawing.Rectangle());
            SizeF singleHeight = firstline.Graphics.MeasureString("W",stringFont);

            // Usable width is Width minus left and right padding in pixels. If that is at most the
            // W width plus offset, it is raised to one past it. With W at 12 pixels and offset 10,
            // a width of 20 becomes 23, leaving 13 pixels per line after the margin.
            double textboxWidth = Width.Pixels;
            if (Style.HasPaddingLeft == true && Style.PaddingLeft.Value.Pixels > 0)
            {
                textboxWidth -= Style.PaddingLeft.Value.Pixels;
            }
            if (Style.HasPaddingRight == true && Style.PaddingRight.Value.Pixels > 0)
            {
                textboxWidth -= Style.PaddingRight.Value.Pixels;
            }
            if (textboxWidth <= (int)singleHeight.Width + offset)
            {
                textboxWidth = (int)singleHeight.Width + offset + 1;
            }

            // Returns the text with "\r" at each soft wrap, for DisplayValue.
            string contentText = HandelTextWrap(text, stringFont, firstline, singleHeight, (int)textboxWidth);
            return contentText;
        }    

        internal RDLSize TextBoxContentHeight()
        {
            int lineNum = 0;
            string text = string.Empty;

            Font stringFont = new Font(Style.FontFamily.Source, (float)this.Style.FontSize.Value.Points);

            // Text sub types measure the raw Source; other sub types measure the display text,
            // since the box shows that instead.
            if (SubType == ExpressionSubType.Text)
            {
                text = Value.Source;
            }
            else
            {
                text = GetDisplayText();
            }

            PaintEventArgs firstline = new PaintEventArgs(Graphics.FromImage(new Bitmap(200, 200)), new System.Drawing.Rectangle());
            SizeF singleHeight = firstline.Graphics.MeasureString("W", stringFont);

            // Same width rule as PreWrappedText, but truncated to whole pixels at each step.
            int textboxWidth = (int)Width.Pixels;
            if (Style.HasPaddingLeft == true && Style.PaddingLeft.Value.Pixels > 0)
            {
                textboxWidth -= (int)Style.PaddingLeft.Value.Pixels;
            }
            if (Style.HasPaddingRight == true && Style.PaddingRight.Value.Pixels > 0)
            {
                textboxWidth -= (int)Style.PaddingRight.Value.Pixels;
            }
            if (textboxWidth <= (int)singleHeight.Width + offset)
            {
                textboxWidth = (int)singleHeight.Width + offset + 1;
            }

            // SetLineNumber returns line count times line height in pixels, and the padding pixels
            // are added to that total. Three lines of 16 pixels with 2 pixels of top and bottom
            // padding give 52.
            lineNum = SetLineNumber(text, stringFont, firstline, singleHeight, textboxWidth);
            if (Style.HasPaddingBottom == true && Style.PaddingBottom.Value.Pixels > 0)
            {
                lineNum += (int)Style.PaddingBottom.Value.Pixels;
            }
            if (Style.HasPaddingTop == true && Style.PaddingTop.Value.Pixels > 0)
            {
                lineNum += (int)Style.PaddingTop.Value.Pixels;
            }
            RDLSize contentHeight = new RDLSize(null, "0pt");

            // A total of zero falls back to one line height.
            if (lineNum != 0)
            {
                contentHeight.Pixels = lineNum;
            }
            else
            {
                contentHeight.Pixels = (int)singleHeight.Height;
            }
            return contentHeight;
        }

        public RDLSize GetDefaultHeight()
        {
            // Returns the Height object itself, so callers assigning Height.Points from it write
            // the current height back.
            return Height;
        }

        /// <summary>
        /// Counts lines chunk by chunk: a chunk runs through the next space, or stops before the
        /// next newline. bigLength starts at 1, currentLength is the pixel width used on the
        /// current line, and the limit is textboxWidth minus offset. The result is the line count
        /// times the truncated line height.
        /// </summary>
        private int SetLineNumber(string text, Font stringFont, PaintEventArgs e, SizeF size, int textboxWidth)
        {
            int bigLength = 1;
            int currentLength = 0;

            while (text != string.Empty && !(text == null))
            {
                int beginPos = 0;
                int wordCount = 0;

                // A leading newline ends the current line and is consumed on its own.
                if (text.Substring(0, 1) == "\n")
                {
                    bigLength++;
                    currentLength = 0;
                    text = text.Substring(1, text.Length - 1);
                    continue;
                }
                else
                {
                    int findLen = 0;
                    if (text.IndexOf(" ") != -1)
                    {
                        findLen = text.IndexOf(" ") + 1;
                        if (text.IndexOf("\n") != -1 && text.IndexOf("\n") < text.IndexOf(" "))
                        {
                            findLen = text.IndexOf("\n");
                        }
                    }
                    else if (text.IndexOf("\n") != -1)
                    {
                        findLen = text.IndexOf("\n");
                    }
                    else
                    {
                        findLen = text.Length;
                    }
                    string buffStr = text.Substring(0, findLen);
                    int buffWidth = MeasureDisplayStringWidth(e.Graphics, buffStr, stringFont);

                    // A chunk too wide for an empty line is split character by character,
                    // measuring each prefix from beginPos. When a prefix passes the limit, a new
                    // line starts at the overflowing character, or after it when it is alone.
                    // Afterwards currentLength holds the width of the last partial line, so the
                    // next chunk continues on it.
                    if (currentLength == 0 && buffWidth > textboxWidth - offset)
                    {

                        for (int i = 0; i < buffStr.Length; i++)
                        {
                            if (buffStr.Substring(i, 1) == "\n")
                            {
                                bigLength++;
                                currentLength = 0;
                                continue;
                            }
                            currentLength = MeasureDisplayStringWidth(e.Graphics, buffStr.Substring(beginPos, i - beginPos + 1), stringFont);
                            wordCount++;
                            if (currentLength > textboxWidth - offset)
                            {
                                if (i - beginPos + 1 == 1)
                                {

                                    bigLength++;
                                    beginPos = i + 1;
                                    currentLength = 0;

                                    continue;
                                }
                                else
                                {
                                    bigLength++;
                                    i--;
                                    beginPos = i + 1;
                                    wordCount = 0;
                                    currentLength = 0;

                                    continue;
                                }
                            }
                        }
                        text = text.Substring(findLen, text.Length - findLen);

                    }
                    else if (currentLength == 0 && buffWidth <= textboxWidth - offset)
                    {
                        currentLength += buffWidth;
                        text = text.Substring(findLen, text.Length - findLen);

                    }
                    else if (currentLength > 0 && currentLength + buffWidth <= textboxWidth - offset)
                    {
                        currentLength += buffWidth;
                        text = text.Substring(findLen, text.Length - findLen);

                    }
                    else if (currentLength > 0 && currentLength + buffWidth > textboxWidth - offset)
                    {
                        bigLength++;
                        currentLength = 0;

                        continue;
                    }
                }

            }
            return (int)size.Height * bigLength;
        }

        /// <summary>
        /// Follows the same chunking and limits as SetLineNumber, but builds text instead of
        /// counting. It appends "\r" wherever SetLineNumber would start a wrapped line, and copies
        /// each newline through as "\n".
        /// </summary>
        private string HandelTextWrap(string text, Font stringFont, PaintEventArgs e, SizeF size, int textboxWidth)
        {
            int currentLength = 0;

            string returnStr = string.Empty;

            while (text != string.Empty && !(text == null))
            {

                int beginPos = 0;
                int wordCount = 0;

                if (text.Substring(0, 1) == "\n")
                {
                    currentLength = 0;
                    returnStr += "\n";
                    text = text.Substring(1, text.Length - 1);
                    continue;
                }
                
                int findLen = 0;
                if (text.IndexOf(" ") != -1)
                {
                    findLen = text.IndexOf(" ") + 1;
                    if (text.IndexOf("\n") != -1 && text.IndexOf("\n") < text.IndexOf(" "))
                    {
                        findLen = text.IndexOf("\n");
                    }
                }
                else if (text.IndexOf("\n") != -1)
                {
                    findLen = text.IndexOf("\n");
                }
                else
                {
                    findLen = text.Length;
                }
                string buffStr = text.Substring(0, findLen);
                int buffWidth = MeasureDisplayStringWidth(e.Graphics, buffStr, stringFont);

                if (currentLength == 0 && buffWidth > textboxWidth - offset)
                {

                    for (int i = 0; i < buffStr.Length; i++)
                    {

                        if (buffStr.Substring(i, 1) == "\n")
                        {
                            currentLength = 0;
                            returnStr += "\n";
                            continue;
                        }

                        currentLength = MeasureDisplayStringWidth(e.Graphics, buffStr.Substring(beginPos, i - beginPos + 1), stringFont);
                        wordCount++;
                        if (currentLength > textboxWidth - offset)
                        {

                            // A single character wider than the limit stays on the current line
                            // with the break after it. Otherwise the break goes before the
                            // overflowing character, and the loop revisits that character on the
                            // new line.
                            if (i - beginPos + 1 == 1)
                            {

                                beginPos = i + 1;
                                returnStr += buffStr.Substring(i, 1);
                                returnStr += "\r";
                                currentLength = 0;

                                continue;
                            }
                            else
                            {

                                i--;
                                beginPos = i + 1;
                                wordCount = 0;
                                returnStr += "\r";
                                currentLength = 0;

                                continue;
                            }

                        }
                        else
                        {
                            // Characters that still fit are appended one at a time.
                            returnStr += buffStr.Substring(i, 1);
                        }
                    }
                    text = text.Substring(findLen, text.Length - findLen);

                }
                else if (currentLength == 0 && buffWidth <= textboxWidth - offset)
                {

                    currentLength += buffWidth;
                    text = text.Substring(findLen, text.Length - findLen);
                    returnStr += buffStr;

                }
                else if (currentLength > 0 && currentLength + buffWidth <= textboxWidth - offset)
                {


                    currentLength += buffWidth;
                    text = text.Substring(findLen, text.Length - findLen);
                    returnStr += buffStr;

                }
                else if (currentLength > 0 && currentLength + buffWidth > textboxWidth - offset)
                {

                    // Marks the break, then retries the same chunk on the fresh line.
                    returnStr += "\r";
                    currentLength = 0;
                    continue;
                }


            }
            return returnStr;
        }

        internal RDLSize GetDefaultWidth()
        {
            // Default width is one inch; GetMinHeight below gives 0.1 inch.
            return new RDLSize(null,"1in");
        }

        internal RDLSize GetMinHeight()
        {
            return new RDLSize(null, "0.1in");
        }

        public List<ObjectDependency> ObjectDependencyList()
        {
            // Returns the expression's dependency list as the Value holds it.
            return _Value.ObjectDependencyList;
        }

        public string DataSetName()
        {
            string retval;

            // Returns the Name of the first DataSet dependency in list order, or null when there
            // is none.
            foreach (ObjectDependency objectDepend in _Value.ObjectDependencyList)
            {
                if (objectDepend.Type == ReportElementType.DataSet)
                {
                    retval = objectDepend.Name;
                    return retval;
                }
            }
            return null;
        }

        private static string StripAppendixNumber(string elementName)
        {
            string retVal = elementName;

            // Matches a trailing run of digits with optional underscore-and-digit groups.
            // "Price_3" and "Total12" both lose their suffix, and "Sales2_1" becomes "Sales". When
            // nothing trails, the regex matches the empty string and the name is returned
            // unchanged.
            string match = Regex.Match(elementName, "\\d*(_\\d*)*$").Value;

            if (match != string.Empty)
            {
                retVal = elementName.Substring(0, elementName.Length - match.Length);
            }
            
            return retVal;
        }
    }
}
