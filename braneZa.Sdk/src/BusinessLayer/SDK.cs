using System;
using System.Xml;

using TorriRa.AddIn;
using TorriRa.BusinessLayer.AddIn;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Logging;
using TorriRa.P2P;
using TorriRa.RDL;
using TorriRa.RDLReportEngine.DataAccess;
using TorriRa.SemanticEngine;

namespace TorriRa.BusinessLayer
{
	/// <summary>
	/// Entry point of the core: hands out the loggers, the engines and the peer, and creates
	/// reports from RDL.
	/// </summary>
	public sealed class SDK
	{
		private static readonly SDK _instance = new SDK();

		private SDK()
		{
		}

		/// <summary>
		/// The single SDK instance.
		/// </summary>
		public static SDK GetInstance()
		{
			return _instance;
		}

		#region Instance members
		/// <summary>
		/// Identifier of this peer, which is also the id of the local repository.
		/// </summary>
		public Guid Identifier
		{
			get { return Peer.GetIdentifier(); }
		}

		/// <summary>
		/// The latest patch version, as the peer reports it to the others.
		/// </summary>
		public Version ProductVersion
		{
			get { return GetPeer().ContactInfo.PatchVersion; }
		}

		public Peer GetPeer()
		{
			return Peer.GetInstance();
		}
		#endregion

		#region Loggers
		public static ILogger GetLogger(string name)
		{
			return LogManager.Instance.GetLogger(name);
		}

		public static ILogger GetLogger(Type type)
		{
			return LogManager.Instance.GetLogger(type);
		}
		#endregion

		#region Reports
		/// <summary>
		/// Creates an empty report.
		/// </summary>
		public static TorriRa.RDL.Report CreateReport()
		{
			return new TorriRa.RDL.Report();
		}

		/// <summary>
		/// Parses the RDL text into a report. The name is used only when the RDL names none.
		/// </summary>
		public static TorriRa.RDL.Report CreateReport(string rdl, string name)
		{
			return NameReport(new RDLParser(rdl).Parse(), name);
		}

		public static TorriRa.RDL.Report CreateReport(XmlDocument rdl, string name)
		{
			return NameReport(new RDLParser(rdl).Parse(), name);
		}

		public static TorriRa.RDL.Report CreateReportFromFilename(string filename, string name)
		{
			return NameReport(RDLParser.CreateFromFilename(filename).Parse(), name);
		}

		private static TorriRa.RDL.Report NameReport(TorriRa.RDL.Report report, string name)
		{
			if (report != null && string.IsNullOrEmpty(report.Name) && !string.IsNullOrEmpty(name))
			{
				report.Name = name;
			}
			return report;
		}
		#endregion

		#region Engines
		public static DataAccessEngine GetDataAccessEngine()
		{
			return DataAccessEngineImpl.Instance;
		}

		public static IQueryEngine GetQueryEngine()
		{
			return QueryEngine.GetInstance();
		}

		public static IBrowseEngine GetBrowseEngine()
		{
			return BrowsingEngine.GetInstance();
		}

		public static IAddInEngineManager GetAddInEngineManager()
		{
			return AddInFactory.CreateAddInEngineManager();
		}
		#endregion
	}
}
