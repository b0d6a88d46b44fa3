using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// One choice of the data source type browser: the provider type, and for an OLE DB type the
	/// OLE DB provider name (empty for the others).
	/// </summary>
	public class DataSourceProvider
	{
		private readonly DataProviderType _dataProviderType;
		private readonly string _oleDBProvider;

		public DataSourceProvider(DataProviderType dataProviderType)
			: this(dataProviderType, string.Empty)
		{
		}

		public DataSourceProvider(DataProviderType dataProviderType, string oleDBProvider)
		{
			_dataProviderType = dataProviderType;
			_oleDBProvider = oleDBProvider ?? string.Empty;
		}

		public DataProviderType DataProviderType
		{
			get { return _dataProviderType; }
		}

		public string OleDBProvider
		{
			get { return _oleDBProvider; }
		}
	}
}
