using System;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command for the caption of a chart or axis title (an expression).
	/// </summary>
	public class TitleCaptionChangeCommand : ChartElementPropertyChangeCommand<Title, string>
	{
		public TitleCaptionChangeCommand(Title item)
			: base(item)
		{
		}

		/// <summary>
		/// The value to set to
		/// </summary>
		public string NewCaption
		{
			set { SetNewValue(value); }
		}

		protected override string PropertyName
		{
			get { return "Caption"; }
		}

		protected override string GetValue()
		{
			return _Item.Caption.Source;
		}

		protected override void SetValue(string value)
		{
			_Item.Caption.SetSourceAndValidate(value);
		}
	}
}
