using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the label (an expression) of a dynamic category or series grouping.
	/// </summary>
	public abstract class DynamicGroupingLabelChangeCommand<T> : ChartElementPropertyChangeCommand<T, string>
		where T : BaseCategoriesSeriesGrouping
	{
		protected DynamicGroupingLabelChangeCommand(T item, string newLabel)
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
