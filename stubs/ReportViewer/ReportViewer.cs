// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (Microsoft ReportViewer), which no
// package registry serves here. It is no report renderer: it keeps the report definition, the
// parameters and the data sources that the designer hands it, and shows them as plain text
// (report name, parameters, then each data source's rows), as one page. Only the members that
// the designer calls exist.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode { Local, Remote }

    public enum DisplayMode { Normal, PrintLayout }

    public enum ZoomMode { FullPage, PageWidth, Percent }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);
    public delegate void ReportErrorEventHandler(object sender, ReportErrorEventArgs e);
    public delegate void DrillthroughEventHandler(object sender, DrillthroughEventArgs e);
    public delegate void PageNavigationEventHandler(object sender, PageNavigationEventArgs e);

    public class RenderingCompleteEventArgs : EventArgs
    {
    }

    public class ReportErrorEventArgs : EventArgs
    {
        public ReportErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public class DrillthroughEventArgs : CancelEventArgs
    {
    }

    public class PageNavigationEventArgs : CancelEventArgs
    {
        public PageNavigationEventArgs(int newPage)
        {
            NewPage = newPage;
        }

        public int NewPage { get; private set; }
    }

    public class ReportViewerException : Exception
    {
        public ReportViewerException(string message) : base(message) { }
    }

    public class MissingReportSourceException : ReportViewerException
    {
        public MissingReportSourceException() : base("No report definition has been loaded.") { }
    }

    public class LocalProcessingException : ReportViewerException
    {
        public LocalProcessingException(string message) : base(message) { }
    }

    /// <summary>
    /// The control. The report is shown as text, one page.
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly TextBox _page = new TextBox();
        private LocalReport _localReport = new LocalReport();
        private int _currentPage;
        private string _findText;
        private int _findPosition;
        private bool _rendering;

        public ReportViewer()
        {
            _page.Multiline = true;
            _page.ReadOnly = true;
            _page.ScrollBars = ScrollBars.Both;
            _page.WordWrap = false;
            _page.Dock = DockStyle.Fill;
            Controls.Add(_page);
            ZoomPercent = 100;
        }

        public event CancelEventHandler RenderingBegin;
        public event RenderingCompleteEventHandler RenderingComplete;
        public event ReportErrorEventHandler ReportError;
        public event DrillthroughEventHandler Drillthrough;
        public event PageNavigationEventHandler PageNavigation;

        public ProcessingMode ProcessingMode { get; set; }
        public LocalReport LocalReport { get { return _localReport; } }
        public bool DocumentMapCollapsed { get; set; }
        public bool ShowToolBar { get; set; }
        public ZoomMode ZoomMode { get; set; }
        public int ZoomPercent { get; set; }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                int page = Math.Max(Math.Min(value, _localReport.GetTotalPages()), 0);
                if (page == _currentPage)
                    return;
                PageNavigationEventArgs e = new PageNavigationEventArgs(page);
                if (PageNavigation != null)
                    PageNavigation(this, e);
                if (!e.Cancel)
                    _currentPage = page;
            }
        }

        /// <summary>
        /// Forgets the report, its parameters and data sources.
        /// </summary>
        public void Reset()
        {
            _localReport = new LocalReport();
            _currentPage = 0;
            _page.Text = string.Empty;
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            _page.BackColor = mode == DisplayMode.PrintLayout ? Color.White : SystemColors.Window;
        }

        /// <summary>
        /// Lays the report out again from the definition, parameters and data sources it holds.
        /// </summary>
        public void RefreshReport()
        {
            CancelEventArgs begin = new CancelEventArgs();
            if (RenderingBegin != null)
                RenderingBegin(this, begin);
            if (begin.Cancel)
                return;

            _rendering = true;
            try
            {
                if (!_localReport.HasDefinition)
                {
                    ReportErrorEventArgs error = new ReportErrorEventArgs(new MissingReportSourceException());
                    if (ReportError != null)
                        ReportError(this, error);
                }
                _page.Text = _localReport.Render();
                _currentPage = _localReport.GetTotalPages();
            }
            finally
            {
                _rendering = false;
            }
            _findText = null;
            if (RenderingComplete != null)
                RenderingComplete(this, new RenderingCompleteEventArgs());
        }

        /// <summary>
        /// Rendering runs on the calling thread inside RefreshReport, so it cannot be stopped
        /// from outside; true when no rendering is running.
        /// </summary>
        public bool CancelRendering(int millisecondsTimeout)
        {
            return !_rendering;
        }

        /// <summary>
        /// The page of the first match from startPage on, or 0 when the text is not found.
        /// </summary>
        public int Find(string searchText, int startPage)
        {
            _findText = searchText;
            _findPosition = 0;
            return FindNext();
        }

        public int FindNext()
        {
            if (string.IsNullOrEmpty(_findText))
                return 0;
            int index = _page.Text.IndexOf(_findText, _findPosition, StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
                return 0;
            _page.Select(index, _findText.Length);
            _page.ScrollToCaret();
            _findPosition = index + _findText.Length;
            return 1;
        }

        public DialogResult PrintDialog()
        {
            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            {
                document.DocumentName = _localReport.DisplayName;
                string text = _page.Text;
                document.PrintPage += (s, e) =>
                {
                    e.Graphics.DrawString(text, Font, Brushes.Black, e.MarginBounds);
                };
                dialog.Document = document;
                DialogResult result = dialog.ShowDialog(this);
                if (result == DialogResult.OK)
                    document.Print();
                return result;
            }
        }
    }
}
