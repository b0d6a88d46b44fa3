/*
 * Frame that holds dockable bars and adornments around the chart. It adds and removes bars, lays
 * them out, paints them, and forwards bar events to them, and it is disposable.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IFrame : IDisposable
	{
		/// <summary>
		/// Add takes a design mode flag; PostAdd takes only the bar.
		/// </summary>
		void Add(IDockableBar bar, bool bDesignMode);
		void AddObjectToShow(object objToShow);
		IAdornment Background { get; set; }
		/// <summary>
		/// BeginPaint hands out two LayoutFlag values; by parameter name, layoutPaint goes on to
		/// DoPaint and layoutReset to EndPaint.
		/// </summary>
		void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset);
		IAdornment Border { get; set; }
		void DeleteAll(bool disposing, object controlMain);
		void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint);
		void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset);
		bool FullBorder { get; }
		IAdornment GetAdornmentInfo(ref AdornmentInfo info);
		bool HasSize { get; set; }
		int IgnoreLayout { get; set; }
		/// <summary>
		/// Paint and PaintInClient take the rectangle by ref and return a PaintBar.
		/// </summary>
		PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase);
		PaintBar PaintInClient(IGraphicsEx gx, ref Rectangle r, PaintBar paint);
		void PostAdd(IDockableBar bar);
		void RecalcLayout(IGraphicsEx gx, LayoutFlag flags);
		void RemoveBar(IDockableBar bar);
		void SendBarEvent(BarEvent barEvent, object objParam);
		Rectangle InsideRectangle { get; }
		RECT Gaps { get; }
	}
}
