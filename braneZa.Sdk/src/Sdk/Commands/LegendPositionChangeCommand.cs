using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the position of a chart's legend.
	/// </summary>
	public class LegendPositionChangeCommand : ChartElementPropertyChangeCommand<Legend, LegendPosition>
	{
		public LegendPositionChangeCommand(Legend item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public LegendPosition NewPosition
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Position"; }
		}

		protected override LegendPosition GetValue()
		{
			return _Item.Position;
		}

		protected override void SetValue(LegendPosition value)
		{
			_Item.Position = value;
		}
	}
}
