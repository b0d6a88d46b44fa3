/*
 * Holds one image embedded in a report as base64 text, together with its name, MIME type, display
 * name, object id and metadata. When built from a name and data, the MIME type is derived by
 * decoding the image. When built from XML, the MIME type is read and checked against an allowed
 * list, and the data is checked to be valid base64. Names are resolved through the parent
 * EmbeddedImages collection. That collection also maintains ReferenceCounter to decide when the
 * image may be removed.
 */
using System;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Diagnostics;

using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.Repository;
using TorriRa.SemanticEngine;

namespace TorriRa.RDL
{
	[Serializable]
	public sealed class EmbeddedImage: ReportLink, IPersistible
	{
		private string _Name;
		private string _MIMEType;
		private string _ImageData;
		private Guid _ObjectId;
		private string _MetaDataString;
		private IMetaDataProperties _MetaData;
		/// <summary>
		/// EmbeddedImages.Contains increments this each time matching data is reused, and
		/// EmbeddedImages.Remove removes the image only while it is 0.
		/// </summary>
		private int _ReferenceCounter;
		private string _DisplayName;

		internal EmbeddedImage(Report r, IReportLink p, string name, string imageData) : base(r, p)
		{			
			Name = name;
			_ImageData = imageData;
			// For example, if the decoded image's format is ImageFormat.Png, ToString gives "Png"
			// and the stored type becomes "image/png".
			_MIMEType = "image/"+ GetMimeType().ToString().ToLower();
			DisplayName = _Name;
		}

		internal EmbeddedImage(Report r, IReportLink p, XmlNode xNode) : base(r,p)
		{

			foreach (XmlAttribute xAttr in xNode.Attributes)
			{
				switch(xAttr.Name)
				{
					case "Name":
						Name = xAttr.Value;
						break;
					default:
						ProcessUnknownAttribute(xAttr);
						break;
				}

			}

			foreach (XmlNode xNodeLoop in xNode.ChildNodes)
			{
				if (xNodeLoop.NodeType == XmlNodeType.Element)
				{
					switch (xNodeLoop.Name)
					{
						case "MIMEType":
							// Lowercasing means "Image/PNG" becomes "image/png" and passes the
							// allowed-type check further down.
							_MIMEType = xNodeLoop.InnerText.Trim().ToString().ToLower();
							break;
						case "ImageData": 
							_ImageData = xNodeLoop.InnerText.Trim();
							
							// A corrupted base64 encoded string causes reports to fail
							try
							{
								// The decoded bytes are discarded. The call only turns malformed
								// base64 into an RDLException while loading, instead of a failure
								// later when the report runs.
								Convert.FromBase64String(_ImageData);
							}
							catch (Exception)
							{
								throw new RDLException("RDLEngine.RDLObjects.Image.CorruptedImageData");
							}

							break;
						case "ObjectId":
						case "nds:ObjectId":
							// The Guid constructor throws FormatException if the text is not a
							// well-formed GUID.
							this.ObjectId = new Guid(xNodeLoop.InnerText.Trim());
							break;
						case "MetaData":
						case "nds:MetaData":
							// The metadata is kept as raw text, and the MetaData getter parses it
							// lazily on first access.
							_MetaDataString = xNodeLoop.InnerText.Trim();
							break;
						case "nds:DisplayName":
							DisplayName = xNodeLoop.InnerText.Trim();
							break;
						default:
							ProcessUnknownElement(xNodeLoop);
							break;
					}
				}
			}

			// MimeType is still null here only if no MIMEType element was present.
			if (MimeType == null)
				RDLExceptionHelper.WriteTagNotSpecifiedMessage("MIMEType", GetType().Name);
			else
			{

                // The accepted types are bmp, jpeg, gif, png and x-png. Any other type is reported
                // as an invalid image format.
                if (MimeType != "image/bmp" && MimeType != "image/jpeg" && MimeType != "image/gif" && MimeType != "image/png" && MimeType != "image/x-png")
					RDLExceptionHelper.WriteInvalidImageFormatMessage(MimeType);
			}

			if (ImageData == null)
				RDLExceptionHelper.WriteTagNotSpecifiedMessage("ImageData", GetType().Name);

			// nds:DisplayName is optional, so a missing one falls back to the resolved Name.
			if (_DisplayName == null) DisplayName = Name;
		}

		#region Public Section

		public string Name 
		{
			get { return _Name;}
			set 
			{
                if (_Name == value) return;

				ClsCompliantIdentifier.Check(value);

				// Without a parent the value is stored as given. Inside a collection, ResolveName
				// may return an adjusted name.
				_Name = ParentElement == null ? value : ((EmbeddedImages)ParentElement).ResolveName(value); 
			}
		}

		public string DisplayName
		{
			get { return _DisplayName; }
			set
			{
                if (_DisplayName == value) return;

                // ClsCompliant is false only while ResolveName runs and is set back to true
                // afterwards. Unlike Name, the value is not passed to
                // ClsCompliantIdentifier.Check.
                OwnerReport.ClsCompliant = false;				
                _DisplayName = ParentElement == null ? value : ((EmbeddedImages)ParentElement).ResolveName(value);
				OwnerReport.ClsCompliant = true;
            }
		}

		public string MimeType
		{
			get {return _MIMEType;}
		}

		public string ImageData 
		{
			get {return _ImageData;}
		}

        public Guid ObjectId
        {
            get { return _ObjectId; }
            set 
            {
                if (_ObjectId != value)
                {
                    _ObjectId = value;
                    OnPropertyChanged("ObjectId");
                }
            }
        }

		public IMetaDataProperties MetaData
		{
			get 
			{
				if (_MetaData == null)
					_MetaData = new MetaDataProperties(this, _MetaDataString);
				return _MetaData;
			}
		}

		#endregion

		#region Private Section

		private System.Drawing.Imaging.ImageFormat GetMimeType()
		{
			System.Drawing.Image myImage = null;

			try
			{
				byte[] bytes = Convert.FromBase64String(_ImageData);
				MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length);			
				myImage = System.Drawing.Image.FromStream(ms);			
			}
			catch(Exception e) 
			{
				// Any failure, whether in base64 decoding or in loading the image, becomes an
				// RDLException with the InvalidImageFormat key and keeps the original exception as
				// its inner exception.
				throw new RDLException(e, "RDLEngine.RDLObjects.Image.InvalidImageFormat");
			}

			return BaseImage.GetMimeType(myImage);
		}
		#endregion

		#region Internal Section 

		internal int ReferenceCounter
		{
			get{return _ReferenceCounter;}
			set{_ReferenceCounter = value;}
		}
		
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			//NAME
            rdlWriter.WriteAttributeString("Name", _Name);
			//MIMETYPE
            rdlWriter.WriteElementString("MIMEType", _MIMEType);
			//IMAGEDATA
            rdlWriter.WriteElementString("ImageData", _ImageData);

			//RDL EXTENTION
			//---------------
			//OBJECT-ID, META-DATA
			if (_ObjectId != Guid.Empty)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "ObjectId", RDLUtil.ToString(_ObjectId));

            // Parsed metadata takes precedence over the raw string, so edits made through MetaData
            // are the ones written.
            if (_MetaData != null)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaData.Xml);
            else if (_MetaDataString != null)
                rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "MetaData", _MetaDataString);

            rdlWriter.WriteElementString(OwnerReport.NDSNamespace + "DisplayName", _DisplayName);
        }



		internal override void SyncNames(SyncType type)
		{
			// Only SyncType.Resolve does anything. Both names are re-resolved while
			// Report.NameNeedResolving is true, and ClsCompliant is false only around the
			// display-name step.
			if (type == SyncType.Resolve)
			{
				OwnerReport.ClsCompliant = true;
				Report.NameNeedResolving = true;
					Name = ((EmbeddedImages)ParentElement).ResolveName(_Name);
					OwnerReport.ClsCompliant = false;
					DisplayName = ((EmbeddedImages)ParentElement).ResolveName(_DisplayName);
					OwnerReport.ClsCompliant = true;
				Report.NameNeedResolving = false;
			}
		}
		#endregion


		#region Debug Section
		protected override void DEBUGConstraint()
		{
			string callingMethod = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
			System.Diagnostics.Trace.WriteLine("Entering Check Constraint for "+this.GetTag()+" called by "+callingMethod);
		}		
		#endregion

	}
}
