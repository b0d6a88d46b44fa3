using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether a chart shows its legend.
	/// </summary>
	public class LegendVisibleChangeCommand : ChartElementPropertyChangeCommand<Legend, bool>
	{
		public LegendVisibleChangeCommand(Legend item)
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
