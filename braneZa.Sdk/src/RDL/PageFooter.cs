using System.Xml;

namespace TorriRa.RDL
{
	///<summary>
	/// PageFooter element.  Derived from PageHeaderOrFooter.
	///</summary>
    public sealed class PageFooter : PageHeaderOrFooter
    {

		/// <summary>
		/// The footer height is passed on in its RDL string form.
		/// </summary>
		internal PageFooter(Report r, string height) : base(r, height)
		{}

        internal PageFooter(Report r, XmlNode xNode) : base(r, xNode)
        {}
    }
}
