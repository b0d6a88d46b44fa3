using System;
using System.Xml;
using System.Windows.Forms;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Table Footer
	/// </summary>
	//	<Footer>
	public sealed class Footer : TableHeaderFooter
	{
		#region Constructors

		internal Footer(Report r, IReportLink p) : base(r, p) {}
		internal Footer(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode) {}

		#endregion

		#region DataRender

		internal override object Clone(IReportLink parent)
		{
			DEBUGConstraint();

			Footer footer = new Footer(Report.ReportForClone, parent);
			return Clone(footer, parent);
		}
		#endregion
	}

	/// <summary>
	/// Table Header
	/// </summary>
	public sealed class Header : TableHeaderFooter
	{
		#region Fields

		/// <remarks>
		/// <para>
		///		The Table has a column header row
		///     Note that the Header element has a property to tell a renderer that it should scroll with the table or not.
		/// </para>
		/// </remarks>
		//	<FixedHeader>true</FixedHeader>
		private bool _FixedHeader = false;

		#endregion

		#region Constructors

		internal Header(Report r, IReportLink p) : base(r, p) {}
		internal Header(Report r, ReportLink p, XmlNode xNode) : base(r, p, xNode) {}

		#endregion

		#region IXmlRDLNode Members

		/// <summary> ProcessChildElement is called from Parse to give access to inherited classes to process children</summary>
		/// <param name="xNodeLoop">The node to process</param>
		protected override void ProcessExtraElement(XmlNode xNodeLoop)
		{
			switch (xNodeLoop.Name)
			{
				case "FixedHeader":					// Boolean
					// Surrounding whitespace in the element text is trimmed before parsing.
					_FixedHeader = RDLUtil.Boolean(xNodeLoop.InnerText.Trim());
					break;

				default:							// Let the inherited class process the unknown element
					ProcessUnknownElement(xNodeLoop);
					break;
			}
		}
		#endregion

		public bool FixedHeader
		{
			get { return _FixedHeader; }
			set
			{
				// The change is ignored without an event when the value is unchanged or when this
				// header is not inside a Table, so the flag then silently keeps its old value.
				if (_FixedHeader != value &&
					RDLUtil.ItemIsIn<Table>(this))		// Needs to be in a table to be set
				{
					_FixedHeader = value;
					OnPropertyChanged("FixedHeader");
				}
			}
		}

		#region RDL
		/// <summary>
		/// Write the Type specific Properties
		/// </summary>
		/// <param name="rdlWriter">The RDL document being written</param>
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			base.WritePropertyRDL(rdlWriter);

			// Only a true value is written. A missing element parses back as the default false, so
			// the file round-trips.
			if (_FixedHeader)
			{
				rdlWriter.WriteElementString("FixedHeader", RDLUtil.ToString(_FixedHeader));
			}
		}
		#endregion

		#region DataRender

		internal override object Clone(IReportLink parent)
		{
			DEBUGConstraint();

			Header header = new Header(Report.ReportForClone, parent);
			// Assigned to the field, not the property, so the copy keeps the flag without the
			// Table check or a change notice.
			header._FixedHeader = _FixedHeader;
			return Clone(header, parent);
		}
		#endregion
	}
}
