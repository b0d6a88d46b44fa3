namespace DravoTec.WinForms.DataProviders
{
	using System.Collections;
	using System.ComponentModel;
	using System.Data;

	/// <summary>
	/// Reads the rows of a <see cref="DataView"/>; each column is a field.
	/// </summary>
	public class DataViewProvider : ListProvider
	{
		readonly DataView view;

		public DataViewProvider(DataView view)
		{
			this.view = view;
			view.ListChanged += OnListChanged;
		}

		protected override IList List
		{
			get { return view; }
		}

		public override PropertyDescriptorCollection GetItemProperties()
		{
			return ((ITypedList) view).GetItemProperties(null);
		}
	}
}
