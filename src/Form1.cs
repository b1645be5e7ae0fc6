/*
 * Runs a tray-resident on-screen ruler. Holding the configured modifier keys and pressing the
 * configured mouse button starts a measurement, and a later press ends it. A borderless topmost
 * window then shows the right triangle between the two points, with dX, dY and the straight
 * distance. Two timers drive everything: timerMouse (10 ms) polls DirectInput mouse and keyboard
 * state, nudges the pointer onto snapping guides and sets the start/second/finish flags, while
 * timer1 (30 ms) turns those flags into points and window size, steps the opacity fade and
 * redraws. Each redraw paints a fresh 32-bit ARGB bitmap and hands it to UpdateLayeredWindow at
 * thisX/thisY with the current opacity.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Xml.XPath;
using Microsoft.DirectX.DirectInput;
using iowSkin;

namespace om
{
    /// <summary>
    /// Single form that is both the measuring overlay and the owner of the tray icon and menu. Its
    /// public static fields (settings, guides, bRedraw, bkg) can be reached from any other class
    /// without an instance.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fires every 30 ms and runs timer1_Tick, which tracks the end point, hover-tests the
        /// panel buttons, fades the opacity and redraws.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Fires every 10 ms and runs updateMouse, so input polling and guide snapping run three
        /// times as often as drawing.
        /// </summary>
        private System.Windows.Forms.Timer timerMouse;
        public System.Windows.Forms.NotifyIcon notifyIcon1;
        public System.Windows.Forms.ContextMenu contextMenu1;
        /// <summary>
        /// Anchor control passed to contextMenu1.Show when the tray icon is right-clicked.
        /// </summary>
        public ctxCtrl ctxProvider = new ctxCtrl();
        public string ver = "2006";
        /// <summary>
        /// Created in the constructor from the ui/menu folder; its trayIcons are handed to
        /// ioMenuItems together with contextMenu1.
        /// </summary>
        public static ioMenuIconProvider iconProvider = null;
        #region winAPI
        /// <summary>
        /// Used in updateMouse only with MOUSEEVENTF_MOVE and no absolute flag, so dx/dy are
        /// relative and every call shifts the pointer by one pixel.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern void mouse_event(int dwFlags, int dx, int dy,int cButtons, int dwExtraInfo);
        #endregion
        #region vars

        /// <summary>
        /// Passed to io_update.exe as the second command-line argument, both at startup and from
        /// the update menu item.
        /// </summary>
        public static string build = "2100";
        public static string sRelease = "2.10";
        public static string sDate = "05/21/2006";
        public static float formAniQuality = 1;
        public static int formAniDur = 20;
        public static bool formAniAA =  false;
        public static bool formAniOn =  true;
        public static double fadeSpeed = .05;
        /// <summary>
        /// Chooses the key combination that arms a measurement in updateMouse: 0 Ctrl, 1 Alt, 2
        /// Shift, 3 Ctrl+Alt (the default), 4 Ctrl+Shift, 5 Ctrl+Shift+Alt. Any other value leaves
        /// readyToStart unchanged.
        /// </summary>
        public static int ModifierId = 3;
        /// <summary>
        /// DirectInput button index (0, 1 or 2) that starts and ends a measurement in updateMouse.
        /// </summary>
        public static int ButtonId = 0;
        /// <summary>
        /// Any code may set this; the next timer1_Tick clears it and redraws once, so several
        /// requests between ticks cost only a single redraw.
        /// </summary>
        public static bool bRedraw = false;

        public const int MOUSEEVENTF_MOVE = 0x0001;
        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;
        public const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public const int MOUSEEVENTF_RIGHTUP = 0x0010;
        public const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        public const int MOUSEEVENTF_MIDDLEUP = 0x0040;
        public const int MOUSEEVENTF_ABSOLUTE = 0x8000;

        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// penR draws the hypotenuse and every tenth tick, penG the short ticks on the vertical leg
        /// and penB those on the horizontal leg.
        /// </summary>
        Pen pen = new Pen(new SolidBrush(Color.FromArgb(255, 0, 0)), 1);
        Pen penR = new Pen(new SolidBrush(Color.FromArgb(255, 120, 0)), 1);
        Pen penG = new Pen(new SolidBrush(Color.FromArgb(18, 200, 00)), 1);
        Pen penB = new Pen(new SolidBrush(Color.FromArgb(50, 140, 200)), 1);
        /// <summary>
        /// A 50 percent hatch with a fully transparent background colour lets the legs appear
        /// dotted over the screen content.
        /// </summary>
        Pen penDotG = new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, Color.FromArgb(18, 200, 00), Color.FromArgb(0)), 1);
        Pen penDotB = new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, Color.FromArgb(50, 140, 200), Color.FromArgb(0)), 1);
        Pen penDot = new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, Color.DimGray, Color.White), 1);
        SolidBrush brush = new SolidBrush(Color.FromArgb(150, 220, 220, 220));
        SolidBrush brushR = new SolidBrush(Color.FromArgb(255, 150, 150));
        SolidBrush brushG = new SolidBrush(Color.FromArgb(100, 255, 100));
        SolidBrush brushB = new SolidBrush(Color.FromArgb(150, 200, 255));
        SolidBrush brushBlack = new SolidBrush(Color.FromArgb(50, 50, 50));
        /// <summary>
        /// Semi-transparent white used by drawOut for the halo behind labels.
        /// </summary>
        SolidBrush brushWhite = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
        /// <summary>
        /// Loaded by field initializers, which run before the constructor body, so a missing file
        /// under ui throws while the form is still being constructed.
        /// </summary>
        Image imgButX = Image.FromFile(Application.StartupPath + "/ui/x_over.png");
        Image imgButO = Image.FromFile(Application.StartupPath + "/ui/o_over.png");
        Font font = new Font("Arial", 7.5f, FontStyle.Bold);
        Font iFont = new Font("Arial", 6f, FontStyle.Regular);
        /// <summary>
        /// Background of the info panel; createImage draws it unscaled at (50, 7) in every frame.
        /// </summary>
        public static Image bkg = Image.FromFile(Application.StartupPath + "/ui/bkg.png");
        /// <summary>
        /// Twenty slots each; a null slot is free. The menu handlers fill the first free slot, and
        /// updateMouse reads every non-null one for snapping.
        /// </summary>
        public static cGuide[] guide = new cGuide[20];
        public static cGuideH[] guideH = new cGuideH[20];
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        public System.Windows.Forms.MenuItem menuItemGuide;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItemX;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem miHelp;
        private System.Windows.Forms.MenuItem miAbout;
        private System.ComponentModel.IContainer components;

        #endregion
        #region com
        #region components
        /// <summary>
        /// Kept in static fields so the named mutexes stay referenced, and therefore held, for as
        /// long as the process runs.
        /// </summary>
        private static System.Threading.Mutex s_Mutex;
        private static System.Threading.Mutex s_MutexOld;
        private Microsoft.DirectX.DirectInput.Device mouseDevice;
        private Microsoft.DirectX.DirectInput.Device keyDevice;
        /// <summary>
        /// button0 to button2 mirror the physical DirectInput buttons on each poll. readyToStart is
        /// true while the chosen modifiers are held. startPosition is raised by a press and
        /// consumed by timer1_Tick, secondPosition stays true while the end point follows the
        /// pointer, and finPosition is raised when a press ends the measurement.
        /// </summary>
        private bool
            button0,
            button1,
            button2,
            readyToStart,
            startPosition,
            secondPosition,
            finPosition;
        private double screenW;
        private double screenH;
        private int
            mouseXold,
            mouseYold;
        /// <summary>
        /// Pointer position last used as the end point; the Old pair holds the value already drawn,
        /// so timer1_Tick redraws only when the point moved.
        /// </summary>
        private int
            mouseX,
            mouseY;
        /// <summary>
        /// pos1 is the start point and pos2 the moving end point, both in screen pixels.
        /// posXO/posYO are zero or negative and shift the window left or up when the end lies left
        /// of or above the start.
        /// </summary>
        private int
            pos1X,
            pos1Y,
            pos2X,
            pos2Y,
            posXO,
            posYO;
        /// <summary>
        /// Signed leg lengths (end minus start) and the straight distance rounded to two decimals.
        /// </summary>
        private double
            dX,
            dY,
            dD;
        public double O = 0;
        /// <summary>
        /// Opacity the fade moves toward: 0 hides, 150 shows a measurement in progress, and 255
        /// shows a finished one or the last one.
        /// </summary>
        private byte
            targetO;
        private int
            oOld;
        /// <summary>
        /// Opacity actually passed to SetBitmap; timer1_Tick moves it 5 per tick toward targetO.
        /// </summary>
        private byte
            thisO;
        /// <summary>
        /// Window top-left corner in screen coordinates and its size. SetBitmap places the layered
        /// window at thisX/thisY rather than at Location.
        /// </summary>
        private int
            thisX,
            thisY,
            thisW,
            thisH;
        /// <summary>
        /// Hover state of the close and colour buttons on the info panel; createImage draws their
        /// highlight images only while set.
        /// </summary>
        private bool
            butX,
            butO;
        private Pen penInlay;
        /// <summary>
        /// Rebuilt by createImage for every frame and disposed by refresh once SetBitmap has copied
        /// it to the window.
        /// </summary>
        private Bitmap bitmap;
        private Graphics g;
        /// <summary>
        /// The colour window is built up front; help and about stay null until their menu items
        /// first create them.
        /// </summary>
        private fColor color = new fColor();
        private fHelp help;
        private fAbout about;
        #endregion
        #region ini
        /// <summary>
        /// The timers are enabled inside InitializeComponent, but WinForms timers tick only once
        /// Application.Run pumps messages, so initMouse has created the devices before the first
        /// updateMouse.
        /// </summary>
        public Form1()
        //---------------------------------------------------------------------------------------------------
        {
	        InitializeComponent();
            this.Visible = false;
            // INIT context Menu
            iconProvider = new ioMenuIconProvider(Application.StartupPath + "/ui/menu/");
	        // Needs contextMenu1 to exist, which is why this step comes after InitializeComponent.
	        new ioMenuItems(this.contextMenu1, iconProvider.trayIcons);
            initMouse();
            // May close the form; Main checks IsDisposed before running it.
            traceStartup();
            foreach (Screen sc in Screen.AllScreens)
            {
                this.screenH = Screen.GetWorkingArea(Control.MousePosition).Height;
                this.screenW = Screen.GetWorkingArea(Control.MousePosition).Width;
                this.screenH = 1022;
            }
            Console.WriteLine(this.screenW + " - " + this.screenH);
        }
       
        protected override CreateParams CreateParams
        {
            get
            {
                // Adds one extended style bit to whatever the base class returns and keeps its
                // other bits; the form's pixels come only from SetBitmap's UpdateLayeredWindow
                // call.
                CreateParams createparams = base.CreateParams;
                createparams.ExStyle = (createparams.ExStyle
                    | 0x80000);

                return createparams;
            }
        }
        #endregion ini
        #region dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
                // Mono's NotifyIcon does not join the container it is given.
                notifyIcon1.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region form
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.timerMouse = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItemX = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.miHelp = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 30;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // timerMouse
            // 
            this.timerMouse.Enabled = true;
            this.timerMouse.Interval = 10;
            this.timerMouse.Tick += new System.EventHandler(this.timerMouse_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "orangePixelMeter 2006";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                          this.menuItemX,
                                                                                          this.menuItem3,
                                                                                          this.menuItem1,
                                                                                          this.menuItem15,
                                                                                          this.menuItem5,
                                                                                          this.menuItem8,
                                                                                          this.menuItem9,
                                                                                          this.menuItem10,
                                                                                          this.menuItem11,
                                                                                          this.menuItem13,
                                                                                          this.miHelp,
                                                                                          this.miAbout,
                                                                                          this.menuItem14,
                                                                                          this.menuItem12});
            // 
            // menuItemX
            // 
            this.menuItemX.Index = 0;
            this.menuItemX.Text = "x";
            // 
            // menuItem3
            // 
            this.menuItem3.DefaultItem = true;
            this.menuItem3.Index = 1;
            this.menuItem3.ShowShortcut = false;
            this.menuItem3.Text = "$00Show Last";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.ShowShortcut = false;
            this.menuItem1.Text = "$01Options (Shortcuts/Forms)";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 3;
            this.menuItem15.Text = "$06Customize Colors";
            this.menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 4;
            this.menuItem5.Text = "-";
            // 
            // menuItem8
            // 
            this.menuItem8.Enabled = false;
            this.menuItem8.Index = 5;
            this.menuItem8.Text = "<Add Guidelines";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 6;
            this.menuItem9.Text = "$02>add Vertical";
            this.menuItem9.Click += new System.EventHandler(this.menuItemGuideV_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 7;
            this.menuItem10.Text = "$03>add Horizontal";
            this.menuItem10.Click += new System.EventHandler(this.menuItemGuideH_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 8;
            this.menuItem11.Text = "-";
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 9;
            this.menuItem13.Text = "$05Check for Updates";
            this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
            // 
            // miHelp
            // 
            this.miHelp.Index = 10;
            this.miHelp.Text = "$07Help/Tips (How It Works )";
            this.miHelp.Click += new System.EventHandler(this.miHelp_Click);
            // 
            // miAbout
            // 
            this.miAbout.Index = 11;
            this.miAbout.Text = "$08About (Website)";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 12;
            this.menuItem14.Text = "-";
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 13;
            this.menuItem12.Text = "$04Exit";
            this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(256, 147);
            this.ContextMenu = this.contextMenu1;
            this.Enabled = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Text = "orangePixelmeter";
            this.TopMost = true;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        #endregion
        #region main
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
        {
            // Visual styles must be enabled before any window is created, which is why this runs
            // first.
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Init Mutex
            s_MutexOld = new System.Threading.Mutex(true, "quaralor");
            // WaitOne with a zero timeout returns at once; false means another process already
            // owns a mutex of this name.
            if (!s_MutexOld.WaitOne(0, false))
            {
                // Every process with this name is killed, and the dialog appears only when at
                // least one was found.
                Process[] oldOM = Process.GetProcessesByName("quaralor");
                if (oldOM.Length>0)
                {
                    for (int n = 0; n < oldOM.Length; n++)
                    {
                        oldOM[n].Kill();
                    }
                    s_MutexOld.Close();
                    MessageBox.Show("An older running version of this application was detected.\norangePixelMeter 2005 was closed successful.\nYou can now use orangePixelmeter 2006 without problems but its recommend to uninstall your old version.","Information");
                }
            }
            // Single-instance guard: only the process that gets this mutex builds and runs the
            // form; any later launch shows a message and exits.
            s_Mutex = new System.Threading.Mutex(true, "solvalin");
            if (s_Mutex.WaitOne(0, false))
            {
                // A failed startup check has already closed, and so disposed, the form.
                Form1 form = new Form1();
                if (!form.IsDisposed)
                    Application.Run(form);
            }
            else
            {
                // Reached when another instance already holds the mutex; the user is sent to the
                // tray icon.
                MessageBox.Show("orangePixelMeter 2006 is already running. \nRight click on tray icon if application is not visible.", "orangePixelMeter already running");
            }
		}
        #endregion
        #region traceStartUp
        /// <summary>
        /// Checks the updater's FileDescription and then starts the updater without waiting for it.
        /// </summary>
        private void traceStartup()
        {
            try
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Application.StartupPath + "/io_update.exe");
                // A missing file makes GetVersionInfo throw, which the catch below treats the same
                // as a wrong description.
                if (fvi.FileDescription != "welroNex live update")
                {
                    MessageBox.Show("Filesystem has been modified. You have to reinstall orangePixelMeter. You can download the latest version at http://www.welronex.example/", "Critical error");
                    // Close in the constructor disposes the form before Application.Run, and Main
                    // then skips running it.
                    Close();
                }
            }
            catch
            {
                MessageBox.Show("Filesystem has been modified. You have to reinstall orangePixelMeter. You can download the latest version at http://www.welronex.example/", "Critical error");
                Close();
            }
            // Check for critical updates
            try
            {
                // Runs even when the check above has closed the form. Its last argument is false
                // here and true from the update menu item; any failure to start is swallowed.
                Process m = new Process();
                m.StartInfo.FileName = Application.StartupPath + "/io_update.exe";
                m.StartInfo.Arguments = "om06 " + build + " false";
                m.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                m.StartInfo.UseShellExecute = false;
                m.Start();
            }
            catch { }
        }
        #endregion
        #region initMouse
        /// <summary>
        /// Creates and acquires the DirectInput mouse and keyboard in separate try blocks, so a
        /// failure at one step is written to the console and the next step still runs.
        /// </summary>
        private void initMouse()
        {
            Console.WriteLine("init Mouse");
            try
            {
                this.mouseDevice = new Device(SystemGuid.Mouse);
            }
            catch
            {
                System.Console.WriteLine("Unable to create mouse device.");
            }
            try
            {
                this.mouseDevice.Acquire();
            }
            catch 
            {
            }
            Console.WriteLine("init Keyboard");
            try
            {
                this.keyDevice = new Device(SystemGuid.Keyboard);
            }
            catch
            {
                System.Console.WriteLine("Unable to create key device.");
            }
            try
            {
                this.keyDevice.Acquire();
            }
            catch 
            {
            }
        }
        #endregion
        #region updateMouse
        /// <summary>
        /// Called every 10 ms. It first pulls the pointer onto nearby guides, then reads the
        /// buttons to advance the measurement flags, and last reads the keyboard to set
        /// readyToStart for the next call.
        /// </summary>
        public void updateMouse()
        {
            // A vertical guide catches the pointer when X is between Location.X-10 and
            // Location.X+5, exclusive. Each call moves it one pixel toward the guide; for example,
            // a guide at 300 with the pointer at 295 reaches 300 after five calls (50 ms), and
            // then no move is made.
            for (int n = 0; n < guide.Length; n++ )
            {
                if (guide[n] != null)
                {
                    if (Control.MousePosition.X > guide[n].Location.X-10)
                    {
                        if (Control.MousePosition.X < guide[n].Location.X + 5)
                        {
                            // The top 40 pixel rows are exempt, and a guide whose bSnap is false
                            // never pulls.
                            if (Control.MousePosition.Y > 40 && guide[n].bSnap)
                            {
                                if (Control.MousePosition.X > guide[n].Location.X)
                                {
                                    mouse_event(MOUSEEVENTF_MOVE, -1, 0, 0, 0);
                                }
                                if (Control.MousePosition.X < guide[n].Location.X)
                                {
                                    mouse_event(MOUSEEVENTF_MOVE, 1, 0, 0, 0);
                                }
                            }
                        }
                    }
                }
            }
            // Same snapping for horizontal guides on the Y axis, with the left 40 pixel columns
            // exempt.
            for (int n = 0; n < guideH.Length; n++)
            {
                if (guideH[n] != null)
                {
                    if (Control.MousePosition.Y > guideH[n].Location.Y - 10)
                    {
                        if (Control.MousePosition.Y < guideH[n].Location.Y + 5)
                        {
                            if (Control.MousePosition.X > 40 && guideH[n].bSnap)
                            {
                                if (Control.MousePosition.Y > guideH[n].Location.Y)
                                {
                                    mouse_event(MOUSEEVENTF_MOVE, 0, -1, 0, 0);
                                }
                                if (Control.MousePosition.Y < guideH[n].Location.Y)
                                {
                                    mouse_event(MOUSEEVENTF_MOVE, 0, 1, 0, 0);
                                }
                            }
                        }
                    }
                }
            }
            MouseState m = mouseDevice.CurrentMouseState;
            byte[] mouseButton = m.GetMouseButtons();
            // In one call the checks run in order: a pending startPosition is promoted to
            // secondPosition, any secondPosition then ends the measurement at full opacity, and,
            // if the modifiers are still held, the third check starts a new measurement right
            // away. A press made without the modifiers therefore ends a measurement and keeps it
            // shown.
            if (mouseButton[0] != 0)
            {
                button0 = true;
                if (ButtonId == 0)
                {
                    if (startPosition)
                    {
                        secondPosition = true;
                    }
                    if (secondPosition)
                    {
                        secondPosition = false;
                        finPosition = true;
                        this.targetO = 255;
                    }
                    // Starts a measurement at opacity 150 and makes the window visible; the start
                    // point itself is captured by the next timer1_Tick.
                    if (readyToStart && !secondPosition)
                    {
                        startPosition = true;
                        readyToStart = false;
                        this.targetO = 150;
                        this.Visible = true;
                    }
                }
            }
            else
            {
                button0 = false;
            }
            if (mouseButton[1] != 0)
            {
                button1 = true;
                if (ButtonId == 1)
                {
                    if (startPosition)
                    {
                        secondPosition = true;
                    }
                    if (secondPosition)
                    {
                        secondPosition = false;
                        finPosition = true;
                        this.targetO = 255;
                    }
                    if (readyToStart && !secondPosition)
                    {
                        startPosition = true;
                        readyToStart = false;
                        this.targetO = 150;
                        this.Visible = true;
                    }
                }
            }
            else
            {
                button1 = false;
            }
            if (mouseButton[2] != 0)
            {
                button2 = true;
                if (ButtonId == 2)
                {
                    if (secondPosition)
                    {
                        secondPosition = false;
                        finPosition = true;
                        this.targetO = 255;
                    }
                    if (readyToStart && !secondPosition)
                    {
                        startPosition = true;
                        readyToStart = false;
                        this.targetO = 150;
                        this.Visible = true;
                    }
                }
            }
            else
            {
                button2 = false;
            }
            // readyToStart is set after the buttons are handled, so a press is weighed against the
            // modifier state read on the previous poll, 10 ms earlier.
            KeyboardState sta = keyDevice.GetCurrentKeyboardState();
            if (ModifierId == 0)
            {
                if (sta[Key.LeftControl] || sta[Key.RightControl])
                {
                    readyToStart = true;
                }
                else
                {
                    readyToStart = false;
                }
            }
            else if (ModifierId == 1)
            {
                if (sta[Key.LeftAlt] || sta[Key.RightAlt])
                {
                    readyToStart = true;
                }
                else
                {
                    readyToStart = false;
                }
            }
            else if (ModifierId == 2)
            {
                if (sta[Key.LeftShift] || sta[Key.RightShift])
                {
                    readyToStart = true;
                }
                else
                {
                    readyToStart = false;
                }
            }
            else if (ModifierId == 3)
            {
                if (sta[Key.LeftControl] || sta[Key.RightControl])
                {
                    if (sta[Key.LeftAlt] || sta[Key.RightAlt])
                    {
                        readyToStart = true;
                        // The return only skips the reset below; no work follows this chain.
                        return;
                    }
                }
                readyToStart = false;
            }
            else if (ModifierId == 4)
            {
                if (sta[Key.LeftControl] || sta[Key.RightControl])
                {
                    if (sta[Key.LeftShift] || sta[Key.RightShift])
                    {
                        readyToStart = true;
                        return;
                    }
                }
                readyToStart = false;
            }
            else if (ModifierId == 5)
            {
                if (sta[Key.LeftControl] || sta[Key.RightControl])
                {
                    if (sta[Key.LeftShift] || sta[Key.RightShift])
                    {
                        if (sta[Key.LeftAlt] || sta[Key.RightAlt])
                        {
                            readyToStart = true;
                            return;
                        }
                    }
                }
                readyToStart = false;
            }
        }
        #endregion
        #region events
        /// <summary>
        /// Escape hides the window at once, and targetO 0 keeps the fade from showing it again.
        /// </summary>
        private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.targetO = 0;
                this.Visible = false;
            }
        }
        /// <summary>
        /// Handles a pending redraw request, then panel hover and clicks, then end-point tracking
        /// and window size, and last the opacity fade, which redraws whenever it changes thisO.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            if (bRedraw)
            {
                bRedraw = false;
                this.refresh();
            }
            if (this.Visible)
            {
                // Panel buttons react only at targetO 255, after a measurement ends or the last
                // one is shown, since targetO only takes 0, 150 and 255.
                if (this.targetO > 150)
                {
                    // Hit band in screen pixels: X strictly between thisX+122 and thisX+134. For
                    // example, with thisX = 400 the band is 523 to 533.
                    if (Control.MousePosition.X > thisX + 50 + 103-36 + 5)
                    {
                        if (Control.MousePosition.X < thisX + 50 + 103-24 + 5)
                        {
                            // Close button rows: Y strictly between thisY+22 and thisY+35. Holding
                            // physical button 0 there, whatever ButtonId is, fades the window out.
                            if (Control.MousePosition.Y > thisY + 7 + 10 + 5)
                            {
                                if (Control.MousePosition.Y < thisY + 7 + 23 + 5)
                                {
                                    if (!this.butX)
                                    {
                                        this.butX = true;
                                        this.refresh();
                                    }
                                    if (button0)
                                    {
                                        this.targetO = 0;
                                    }
                                }
                                else
                                {
                                    if (this.butX)
                                    {
                                        this.butX = false;
                                        this.refresh();
                                    }
                                }
                            }
                            else
                            {
                                if (this.butX)
                                {
                                    this.butX = false;
                                    this.refresh();
                                }
                            }
                            // Colour button rows: Y strictly between thisY+39 and thisY+52, just
                            // below the close button.
                            if (Control.MousePosition.Y > thisY + 7 + 27 + 5)
                            {
                                if (Control.MousePosition.Y < thisY + 7 + 40 + 5)
                                {
                                    if (!this.butO)
                                    {
                                        this.butO = true;
                                        this.refresh();
                                    }
                                    if (button0)
                                    {
                                        // Show throws once the colour window has been closed and
                                        // disposed, and the catch then builds a new one.
                                        try
                                        {
                                            this.color.changeTab(0);
                                            this.color.Show();
                                        }
                                        catch
                                        {
                                            this.color = new fColor();
                                            this.color.Show();
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.butO)
                                    {
                                        this.butO = false;
                                        this.refresh();
                                    }
                                }
                            }
                            else
                            {
                                if (this.butO)
                                {
                                    this.butO = false;
                                    this.refresh();
                                }
                            }
                        }
                        else
                        {
                            if (this.butX)
                            {
                                this.butX = false;
                                this.refresh();
                            }
                            if (this.butO)
                            {
                                this.butO = false;
                                this.refresh();
                            }
                        }
                    }
                    else
                    {
                        if (this.butX)
                        {
                            this.butX = false;
                            this.refresh();
                        }
                        if (this.butO)
                        {
                            this.butO = false;
                            this.refresh();
                        }
                    }
                }
            }
            #region measure

            // check status
            if (this.mouseXold != this.mouseX || this.mouseYold != this.mouseY)
            {
                // Record the drawn point so that the redraw runs only on ticks where the end point
                // moved.
                this.mouseXold = this.mouseX;
                this.mouseYold = this.mouseY;
                this.refresh();
            }

            // Turns a start request from updateMouse into the fixed start point, puts the window's
            // corner 5 px up and left of it, and switches to tracking.
            if(this.startPosition)
            {
                this.pos1X = Control.MousePosition.X;
                this.pos1Y = Control.MousePosition.Y;
                this.thisX = this.pos1X-5;
                this.thisY = this.pos1Y-5;
                this.secondPosition = true;
                this.startPosition = false;
            }
            if(this.secondPosition)
            {
                this.mouseX = Control.MousePosition.X;
                this.mouseY = Control.MousePosition.Y;
                this.pos2X = Control.MousePosition.X;
                this.pos2Y = Control.MousePosition.Y;
                // When the end lies left of the start, posXO becomes the negative gap so the
                // window grows leftward. For example, start (100,100) and end (60,130) give posXO
                // = -40, posYO = 0, thisX = 55 and thisY = 95.
                if (this.pos2X < this.pos1X)
                {
                    this.posXO = this.pos2X-this.pos1X;
                }
                else
                {
                    this.posXO = 0;
                }
                if (this.pos2Y < this.pos1Y)
                {
                    this.posYO = this.pos2Y - this.pos1Y;
                }
                else
                {
                    this.posYO = 0;
                }
                this.thisX = this.pos1X - 5 + this.posXO;
                this.thisY = this.pos1Y - 5 + this.posYO;
                int tW = this.pos2X - this.pos1X+10;
                int tH = this.pos2Y - this.pos1Y+10;
                // Minimum of 180×80 so the info panel drawn at (50, 7) always fits.
                if (tW < 180)
                {
                    tW = 180;
                }
                if (tH < 80)
                {
                    tH = 80;
                }
                // Continuing the example: tW = -30 becomes 180 and tH = 40 becomes 80, so the
                // window is 221×90; dX = -40, dY = 30 and dD = 50.
                this.Size = new Size(tW - this.posXO + 1, tH - this.posYO + 10);
                this.thisW = tW - this.posXO + 1;
                this.thisH = tH - this.posYO + 10;
                this.dX = this.pos2X - this.pos1X;
                this.dY = this.pos2Y - this.pos1Y;
                this.dD = Math.Round(Math.Sqrt(this.dX * this.dX + this.dY * this.dY), 2);
            }
            #endregion
            // thisO is the shown opacity and targetO the target. thisO moves 5 per 30 ms tick, so a
            // fade from 0 to 255 takes 51 ticks, about 1.5 s. Every target used (0, 150, 255) is a
            // multiple of 5, so the byte lands exactly on it.
            if (this.targetO < this.thisO)
            {
                // Decrement by 5 while above the target; reaching 0 hides the window, so a
                // fade-out also ends its visibility.
                this.thisO -= 5;
                if (this.thisO < 0)
                {
                    this.thisO = 0;
                }
                if(this.thisO == 0)
                {
                    this.Visible = false;
                }
                this.refresh(true);
            }
            if (this.targetO > this.thisO)
            {
                this.thisO += 5;
                if (this.thisO > 255)
                {
                    this.thisO = 255;
                }
                // Fading in from 0 makes the window visible on the first step.
                if (this.thisO > 0 && !this.Visible)
                {
                    this.Visible = true;
                }
                this.refresh(true);
            }
        }
        #endregion
        #region refresh
		/// <summary>
		/// Painting goes through refresh, which updates the layered window directly rather than
		/// drawing into e.Graphics.
		/// </summary>
		private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            this.refresh();
        }
        /// <summary>
        /// One frame: build the bitmap, push it with the current thisO, then release the bitmap and
        /// its Graphics.
        /// </summary>
        private void refresh()
        {
            createImage();
            SetBitmap(bitmap, this.thisO);
            bitmap.Dispose();
            g.Dispose();
        }
        /// <summary>
        /// Either value of buffer runs the same three steps as refresh().
        /// </summary>
        private void refresh(bool buffer)
        {
            if (buffer)
            {
                createImage();
                SetBitmap(bitmap, this.thisO);
                bitmap.Dispose();
                g.Dispose();
            }
            else
            {
                createImage();
                SetBitmap(bitmap, this.thisO);
                bitmap.Dispose();
                g.Dispose();
            }
        }
        /// <summary>
        /// Draws one frame in window-local coordinates. The start point sits at (5-posXO, 5-posYO)
        /// because thisX = pos1X-5+posXO, and the lines are drawn one pixel further in.
        /// </summary>
        private void createImage()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
            // A 32bpp ARGB format is required by SetBitmap, which throws for any other format.
            bitmap = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            if (g != null)
            {
                g.Dispose();
            }
            g = Graphics.FromImage(bitmap);
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // Hypotenuse from start to end; the dotted green vertical leg runs at the start's X
            // and the dotted blue horizontal leg at the end's Y, closing a right triangle.
            g.DrawLine(this.penR, 6 - this.posXO, 6-this.posYO, this.mouseX - this.thisX + 1, this.mouseY - this.thisY + 1);
            if (this.pos1X > this.pos2X)
            {
                g.DrawLine(this.penDotG, 6 - this.posXO, 6 - this.posYO, 6 - this.posXO, this.mouseY - this.thisY);
            }
            else
            {
                g.DrawLine(this.penDotG, 6, 6 - this.posYO, 6, this.mouseY - this.thisY);
            }
            g.DrawLine(this.penDotB, 6 - this.posXO, this.mouseY - this.thisY+1, this.mouseX - this.thisX+1, this.mouseY - this.thisY+1);
            // The tick loops need unsigned lengths; for example, dY = -30 gives l1 = 30.
            int l1 = (int)this.dY;
            if (l1 < 0)
            {
                l1 *= -1;
            }
            int l2 = (int)this.dX;
            if (l2 < 0)
            {
                l2 *= -1;
            }
            int size = 2;
            bool sec = false;
            int markers = 0;
            // One tick every 5 px. Lengths alternate 3 and 1, and every tenth tick, at 50, 100 and
            // so on, is drawn in penR with its distance as a label.
            for (int n1 = 0; n1 < l1; n1 += 5)
            {
                sec = sec ? false : true;
                if(sec)
                {
                    size = 3;
                }
                else
                {
                    size = 1;
                }
                if(markers == 10)
                {
                    this.penInlay = this.penR;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    drawOut(g, n1.ToString(), this.iFont, this.brushBlack, 6 - this.posXO - size+7, 6 + n1-5);
                    markers = 0;
                }
                else
                {
                    this.penInlay = this.penG;
                }
                // When the end lies left of the start, the vertical ticks move with the leg to X =
                // 6-posXO.
                if(this.pos1X>this.pos2X)
                {
                    g.DrawLine(this.penInlay, 6 - this.posXO - size, 6 + n1, 3 - this.posXO + size, 6 + n1);
                }
                else
                {
                    g.DrawLine(this.penInlay, 6, 6 + n1, 6 + size, 6 + n1);
                }
                markers++;
            }
            sec = false;
            markers = 0;
            for (int n1 = 0; n1 < l2; n1 += 5)
            {
                sec = sec ? false : true;
                if (sec)
                {
                    size = 3;
                }
                else
                {
                    size = 1;
                }
                if (markers == 10)
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    this.drawOut(g, n1.ToString(), this.iFont, this.brushBlack, 6 + n1 - 5, this.mouseY - this.thisY+1+2);
                    this.penInlay = this.penR;
                    markers = 0;
                }
                else
                {
                    this.penInlay = this.penB;
                }
                markers++;
                // Horizontal ticks point downward when the end lies above the start and upward
                // otherwise.
                if (this.pos1Y > this.pos2Y)
                {
                    g.DrawLine(this.penInlay, 6 + n1, this.mouseY - this.thisY + 1, 6 + n1, this.mouseY - this.thisY + 1 + size);
                }
                else
                {
                    g.DrawLine(this.penInlay, 6 + n1, this.mouseY - this.thisY, 6 + n1, this.mouseY - this.thisY - size);
                }
            }

            // Offset of the info panel inside the window; the hover hit bands in timer1_Tick use
            // the same figures in screen space.
            int offX = 50;
            int offY = 15;
            g.DrawImageUnscaled(Form1.bkg, offX, offY-8);
            if(butX)
            {
                g.DrawImage(this.imgButX, offX + 103-34, offY + 5, 18,18);
            }
            if (butO)
            {
                g.DrawImage(this.imgButO, offX + 103-34, offY + 5 + 16, 18, 18);
            }
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Each value is drawn in the colour of its line: dX blue like the horizontal leg, dY
            // green like the vertical leg, and dD red like the hypotenuse.
            this.drawOut(g, this.dX.ToString(), this.font, this.brushB, offX + 20+5, offY + 7);
            this.drawOut(g, this.dY.ToString(), this.font, this.brushG, offX + 20+5, offY + 12 + 7);
            this.drawOut(g, this.dD.ToString(), this.font, this.brushR, offX + 20+5, offY + 24 + 7);

            // An 11x11 marker is drawn centred on each end point (5 px back from it).
            // The image list hands out a new copy on each access, freed once drawn.
            Image marker = this.imageList1.Images[0];
            g.DrawImageUnscaled(marker, -this.posXO, -this.posYO, 11, 11);
            g.DrawImageUnscaled(marker, this.mouseX- this.thisX-5, this.mouseY- this.thisY-5);
            marker.Dispose();
        }
        /// <summary>
        /// Four white copies offset by half a pixel form a halo under the text, so labels
        /// stay readable over any screen content.
        /// </summary>
        private void drawOut(Graphics g, string txt, Font f, Brush b, int x, int y)
        {
            g.DrawString(txt, f, this.brushWhite, x - .5f, y - .5f);
            g.DrawString(txt, f, this.brushWhite, x - .5f, y + .5f);
            g.DrawString(txt, f, this.brushWhite, x + .5f, y + .5f);
            g.DrawString(txt, f, this.brushWhite, x + .5f, y - .5f);

            g.DrawString(txt, f, b, x, y);
        }
        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }
        #endregion
        #region menu
        /// <summary>
        /// Polling is driven from this timer and not from events, so buttons and keys count even
        /// while another window has focus.
        /// </summary>
        private void timerMouse_Tick(object sender, System.EventArgs e)
        {
            this.updateMouse();
        }
        /// <summary>
        /// Application.Run shows its form; hiding it here keeps the overlay invisible until a
        /// measurement or menu item shows it.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            this.Visible = false;
        }

        private void menuItemClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the last measurement at full opacity; the fade then raises thisO to 255.
        /// </summary>
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            this.targetO = 255;
            this.Visible = true;
        }

        /// <summary>
        /// Uses the first free slot. With all 20 slots taken nothing happens.
        /// </summary>
        private void menuItemGuideV_Click(object sender, System.EventArgs e)
        {
            for (int n = 0; n < Form1.guide.Length; n++)
            {
                if (Form1.guide[n] == null)
                {
                    Form1.guide[n] = new cGuide(n);
                    Form1.guide[n].Show();
                    // Each slot starts at its own X, for example slot 3 at 330, so new guides do
                    // not cover each other. The guide is 16 px wide and as tall as the primary
                    // screen.
                    Form1.guide[n].Location = new Point(300 + n * 10, 0);
                    Form1.guide[n].Size = new Size(16, Screen.PrimaryScreen.Bounds.Height);
                    return;
                }
            }
        }
        /// <summary>
        /// Horizontal counterpart: first free slot, placed at Y = 300 + 10·slot and as wide as the
        /// primary screen.
        /// </summary>
        private void menuItemGuideH_Click(object sender, System.EventArgs e)
        {
            for (int n = 0; n < Form1.guideH.Length; n++)
            {
                if (Form1.guideH[n] == null)
                {
                    Form1.guideH[n] = new cGuideH(n);
                    Form1.guideH[n].Show();
                    Form1.guideH[n].Location = new Point(0, 300 + n * 10);
                    Form1.guideH[n].Size = new Size(Screen.PrimaryScreen.Bounds.Width, 16);
                    return;
                }
            }
        }

        /// <summary>
        /// Same as Show Last: full target opacity with the window made visible.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
        {
            this.targetO = 255;
            this.Visible = true;
        }

        private void notifyIcon1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Mono may report a stale left button beside the right one.
            if ((e.Button & MouseButtons.Right) != 0)
            {
                // The menu position is the pointer minus 189 in X and 231 in Y, relative to
                // ctxProvider.
                contextMenu1.Show(ctxProvider, new Point(Control.MousePosition.X-181-8, Control.MousePosition.Y-223-8));
            }
        }

        private void menuItem12_Click(object sender, System.EventArgs e)
        {
            // The form is created disabled, and Mono ignores Close on a disabled form.
            this.Enabled = true;
            this.Close();
        }

        /// <summary>
        /// Starts the updater with the same arguments as at startup, except that the last one is
        /// true.
        /// </summary>
        private void menuItem13_Click(object sender, System.EventArgs e)
        {
            // update check 
            Process p = new Process();
            p.StartInfo.FileName = Application.StartupPath + "/io_update.exe";
            p.StartInfo.Arguments = "om06 " + build+ " true";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            p.StartInfo.UseShellExecute = false;
            p.Start();
        }

        /// <summary>
        /// Opens the colour window on tab 1. If the window was closed, Show throws and a fresh one
        /// is built with tab 1 selected.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            // options
            try
            {
                this.color.changeTab(1);
                this.color.Show();
            }
            catch
            {
                this.color = new fColor(1);
                this.color.Show();
            }
        }

        private void menuItem15_Click(object sender, System.EventArgs e)
        {
            // color
            try
            {
                this.color.changeTab(0);
                this.color.Show();
            }
            catch
            {
                this.color = new fColor();
                this.color.Show();
            }
        }

        /// <summary>
        /// help is null before first use and disposed after it is closed; either way Show throws
        /// and the catch creates a new window.
        /// </summary>
        private void miHelp_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.help.Show();
            }
            catch
            {
                this.help = new fHelp();
                this.help.Show();
            }
        }

        private void miAbout_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.about.Show();
            }
            catch
            {
                this.about = new fAbout();
                this.about.Show();
            }
        }
#endregion
        #region win32
        /// <summary>
        /// Copies a 32bpp ARGB bitmap onto the layered window at thisX/thisY. Per-pixel alpha is
        /// scaled by opacity, so 0 is invisible and 255 shows the bitmap's own alpha.
        /// </summary>
        public void SetBitmap(Bitmap bitmap, byte opacity)
        {
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                throw new System.ApplicationException("The bitmap must be 32ppp with alpha-channel.");

            // The screen DC and a compatible memory DC are needed because UpdateLayeredWindow
            // reads the image from a DC.
            IntPtr screenDc = Win32.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                // A fully transparent background colour keeps the bitmap's alpha in the GDI copy.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));  // grab a GDI handle from this GDI+ bitmap
                oldBitmap = Win32.SelectObject(memDc, hBitmap);

                Win32.Size size = new Win32.Size(bitmap.Width, bitmap.Height);
                Win32.Point pointSource = new Win32.Point(0, 0);
                Win32.Point topPos = new Win32.Point(this.thisX, this.thisY);
                Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
                blend.BlendOp = Win32.AC_SRC_OVER;
                blend.BlendFlags = 0;
                // Constant alpha applied over the per-pixel alpha; the fade changes only this
                // value.
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = Win32.AC_SRC_ALPHA;

                // Sets position, size and content in one call, which is why thisX/thisY decide
                // where the window appears.
                Win32.UpdateLayeredWindow(this.Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, Win32.ULW_ALPHA);
            }
            finally
            {
                Win32.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    // The original bitmap is selected back into the DC before the GDI copy is
                    // deleted, since an object still selected into a DC should not be deleted.
                    Win32.SelectObject(memDc, oldBitmap);
                    Win32.DeleteObject(hBitmap);
                }
                Win32.DeleteDC(memDc);
            }
        }
        #endregion
    }
#endregion
}
