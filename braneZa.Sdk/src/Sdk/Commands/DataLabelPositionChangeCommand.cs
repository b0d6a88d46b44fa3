/*
 * Undoable change of a data label's position: the base constructor reads the position to restore,
 * and Execute does nothing and returns false when the new position equals it.
 */
using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the position of a data label.
	/// </summary>
	public class DataLabelPositionChangeCommand : ChartElementPropertyChangeCommand<DataLabel, DataLabelPosition>
	{
		public DataLabelPositionChangeCommand(DataLabel item, DataLabelPosition newValue)
			: base(item)
		{
			// Stored now, so Execute applies this position rather than reading the label's current
			// one.
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Position"; }
		}

		protected override DataLabelPosition GetValue()
		{
			return _Item.Position;
		}

		protected override void SetValue(DataLabelPosition value)
		{
			_Item.Position = value;
		}
	}
}
