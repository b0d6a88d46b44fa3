using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Drawing.Imaging;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// BaseImage definition
    /// </summary>
    internal class BaseImage : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to the enum's zero value when a constructor does not set it; the XML and Object
        /// constructors leave it that way until Source is assigned.
        /// </summary>
        ImageSource _Source;
        Expression _Value;
        Expression _MIMEType;
        EmbeddedImage _EmbeddedImage;
        ReportLink _RDLImage;

        internal BaseImage(ReportLink rdlImage, EmbeddedImage embeddedImage)
        {
            _RDLImage = rdlImage;

            // Embedded images are referenced by name, so Value holds the image name and the MIME
            // type comes from the embedded image.
            _Source = ImageSource.Embedded;
            Value.SetSourceAndValidate(embeddedImage.Name);
            MimeType.SetSourceAndValidate(embeddedImage.MimeType);

            _EmbeddedImage = embeddedImage;
        }

        internal BaseImage(ReportLink rdlImage, System.Drawing.Image image, ImageSource imageSource, Object value)
        {
            _RDLImage = rdlImage;

            _Source = imageSource;
            Value.SetSourceAndValidate(value.ToString());

            ImageFormat mimeType = GetMimeType(image);
            // For example ImageFormat.Jpeg gives "image/jpeg"; formats that GetMimeType does not
            // list are reported as Png.
            string mType = "image/" + mimeType.ToString().ToLower();
            MimeType.SetSourceAndValidate(mType);

            if (imageSource == ImageSource.Embedded)
            {
                // Runs after Value is set, because the embedded-image name is taken from Value's
                // file name.
                InitializeEmbeddedImage(image);
            }
        }

        internal BaseImage (ReportLink rdlImage, Object value)
        {
            _RDLImage = rdlImage;

            Value.SetSourceAndValidate(value.ToString());
        }

        /// <summary>
        /// Create based on xml node
        /// </summary>
        /// <param name="rdlImage">Owning report item</param>
        /// <param name="xNode">node for Image info</param>
		internal BaseImage(ReportLink rdlImage, System.Xml.XmlNode xNode)
        {
            _RDLImage = rdlImage;
        }
        internal ImageSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                // Listeners are notified only on a real change, but the Database check below runs
                // on every assignment.
                if (_Source != value)
                {
                    _Source = value;
                    OnPropertyChanged("Source");
                }

                // If the image comes from a database the mimetype is required.
                if (_Source.ToString() == "Database" && MimeType == null)
                {
                    RDLExceptionHelper.WriteMIMETypeRequired("Image", GetType().Name);
                }
            }
        }

        internal Expression Value
        {
            get
            {
                if (_Value == null)
                {
                    // Empty string expression; the setter attaches the change handler.
                    Value = new Expression(_RDLImage.OwnerReport, _RDLImage, "", ExpressionType.String);
                }

                return _Value;
            }
            private set
            {
                _Value = value;
                _Value.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Value_PropertyChanged);
            }
        }
        internal Expression MimeType
        {
            get
            {
                if (_MIMEType == null)
                {
                    MimeType = new Expression(_RDLImage.OwnerReport, _RDLImage, "", ExpressionType.String);
                }

                return _MIMEType;
            }
            private set
            {
                _MIMEType = value;
                _MIMEType.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(MimeType_PropertyChanged);
            }
        }

        /// <summary>
        /// Used to flag the image as embedded in the report
        /// </summary>
        internal EmbeddedImage EmbeddedImage
        {
            get { return _EmbeddedImage; }
            set { _EmbeddedImage = value; }
        }

        internal void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source": // This is the only properly we care about
                    OnPropertyChanged("Value");
                    break;
                default:
                    break;
            }
        }

        internal void MimeType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Source": // This is the only properly we care about
                    // If the image comes from a database the mimetype is required.
                    if (_Source.ToString() == "Database" &&
                       string.IsNullOrEmpty(((Expression)sender).Source))
                    {
                        RDLExceptionHelper.WriteMIMETypeRequired("Image", "Image");
                    }
                    // Forwarded as "MIMEType", a name different from the MimeType property.
                    OnPropertyChanged("MIMEType");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Determines the ImageFormat from the image raw data
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        static internal ImageFormat GetMimeType(System.Drawing.Image image)
        {
            if (image.RawFormat.Guid == ImageFormat.Bmp.Guid)
            {
                return ImageFormat.Bmp;
            }
            else if (image.RawFormat.Guid == ImageFormat.Jpeg.Guid)
            {
                return ImageFormat.Jpeg;
            }
            else if (image.RawFormat.Guid == ImageFormat.Gif.Guid)
            {
                return ImageFormat.Gif;
            }
            else if (image.RawFormat.Guid == ImageFormat.Png.Guid)
            {
                return ImageFormat.Png;
            }
            else // Noting else matches default to Png
            {
                return ImageFormat.Png;
            }
        }

        void InitializeEmbeddedImage(System.Drawing.Image image)
        {
            // Get the image data
            MemoryStream memStream = new MemoryStream();
            // The image is saved in the format chosen by GetMimeType, so the stored bytes agree
            // with the MIME type set by the constructor.
            image.Save(memStream, BaseImage.GetMimeType(image));
            // Convert the image to base64 text
            string sValue = Convert.ToBase64String(memStream.ToArray());

            // Validate image name
            string fileName = Path.GetFileNameWithoutExtension(_Value.Source);
            if (fileName.Length == 0)
            {
                throw new RDLException( "RDLEngine.RDLObjects.Image.InvalidImageName");
            }

            // change fileName to a valid Visual Basic identifier name.
            // this string should be GUID, which means all the chars should be numbers and
            // characters a-z and A-Z.  So this should really be overkill but still check
            string name = RDLUtil.convertToClsComplaintName(fileName);

            // Images built by the factory report are created standalone, not added to any report's
            // list.
            if (_RDLImage.OwnerReport == Report.ReportForFactory)
            {
                _EmbeddedImage = ReportItemFactory.CreateEmbeddedImage(name, sValue);
            }
            else
            {
                // The added image's Name becomes Value below, so Value matches the actual entry
                // name.
                _EmbeddedImage = _RDLImage.OwnerReport.EmbeddedImages.Add(name, sValue);
            }
            // Finally set the _Value
            _Value.SetSourceAndValidate(_EmbeddedImage.Name);
        }

        #region Parse Functions
        /// <summary>
        /// Helper function - used to assign values that deal with embedded images
        /// </summary>
        /// <param name="xNode"></param>
        internal void AssignValue(System.Xml.XmlNode xNode)
        {
            switch (_Source)
            {
                case ImageSource.Database:
                    // The source doesn't have to C# compliment 
                    Value.SetSourceAndValidate(xNode.InnerText.Trim());
                    break;
                default:
                    Value.SetSourceAndValidate(xNode.InnerText.Trim());
                    break;
            }

            // found the name and _Source is embedded we need to assign something to _EmbeddedImage!
            if (_Source == ImageSource.Embedded &&
                _Value != null &&
                _RDLImage.OwnerReport != Report.ReportForFactory)
            {
                // Make sure we have some embedded images defined ...
                if (_RDLImage.OwnerReport.EmbeddedImages == null ||
                    _RDLImage.OwnerReport.EmbeddedImages.Count == 0)
                {
                    // A missing list and a missing name throw the same exception.
                    throw new Exception("EmbeddedImage missing");
                }

                // Now that we have embedded images search for it ...
                if (!FoundEmbeddedImageByName())
                {
                    throw new Exception("EmbeddedImage missing");
                }
            }
        }

        /// <summary>
        /// Helper function - used to assign values that deal with MIMETypes
        /// MIMETypes are required if the _Source == "Database".
        /// </summary>
        /// <param name="xNode"></param>
        internal void AssignMIMEType(System.Xml.XmlNode xNode)
        {
            switch (_Source)
            {
                case ImageSource.Database:
                    // The source doesn't have to C# compliment 
                    MimeType.SetSourceAndValidate(xNode.InnerText.Trim());
                    break;
                default:
                    MimeType.SetSourceAndValidate(xNode.InnerText.Trim());
                    break;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region ICloneable Members

        internal Object Clone(BaseImage baseImage, IReportLink newObject)
        {
            /// Copy the imageitem
            baseImage._Source = this._Source;
            // Value is copied by source text into the clone's own expression so the clone's change
            // handler stays attached.
            baseImage.Value.SetSourceAndValidate(this._Value.Source);
            if (this._MIMEType != null)
            {
                baseImage.MimeType = (Expression)this._MIMEType.Clone(newObject);
            }

            if (this._EmbeddedImage != null)
            {
                // The embedded image is shared, not copied, and its reference counter is not
                // raised here.
                baseImage._EmbeddedImage = this._EmbeddedImage;
            }

            return baseImage;
        }
        #endregion

        #region Validation / Update OwnerReport
        internal void UpdateNamedReferences()
        {
            // An embedded plain-value name was checked against the image list during loading, so
            // validation is skipped for it; expressions, other sources and empty names are
            // validated.
            if (this.Source != ImageSource.Embedded ||
                this._Value.SubType != ExpressionSubType.Text ||
                String.IsNullOrEmpty(this._Value.Source))
            {
                if (_Value != null) Value.Validate(true);
            }
            if (_MIMEType != null) _MIMEType.Validate(true);
        }

        internal void UpdateOwner(Report ownerReport)
        {
            // Assumes Value exists; every constructor except the XML one creates it, and the XML
            // path creates it when a Value element is read.
            _Value.UpdateOwner(ownerReport);
            if (_MIMEType != null) _MIMEType.UpdateOwner(ownerReport);
        }
        #endregion

        #region RDL
        internal void WritePropertyRDL(XmlTextWriter rdlWriter)
        {
            rdlWriter.WriteElementString("Source", RDLUtil.ToString(_Source));
            // Empty Value and MIMEType are left out, while Source is always written.
            if (_Value != null && _Value.Source != "")
            {
                rdlWriter.WriteElementString("Value", _Value.Source);
            }
            if (_MIMEType != null && !String.IsNullOrEmpty(_MIMEType.Source))
            {
                rdlWriter.WriteElementString("MIMEType", _MIMEType.Source);
            }
        }
        #endregion

        internal bool FoundEmbeddedImageByName()
        {
            foreach (EmbeddedImage embeddedImage in _RDLImage.OwnerReport.EmbeddedImages)
            {
                if (embeddedImage.Name == _Value.Source)
                {
                    _EmbeddedImage = embeddedImage;
                    // Every successful lookup raises the counter, so resolving the same name twice
                    // counts twice.
                    _EmbeddedImage.ReferenceCounter++;
                    return true;
                }
            }

            return false;
        }

        internal void DEBUGConstraint()
        {
        }
    }
}
