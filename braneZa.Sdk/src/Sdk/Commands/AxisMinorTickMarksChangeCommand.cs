using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' minor tick marks.
	/// </summary>
	public class AxisMinorTickMarksChangeCommand : ChartElementPropertyChangeCommand<Axis, TickMarks>
	{
		public AxisMinorTickMarksChangeCommand(Axis item)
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
			get { return "MinorTickMarks"; }
		}

		protected override TickMarks GetValue()
		{
			return _Item.MinorTickMarks;
		}

		protected override void SetValue(TickMarks value)
		{
			_Item.MinorTickMarks = value;
		}
	}
}
