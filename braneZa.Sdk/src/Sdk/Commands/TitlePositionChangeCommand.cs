using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the position of a chart or axis title.
	/// </summary>
	public class TitlePositionChangeCommand : ChartElementPropertyChangeCommand<Title, TitlePosition>
	{
		public TitlePositionChangeCommand(Title item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public TitlePosition NewPosition
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Position"; }
		}

		protected override TitlePosition GetValue()
		{
			return _Item.Position;
		}

		protected override void SetValue(TitlePosition value)
		{
			_Item.Position = value;
		}
	}
}
