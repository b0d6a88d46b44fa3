using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Adds chart mapping to an IDataProvider: field usage, series and point counts, data source
	/// lookup and field map transformation.
	/// </summary>
	public interface IDataProviderEx
	{
		IDataProvider DataProvider { get; }
		FieldUsage CurrentFieldUsage { get; set; }
		bool DynamicSeriesIndex { get; }
		bool ForceRandomData { get; }
		object GetDataSource(Chart chart);
		int Points { get; set; }
		int Series { get; set; }
		PropertyDescriptorCollection PostColumnItems();
		FieldMapCollection TransformFieldMap(FieldMapCollection fields);
	}
}
