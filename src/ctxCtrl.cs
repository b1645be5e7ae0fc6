using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace om
{
    /// <summary>
    /// Hidden helper window that owns the tray menu. It has zero opacity and no taskbar entry, so
    /// it cannot be seen. It stays enabled: a menu shown for a disabled owner takes no clicks under
    /// Mono.
    /// </summary>
    public class ctxCtrl : Form
    {
        public ctxCtrl()
        {
            InitializeComponent();
            // Shows itself, so creating the object is enough to put the window up.
            Show();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctxCtrl));
            this.SuspendLayout();
            // 
            // ctxCtrl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(10, 10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ctxCtrl";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.Text = "obvoVo";
            this.TransparencyKey = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.ctxCtrl_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void ctxCtrl_Load(object sender, EventArgs e)
        {
            // Load runs during Show and replaces the designer's 10x10 size with 1x1 at the screen
            // origin.
            Location = new Point(0,0);
            Size = new Size(1, 1);
        }

    }
}
