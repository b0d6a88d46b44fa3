using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for whether an axis shows its major or minor grid lines.
	/// </summary>
	public class GridLinesVisibleChangeCommand : ChartElementPropertyChangeCommand<BaseGridLines, bool>
	{
		public GridLinesVisibleChangeCommand(BaseGridLines item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public bool NewVisible
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "ShowGridLines"; }
		}

		protected override bool GetValue()
		{
			return _Item.ShowGridLines;
		}

		protected override void SetValue(bool value)
		{
			_Item.ShowGridLines = value;
		}
	}
}
