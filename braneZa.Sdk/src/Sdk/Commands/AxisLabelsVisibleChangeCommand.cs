using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether an axis shows its labels (the axis' Visible).
	/// </summary>
	public class AxisLabelsVisibleChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisLabelsVisibleChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewVisible
		{
			set { SetNewValue(value); }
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
