using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the value (an expression) a data label shows.
	/// </summary>
	public class DataLabelValueChangeCommand : ChartElementPropertyChangeCommand<DataLabel, string>
	{
		public DataLabelValueChangeCommand(DataLabel item, string newValue)
			: base(item)
		{
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Value"; }
		}

		protected override string GetValue()
		{
			return _Item.Value.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.Value.SetSourceAndValidate(value);
		}
	}
}
