using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace TorriRa.RDL
{
	public sealed class RDLParser
	{
		#region Properties

		private XmlDocument _RdlDocument;
		private bool bPassed;
		private Report _Report;

		private string _Folder;
		public string Folder
		{
			set
			{
				_Folder = value;
			}
			get
			{
				return _Folder;
			}
		}
		#endregion 	

		#region Static methods
		/// <summary>
		/// Create an RDLParser instance
		/// </summary>
		internal static RDLParser CreateFromFilename(string filename)
		{
			try
			{
				// Any failure, including a schema validation error, is rethrown as an RDLException
				// that names the file.
				using (Stream s = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					XmlDocument xNode = new XmlDocument();
					Report.LoadWithValidRDLSchema(xNode, s);
					return new RDLParser(xNode);
				}
			}
			catch (Exception oException)
			{
				throw new RDLException(oException, "RDLEngine.Error.RDLObjects.InvalidFile",filename);
			}
		}

		/// <summary>
		/// Create an RDLParser instance
		/// </summary>
		public RDLParser(string xml)
		{
			_RdlDocument = new XmlDocument();
			_RdlDocument.PreserveWhitespace = false;

			Report.LoadWithValidRDLSchema(_RdlDocument, xml);			
		}

		/// <summary>
		/// Create an RDLParser instance
		/// </summary>
		public RDLParser(XmlDocument xml)
		{
			_RdlDocument = xml;
		}
		#endregion

		/// <summary>
		/// Gets the Report with all of the children <code>ReportElements</code> populated from the expected 
		/// RDL, once it has been parsed.
		/// </summary>
		public Report Report
		{
			get
			{
				return bPassed? _Report: null;
			}
		}

		/// <summary>
		/// Parses only once: later calls return the cached report, and the document is then
		/// released.
		/// </summary>
		public Report Parse()
		{
			if (bPassed)
				return _Report;

			if (_RdlDocument == null)
				return null;

			// The Report element is taken from the last child of the document
			XmlNode xNode = _RdlDocument.LastChild;

			ReportLog oLog = new ReportLog();
			_Report = new Report(xNode, oLog);

			bPassed = true;

			// We're done with the file, so reset the content
			_RdlDocument = null;

			return _Report;
		}
	}
}
