using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the label (an expression) of a dynamic series grouping.
	/// </summary>
	public class DynamicSeriesGroupingLabelChangeCommand : ChartElementPropertyChangeCommand<DynamicSeries, string>
	{
		public DynamicSeriesGroupingLabelChangeCommand(DynamicSeries item, string newLabel)
			: base(item)
		{
			SetNewValue(newLabel);
		}

		protected override string PropertyName
		{
			get { return "Label"; }
		}

		protected override string GetValue()
		{
			return _Item.Label.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.Label.SetSourceAndValidate(value);
		}
	}
}
