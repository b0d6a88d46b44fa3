using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

// ReSharper disable once CheckNamespace
namespace TorriRa.UI.Templates
{
    /// <summary>
    /// This form hosts a WPF user control in a WinForms form.
    /// </summary>
    internal sealed class SingleControlHostForm : Form
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="child"></param>
        public SingleControlHostForm(ElementHost child)
        {
            InitializeComponent();
            _child = child;
            Controls.Add(_child);
            // The designer sets ClientSize before _child is assigned, so that resize found no
            // child. The first fit has to happen here.
            SetChildSize();
            VisibleChanged += SingleControlHostForm_VisibleChanged;
        }

        /// <summary>
        /// Resizes child after this form has been resized.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            SetChildSize();
        }

        /// <summary>
        /// If the child has Autosize set, everything is dynamic.  Otherwise, it will be the same size as the form.
        /// </summary>
        private void SetChildSize()
        {
            // The child is null before it is set or after SetPrimaryChild(null). An AutoSize child
            // keeps the size it chooses.
            if (_child == null || _child.AutoSize) return;
            _child.Size = ClientSize;
        }

        /// <summary>
        /// This method will remove the primary display child, dispose it, and put the new
        /// ElementHost in its place.  
        /// 
        /// This method can be very helpful to have in a WFF -> WPF integration scenario as
        /// the user can navigate back and forth between child controls and this method
        /// can handle both removing and setting as needed.
        /// </summary>
        /// <param name="newChild">The new child.</param>
        public void SetPrimaryChild(ElementHost newChild)
        {
            if (_child != null)
            {
                // The old child is taken out of the form before it is disposed, so Controls never
                // holds a disposed host.
                Controls.Remove(_child);
                _child.Dispose();
                _child = null;
            }
            // A host that is already in Controls is not added a second time.
            if (newChild != null && !Controls.Contains(newChild))
            {
                Controls.Add(newChild);
            }
            _child = newChild;
            SetChildSize();
        }

        /// <summary>
        /// This will be used to show or hide the hosted UserControl, which will not underneath the
        /// visible property.  This is a huge concern as a multithreaded property call, made directly
        /// against the host, will cause the feature to be lost deleting the state.  See
        /// http://msdn.microsoft.com/en-us/library/system.windows.forms.integration.elementhost.child.aspx.  
        /// </summary>
        private void SingleControlHostForm_VisibleChanged(object sender, System.EventArgs e)
        {
            // The ElementHost may have no WPF content yet.
            if (_child == null || _child.Child == null) return;
            // Mirrors the form's visibility onto the hosted WPF element. Hidden keeps its layout
            // space, unlike Collapsed, so the layout is unchanged when the form is shown again.
            _child.Child.Visibility = this.Visible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Form" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ElementHost _child;

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // SingleControlHostForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(864, 358);
            Name = "SingleControlHostForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SingleControlHostForm";
            ResumeLayout(false);
        }

        #endregion

        #region Designer Data
        private System.ComponentModel.IContainer components;
        #endregion



    }

}
