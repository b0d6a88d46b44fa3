/*
 Baseded on the RDL Specification Version 2.0 downloaded from 
 http://www.wiley.com/legacy/compbooks/hinkelman/RDLSpec2.html
 */

using System;
using System.Xml;

namespace TorriRa.RDL
{
    /// <summary>
    /// A BaseBorder, specified in xml format in code below can be broken down to various attributes such as:
    /// 1. Default - default border-style property applied to all sides not explicitly set.
    /// 2. Left - border-style property applied to the left side of the element.
    /// 3. Right - border-style property applied to the right side of the element.
    /// 4. Top - border-style property applied to the top side of the element.
    /// 5. Bottom - border-style property applied to the bottom side of the element.
    /// 
    /// <!-- Border -->
    /// <xsd:element name="Border" type="Border">
    /// </xsd:element>
    /// <xsd:complexType name="Border">
    ///   <xsd:element name="Default" 
    ///    type="Expression" 
    ///    minOccurs="0" 
    ///    maxOccurs="1"/>
    ///  <xsd:element name="Left" 
    ///    type="Expression" 
    ///    minOccurs="0" 
    ///    maxOccurs="1"/>
    ///  <xsd:element name="Right" 
    ///    type="Expression" 
    ///    minOccurs="0" 
    ///    maxOccurs="1"/>
    ///  <xsd:element name="Top" 
    ///    type="Expression" 
    ///    minOccurs="0" 
    ///    maxOccurs="1"/>
    ///  <xsd:element name="Bottom" 
    ///    type="Expression" 
    ///    minOccurs="0" 
    ///    maxOccurs="1"/>
    /// </xsd:complexType>
    /// 
    /// The complex type Border includes these elements: 
    /// 
    /// 1. Default 
    /// Default value for border-style applied to all sides that are not defined. 
    /// 
    /// 2.Left 
    /// Value for border-style applied on the left edge of the element. 
    /// 
    /// 3. Right 
    /// Value for border-style applied on the right edge of the element.
    /// 
    /// 4. Top
    /// Value for border-style applied on the top edge of the element. 
    /// 
    /// 5. Bottom 
    /// Value for border-style applied on the bottom edge of the element.
    /// </summary>
    /// <remarks>
    /// Taken from the RDL Specification Version 2.0 
    /// http://www.wiley.com/legacy/compbooks/hinkelman/RDLSpec2.html 
    /// </remarks>
    public class BaseBorder<T> : ReportLink
    {
        /// <summary>
        /// Each side stays null until it is read from the definition, cloned in, or first read
        /// through its property, so a null field means the side is absent.
        /// </summary>
        Expression<T> _Default;
        Expression<T> _Left;
        Expression<T> _Right;
        Expression<T> _Top;
        Expression<T> _Bottom;
        /// <summary>
        /// Only the XML constructor sets this, so a border made with the two-argument constructor
        /// is never treated as a line.
        /// </summary>
        private bool _isLine;

        internal BaseBorder(Report r, ReportLink p) : base(r, p) { }

        /// <summary>
        /// p must not be null, since its ParentElement is read first. A side element that appears
        /// twice is applied twice to the same expression, so the last one wins.
        /// </summary>
        internal BaseBorder(Report r, ReportLink p, System.Xml.XmlNode xNode) : base(r, p)
        {
            _isLine = p.ParentElement is Line;

            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                // Whitespace, comments and other non-element nodes are skipped.
                if (xNodeLoop.NodeType == XmlNodeType.Element)
                {
                    switch (xNodeLoop.Name)
                    {
                        case "Default":
                            // Reading the Default property creates the expression on demand, so
                            // HasDefault becomes true once this element is seen, even if its text
                            // is empty.
                            this.Default.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Left":
                            // A line has no separate sides, so a side value is logged and dropped.
                            // It is never stored, so it is never written back.
                            if (_isLine)
                                LOGGER.Warn("Left" + " is not necessary ");
                            else
                                this.Left.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Right":
                            if (_isLine)
                                LOGGER.Warn("Right" + " is not necessary ");
                            else
                                this.Right.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Top":
                            if (_isLine)
                                LOGGER.Warn("Top" + " is not necessary ");
                            else
                                this.Top.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        case "Bottom":
                            if (_isLine)
                                LOGGER.Warn("Bottom" + " is not necessary ");
                            else
                                this.Bottom.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                            break;
                        // Elements this type does not handle are passed to the base class rather
                        // than discarded.
                        default:
                            ProcessUnknownElement(xNodeLoop);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only a change of the expression's Source is forwarded, under the side's own property
        /// name. Other property changes on the expression are not passed on.
        /// </summary>
        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    base.OnPropertyChanged("Default");
                    break;
            }
        }

        private void Left_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    base.OnPropertyChanged("Left");
                    break;
            }
        }

        private void Right_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    base.OnPropertyChanged("Right");
                    break;
            }
        }

        private void Top_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    base.OnPropertyChanged("Top");
                    break;
            }
        }

        private void Bottom_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source":
                    base.OnPropertyChanged("Bottom");
                    break;
            }
        }

        /// <summary>
        /// Represents a optional default Border property for all sides of the element not explicitly set. 
        /// </summary>
        public Expression<T> Default
        {
            get
            {
                if (_Default == null)
                    Default = new Expression<T>(OwnerReport, this, this.DefaultSource, BusinessLayer.Report.ExpressionType.String);
                return _Default;
            }
            // Every assignment subscribes the handler to the new expression. Assignment happens
            // only on lazy creation and in Clone.
            private set 
            { 
                _Default = value;
                _Default.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Default_PropertyChanged);
            }
        }

        /// <summary>
        /// Returns whether the Default Expression has been set.
        /// </summary>
        public bool HasDefault
        {
            // This reports only that the expression exists, not that its value differs from
            // DefaultSource.
            get { return _Default != null; }
        }

        /// <summary>
        /// Represents a optional Border property for left side of the element. 
        /// </summary>
        public Expression<T> Left
        {
            get 
            {
                if (_Left == null)
                    Left = new Expression<T>(OwnerReport, this, this.DefaultSource, BusinessLayer.Report.ExpressionType.String);
                return _Left; 
            }
            private set
            {
                _Left = value;
                _Left.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Left_PropertyChanged);
            }
        }

        /// <summary>
        /// Returns whether the Left Expression has been set.
        /// </summary>
        public bool HasLeft
        {
            get { return _Left != null; }
        }

        /// <summary>
        /// Represents a optional Border property for right side of the element. 
        /// </summary>
        public Expression<T> Right
        {
            get
            {
                if (_Right == null)
                    Right = new Expression<T>(OwnerReport, this, this.DefaultSource, BusinessLayer.Report.ExpressionType.String);
                return _Right; 

            }
            private set
            {
                _Right = value;
                _Right.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Right_PropertyChanged);
            }
        }

        /// <summary>
        /// Returns whether the Right Expression has been set.
        /// </summary>
        public bool HasRight
        {
            get { return _Right != null; }
        }

        /// <summary>
        /// Represents a optional Border property for top side of the element. 
        /// </summary>
        public Expression<T> Top
        {
            get
            {
                if (_Top == null)
                    Top = new Expression<T>(OwnerReport, this, this.DefaultSource, BusinessLayer.Report.ExpressionType.String);
                return _Top; 

            }
            private set
            {
                _Top = value;
                _Top.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Top_PropertyChanged);
            }
        }

        /// <summary>
        /// Returns whether the Top Expression has been set.
        /// </summary>
        public bool HasTop
        {
            get { return _Top != null; }
        }

        /// <summary>
        /// Represents a optional Border property for bottom side of the element. 
        /// </summary>
        public Expression<T> Bottom
        {
            get
            {
                if (_Bottom == null)
                    Bottom = new Expression<T>(OwnerReport, this, this.DefaultSource, BusinessLayer.Report.ExpressionType.String);
                return _Bottom; 
            }
            private set
            {
                _Bottom = value;
                _Bottom.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Bottom_PropertyChanged);
            }
        }

        /// <summary>
        /// Returns whether the Bottom Expression has been set.
        /// </summary>
        public bool HasBottom
        {
            get { return _Bottom != null; }
        }

        /// <summary>
        /// This is the initial source for lazily created sides and the baseline that
        /// WritePropertyRDL compares against. BorderStyle uses None, BorderWidth uses "1pt", and
        /// any other subclass uses an empty string.
        /// </summary>
        private string DefaultSource
        {
            get
            {
                if (this is BorderStyle)
                {
                    return BusinessLayer.Report.Border.None.ToString();
                }
                else if (this is BorderWidth)
                {
                    return "1pt";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        protected override void WritePropertyRDL(System.Xml.XmlTextWriter rdlWriter)
        {
            // A line always writes Default, even when it equals DefaultSource, and this.Default
            // creates the expression if it is missing. Other elements write a side only when it
            // differs from DefaultSource. For a BorderWidth, a Left of "1pt" is omitted, while
            // "2pt" is written.
            if (_isLine || (_Default != null && _Default.Source != DefaultSource))
                rdlWriter.WriteElementString("Default", RDLUtil.ToString(this.Default.Source));
            if (!_isLine && _Left != null && _Left.Source != DefaultSource)
                rdlWriter.WriteElementString("Left", RDLUtil.ToString(_Left.Source));
            if (!_isLine && _Right != null && _Right.Source != DefaultSource)
                rdlWriter.WriteElementString("Right", RDLUtil.ToString(_Right.Source));
            if (!_isLine && _Top != null && _Top.Source != DefaultSource)
                rdlWriter.WriteElementString("Top", RDLUtil.ToString(_Top.Source));
            if (!_isLine && _Bottom != null && _Bottom.Source != DefaultSource)
                rdlWriter.WriteElementString("Bottom", RDLUtil.ToString(_Bottom.Source));
        }

        /// <summary>
        /// True when every side is either absent or has an empty source. Nothing is compared with
        /// DefaultSource here.
        /// </summary>
        protected internal override bool IsDefault()
        {
            return ((_Default == null || _Default.Source == string.Empty) &&
                (_Left == null || _Left.Source == string.Empty) &&
                (_Right == null || _Right.Source == string.Empty) &&
                (_Top == null || _Top.Source == string.Empty) &&
                (_Bottom == null || _Bottom.Source == string.Empty));
        }

        /// <summary>
        /// Copies the expressions of this element into the given element.
        /// </summary>
        /// <param name="reportLink">Border that receives the copied expressions</param>
        /// <param name="parentLink">ReportLink that is the parent of the copy</param>
        /// <returns>Copy of the element</returns>
        internal object Clone(BusinessLayer.Report.IReportLink reportLink, BusinessLayer.Report.IReportLink parentLink)
        {
            // reportLink must already be a BaseBorder<T>; otherwise the cast throws
            // InvalidCastException.
            BaseBorder<T> newBorder = (BaseBorder<T>) reportLink;
            if (_Default != null)
                // So event gets thrown
                newBorder.Default.SetSourceAndValidate((_Default.Clone(newBorder) as Expression<T>).Source);
            // The sides are assigned through the private setters. These subscribe the change
            // handler to the cloned expression but raise no change notification, unlike Default
            // above.
            if (_Left != null)
                newBorder.Left = (Expression<T>) _Left.Clone(newBorder);
            if (_Right != null)
                newBorder.Right = (Expression<T>) _Right.Clone(newBorder);
            if (_Top != null)
                newBorder.Top = (Expression<T>) _Top.Clone(newBorder);
            if (_Bottom != null)
                newBorder.Bottom = (Expression<T>) _Bottom.Clone(newBorder);
            return newBorder;
        }

        /// <summary>
        /// Used by Clone.  Since all the objects are clones, need to reset all the owners.
        /// </summary>
        /// <param name="ownerReport">Report that owns the element</param>
        internal override void UpdateOwner(Report ownerReport)
        {
            // Writes a trace line naming this element and the calling method before the owners are
            // reset.
            DEBUGConstraint();

            // The base owner is reset first, then each side that exists. Null checks keep this
            // from creating expressions that were never set.
            base.UpdateOwner(ownerReport);
            if (_Default != null)
                _Default.UpdateOwner(ownerReport);
            if (_Left != null)
                _Left.UpdateOwner(ownerReport);
            if (_Right != null)
                _Right.UpdateOwner(ownerReport);
            if (_Top != null)
                _Top.UpdateOwner(ownerReport);
            if (_Bottom != null)
                _Bottom.UpdateOwner(ownerReport);
        }

        public override void UpdateNamedReferences()
        {
            base.UpdateNamedReferences();
            // Checking the field rather than the property avoids creating sides just to validate
            // them.
            if (_Default != null)
                Default.Validate(true);
            if (_Left != null)
                Left.Validate(true);
            if (_Right != null)
                Right.Validate(true);
            if (_Top != null)
                Top.Validate(true);
            if (_Bottom != null)
                _Bottom.Validate(true);
        }

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called DEBUGConstraint, for example UpdateOwner.
            string FunctionName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + FunctionName);
        }
    }
}
