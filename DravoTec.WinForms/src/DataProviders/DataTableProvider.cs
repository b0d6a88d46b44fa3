namespace DravoTec.WinForms.DataProviders
{
	using System.Data;

	/// <summary>
	/// Reads the rows of a <see cref="DataTable"/> through its default view.
	/// </summary>
	public class DataTableProvider : DataViewProvider
	{
		public DataTableProvider(DataTable table) : base(table.DefaultView)
		{
		}
	}
}
