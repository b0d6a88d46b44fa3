using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' logarithmic scale.
	/// </summary>
	public class AxisLogScaleChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisLogScaleChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewLogScale
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "LogScale"; }
		}

		protected override bool GetValue()
		{
			return _Item.LogScale;
		}

		protected override void SetValue(bool value)
		{
			_Item.LogScale = value;
		}
	}
}
