using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' major tick marks.
	/// </summary>
	public class AxisMajorTickMarksChangeCommand : ChartElementPropertyChangeCommand<Axis, TickMarks>
	{
		public AxisMajorTickMarksChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public TickMarks NewTickMarks
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "MajorTickMarks"; }
		}

		protected override TickMarks GetValue()
		{
			return _Item.MajorTickMarks;
		}

		protected override void SetValue(TickMarks value)
		{
			_Item.MajorTickMarks = value;
		}
	}
}
