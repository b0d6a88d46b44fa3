#region ReportViewerHost Designer Generated Code

namespace TorriRa.UI.Viewer
{
    partial class ReportViewerHost : System.Windows.Forms.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing) {
                _blankPanel.PerformLayout();
                if(_RdlStream != null) {
                    lock(_RdlStream)
                        _RdlStream.Dispose();
                    _RdlStream = null;
                }
            }

            lock(_DisposeLock) {
                if(disposing && _reportViewer != null)
                    _reportViewer.CancelRendering(0);

                if (disposing && (components != null))
                    components.Dispose();

                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._reportViewer = new Microsoft.Reporting.WinForms.ReportViewer();
            this.progressTimer = new System.Windows.Forms.Timer(this.components);
            this._blankPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this._reportRenderInProgressCtrl = new System.Windows.Forms.Label();
            this._blankPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _reportViewer
            // 
            this._reportViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._reportViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._reportViewer.DocumentMapCollapsed = true;
            this._reportViewer.Location = new System.Drawing.Point(0, 0);
            this._reportViewer.Margin = new System.Windows.Forms.Padding(0);
            this._reportViewer.Name = "_reportViewer";
            this._reportViewer.ShowToolBar = false;
            this._reportViewer.Size = new System.Drawing.Size(597, 329);
            this._reportViewer.TabIndex = 0;
            this._reportViewer.Visible = false;
            this._reportViewer.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this._reportViewer_RenderingComplete);
            this._reportViewer.ReportError += new Microsoft.Reporting.WinForms.ReportErrorEventHandler(this._reportViewer_ReportError);
            this._reportViewer.RenderingBegin += new System.ComponentModel.CancelEventHandler(this._reportViewer_RenderingBegin);
            this._reportViewer.Drillthrough += new Microsoft.Reporting.WinForms.DrillthroughEventHandler(this._reportViewer_Drillthrough);
            this._reportViewer.PageNavigation += new Microsoft.Reporting.WinForms.PageNavigationEventHandler(this._reportViewer_PageNavigation);
            // 
            // progressTimer
            // 
            this.progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
            // 
            // _blankPanel
            // 
            this._blankPanel.BackColor = System.Drawing.Color.White;
            this._blankPanel.Controls.Add(this.label1);
            this._blankPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._blankPanel.Location = new System.Drawing.Point(0, 0);
            this._blankPanel.Name = "_blankPanel";
            this._blankPanel.Size = new System.Drawing.Size(597, 329);
            this._blankPanel.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(3, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(222, 32);
            this.label1.TabIndex = 4;
            this.label1.Text = "Empty parameter values detected. \r\nPlease set a value for all parameters.";
            // 
            // _reportRenderInProgressCtrl
            // 
            this._reportRenderInProgressCtrl.AutoSize = true;
            this._reportRenderInProgressCtrl.BackColor = System.Drawing.SystemColors.Window;
            this._reportRenderInProgressCtrl.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this._reportRenderInProgressCtrl.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,((byte)(0)));
            this._reportRenderInProgressCtrl.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._reportRenderInProgressCtrl.Location = new System.Drawing.Point(3, 0);
            this._reportRenderInProgressCtrl.Name = "_reportRenderInProgressCtrl";
            this._reportRenderInProgressCtrl.Size = new System.Drawing.Size(120, 18);
            this._reportRenderInProgressCtrl.TabIndex = 3;
            this._reportRenderInProgressCtrl.Text = "Loading Report...";
            this._reportRenderInProgressCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._reportRenderInProgressCtrl.Visible = false;
            // 
            // ReportViewerHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this._reportRenderInProgressCtrl);
            this.Controls.Add(this._blankPanel);
            this.Controls.Add(this._reportViewer);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ReportViewerHost";
            this.Size = new System.Drawing.Size(597, 329);
            this._blankPanel.ResumeLayout(false);
            this._blankPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Microsoft.Reporting.WinForms.ReportViewer _reportViewer;
        private System.Windows.Forms.Timer progressTimer;
        #endregion

        private System.Windows.Forms.Panel _blankPanel;
        private System.Windows.Forms.Label _reportRenderInProgressCtrl;
        private System.Windows.Forms.Label label1;
    }
}

#endregion
