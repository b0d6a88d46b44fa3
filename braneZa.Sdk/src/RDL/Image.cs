/*
 * Holds an RDL image report item whose source, value, MIME type and embedded image live in a
 * BaseImage, while sizing is stored here. The XML constructor reads Source in its own first pass,
 * then Value, MIMEType and Sizing, and hands any other element to the shared report item parser.
 * Property changes raised by the BaseImage are re-raised as this item's own changes through the
 * handler the BaseImage setter attaches. SyncNames keeps the owner report's embedded image
 * collection and reference counts in step as the item is added or removed, and shares images whose
 * data is identical.
 */
using System;
using System.Xml;
using log4net;
using TorriRa.Common;
using TorriRa.BusinessLayer.Report;
using System.ComponentModel;
using System.Diagnostics;

namespace TorriRa.RDL
{
	/// <summary>
	/// Summary description for RDLImage.
	/// </summary>
	 [Serializable()]
	 public sealed class Image:ReportItem
	 {
          /// <summary>
          /// Written to RDL only when it differs from Sizing.AutoSize.
          /// </summary>
          Sizing       _Sizing;
          /// <summary>
          /// Assigned through the BaseImage setter in every constructor, so that this item
          /// subscribes to the instance's PropertyChanged events.
          /// </summary>
          BaseImage     _BaseImage;

          internal Image(Report r, IReportLink p, EmbeddedImage embeddedImage):base(r,p)
          {
               BaseImage = new BaseImage(this, embeddedImage);
          }
          internal Image(Report r, IReportLink p, System.Drawing.Image image,ImageSource imageSource, object value):base(r,p)
          {
               BaseImage = new BaseImage(this, image, imageSource, value);
          }
          internal Image(Report r, IReportLink p, object value):base(r,p)
          {
               BaseImage = new BaseImage(this, value);
          }

          /// <summary>
          /// Create an RDLImage objects from the XML definition of
          /// an rdl Image
          /// </summary>
          internal Image(Report r, IReportLink p, XmlNode xNode):base(r, p, xNode)
		{
               // The BaseImage must exist before the loops below, because the Source setter and
               // the Value and MIMEType assignments all write into it.
               BaseImage = new BaseImage(this,xNode);
               // Source is read in a pass of its own, so it is set before Value or MIMEType are
               // assigned, whatever order the elements have in the XML.
               foreach (XmlNode xNodeLoop in xNode.ChildNodes)
               {
                    if (xNodeLoop.NodeType == XmlNodeType.Element)
                    {
                         switch (xNodeLoop.Name)
                         {
                              case "Source":
                                   Source = RDLUtil.ConvertToEnum<ImageSource>(xNodeLoop);
                                   break;
                         }
                    }
               }

               foreach (XmlNode xNodeLoop in xNode.ChildNodes)
               {
                    if (xNodeLoop.NodeType == XmlNodeType.Element)
                    {
                         switch (xNodeLoop.Name)
                         {
                              case "Source":
                                   // Skipped here so the first pass's assignment is not repeated.
                                   break;		// Already assigned
                              case "Value":
                                   _BaseImage.AssignValue(xNodeLoop);
                                   break;
                              case "MIMEType":
                                   _BaseImage.AssignMIMEType(xNodeLoop);
                                   break;
                              case "Sizing":
                                   Sizing = RDLUtil.ConvertToEnum<Sizing>(xNodeLoop);
                                   break;
                              default:
                                   // Elements not specific to images, such as shared report item
                                   // settings, go to the base parser.
                                   ParseReportItemElements(xNodeLoop);
                                   break;
                         }
                    }
               }

               // With no display name in the XML, the item's Name is used.
               if (string.IsNullOrEmpty(ProtectedDisplayName))
               {
                    DisplayName = Name;
               }

		}

          #region Properties

          public ImageSource Source
          {
               get { return _BaseImage.Source; }
               set { _BaseImage.Source = value; }
          }

          public Expression Value
          {
               get { return _BaseImage.Value; }
          }

          public Expression MimeType
          {
               get { return _BaseImage.MimeType; }
          }

          public Sizing Sizing 
		{
			get{  return _Sizing;}
               set
               {
                    // The event is raised only on a real change, so setting the same value twice
                    // raises nothing.
                    if (_Sizing != value)
                    {
                         _Sizing = value; 
                         OnPropertyChanged("Sizing");
                    }
               }
		}

          public EmbeddedImage EmbeddedImage
          {
               get { return _BaseImage.EmbeddedImage; }
               internal set { _BaseImage.EmbeddedImage = value; }
          }

          /// <summary>
          /// Setter-only, so each assignment attaches the forwarding handler to the new instance.
          /// </summary>
          BaseImage BaseImage
          {
               set 
               { 
                    _BaseImage = value;
                    _BaseImage.PropertyChanged += new PropertyChangedEventHandler(BaseImage_PropertyChanged);
               }
          }

          /// <summary>
          /// Re-raises the BaseImage's change with the same property name, so listeners on the
          /// image see it as their own.
          /// </summary>
          internal void BaseImage_PropertyChanged(Object sender, PropertyChangedEventArgs e)
          {
               OnPropertyChanged(e.PropertyName);
          }
	     #endregion

          /// <summary>
          /// Images turn off the data element name, data element output and link-to-child settings
          /// and enable the rest listed here.
          /// </summary>
          protected override void InitializeProperties()
          {
               ActionEnabled = true;
               BookmarkEnabled = true;
               CustomEnabled = true;
               DataElementNameEnabled = false;
               DataElementOutputEnabled = false;
               LabelEnabled = true;
               LinkToChildEnabled = false;
               RepeatWidthEnabled = true;
               ToolTipEnabled = true;
               WidthEnabled = true;
          }


		/// <summary>
		/// Write the instance data to XML
		/// </summary>
		/// <param name="rdlWriter"></param>
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			// Write the contents of the report item
			base.WritePropertyRDL(rdlWriter);

               _BaseImage.WritePropertyRDL(rdlWriter);
			// AutoSize is left out of the output, so reading the XML back relies on the field's
			// default to restore it.
			if (_Sizing != Sizing.AutoSize)
					rdlWriter.WriteElementString("Sizing", RDLUtil.ToString(_Sizing));
		}    // end of WritePropertyRDL

          /// <summary>
          /// Synchronize name reference lists
          /// Image is located in:
          ///    EmbeddedImage name list
          /// </summary>
          internal override void  SyncNames(SyncType type) 
          {
               base.SyncNames(type);

               // External and database images are not in the embedded collection, so only the base
               // sync applies to them.
               if (Source != ImageSource.Embedded)
                    return;                                  // no further work

               if (type == SyncType.Remove)
               {
                    // The counter tracks how many images use one embedded image, and the entry is
                    // removed only when the last user goes; for example 2 becomes 1 and the image
                    // stays, while 1 becomes 0 and it is removed.
                    if (--_BaseImage.EmbeddedImage.ReferenceCounter == 0)
                         ((IInternalCollection<EmbeddedImage>)OwnerReport.EmbeddedImages).Remove(_BaseImage.EmbeddedImage);

                    // An empty collection is replaced by null; the add branch recreates it when it
                    // is needed again.
                    if (OwnerReport.EmbeddedImages.Count == 0)
                         OwnerReport.EmbeddedImages = null;
               }
               else        
               {
                    // Applies the first recorded rename of an embedded image whose old name
                    // matches this image's value, so the value follows the renamed entry.
                    foreach (ObjectReplacement or in OwnerReport.ObjectReplacementList)
                    {
                         if (or.type == ReportElementType.EmbeddedImage
                              && or.oldName.Equals(_BaseImage.Value.Source))
                         {
                              _BaseImage.Value.Source = or.newName;
                              break;
                         }
                    }
                    // With no image bound yet, the image is looked up by name and the sync ends here,
                    // and the collection and counter code below is skipped.
                    if (_BaseImage.EmbeddedImage == null)
                    {
                         _BaseImage.FoundEmbeddedImageByName();
                         return;
                    }

     		        if (OwnerReport.EmbeddedImages == null)
     				        OwnerReport.EmbeddedImages = new EmbeddedImages(OwnerReport, null);
     		        // The lookup is by image data, not by name, so an image already stored under
     		        // another name is shared instead of being added twice. When a match is found,
     		        // this image is rebound to the stored instance and counted as one more user.
     		        EmbeddedImage found = OwnerReport.EmbeddedImages.Contains(_BaseImage.EmbeddedImage.ImageData);
     		        if (found == null)
     		        {
     			        ((IInternalCollection<EmbeddedImage>)OwnerReport.EmbeddedImages).Add(_BaseImage.EmbeddedImage);
     		        }
     		        else
     		        {
     			        _BaseImage.EmbeddedImage = found;
     			        found.ReferenceCounter++;
     		        }
     		        // An image added fresh with a counter of 0 starts at 1, since this item is its
     		        // first user.
     		        if (_BaseImage.EmbeddedImage.ReferenceCounter == 0)
     			        _BaseImage.EmbeddedImage.ReferenceCounter = 1;

                    // The value is pointed at the stored image's name, which can differ from the
                    // previous name when a match was found by data.
                    Value.SetSourceAndValidate(_BaseImage.EmbeddedImage.Name);
               }
          }


          internal override object Clone(IReportLink parentLink)
          {
               DEBUGConstraint();

               // Any non-null object serves as the value, since the real BaseImage state is copied
               // in afterwards.
               Image newObject = new Image(Report.ReportForClone, parentLink, new object());              // don't need the value here
               newObject = (Image) base.Clone(newObject, parentLink);

               // Copies the image state into the BaseImage the new object already holds, so its
               // change subscription stays in place.
               _BaseImage.Clone(newObject._BaseImage, newObject);
               newObject._Sizing = _Sizing;
               return newObject; 
          }

		internal override void UpdateOwner(Report ownerReport)
		{
               DEBUGConstraint();
               base.UpdateOwner(ownerReport);
			// The BaseImage is updated too, so its embedded image lookups use the new owner
			// report.
			_BaseImage.UpdateOwner(ownerReport);
		}

          public override void UpdateNamedReferences()
          {
               base.UpdateNamedReferences();
               _BaseImage.UpdateNamedReferences();		// deal with image source
          }

          protected override void DEBUGConstraint()
          {
               // Frame 1 is the method that called this check, and its name is added to the trace
               // message.
               string callingMethod = new StackTrace().GetFrame(1).GetMethod().Name;
               System.Diagnostics.Trace.WriteLine("Entering Check Constraint for " + this.GetTag() + " called by " + callingMethod);

               // The BaseImage constraints are checked before those of the base report item.
               _BaseImage.DEBUGConstraint();
               base.DEBUGConstraint();
          }
	 }   // End of RDLImage Class Definition
}    // End of RDL namespace
