/*
 * A fixed, always-on-top tool window that shows a docked label of usage tips; it does nothing
 * beyond construction and disposal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace om
{
    /// <summary>
    /// Short tips on how the program is worked.
    /// </summary>
    public class fHelp : Form
    {
        private Label lTips;

        public fHelp()
        {
            InitializeComponent();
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
            // InitializeComponent never assigns components, so here it stays null and only the
            // base disposal runs.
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
            this.lTips = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lTips
            // 
            this.lTips.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lTips.Name = "lTips";
            this.lTips.Padding = new System.Windows.Forms.Padding(8);
            this.lTips.Text = "Measure: hold the modifier (Ctrl+Alt unless changed in Options) and click (left button " +
                "unless changed) to set the first point, move, and click again to set the second. The " +
                "overlay shows dX (blue), dY (green) and the straight distance (red).\n\n" +
                "Overlay: X fades it out, O opens the colors. Double-click the tray icon " +
                "or choose Show Last to see the last measurement again.\n\n" +
                "Guides: Add Vertical and Add Horizontal put up a guide line (up to 20 each). Drag it " +
                "by its slide handle, which shows its position; the snap button pulls the pointer onto " +
                "the guide; the close button removes it.\n\n" +
                "Tray menu: right-click the tray icon for Options, Colors, guides, updates, About and Exit.";
            // 
            // fHelp
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 260);
            this.Controls.Add(this.lTips);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fHelp";
            this.ShowInTaskbar = false;
            this.Text = "Help / Tips";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
