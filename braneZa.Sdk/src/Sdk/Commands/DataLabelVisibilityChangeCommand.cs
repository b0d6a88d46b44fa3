using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether a data label is shown.
	/// </summary>
	public class DataLabelVisibilityChangeCommand : ChartElementPropertyChangeCommand<DataLabel, bool>
	{
		public DataLabelVisibilityChangeCommand(DataLabel item, bool newValue)
			: base(item)
		{
			// The new value is recorded at construction. GetValue and SetValue give the base class
			// access to DataLabel.Visible.
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Visible"; }
		}

		protected override bool GetValue()
		{
			return _Item.Visible;
		}

		protected override void SetValue(bool value)
		{
			_Item.Visible = value;
		}
	}
}
