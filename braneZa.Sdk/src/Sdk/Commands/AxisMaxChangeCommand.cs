using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for an axis' maximum (an expression).
	/// </summary>
	public class AxisMaxChangeCommand : ChartElementPropertyChangeCommand<Axis, string>
	{
		public AxisMaxChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewMax
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Max"; }
		}

		protected override string GetValue()
		{
			return _Item.Max.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.Max.SetSourceAndValidate(value);
		}
	}
}
