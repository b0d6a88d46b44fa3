using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether an axis is scalar.
	/// </summary>
	public class AxisScalarChangeCommand : ChartElementPropertyChangeCommand<Axis, bool>
	{
		public AxisScalarChangeCommand(Axis item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewScalar
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Scalar"; }
		}

		protected override bool GetValue()
		{
			return _Item.Scalar;
		}

		protected override void SetValue(bool value)
		{
			_Item.Scalar = value;
		}
	}
}
