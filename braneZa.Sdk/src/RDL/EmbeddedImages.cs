/*
 * A read-only collection of embedded images that builds its items from XML and avoids duplicate
 * image data. Adding data that is already present returns the existing image instead of a new one.
 * An image is removed only when its reference counter is 0. Removing the last image clears the
 * owner report's EmbeddedImages reference.
 */
using System;
using System.Xml;

namespace TorriRa.RDL
{
	public sealed class EmbeddedImages: RDLReadOnlyCollection<EmbeddedImage>
	{
		internal EmbeddedImages(Report r, BusinessLayer.Report.IReportLink p) : base(r,p)
		{
		}

		internal EmbeddedImages(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode) : base(r,p, xNode)
		{
		}

		protected override EmbeddedImage CreateItem(Report r, BusinessLayer.Report.IReportLink p, XmlNode xNode)
		{
			return new EmbeddedImage(r,p, xNode);
		}

		#region Internal Section 
		internal EmbeddedImage Add(string imageName, string imageData)
		{
			// Contains also increments the matching image's ReferenceCounter, so each Add with
			// duplicate data counts one more reference.
			EmbeddedImage newEE = Contains(imageData);
			if (newEE == null)
			{
				newEE = ReportItemFactory.CreateEmbeddedImage(imageName, imageData);
				((IInternalCollection<EmbeddedImage>)this).Add(newEE);
			}
			return newEE;
		}

		internal EmbeddedImage Add(EmbeddedImage embeddedImage)
		{
            // The same instance is returned unchanged. A different instance with equal ImageData
            // returns the existing image, and here, unlike the string overload, the counter is not
            // incremented.
            if (base.Contains(embeddedImage)) return embeddedImage;

			foreach (EmbeddedImage eimg in this)
				if (eimg.ImageData == embeddedImage.ImageData)
					return eimg;				
			
			((IInternalCollection<EmbeddedImage>)this).Add(embeddedImage);
			return embeddedImage;
		}

		internal bool Remove(EmbeddedImage embeddedImage)
		{
            if (base.Contains(embeddedImage) && embeddedImage.ReferenceCounter == 0)
            {
                bool result = ((IInternalCollection<EmbeddedImage>)this).Remove(embeddedImage);

                // Once the last image is removed, the report drops its whole EmbeddedImages
                // collection.
                if(OwnerReport.EmbeddedImages.Count == 0)
                    OwnerReport.EmbeddedImages = null;

                return result;
            }
            else
                return false;
		}

		/// <summary>
		/// This is not a pure lookup: a match has its ReferenceCounter raised by one before it is
		/// returned.
		/// </summary>
		internal EmbeddedImage Contains(string imageData)
		{
			foreach (EmbeddedImage ei in this)
				if (ei.ImageData == imageData)
				{
					ei.ReferenceCounter += 1;
					return ei;
				}
			return null;
		}
		#endregion
	}

}
