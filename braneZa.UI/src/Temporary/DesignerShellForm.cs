using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace TorriRa.UI.Temporary
{
    /// <summary>
    /// The designer's WinForms shell window: the ribbon on top, the status bar below, the side
    /// panes (WPF controls) on the left, and the document host inside a scrolling panel.
    /// </summary>
    public class DesignerShellForm : Form
    {
        private readonly Panel _documentPanel = new Panel();
        private readonly Panel _sidePanel = new Panel();
        private readonly Splitter _splitter = new Splitter();
        private readonly Dictionary<System.Windows.UIElement, ElementHost> _paneHosts = new Dictionary<System.Windows.UIElement, ElementHost>();
        private readonly HashSet<System.Windows.UIElement> _shownPanes = new HashSet<System.Windows.UIElement>();

        public DesignerShellForm(Control ribbon, Control statusBar, DocumentControlHost documentControlHost, params System.Windows.UIElement[] panes)
        {
            Size = new Size(1024, 768);
            StartPosition = FormStartPosition.WindowsDefaultLocation;

            _documentPanel.Dock = DockStyle.Fill;
            _documentPanel.AutoScroll = true;
            _documentPanel.BackColor = SystemColors.AppWorkspace;
            documentControlHost.Location = new Point(0, 0);
            _documentPanel.Controls.Add(documentControlHost);

            _sidePanel.Dock = DockStyle.Left;
            _sidePanel.Width = 250;
            _splitter.Dock = DockStyle.Left;
            foreach (System.Windows.UIElement pane in panes)
            {
                ElementHost host = new ElementHost();
                host.Dock = DockStyle.Fill;
                host.Child = pane;
                _paneHosts.Add(pane, host);
                _sidePanel.Controls.Add(host);
            }

            // Docked controls are laid out from the last added, so the fill panel comes first.
            Controls.Add(_documentPanel);
            Controls.Add(_splitter);
            Controls.Add(_sidePanel);
            Controls.Add(statusBar);
            Controls.Add(ribbon);
            MainMenuStrip = ribbon as MenuStrip;
        }

        /// <summary>
        /// Shows or hides one side pane; the side panel shows while any pane does.
        /// </summary>
        public void ShowPane(System.Windows.UIElement pane, bool visible)
        {
            ElementHost host;
            if (pane == null || !_paneHosts.TryGetValue(pane, out host))
                return;

            // Control.Visible reads false while the form is hidden, so the shown panes are kept here.
            if (visible)
                _shownPanes.Add(pane);
            else
                _shownPanes.Remove(pane);
            host.Visible = visible;
            if (visible)
                host.BringToFront();

            bool anyVisible = _shownPanes.Count > 0;
            _sidePanel.Visible = anyVisible;
            _splitter.Visible = anyVisible;
        }
    }
}
