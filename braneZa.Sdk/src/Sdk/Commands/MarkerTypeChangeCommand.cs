using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the marker type of a series' data points.
	/// </summary>
	public class MarkerTypeChangeCommand : ChartElementPropertyChangeCommand<Marker, MarkerType>
	{
		public MarkerTypeChangeCommand(Marker item, MarkerType newValue)
			: base(item)
		{
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Type"; }
		}

		protected override MarkerType GetValue()
		{
			return _Item.Type;
		}

		protected override void SetValue(MarkerType value)
		{
			_Item.Type = value;
		}
	}
}
