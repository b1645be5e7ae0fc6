/*
 * Shows a borderless, always-on-top, 70%-opaque strip that acts as a vertical guide pinned to the
 * top edge of the screen. While the left button is held on the form or its slide panel, the form
 * jumps so its left edge sits at the cursor's screen X. Dragging by the slide panel also shows a
 * small panel carrying the current X value, drawn rotated onto a copy of the label image. The
 * close and snap panels swap image-list icons on hover and click, and closing clears slot nr of
 * Form1.guide before the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace om
{
    public class cGuide : Form
    {
        private Panel panel1;
        private System.Windows.Forms.Timer timer1;
        private Panel pSlide;
        private Panel pClose;
        private Panel pSnap;
        private Panel pPx;
        private ImageList ilBut;
        private ImageList ilSlide;
        private ImageList ilLabel;
        private IContainer components;
        /// <summary>
        /// Index of this guide in Form1.guide, set by the constructor and read only when closing to
        /// clear that slot.
        /// </summary>
        public int nr;
        /// <summary>
        /// Toggled by the snap panel; within this class it only picks the snap icon and blocks
        /// hover icons while set.
        /// </summary>
        public bool bSnap = false;
        Font font = new Font("Arial", 8, FontStyle.Bold);
        SolidBrush brush = new SolidBrush(Color.FromArgb(220, 200, 0, 0));

        public cGuide(int _nr)
        {
            InitializeComponent();
            nr = _nr;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                font.Dispose();
                brush.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(cGuide));
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pSlide = new System.Windows.Forms.Panel();
            this.pClose = new System.Windows.Forms.Panel();
            this.pSnap = new System.Windows.Forms.Panel();
            this.pPx = new System.Windows.Forms.Panel();
            this.ilBut = new System.Windows.Forms.ImageList(this.components);
            this.ilSlide = new System.Windows.Forms.ImageList(this.components);
            this.ilLabel = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pSlide
            // 
            this.pSlide.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.pSlide, "pSlide");
            this.pSlide.Name = "pSlide";
            this.pSlide.MouseLeave += new System.EventHandler(this.pSlide_MouseLeave);
            this.pSlide.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pSlide_MouseDown);
            this.pSlide.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pSlide_MouseMove);
            this.pSlide.MouseEnter += new System.EventHandler(this.pSlide_MouseEnter);
            this.pSlide.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pSlide_MouseUp);
            // 
            // pClose
            // 
            resources.ApplyResources(this.pClose, "pClose");
            this.pClose.Name = "pClose";
            this.pClose.MouseLeave += new System.EventHandler(this.pClose_MouseLeave);
            this.pClose.Click += new System.EventHandler(this.pClose_Click);
            this.pClose.MouseEnter += new System.EventHandler(this.pClose_MouseEnter);
            // 
            // pSnap
            // 
            resources.ApplyResources(this.pSnap, "pSnap");
            this.pSnap.Name = "pSnap";
            this.pSnap.MouseLeave += new System.EventHandler(this.pSnap_MouseLeave);
            this.pSnap.Click += new System.EventHandler(this.pSnap_Click);
            this.pSnap.MouseEnter += new System.EventHandler(this.pSnap_MouseEnter);
            // 
            // pPx
            // 
            resources.ApplyResources(this.pPx, "pPx");
            this.pPx.Name = "pPx";
            // 
            // ilBut
            // 
            this.ilBut.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBut.ImageStream")));
            this.ilBut.TransparentColor = System.Drawing.Color.Transparent;
            this.ilBut.Images.SetKeyName(0, "");
            this.ilBut.Images.SetKeyName(1, "");
            this.ilBut.Images.SetKeyName(2, "");
            this.ilBut.Images.SetKeyName(3, "");
            this.ilBut.Images.SetKeyName(4, "");
            // 
            // ilSlide
            // 
            this.ilSlide.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSlide.ImageStream")));
            this.ilSlide.TransparentColor = System.Drawing.Color.Transparent;
            this.ilSlide.Images.SetKeyName(0, "");
            this.ilSlide.Images.SetKeyName(1, "");
            // 
            // ilLabel
            // 
            this.ilLabel.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilLabel.ImageStream")));
            this.ilLabel.TransparentColor = System.Drawing.Color.Transparent;
            this.ilLabel.Images.SetKeyName(0, "");
            // 
            // cGuide
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pPx);
            this.Controls.Add(this.pSnap);
            this.Controls.Add(this.pClose);
            this.Controls.Add(this.pSlide);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "cGuide";
            this.Opacity = 0.7;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.White;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cGuide_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cGuide_MouseDown);
            this.ResumeLayout(false);

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
           
        }

        private void cGuide_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Y stays 0 and only X follows the cursor. Screen coordinates are used because e.X
                // is relative to the form, which is itself moving.
                Location = new Point(Control.MousePosition.X, 0);
            }
        }

        private void cGuide_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Location = new Point(Control.MousePosition.X, 0);
            }

        }

        private void pSlide_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Location = new Point(Control.MousePosition.X, 0);
                // The image list hands out a fresh copy, so its template stays blank. Each move
                // draws onto a new copy, which replaces and frees the last one.
                Image img = ilLabel.Images[0];
                Graphics g = Graphics.FromImage(img);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                System.Drawing.Drawing2D.Matrix mtx = new System.Drawing.Drawing2D.Matrix();
                // Rotating 90 degrees about (0, 13) moves the draw origin (0, 0) to (13, 13) and
                // turns the text to run downward along the vertical guide.
                mtx.RotateAt(90, new PointF(0, 13),
                    System.Drawing.Drawing2D.MatrixOrder.Append);
                g.Transform = mtx;
                g.DrawString(Control.MousePosition.X.ToString(), font, brush, 0, 0);
                g.Dispose();
                mtx.Dispose();
                // The old label is disposed only after the panel holds the new one, so the panel
                // never points at a freed image.
                Image old = pPx.BackgroundImage;
                pPx.BackgroundImage = img;
                if (old != null)
                    old.Dispose();
            }

        }

        private void pClose_MouseEnter(object sender, EventArgs e)
        {
            pClose.BackgroundImage = ilBut.Images[1];
        }

        private void pClose_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                pClose.BackgroundImage = ilBut.Images[0];
            }
            catch 
            {
                // Any exception while restoring the idle icon is swallowed and only written to the
                // console.
                Console.WriteLine("fGuide on close");
            }
        }

        private void pClose_Click(object sender, EventArgs e)
        {
            // Clearing the slot first drops Form1's reference, so Form1.guide no longer lists a
            // closed form.
            Form1.guide[nr] = null;
            this.Close();
        }

        private void pSnap_MouseEnter(object sender, EventArgs e)
        {
            if (!bSnap)
            pSnap.BackgroundImage = ilBut.Images[3];
        }

        private void pSnap_MouseLeave(object sender, EventArgs e)
        {
            if (!bSnap)
            pSnap.BackgroundImage = ilBut.Images[2];
        }

        private void pSnap_Click(object sender, EventArgs e)
        {
            // Icon indices used here: 2 is idle, 3 is hover and 4 is snapped.
            bSnap = bSnap ? false : true;
            if (bSnap)
                pSnap.BackgroundImage = ilBut.Images[4];
            else pSnap.BackgroundImage = ilBut.Images[2];
        }

        private void pSlide_MouseEnter(object sender, EventArgs e)
        {
            pSlide.BackgroundImage = ilSlide.Images[1];
        }

        private void pSlide_MouseLeave(object sender, EventArgs e)
        {
            pSlide.BackgroundImage = ilSlide.Images[0];
        }

        //ON BUTTON PRESSED - drag it 
        private void pSlide_MouseDown(object sender, MouseEventArgs e)
        {
            // The coordinate panel shows only while the button is held; the MouseUp handler hides
            // it again.
            pPx.Visible = true;
        }

        private void pSlide_MouseUp(object sender, MouseEventArgs e)
        {
            pPx.Visible = false;
        }
    }
}
