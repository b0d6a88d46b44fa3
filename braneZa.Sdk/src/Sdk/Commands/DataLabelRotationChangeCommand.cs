using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the rotation of a data label, in degrees.
	/// </summary>
	public class DataLabelRotationChangeCommand : ChartElementPropertyChangeCommand<DataLabel, int>
	{
		public DataLabelRotationChangeCommand(DataLabel item, int newValue)
			: base(item)
		{
			SetNewValue(newValue);
		}

		protected override string PropertyName
		{
			get { return "Rotation"; }
		}

		protected override int GetValue()
		{
			return _Item.Rotation;
		}

		protected override void SetValue(int value)
		{
			_Item.Rotation = value;
		}
	}
}
