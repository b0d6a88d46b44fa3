using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' margin.
	/// </summary>
	public class AxisMarginChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisMarginChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewMargin
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Margin"; }
		}

		protected override bool GetValue()
		{
			return _Item.Margin;
		}

		protected override void SetValue(bool value)
		{
			_Item.Margin = value;
		}
	}
}
