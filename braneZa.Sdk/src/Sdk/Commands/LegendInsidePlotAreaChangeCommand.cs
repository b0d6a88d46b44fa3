using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether a chart's legend is drawn inside the plot area.
	/// </summary>
	public class LegendInsidePlotAreaChangeCommand : ChartElementPropertyChangeCommand<Legend, bool>
	{
		public LegendInsidePlotAreaChangeCommand(Legend item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewInsidePlotArea
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "InsidePlotArea"; }
		}

		protected override bool GetValue()
		{
			return _Item.InsidePlotArea;
		}

		protected override void SetValue(bool value)
		{
			_Item.InsidePlotArea = value;
		}
	}
}
