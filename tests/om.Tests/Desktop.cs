/*
 * Test helpers for the X display the tests run on. Desktop starts xdotool and xwininfo as child
 * processes for input and window bounds, and calls Xlib directly to read the pointer and screen
 * pixels through a single display connection. Om runs om.exe under mono in its own process,
 * collects its console output, and finds and opens its tray menu. Tray keeps trayer running as the
 * tray for the test class. Om waits for the tray icon's colour to appear when it starts and to
 * disappear when it is disposed, so consecutive tests do not see each other's icon.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace om.Tests
{
    /// <summary>
    /// Drives the X display the tests run on: xdotool for the pointer and keys, Xlib for pixels.
    /// </summary>
    static class Desktop
    {
        /// <summary>
        /// Opened once, when the class is first used, and never closed; every Xlib call below goes
        /// through it.
        /// </summary>
        static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

        public static string Run(string file, string args)
        {
            // Output is read to the end before WaitForExit, so a child that fills the pipe cannot
            // leave both processes waiting on each other.
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public static void Xdo(string args)
        {
            Run("xdotool", args);
            // The 150 ms pause after every xdotool command gives om, which polls rather than
            // receiving events, time to see each step.
            Thread.Sleep(150);
        }

        /// <summary>A press and release as long as a person's, so the 10 ms polling sees it.</summary>
        public static void Click(int x, int y, int button = 1)
        {
            Xdo("mousemove " + x + " " + y);
            Xdo("mousedown " + button);
            Xdo("mouseup " + button);
        }

        public static bool WaitFor(Func<bool> condition, int ms = 6000)
        {
            // Checks, then sleeps 100 ms, until ms have passed, then checks once more, so a
            // condition met right at the deadline still counts. With 6000 ms this is about 60
            // checks.
            for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < ms; Thread.Sleep(100))
            {
                if (condition())
                    return true;
            }
            return condition();
        }

        /// <summary>Absolute bounds of the shown windows whose name matches the pattern.</summary>
        public static Rectangle[] Windows(string pattern)
        {
            // xdotool prints one window id per line and matches the pattern as a regular
            // expression against window names, which is why callers anchor it with ^ and $.
            string[] ids = Run("xdotool", "search --onlyvisible --name \"" + pattern + "\"")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(ids, id =>
            {
                string info = Run("xwininfo", "-id " + id);
                Func<string, int> field = name =>
                {
                    // Finds a label such as "Width:" in xwininfo's report and parses the number
                    // that follows it up to the end of that line.
                    int at = info.IndexOf(name + ":") + name.Length + 1;
                    return int.Parse(info.Substring(at, info.IndexOf('\n', at) - at).Trim());
                };
                return new Rectangle(field("Absolute upper-left X"), field("Absolute upper-left Y"), field("Width"), field("Height"));
            });
        }

        public static Rectangle Window(string pattern)
        {
            Rectangle[] found = null;
            // The lambda assigns found on every try, so the last non-empty search is what is
            // returned; when several windows match, the first one wins.
            Assert(WaitFor(() => (found = Windows(pattern)).Length > 0), "no window " + pattern);
            return found[0];
        }

        public static Point Pointer()
        {
            IntPtr root, child;
            int x, y, wx, wy;
            uint mask;
            // The position comes back relative to the root window, which is the same as screen
            // coordinates.
            XQueryPointer(display, XDefaultRootWindow(display), out root, out child, out x, out y, out wx, out wy, out mask);
            return new Point(x, y);
        }

        public static Color Pixel(int x, int y)
        {
            // Reads a 1x1 ZPixmap (format 2) with all planes. The pixel is split as 0xRRGGBB,
            // which holds for a 24-bit TrueColor visual; for example, 0xFF8C00 gives 255,140,0,
            // the value of IconColor.
            IntPtr image = XGetImage(display, XDefaultRootWindow(display), x, y, 1, 1, ~0UL, 2);
            int pixel = (int)XGetPixel(image, 0, 0).ToInt64();
            XDestroyImage(image);
            return Color.FromArgb((pixel >> 16) & 0xff, (pixel >> 8) & 0xff, pixel & 0xff);
        }

        /// <summary>Whether the colour, give or take a little, shows anywhere in the area.</summary>
        public static bool Shows(Rectangle area, Color color)
        {
            IntPtr image = XGetImage(display, XDefaultRootWindow(display), area.X, area.Y, (uint)area.Width, (uint)area.Height, ~0UL, 2);
            try
            {
                for (int y = 0; y < area.Height; y++)
                {
                    for (int x = 0; x < area.Width; x++)
                    {
                        long p = XGetPixel(image, x, y).ToInt64();
                        // Counts a match when the channel differences add up to less than 12. For
                        // example, 95,95,95 matches 90,97,94 (5+2+1=8) but not 100,100,100
                        // (5+5+5=15).
                        if (Math.Abs(((p >> 16) & 0xff) - color.R) + Math.Abs(((p >> 8) & 0xff) - color.G) + Math.Abs((p & 0xff) - color.B) < 12)
                            return true;
                    }
                }
                return false;
            }
            finally
            {
                // The finally block frees the image on the early return as well.
                XDestroyImage(image);
            }
        }

        public static void Assert(bool condition, string message)
        {
            Xunit.Assert.True(condition, message);
        }

        [DllImport("libX11")]
        static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")]
        static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child,
            out int rootX, out int rootY, out int x, out int y, out uint mask);
        [DllImport("libX11")]
        static extern IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, ulong planes, int format);
        [DllImport("libX11")]
        static extern IntPtr XGetPixel(IntPtr image, int x, int y);
        [DllImport("libX11")]
        static extern int XDestroyImage(IntPtr image);
    }

    /// <summary>
    /// om as a user runs it: its own process, started from its folder, its icon in the tray.
    /// </summary>
    sealed class Om : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Checked at a single pixel, the middle of the icon, to tell whether om's icon is in the
        /// tray.
        /// </summary>
        public static readonly Color IconColor = Color.FromArgb(255, 140, 0);
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Om(string folder = null, bool waitForTray = true)
        {
            // om.exe starts in the given folder, so a test can pass a copied folder with different
            // files to change what om finds there.
            ProcessStartInfo info = new ProcessStartInfo("mono", "om.exe")
            {
                WorkingDirectory = folder ?? Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process = Process.Start(info);
            // Lines arrive on another thread, so output is locked both here and in Output.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            // Passing false skips this wait, for runs expected to stop before an icon appears.
            if (waitForTray)
                Desktop.Assert(Desktop.WaitFor(() => Desktop.Pixel(Icon.X, Icon.Y) == IconColor, 15000), "no tray icon");
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public bool Exited(int ms)
        {
            return process.WaitForExit(ms);
        }

        public int ExitCode
        {
            get { return process.ExitCode; }
        }

        /// <summary>The middle of om's icon in the tray, at the right end of the tray's panel.</summary>
        public static Point Icon
        {
            get
            {
                Rectangle panel = Desktop.Window("^panel$");
                // 13 px left of the panel's right edge and halfway down it. For example, a panel
                // at 900,1000 sized 100x24 gives 987,1012.
                return new Point(panel.Right - 13, panel.Top + panel.Height / 2);
            }
        }

        public static readonly string[] Entries = { "x", "Show Last", "Options", "Customize Colors", "Add Guidelines",
            "add Vertical", "add Horizontal", "Check for Updates", "Help", "About", "Exit" };
        /// <summary>
        /// Offsets from the menu's top to the middle of each entry, matched index for index with
        /// Entries; a change to the menu needs both arrays updated.
        /// </summary>
        static readonly int[] EntryTops = { 10, 29, 48, 67, 91, 111, 130, 155, 174, 193, 218 };

        /// <summary>Opens the tray menu with a right-click on the icon.</summary>
        public Rectangle OpenMenu()
        {
            Point icon = Icon;
            Desktop.Click(icon.X, icon.Y, 3);
            return Desktop.Window("^Menu PopUp$");
        }

        public void Menu(string entry)
        {
            Rectangle menu = OpenMenu();
            // 60 px in lands on the entry's label. An entry missing from Entries gives index -1,
            // which throws IndexOutOfRangeException.
            Desktop.Click(menu.X + 60, menu.Y + EntryTops[Array.IndexOf(Entries, entry)]);
        }

        public void Dispose()
        {
            // Kill is called only while om still runs; WaitForExit then covers both cases before
            // the icon check.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            Point icon = Icon;
            // Waits for the icon to vanish so that the next test's Om does not take this icon for
            // its own. The result is ignored, so an icon that lingers does not fail this test.
            Desktop.WaitFor(() => Desktop.Pixel(icon.X, icon.Y) != IconColor);
        }
    }

    /// <summary>A system tray for the whole run: Debian's trayer at the screen's bottom right.</summary>
    public sealed class Tray : IDisposable
    {
        /// <summary>
        /// Started by the field initializer, before the constructor waits for trayer's window.
        /// </summary>
        readonly Process trayer = Process.Start(new ProcessStartInfo("trayer",
            "--edge bottom --align right --widthtype pixel --width 100 --heighttype pixel --height 24") { UseShellExecute = false });

        public Tray()
        {
            // Blocks until trayer's window, named panel, is shown, and fails the fixture if it
            // never appears.
            Desktop.Window("^panel$");
        }

        public void Dispose()
        {
            // Only kills trayer; it does not wait for the process to exit.
            trayer.Kill();
        }
    }
}
