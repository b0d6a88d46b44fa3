using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' reversed direction.
	/// </summary>
	public class AxisReverseChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisReverseChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewReverse
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Reverse"; }
		}

		protected override bool GetValue()
		{
			return _Item.Reverse;
		}

		protected override void SetValue(bool value)
		{
			_Item.Reverse = value;
		}
	}
}
