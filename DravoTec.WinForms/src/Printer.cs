using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using Margins = System.Drawing.Printing.Margins;
using System.Security.Permissions;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	/// <summary>
	/// The Printer class manages how Chart objects are printed.
	/// </summary>
	public class Printer : IPersistable, IRequiresAmbient, IDisposable
	{
		#region initialization
		Chart _control;
		IAmbient _ambient;

		//Whether to print in color even when the printer does not support colors
		bool _bForceColors;

		//Whether to draw the background of the control or not
		bool _bDrawBackground;

		//Whether to use the printer resolution (true) or the chart screen resolution (false)
		bool _bUsePrinterResolution;

		//Whether to compress the chart in order to print it in a predefined area.
		bool  _bCompress;

		//PageOrientation
		PageOrientation _Orientation;
		PersistentMargins _Margin;
		//LayoutFlag used to paint the pages
		LayoutFlag _nFlags;
		//LayoutFlag used to end the painting
		LayoutFlag _nFlags2;
	
		ChartStyles _ExtraStyle;
		int [] _pnScroll;

		int _nFromPage;
		int _nToPage;
		PrintDocument _Doc;
		
		int _nCurrentPage;
		//only the current page is to be printed
		bool _bSelection;

		//painting still has to be prepared for the first page
		bool _bPrepare;

		public Printer()
		{
			_Margin = new PersistentMargins(50, 50, 50, 50);
		}

		internal Printer(Chart chart):this()
		{
			_control = chart;
			_ambient = chart;
		}
		#endregion

		void IDisposable.Dispose()
		{
			if(_Doc!=null) _Doc.Dispose();
		}

		void IRequiresAmbient.SetAmbient(IAmbient other)
		{
			this._ambient = other;
			this._control = (Chart)other;
		}

		#region Serialization
		void IPersistable.Serialize(bool loading, IPersistBase persistBase)
		{
			persistBase.Serialize("ForceColors", ref _bForceColors, false);
			persistBase.Serialize("UsePrinterResolution", ref _bUsePrinterResolution, false);
			persistBase.Serialize("Compress", ref _bCompress, false);
			_Orientation = (PageOrientation)persistBase.Serialize("Orientation", _Orientation, PageOrientation.Default);
			// Margins are stored as a nested object under its own name rather than in a simplified
			// form.
			_Margin = (PersistentMargins)persistBase.Serialize("Margins", _Margin, "MyMargins", ObjFlags.NoSimplisticSerialization);
			persistBase.Serialize("DrawBackground", ref _bDrawBackground, false);
		}
		#endregion

		void LoadDefaultSettings()
		{
			// The existing document is reused as it is. Its settings are applied only once, when
			// it is created.
			if(_Doc!=null)
				return;
			_Doc = new PrintDocument();

			// The first title is used as the document name only when titles are serialized.
			// Otherwise a localized default string is used.
			_Doc.DocumentName = (_control.ShouldSerializeTitles() && _control.Titles[0]!=null)? _control.Titles[0].Text:_ambient.GetStringFromTable("Chart");

			if(_Orientation != PageOrientation.Default)
				_Doc.DefaultPageSettings.Landscape = (_Orientation == PageOrientation.Landscape);
			if(_Margin!=null)
				_Doc.DefaultPageSettings.Margins = _Margin;

			_Doc.BeginPrint += new PrintEventHandler(this.CBeginPrint);
			_Doc.EndPrint += new PrintEventHandler(this.CEndPrint);
			_Doc.PrintPage += new PrintPageEventHandler(this.CPrintPage);
			_bSelection = false;
		}

		public PrintDocument Document
		{
			get
			{
				if(_Doc==null)
					LoadDefaultSettings();

				return _Doc;
			}
			// A document that is replaced is disposed, so a caller must not keep using the old
			// one.
			set{ if(_Doc!=null) _Doc.Dispose(); _Doc = value; if(_Doc!=null) AttachHandlers(_Doc); }
		}

		void AttachHandlers(PrintDocument doc)
		{
			doc.BeginPrint -= new PrintEventHandler(this.CBeginPrint);
			doc.BeginPrint += new PrintEventHandler(this.CBeginPrint);
			doc.EndPrint -= new PrintEventHandler(this.CEndPrint);
			doc.EndPrint += new PrintEventHandler(this.CEndPrint);
			doc.PrintPage -= new PrintPageEventHandler(this.CPrintPage);
			doc.PrintPage += new PrintPageEventHandler(this.CPrintPage);
		}
		/// <summary>
		/// Causes the Chart control to print all pages using the default document settings.
		/// </summary>
		public void Print()
		{
			Print(0, 0);
		}
		/// <summary>
		/// Causes the Chart control to print a range of pages using the default document settings.
		/// </summary>
		/// <param name="fromPage">An integer that specifies the lowest numbered page in the range of pages to print. If this parameter is 0 (zero), printing starts at the first page; if it is negative, the document setting is kept.</param>
		/// <param name="toPage">An integer that specifies the highest numbered page in the range of pages to print. If this parameter is 0 (zero), all remaining pages are printed; if it is negative, the document setting is kept. If both parameters are -1, only the current page is printed.</param>
		public void Print(int fromPage, int toPage)
		{
			LoadDefaultSettings();
			// -1, -1 is the selection request. Other negative values leave the document's own page
			// range untouched.
			if(fromPage == -1 && toPage == -1)
				_bSelection = true;
			else
			{
				if(fromPage >= 0)
					_Doc.PrinterSettings.FromPage = fromPage;
				if(toPage >= 0)
					_Doc.PrinterSettings.ToPage = toPage;
			}
			// The document is discarded after each job, so the next call rebuilds it from the
			// current margins and orientation.
			_Doc.Print();
			_Doc.Dispose();
			_Doc = null;
		}

		/// <summary>
		/// Displays a system PrintDialog.
		/// </summary>
		public DialogResult PrintDialog()
		{
			return PrintDialog(false);
		}
		/// <summary>
		/// Displays a system PrintDialog.
		/// </summary>
		public DialogResult PrintDialog(bool fromTo)
		{
			LoadDefaultSettings();

			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = _Doc;
			printDialog.AllowSomePages = fromTo;
			printDialog.AllowSelection = true;
			DialogResult result = printDialog.ShowDialog();
			if(result==DialogResult.OK)
			{
				// Selection is read back from the dialog, so a user choice overrides any earlier
				// Print(-1,-1) state.
				_Doc = printDialog.Document;
				_bSelection = printDialog.PrinterSettings.PrintRange==PrintRange.Selection;
				_Doc.Print();
			}

			printDialog.Dispose();
			// The document is disposed even when the dialog is cancelled.
			_Doc.Dispose();
			_Doc = null;

			return result;
		}
		/// <summary>
		/// Displays a system PrintPreviewDialog.
		/// </summary>
		public DialogResult PrintPreview()
		{
			LoadDefaultSettings();
			DialogResult result;
			PrintPreviewDialog printPreviewDlg = new PrintPreviewDialog();

			printPreviewDlg.Document = _Doc;

			result = printPreviewDlg.ShowDialog();
			printPreviewDlg.Dispose();
			_Doc.Dispose();
			_Doc = null;
			return result;
		}
		/// <summary>
		/// Displays a system PageSetupDialog.
		/// </summary>
		public DialogResult PageSetup()
		{
			PageSetupDialog psd = new PageSetupDialog();

			// This PageSettings object is separate from the document. Only margins and orientation
			// are copied back, and only on OK.
			PageSettings ps = new PageSettings();
			if(_Margin!=null) ps.Margins = _Margin;
			if(_Orientation!=PageOrientation.Default) ps.Landscape = _Orientation==PageOrientation.Landscape;

			psd.PageSettings = ps;
			psd.AllowPaper = false;
			psd.AllowPrinter = false;

			DialogResult result = psd.ShowDialog();
			if(result==DialogResult.OK)
			{
				_Margin = new PersistentMargins(ps.Margins);
				// After OK the orientation is always explicit, so Default is lost.
				_Orientation = ps.Landscape?PageOrientation.Landscape:PageOrientation.Portrait;
			}
			return result;
		}

		void CBeginPrint(object sender, PrintEventArgs e)
		{
			this._control.BeginUpdate();
			// IgnoreLayout is lowered here and raised again in CEndPrint. The two must stay
			// paired, or layout stays suppressed or enabled after printing.
			--this._control.Frame.IgnoreLayout;

			// Selection prints exactly one page, the one currently shown.
			if(_bSelection)
				_nToPage = _nFromPage = 1;
			else
			{
				_nFromPage = _Doc.PrinterSettings.FromPage;
				_nToPage = _Doc.PrinterSettings.ToPage;
				// A FromPage of zero or less is treated as page 1.
				if(_nFromPage <= 0)
					_nFromPage = 1;
			}

			//Save state
			_ExtraStyle = _control.ExtraStyle;
			//Save scroll bars positions
			Axis [] axes = _control.GetAxes(true);
			// Scroll positions are stored in the order of the non-null axes. CEndPrint restores
			// them by walking GetAxes(true) the same way, so the axis set must not change while
			// printing.
			this._pnScroll = new int[axes.Length];
			int index=0;
			foreach(Axis axis in axes)
				if(axis!=null)
					this._pnScroll[index++] = axis.ScrollPosition;

			if(this._bCompress)
				_control.ExtraStyle &= ~ChartStyles.NoCompress;

			// Monochrome is applied only when the printer lacks color and ForceColors is off.
			if(!_Doc.PrinterSettings.SupportsColor && !this._bForceColors)
				_control.ExtraStyle |= ChartStyles.Monochrome;
			
			ScaleInfoBase sm = this._ambient.ScaleInfo;
			if(_bUsePrinterResolution)
			{
				sm.m_nLogX = (short)_Doc.DefaultPageSettings.PrinterResolution.X;
				sm.m_nLogY = (short)_Doc.DefaultPageSettings.PrinterResolution.Y;
			}
			else
				sm.m_nLogY = sm.m_nLogX = 0;

			_bPrepare = true;
		}
		void CEndPrint(object sender, PrintEventArgs e)
		{
			ScaleInfoBase sm = this._ambient.ScaleInfo;
			sm.m_nLogY = sm.m_nLogX = 0;

			//Restore the state
			_control.ExtraStyle = _ExtraStyle;
			//Restore scroll bars positions
			Axis [] axes = this._control.GetAxes(true);
			int index=0;
			foreach(Axis axis in axes)
				if(axis!=null)
					axis.ScrollPosition = this._pnScroll[index++];

			_control.Frame.EndPaint(null, _nFlags2);
			++_control.Frame.IgnoreLayout;
			_control.CancelUpdate();
		}
		void CPrintPage(object sender, PrintPageEventArgs e)
		{
			Rectangle rect = e.MarginBounds;
			ScaleInfoBase sm = _ambient.ScaleInfo;

			// The margin bounds arrive in hundredths of an inch. Switching to pixels and scaling
			// by the printer DPI over 100 maps them to device pixels, so 100 at 600 DPI becomes
			// 600.
			if(_bUsePrinterResolution)
			{
				e.Graphics.PageUnit = GraphicsUnit.Pixel;
				Rectangle rc = rect;

				rect.X		= DrawingHelpers.MultiplyDivide(rc.X, sm.m_nLogX, 100);
				rect.Width	= DrawingHelpers.MultiplyDivide(rc.Width, sm.m_nLogX, 100);

				rect.Y		= DrawingHelpers.MultiplyDivide(rc.Y, sm.m_nLogY, 100);
				rect.Height	= DrawingHelpers.MultiplyDivide(rc.Height, sm.m_nLogY, 100);
			}

			IGraphicsEx gEx = new GraphicsEx(e.Graphics);
			PaintBar paintBar = PaintBar.Chart | PaintBar.Legends;
			if(_bDrawBackground)
				paintBar |= PaintBar.Background | PaintBar.Border;

			// Frame preparation runs once, on the first PrintPage, because the page bounds and the
			// Graphics only become available here. _nFlags2 is kept so that CEndPrint can close
			// the paint.
			if(_bPrepare)
			{
				_bPrepare = false;
				_control.SetRepaintFlags(RepaintFlags.CDToolbars);
				_control.Frame.BeginPaint(gEx, ref rect, paintBar, out _nFlags, out _nFlags2);

				int pageCount;
				if(sm.m_nNumMark!=0)
					pageCount = (_control.AxisX.ScrollSize + sm.m_nNumMark - 1) / sm.m_nNumMark + 1;
				else
					pageCount = 0;

				// A ToPage of zero or past the end means print through the last page. FromPage is
				// then clamped so that it never exceeds ToPage.
				if(_nToPage <= 0 || _nToPage > pageCount)
					_nToPage = pageCount;
				if(_nFromPage > _nToPage)
					_nFromPage = _nToPage;
				_nCurrentPage = _nFromPage;
			}

			// For a selection the current scroll position is kept, so the visible page is what
			// prints. Otherwise the X axis scrolls to the first mark of the page, converted from
			// marks to scroll units by the minor step.
			if(!_bSelection)
				_control.AxisX.ScrollPosition = (int)((_nCurrentPage-1) * sm.m_nNumMark / Math.Abs(_control.AxisX.MinorStep));

			_control.Frame.DoPaint(gEx, ref rect, paintBar, _nFlags);

			this._nCurrentPage++;

			// Printing continues while the next page number is still within range. _nCurrentPage
			// therefore ends one past _nToPage.
			e.HasMorePages = (this._nCurrentPage<=this._nToPage);
		}
		/// <summary>
		/// Specifies whether to print in color even when the printer does not support colors.
		/// </summary>
		public bool ForceColors
		{
			get{ return _bForceColors; }
			set{ this._bForceColors = value; }
		}
		/// <summary>
		/// Specify whether to compact chart compact in order to print it in a predefined area.
		/// </summary>
		public bool Compress
		{
			get{ return _bCompress; }
			set{ _bCompress = value; }
		}
		/// <summary>
		/// Specify whether to use the printer resolution instead of the chart's video resolution.
		/// </summary>
		public bool UsePrinterResolution
		{
			get{ return _bUsePrinterResolution; }
			set{ _bUsePrinterResolution = value; }
		}

		/// <summary>
		/// Specifies the orientation of printed document.
		/// </summary>
		public PageOrientation Orientation
		{
			get{ return this._Orientation; }
			set{ this._Orientation = value; }
		}
		/// <summary>
		/// Specifies the printed document margins.
		/// </summary>
		public Margins Margins
		{
			get{ return _Margin; }
			// The margins are copied into a persistable instance so they can be saved with the
			// chart layout.
			set{ this._Margin = new PersistentMargins(value); }
		}
		/// <summary>
		/// Specifies whether to draw the Chart control background when printing.
		/// </summary>
		public bool DrawBackground
		{
			get{ return this._bDrawBackground; }
			set{ this._bDrawBackground = value; }
		}
		/// <summary>
		/// Gets the current page number that is being printed.
		/// </summary>
		public int CurrentPage
		{
			get{ return _nCurrentPage; }
		}
	}
}
