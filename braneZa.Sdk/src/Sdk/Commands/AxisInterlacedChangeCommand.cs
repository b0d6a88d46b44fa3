using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' Interlaced (alternating strips).
	/// </summary>
	public class AxisInterlacedChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisInterlacedChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewInterlaced
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Interlaced"; }
		}

		protected override bool GetValue()
		{
			return _Item.Interlaced;
		}

		protected override void SetValue(bool value)
		{
			_Item.Interlaced = value;
		}
	}
}
