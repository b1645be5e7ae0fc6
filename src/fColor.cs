/*
 * A two-page dialog that writes straight into Form1's static settings. The constructor loads
 * ModifierId and ButtonId into the combo boxes and turns to the requested page. Each combo change
 * stores its index back at once, and the colour button rebuilds Form1.bkg and sets Form1.bRedraw.
 * The handlers are wired in InitializeComponent, so setting SelectedIndex in the constructor can
 * already fire them and write the same values back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace om
{
    /// <summary>
    /// Page 0 picks the colour of the overlay's readout panel, page 1 the modifier and the mouse
    /// button that start and end a measurement.
    /// </summary>
    public class fColor : Form
    {
        private TabControl tabControl1;
        private TabPage tpColors;
        private TabPage tpOptions;
        private Button bColor;
        private ColorDialog colorDialog1;
        private Label lModifier;
        private ComboBox cbModifier;
        private Label lButton;
        private ComboBox cbButton;

        public fColor() : this(0)
        {
        }

        public fColor(int page)
        {
            InitializeComponent();
            // The id is used directly as the item index, so it must lie within the six modifier
            // and three button entries.
            cbModifier.SelectedIndex = Form1.ModifierId;
            cbButton.SelectedIndex = Form1.ButtonId;
            changeTab(page);
        }

        /// <summary>
        /// Public so that an open dialog can be turned to another page: index 0 is Colors and 1 is
        /// Options, in the order the pages are added.
        /// </summary>
        public void changeTab(int page)
        {
            tabControl1.SelectedIndex = page;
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpColors = new System.Windows.Forms.TabPage();
            this.tpOptions = new System.Windows.Forms.TabPage();
            this.bColor = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.lModifier = new System.Windows.Forms.Label();
            this.cbModifier = new System.Windows.Forms.ComboBox();
            this.lButton = new System.Windows.Forms.Label();
            this.cbButton = new System.Windows.Forms.ComboBox();
            this.tabControl1.SuspendLayout();
            this.tpColors.SuspendLayout();
            this.tpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpColors);
            this.tabControl1.Controls.Add(this.tpOptions);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            // 
            // tpColors
            // 
            this.tpColors.Controls.Add(this.bColor);
            this.tpColors.Name = "tpColors";
            this.tpColors.Text = "Colors";
            // 
            // bColor
            // 
            this.bColor.Location = new System.Drawing.Point(12, 16);
            this.bColor.Name = "bColor";
            this.bColor.Size = new System.Drawing.Size(200, 24);
            this.bColor.Text = "Readout panel color...";
            this.bColor.Click += new System.EventHandler(this.bColor_Click);
            // 
            // tpOptions
            // 
            this.tpOptions.Controls.Add(this.lModifier);
            this.tpOptions.Controls.Add(this.cbModifier);
            this.tpOptions.Controls.Add(this.lButton);
            this.tpOptions.Controls.Add(this.cbButton);
            this.tpOptions.Name = "tpOptions";
            this.tpOptions.Text = "Options";
            // 
            // lModifier
            // 
            this.lModifier.Location = new System.Drawing.Point(12, 16);
            this.lModifier.Name = "lModifier";
            this.lModifier.Size = new System.Drawing.Size(90, 20);
            this.lModifier.Text = "Hold";
            // 
            // cbModifier
            // 
            this.cbModifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModifier.Items.AddRange(new object[] {
                "Ctrl", "Alt", "Shift", "Ctrl+Alt", "Ctrl+Shift", "Ctrl+Shift+Alt"});
            this.cbModifier.Location = new System.Drawing.Point(110, 13);
            this.cbModifier.Name = "cbModifier";
            this.cbModifier.Size = new System.Drawing.Size(120, 21);
            this.cbModifier.SelectedIndexChanged += new System.EventHandler(this.cbModifier_SelectedIndexChanged);
            // 
            // lButton
            // 
            this.lButton.Location = new System.Drawing.Point(12, 48);
            this.lButton.Name = "lButton";
            this.lButton.Size = new System.Drawing.Size(90, 20);
            this.lButton.Text = "and click with";
            // 
            // cbButton
            // 
            this.cbButton.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbButton.Items.AddRange(new object[] {
                "left button", "right button", "middle button"});
            this.cbButton.Location = new System.Drawing.Point(110, 45);
            this.cbButton.Name = "cbButton";
            this.cbButton.Size = new System.Drawing.Size(120, 21);
            this.cbButton.SelectedIndexChanged += new System.EventHandler(this.cbButton_SelectedIndexChanged);
            // 
            // fColor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(260, 120);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fColor";
            this.ShowInTaskbar = false;
            this.Text = "Colors and Options";
            this.TopMost = true;
            this.tabControl1.ResumeLayout(false);
            this.tpColors.ResumeLayout(false);
            this.tpOptions.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Replaces Form1.bkg with the readout panel in the chosen colour, its shape kept by each
        /// pixel's alpha, and has the overlay redrawn.
        /// </summary>
        private void bColor_Click(object sender, EventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                // Works on a copy, so Form1.bkg is swapped only once the whole panel has been
                // recoloured.
                Bitmap panel = new Bitmap(Form1.bkg);
                for (int x = 0; x < panel.Width; x++)
                {
                    for (int y = 0; y < panel.Height; y++)
                    {
                        // Keeps each pixel's alpha and replaces its RGB. For example, a pixel of
                        // 70,70,70 at alpha 220 becomes 0,0,255 at alpha 220 when blue is chosen,
                        // so the panel keeps its shape and translucency.
                        panel.SetPixel(x, y, Color.FromArgb(panel.GetPixel(x, y).A, colorDialog1.Color));
                    }
                }
                Form1.bkg = panel;
                // Swapping bkg does not redraw anything by itself; this flag asks Form1 to redraw
                // with the new bitmap.
                Form1.bRedraw = true;
            }
        }

        private void cbModifier_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stored at once with no OK step, so the next measurement already uses the new
            // modifier.
            Form1.ModifierId = cbModifier.SelectedIndex;
        }

        private void cbButton_SelectedIndexChanged(object sender, EventArgs e)
        {
            Form1.ButtonId = cbButton.SelectedIndex;
        }
    }
}
