using System.Xml;

namespace TorriRa.RDL
{
	///<summary>
	/// PageHeader element.  Derived from PageHeaderOrFooter.
	///</summary>
    public sealed class PageHeader : PageHeaderOrFooter
    {

		/// <summary>
		/// The header height is passed on in its RDL string form.
		/// </summary>
		internal PageHeader(Report r, string height) : base(r, height)
		{}

        internal PageHeader(Report r, XmlNode xNode) : base(r, xNode)
        {}
    }
}
