using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the value at which an axis crosses the other axis (an expression).
	/// </summary>
	public class AxisCrossAtChangeCommand : ChartElementPropertyChangeCommand<Axis, string>
	{
		public AxisCrossAtChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewCrossAt
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "CrossAt"; }
		}

		protected override string GetValue()
		{
			return _Item.CrossAt.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.CrossAt.SetSourceAndValidate(value);
		}
	}
}
