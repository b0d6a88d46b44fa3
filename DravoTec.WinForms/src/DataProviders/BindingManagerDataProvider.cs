namespace DravoTec.WinForms.DataProviders
{
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Reads the rows of a data source bound through the chart's binding context.
	/// </summary>
	public class BindingManagerDataProvider : ListProvider
	{
		readonly BindingManagerBase manager;
		readonly object dataSource;

		public BindingManagerDataProvider(BindingManagerBase manager, object dataSource)
		{
			this.manager = manager;
			this.dataSource = dataSource;
			IBindingList bindingList = List as IBindingList;
			if (bindingList != null)
				bindingList.ListChanged += OnListChanged;
		}

		/// <summary>The data source the binding manager serves.</summary>
		public object DataSource
		{
			get { return dataSource; }
		}

		protected override IList List
		{
			get
			{
				CurrencyManager currency = manager as CurrencyManager;
				if (currency != null)
					return currency.List;
				return new object[] { manager.Current };
			}
		}

		public override PropertyDescriptorCollection GetItemProperties()
		{
			return manager.GetItemProperties();
		}
	}
}
