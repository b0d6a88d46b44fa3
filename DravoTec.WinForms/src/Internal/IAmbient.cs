/*
 * Chart-wide services that internal parts call back into. They cover culture, right-to-left
 * layout, palette and series colors, series axes, commands, global and highlight attributes, the
 * legend box, scale info and repaint, on top of IAmbientDisplay.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Internal
{
	public interface IAmbient : IAmbientDisplay
	{
		bool HasEvent { get; }
		ILegendItemCollection[] LegendBoxItems { get; }
		bool RightToLeft { get; }
		void AfterUserChange();
		void ReloadLegendBox();
		void RemoveSeriesAttributes(int all);
		void SetFocus();
		void UpdateScaleInfo(IGraphicsEx g, bool reset, Rectangle rg);
		CultureInfo Culture { get; set; }
		/// <summary>
		/// This Repaint takes RepaintFlags and overloads the flagless Repaint inherited from
		/// IAmbientDisplay.
		/// </summary>
		void Repaint(RepaintFlags flags);
		bool ShowPropertiesDialog(object context, int pageNumber);
		bool DesignMode { get; }
		ICommand GetCommand(CommandId id);
		Color GetDefaultSeriesColor(int index);
		Color GetPaletteColor(int index);
		/// <summary>
		/// Both axes of a series come back through out parameters.
		/// </summary>
		void GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY);
		string GetStringFromTable(string key);
		AttributesBase GlobalAttributes { get; }
		HighlightAttributes HighlightManager { get; }
		bool IsSeriesVisible(int series);
		void PrepareGraphics(IGraphicsEx gx);
		void ReplaceAxis(Axis oldAxis, Axis newAxis);
		ScaleInfoBase ScaleInfo { get; }
	}
}
