using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' minor interval (an expression).
	/// </summary>
	public class AxisMinorIntervalChangeCommand : ChartElementPropertyChangeCommand<Axis, string>
	{
		public AxisMinorIntervalChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewMinorInterval
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "MinorInterval"; }
		}

		protected override string GetValue()
		{
			return _Item.MinorInterval.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.MinorInterval.SetSourceAndValidate(value);
		}
	}
}
