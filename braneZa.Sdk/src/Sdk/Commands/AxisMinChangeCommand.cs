using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' minimum (an expression).
	/// </summary>
	public class AxisMinChangeCommand : ChartElementPropertyChangeCommand<Axis, string>
	{
		public AxisMinChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewMin
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Min"; }
		}

		protected override string GetValue()
		{
			return _Item.Min.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.Min.SetSourceAndValidate(value);
		}
	}
}
