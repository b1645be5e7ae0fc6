using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace om
{
    /// <summary>
    /// Release, build and date of this version and the website.
    /// </summary>
    public class fAbout : Form
    {
        private Label lVersion;
        private Label lWebsite;

        public fAbout()
        {
            InitializeComponent();
            lVersion.Text = "Release " + Form1.sRelease + ", build " + Form1.build + ", " + Form1.sDate;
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
            this.lVersion = new System.Windows.Forms.Label();
            this.lWebsite = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lVersion
            // 
            this.lVersion.Location = new System.Drawing.Point(12, 12);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(260, 20);
            // 
            // lWebsite
            // 
            this.lWebsite.Location = new System.Drawing.Point(12, 40);
            this.lWebsite.Name = "lWebsite";
            this.lWebsite.Size = new System.Drawing.Size(260, 20);
            this.lWebsite.Text = "http://www.welronex.example/";
            // 
            // fAbout
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(284, 72);
            this.Controls.Add(this.lVersion);
            this.Controls.Add(this.lWebsite);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fAbout";
            this.ShowInTaskbar = false;
            this.Text = "About";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
