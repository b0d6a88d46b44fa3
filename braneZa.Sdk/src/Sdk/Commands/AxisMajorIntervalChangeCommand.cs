using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' major interval (an expression).
	/// </summary>
	public class AxisMajorIntervalChangeCommand : ChartElementPropertyChangeCommand<Axis, string>
	{
		public AxisMajorIntervalChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewMajorInterval
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "MajorInterval"; }
		}

		protected override string GetValue()
		{
			return _Item.MajorInterval.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.MajorInterval.SetSourceAndValidate(value);
		}
	}
}
