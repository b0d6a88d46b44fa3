/*
 * Describes an image drawn behind a report item. The image's Source, Value, MIME type and
 * embedded-image link are kept in a BaseImage helper, while this class holds only the
 * BackgroundRepeat expression. Change events from both are raised again through OnPropertyChanged.
 * When loading from XML, Source is read in a first pass and everything else in a second, because
 * how a Value is handled depends on the source. Writing, cloning, owner updates and reference
 * validation each pass first to the base class, then to BaseImage, then to the repeat expression
 * if one was ever created.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using System.Diagnostics;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// BackgroundImage definition
	/// </summary>
	public sealed class BackgroundImage : ReportLink
	{
        Expression<BackgroundRepeat> _BackgroundRepeat;
        BaseImage _BaseImage;

		public BackgroundImage(Report r, IReportLink p, EmbeddedImage embeddedImage) : base(r, p) 
		{
            BaseImage = new BaseImage(this, embeddedImage);
		}

        public BackgroundImage(Report r, IReportLink p, System.Drawing.Image image, ImageSource imageSource, Object value)
            : base(r, p)
        {
            BaseImage = new BaseImage(this, image, imageSource, value);
        }

        public BackgroundImage(Report r, IReportLink p, Object value)
            : base(r, p)
        {
            BaseImage = new BaseImage(this, value);
        }

		/// <summary>
		/// Create based on xml node
		/// </summary>
		/// <param name="r"></param>
		/// <param name="p">Parent Report item</param>
		/// <param name="xNode">node for Image info</param>
		public BackgroundImage(Report r, IReportLink p, System.Xml.XmlNode xNode) : base(r, p)
		{
            // This BaseImage constructor only records the owner and reads nothing from the node.
            // It must still run before either loop, because the second loop calls into _BaseImage.
            BaseImage = new BaseImage(this, xNode);

            // Loop thru all the child nodes
            foreach (XmlNode xNodeLoop in xNode.ChildNodes)
            {
                if (xNodeLoop.NodeType != XmlNodeType.Element)
                    continue;

                switch (xNodeLoop.Name)
                {
                    case "Source":
                        // If Source appears more than once, the last value wins. Because of this
                        // pass, Source is known before any Value is handled, whatever order the
                        // elements come in.
                        Source = RDLUtil.ConvertToEnum<ImageSource>(xNodeLoop);
                        break;
                    default:
                        break;
                }
            }

            // We want to set the values now that we know the source.
            // As such I'm going to iterate thru the child nodes again.
			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType != XmlNodeType.Element)
					continue;

				switch (xNodeLoop.Name)
				{
					case "Source":		// We took care of this already
						break;
					case "Value":
                        // When Source is Embedded and the owner is not the factory report,
                        // AssignValue looks up an embedded image by that name and increments its
                        // reference counter. It throws if the report has no embedded images or
                        // none with that name.
                        _BaseImage.AssignValue(xNodeLoop);
						break;
                    case "MIMEType":
                        _BaseImage.AssignMIMEType(xNodeLoop);
                        break;
                    case "BackgroundRepeat":
                        BackgroundRepeat.SetSourceAndValidate(xNodeLoop.InnerText.Trim());
                        break;
					default:
                        // Unknown elements are logged as a warning and loading continues. Source
                        // reaches this switch again but is skipped by the case above.
                        LOGGER.Warn(RDLExceptionHelper.WriteUnkownTagMessage(xNodeLoop.Name, GetType().Name));
						break;
				}
			}
        }

		/// <summary>
		/// The repeat expression may raise events for other properties, but only a Source change is
		/// passed on, and it is reported under the name "BackgroundRepeat".
		/// </summary>
		private void _BackgroundRepeat_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            switch (e.PropertyName)
            {
                case "Source": // This is the only properly we care about
                    OnPropertyChanged("BackgroundRepeat");
                    break;
                default:
                    break;
            }
		}

		#region Properties

        public ImageSource Source
        {
            get
            {
                return _BaseImage.Source;
            }
            set
            {
                _BaseImage.Source = value;
            }
        }

        public Expression Value
        {
            get { return _BaseImage.Value; }
        }
        public Expression MimeType
        {
            get { return _BaseImage.MimeType; }
        }

		public Expression<BackgroundRepeat> BackgroundRepeat
		{
			get 
			{ 
				// The expression is created with an empty source the first time it is read, for
				// example by the XML loop. It goes through the private setter so the change
				// handler is attached.
				if (_BackgroundRepeat == null)
				{
                    // Sample: backgroundrepeat="repeat (default)"
                    BackgroundRepeat = new Expression<BackgroundRepeat>(OwnerReport, this, "");
				}
				return _BackgroundRepeat;
            }
			private set 
			{ 
				_BackgroundRepeat = value;
				_BackgroundRepeat.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_BackgroundRepeat_PropertyChanged);
			}
		}

        /// <summary>
        /// EmbeddedImage is not part of spec
        /// </summary>
        public EmbeddedImage EmbeddedImage
        {
            get { return _BaseImage.EmbeddedImage; }
            internal set { _BaseImage.EmbeddedImage = value; }
        }

        BaseImage BaseImage
        {
            set
            {
                _BaseImage = value;
                // BaseImage raises "Source", "Value" and "MIMEType"; the handler below raises each
                // again under the same name.
                _BaseImage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BaseImage_PropertyChanged);
            }
        }

        internal void BaseImage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion

        #region RDL

        protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			base.WritePropertyRDL(rdlWriter);

            _BaseImage.WritePropertyRDL(rdlWriter);
			// Nothing is written if the expression was never created or its value is Repeat.
			if (_BackgroundRepeat != null && _BackgroundRepeat.Value != BusinessLayer.Report.BackgroundRepeat.Repeat)
			{
				rdlWriter.WriteElementString("BackgroundRepeat", BackgroundRepeat.Source);
			}
		}
		#endregion

        #region ICloneable Members

        override internal Object Clone(IReportLink parentLink)
        {
            DEBUGConstraint();

            // The placeholder object only gives the new BaseImage a starting Value. Clone then
            // overwrites that Value with this one's source, copies Source and MIME type, and
            // shares the same EmbeddedImage reference.
            BackgroundImage nObject = new BackgroundImage (Report.ReportForClone, parentLink, new Object());
            _BaseImage.Clone(nObject._BaseImage, nObject);

            /// Copy the local items
            if (_BackgroundRepeat != null)
            {
                // The setter attaches the new object's change handler to the cloned expression.
                nObject.BackgroundRepeat = (Expression<BackgroundRepeat>)_BackgroundRepeat.Clone(nObject);
            }
            return nObject;
        }
        #endregion

        #region Validation / Update OwnerReport
        internal override void UpdateOwner(Report ownerReport)
        {
            DEBUGConstraint();

            base.UpdateOwner(ownerReport);
            _BaseImage.UpdateOwner(ownerReport);
            if (_BackgroundRepeat != null) _BackgroundRepeat.UpdateOwner(ownerReport);
        }
		public override void UpdateNamedReferences()
		{
            base.UpdateNamedReferences();
            _BaseImage.UpdateNamedReferences();
            // Reading the property here finds the existing expression. It is validated only if it
            // was created earlier.
            if (_BackgroundRepeat != null) BackgroundRepeat.Validate(true);
		}
        #endregion

        protected override void DEBUGConstraint()
        {
            // Frame 1 is the method that called DEBUGConstraint, such as Clone or UpdateOwner. Its
            // name goes into the trace line before the check is passed on to BaseImage.
            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + methodName);
            _BaseImage.DEBUGConstraint();
        }
	}
}
