using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the label (an expression) of a chart's static series or category.
	/// </summary>
	public class UpdateStaticMemberLabelCommand : ChartElementPropertyChangeCommand<StaticMember, string>
	{
		public UpdateStaticMemberLabelCommand(StaticMember item, string newLabel)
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
