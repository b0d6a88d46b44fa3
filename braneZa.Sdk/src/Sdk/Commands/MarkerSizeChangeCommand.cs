using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the marker size of a series' data points, in points.
	/// </summary>
	public class MarkerSizeChangeCommand : ChartElementPropertyChangeCommand<Marker, double>
	{
		public MarkerSizeChangeCommand(Marker item, double newValue)
			: base(item)
		{
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Size"; }
		}

		protected override double GetValue()
		{
			return _Item.Size.Points;
		}

		protected override void SetValue(double value)
		{
			_Item.Size.Points = value;
		}
	}
}
