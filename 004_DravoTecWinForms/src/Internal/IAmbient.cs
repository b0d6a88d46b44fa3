using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAmbient
	{
		bool HasEvent { get; }
		ILegendItemCollection[] LegendBoxItems { get; }
		bool RightToLeft { get; }
		void AfterUserChange();
		void ReloadLegendBox();
		void RemoveSeriesAttributes(int all);
		void SetFocus();
		void UpdateScaleInfo(IGraphicsEx g, bool reset, Rectangle rg);
	}
}
