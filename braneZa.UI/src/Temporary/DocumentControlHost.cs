/*
 * Embeds a WPF DocumentControl in a WinForms user control through an ElementHost, and stacks a
 * second panel over it that can hold a ReportViewerHost. Both panels fill the same area, so
 * visibility and z-order decide which one shows. Assigning ReportView swaps the viewer and
 * switches between designer and preview through ChangeDisplayMode. ChangeControlSize passes sizes
 * to the document grid only while the control is undocked, which is the designer state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using TorriRa.UI.Controls;
using TorriRa.UI.Viewer;

namespace TorriRa.UI.Temporary
{
    public class DocumentControlHost : UserControl
    {
        private DocumentControl _documentControl;
        private ElementHost _host;
        public DocumentControlHost()
        {
            InitializeComponent();

            // The viewer panel starts hidden, so the document panel is what shows until a viewer
            // is attached.
            _reportViewerHostPanel.Visible = false;

            // The ElementHost is built after InitializeComponent because it is added to
            // _documentControlPanel, which exists only from then on.
            _host = new ElementHost();
            _host.Dock = DockStyle.Fill;
            _host.AutoSize = true;
            _documentControl = new DocumentControl();
            _host.Child = _documentControl;
            _documentControlPanel.Controls.Add(_host);
        }

        public DocumentControl HostedDocumentControl
        {
            get { return _documentControl; }
        }

        public ReportViewerHost ReportView
        {
            get 
            { 
                // Yields null when the panel is empty or its first child is not a
                // ReportViewerHost.
                if (_reportViewerHostPanel.Controls.Count > 0 )
                {
                    return _reportViewerHostPanel.Controls[0] as ReportViewerHost;
                }
                return null;
            }
            set
            {
                // Clearing before adding means this setter leaves at most one child in the panel.
                _reportViewerHostPanel.Controls.Clear();
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    _reportViewerHostPanel.Controls.Add(value);
                    // The viewer must already be in the panel, because ChangeDisplayMode reads
                    // ReportView and refuses preview while it is null.
                    ChangeDisplayMode(Constants.RibbonControlDisplayMode.ReportPreview);
                }
                else
                {
                    ChangeDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
                }
            }
        }

        public void ChangeControlSize(double width, double height)
        {
            // In preview the control is docked to Fill, so size requests are ignored until
            // designer mode sets Dock back to None.
            if (_documentControl != null && Dock == DockStyle.None)
            {
                _documentControl.ChangeGridSize(width, height);
            }
        }

        public void ChangeDisplayMode(Constants.RibbonControlDisplayMode mode)
        {
            // Preview only switches while a viewer is attached. Otherwise it logs an error and
            // leaves the docking and panel visibility as they are.
            if (ReportView == null && mode == Constants.RibbonControlDisplayMode.ReportPreview)
            {
                LOGGER.Error("ChangeDisplayMode didn't switch the mode because the ReportView is null.");
                return;
            }

            switch (mode)
            {
                case Constants.RibbonControlDisplayMode.DesignerView:
                    // Undocking lets the control keep its own size, and the grid is then resized
                    // to the current width and height.
                    Dock = DockStyle.None;
                    _documentControl.ChangeGridSize(this.Width, this.Height);
                    _reportViewerHostPanel.Visible = false;
                    _reportViewerHostPanel.SendToBack();
                    break;

                case Constants.RibbonControlDisplayMode.ReportPreview:
                    Dock = DockStyle.Fill;
                    _reportViewerHostPanel.Visible = true;
                    // Both panels dock to Fill, so bringing the viewer panel to the front is what
                    // places it over the document.
                    _reportViewerHostPanel.BringToFront();
                    break;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._documentControlPanel = new System.Windows.Forms.Panel();
            this._reportViewerHostPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // _documentControlPanel
            // 
            this._documentControlPanel.AutoSize = true;
            this._documentControlPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._documentControlPanel.BackColor = System.Drawing.Color.Transparent;
            this._documentControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._documentControlPanel.Location = new System.Drawing.Point(0, 0);
            this._documentControlPanel.Name = "_documentControlPanel";
            this._documentControlPanel.Size = new System.Drawing.Size(0, 0);
            this._documentControlPanel.TabIndex = 0;
            // 
            // _reportViewerHostPanel
            // 
            this._reportViewerHostPanel.AutoSize = true;
            this._reportViewerHostPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._reportViewerHostPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._reportViewerHostPanel.Location = new System.Drawing.Point(0, 0);
            this._reportViewerHostPanel.Name = "_reportViewerHostPanel";
            this._reportViewerHostPanel.Size = new System.Drawing.Size(0, 0);
            this._reportViewerHostPanel.TabIndex = 0;
            // 
            // DocumentControlHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._documentControlPanel);
            this.Controls.Add(this._reportViewerHostPanel);
            this.DoubleBuffered = true;
            this.Name = "DocumentControlHost";
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel _documentControlPanel;
        private System.Windows.Forms.Panel _reportViewerHostPanel;
        private static TorriRa.Logging.ILogger LOGGER = TorriRa.BusinessLayer.SDK.GetLogger(typeof(DocumentControlHost));
    }
}
