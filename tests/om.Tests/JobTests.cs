/*
 * End-to-end tests of om, one per user job. Each test starts a fresh om process through Om, drives
 * it only through X input, and judges the result from window bounds, names and screen pixels.
 * Parallel runs are turned off for the assembly because every test shares one display, pointer and
 * tray, and the Tray fixture keeps a single trayer running for the whole class. Most checks go
 * through Desktop.WaitFor, because om reacts on its own polling and its overlay fades.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace om.Tests
{
    /// <summary>
    /// One test a job, each on its own om process, driven like a user with xdotool.
    /// </summary>
    public class JobTests : IClassFixture<Tray>
    {
        // The readout panel (ui/bkg.png, 70,70,70 at alpha 220) over white at full opacity.
        static readonly Color Panel = Color.FromArgb(95, 95, 95);
        /// <summary>
        /// The colour of a guide line, compared exactly at single pixels.
        /// </summary>
        static readonly Color GuideLine = Color.FromArgb(128, 255, 128);

        static void Measure(Point from, Point to, string keys = "ctrl alt", int button = 1)
        {
            // The pointer is placed on the first point before the keys go down, so the first press
            // happens there.
            Desktop.Xdo("mousemove " + from.X + " " + from.Y);
            // The modifier is held only around the first click; the second click, at to, is made
            // without it.
            Desktop.Xdo("keydown " + keys);
            Desktop.Click(from.X, from.Y, button);
            Desktop.Xdo("keyup " + keys);
            Desktop.Xdo("mousemove " + to.X + " " + to.Y);
            Desktop.Click(to.X, to.Y, button);
        }

        /// <summary>The readout panel sits 50,7 into the overlay; this spot shows no text.</summary>
        static bool PanelShows(Point overlay, Color color)
        {
            // A 4x4 spot 2 px inside the panel's corner. For example, an overlay at 195,195 is
            // checked at 247..250 by 204..207.
            return Desktop.WaitFor(() => Desktop.Shows(new Rectangle(overlay.X + 52, overlay.Y + 9, 4, 4), color));
        }

        [Fact]
        public void Start_PutsTheTrayIconUpAndChecksForUpdatesSilently()
        {
            using (Om om = new Om())
            {
                // Passes only if the updater's report reaches om's standard output and no Live
                // update box appears, since startup runs it with false.
                Assert.True(Desktop.WaitFor(() => om.Output.Contains("Product om06, build 2100")), om.Output);
                Assert.Empty(Desktop.Windows("^Live update$"));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("Microsoft.DirectX.DirectInput.dll")]
        public void Start_WithoutTheRightUpdater_EndsInCriticalError(string updater)
        {
            string folder = Path.Combine(Path.GetTempPath(), "om-" + Guid.NewGuid());
            foreach (string file in Directory.GetFiles(Om.Folder, "*", SearchOption.AllDirectories))
            {
                // The path relative to Om.Folder, with any leading '/' trimmed so that
                // Path.Combine does not treat it as rooted.
                string copy = Path.Combine(folder, file.Substring(Om.Folder.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                if (Path.GetFileName(file) != "io_update.exe")
                    File.Copy(file, copy);
            }
            if (updater != null)
                File.Copy(Path.Combine(Om.Folder, updater), Path.Combine(folder, "io_update.exe"));
            // waitForTray is false because an error box is expected instead of a tray icon.
            using (Om om = new Om(folder, false))
            {
                Desktop.Window("^Critical error$");
                // Confirmed, the message ends the program cleanly.
                Rectangle ok = Desktop.Window("^OK$");
                Desktop.Click(ok.X + 20, ok.Y + 10);
                Assert.True(om.Exited(10000));
                Assert.Equal(0, om.ExitCode);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Tray_RightClickOpensTheSkinnedMenuAtThePointer()
        {
            using (Om om = new Om())
            {
                Point icon = Om.Icon;
                Rectangle menu = om.OpenMenu();
                // The menu's top-left corner sits 189 px left of and 231 px above the icon's
                // middle. For example, an icon at 987,1012 gives 798,781.
                Assert.Equal(new Point(icon.X - 189, icon.Y - 231), menu.Location);
                // The group header, drawn by ioMenuItem, and the icons of "$00" and "$04".
                Assert.True(Desktop.Shows(menu, Color.LightSteelBlue));
                Assert.True(Desktop.Shows(menu, Color.FromArgb(255, 180, 60)));
                Assert.True(Desktop.Shows(menu, Color.FromArgb(255, 120, 120)));
                // The entry under the pointer: its label in black over the highlight (ui/selItem.PNG).
                Rectangle options = new Rectangle(menu.X + 20, menu.Y + 41, 80, 14);
                // 48 px down is the Options entry, as in EntryTops; the label box checked here
                // spans 41..54.
                Desktop.Xdo("mousemove " + (menu.X + 60) + " " + (menu.Y + 48));
                Assert.True(Desktop.WaitFor(() => Desktop.Shows(options, Color.FromArgb(165, 165, 255)) && Desktop.Shows(options, Color.Black)));
                // A click elsewhere dismisses it; the next right-click opens it again.
                Desktop.Click(500, 300);
                Assert.True(Desktop.WaitFor(() => Desktop.Windows("^Menu PopUp$").Length == 0));
                // Equal bounds show that the reopened menu has the same place and size.
                Assert.Equal(menu, om.OpenMenu());
            }
        }

        [Fact]
        public void Tray_DoubleClickShowsTheLastMeasurement()
        {
            using (Om om = new Om())
            {
                Measure(new Point(200, 200), new Point(300, 260));
                // 100 x 60 apart: the overlay keeps its minimum of 180 x 80 (+1, +10).
                Assert.Equal(new Rectangle(195, 195, 181, 90), Desktop.Window("^orangePixelmeter$"));
                Assert.True(PanelShows(new Point(195, 195), Panel));
                // The overlay's X button (at 122..134, 22..35 in the overlay) fades it out.
                Desktop.Click(195 + 128, 195 + 28);
                // The fade-out counts as done once the panel grey is gone from the overlay's whole
                // area.
                Assert.True(Desktop.WaitFor(() => !Desktop.Shows(new Rectangle(195, 195, 181, 90), Panel)));
                Point icon = Om.Icon;
                // Two clicks 80 ms apart in one xdotool call, close enough together to count as a
                // double-click.
                Desktop.Xdo("mousemove " + icon.X + " " + icon.Y + " click --repeat 2 --delay 80 1");
                Assert.True(PanelShows(new Point(195, 195), Panel));
            }
        }
        [Fact]
        public void Measure_CtrlAltAndTwoClicksShowTheOverlayWhoseOButtonOpensTheColors()
        {
            using (Om om = new Om())
            {
                Measure(new Point(600, 300), new Point(400, 450));
                // Dragged left and up: the overlay spans both points, 5 px around them.
                Assert.Equal(new Rectangle(395, 295, 381, 170), Desktop.Window("^orangePixelmeter$"));
                Assert.True(PanelShows(new Point(395, 295), Panel));
                // dX, dY and the distance in the colours of their lines.
                Rectangle readout = new Rectangle(395 + 70, 295 + 20, 40, 40);
                Assert.True(Desktop.Shows(readout, Color.FromArgb(150, 200, 255)));
                Assert.True(Desktop.Shows(readout, Color.FromArgb(100, 255, 100)));
                Assert.True(Desktop.Shows(readout, Color.FromArgb(255, 150, 150)));
                // 128,45 into the overlay is the O button, below the X button at 128,28.
                Desktop.Click(395 + 128, 295 + 45);
                Rectangle colors = Desktop.Window("^Colors and Options$");
                // Closed, it opens anew; then turned to its Options page, O brings back its Colors.
                Desktop.Click(colors.Right - 12, colors.Y + 10);
                Assert.True(Desktop.WaitFor(() => Desktop.Windows("^Colors and Options$").Length == 0));
                Desktop.Click(395 + 128, 295 + 45);
                colors = Desktop.Window("^Colors and Options$");
                // 82,30 in from the dialog's corner is the Options tab; the Options page is then
                // found by its name.
                Desktop.Click(colors.X + 82, colors.Y + 30);
                Desktop.Window("^Options$");
                Desktop.Click(395 + 128, 295 + 45);
                // O turns the open dialog back to Colors instead of opening a second one, which
                // Single confirms.
                Assert.True(Desktop.WaitFor(() => Desktop.Windows("^Options$").Length == 0));
                Assert.Single(Desktop.Windows("^Colors and Options$"));
            }
        }

        [Fact]
        public void ShowLast_MenuShowsTheOverlay()
        {
            using (Om om = new Om())
            {
                om.Menu("Show Last");
                // Show Last with no measurement made yet puts the overlay at 0,0.
                Assert.True(PanelShows(new Point(0, 0), Panel));
            }
        }

        static void Choose(string combo, string key)
        {
            Rectangle box = Desktop.Window(combo);
            // Opens the drop-down by clicking the combo, found by the text it shows, then moves by
            // key and confirms with Return.
            Desktop.Click(box.X + 20, box.Y + 10);
            Desktop.Xdo("key " + key + " Return");
        }

        [Fact]
        public void Options_ShiftAndTheRightButtonReplaceCtrlAltAndTheLeftButton()
        {
            using (Om om = new Om())
            {
                om.Menu("Options");
                Desktop.Window("^Options$");
                // Up from Ctrl+Alt, index 3, selects Shift, index 2; Down from left button, index
                // 0, selects right button, index 1.
                Choose("^Ctrl\\+Alt$", "Up");
                Choose("^left button$", "Down");
                Measure(new Point(500, 400), new Point(600, 460));
                // The old keys and button must no longer start a measurement: 1.5 s later there is
                // no panel grey at 547..550 by 404..407, where an overlay at 495,395 would show
                // it.
                System.Threading.Thread.Sleep(1500);
                Assert.False(Desktop.Shows(new Rectangle(547, 404, 4, 4), Panel));
                // Button 3 is X's right button.
                Measure(new Point(500, 400), new Point(600, 460), "shift", 3);
                Assert.True(PanelShows(new Point(495, 395), Panel));
                // A second click brings the same dialog forward on its Options page.
                om.Menu("Options");
                Desktop.Window("^Options$");
                Assert.Single(Desktop.Windows("^Colors and Options$"));
            }
        }

        [Fact]
        public void Colors_TheChosenPanelColorShowsOnTheOverlay()
        {
            using (Om om = new Om())
            {
                Measure(new Point(100, 100), new Point(200, 160));
                Assert.True(PanelShows(new Point(95, 95), Panel));
                om.Menu("Customize Colors");
                // The dialog covers the readout panel.
                Rectangle colors = Desktop.Window("^Colors and Options$");
                // 151,108 lies inside the readout panel of the overlay at 95,95.
                Assert.True(colors.Contains(95 + 56, 95 + 13), colors.ToString());
                Rectangle button = Desktop.Window("^Readout panel color");
                Desktop.Click(button.X + 20, button.Y + 10);
                Rectangle dialog = Desktop.Window("^Color$");
                // The swatch 114,100 into the colour dialog is the one whose colour gives the blue
                // checked below.
                Desktop.Click(dialog.X + 114, dialog.Y + 100);
                Rectangle ok = Desktop.Window("^OK$");
                Desktop.Click(ok.X + 20, ok.Y + 10);
                // Closed with its title bar's close button, it uncovers the panel in its new
                // colour: pure blue at the panel's alpha of 220, over white.
                Desktop.Click(colors.Right - 12, colors.Y + 10);
                Assert.True(Desktop.WaitFor(() => Desktop.Windows("^Colors and Options$").Length == 0));
                // Each channel is the colour times 220/255 plus white times 35/255, so 0,0,255
                // gives 35,35,255. The same formula turns the grey panel's 70,70,70 into 95,95,95.
                Assert.True(PanelShows(new Point(95, 95), Color.FromArgb(35, 35, 255)));
            }
        }

        /// <summary>
        /// A guide's line, slide handle, position label, snap and close button. P takes a spot
        /// across and along the guide: x and y for a vertical one, y and x for a horizontal one.
        /// </summary>
        static void GuideSlidesSnapsAndCloses(string entry, bool vertical)
        {
            Func<int, int, Point> P = (across, along) => vertical ? new Point(across, along) : new Point(along, across);
            Func<Point, bool> line = at => Desktop.Pixel(at.X, at.Y) == GuideLine;
            Func<int> pointer = () => vertical ? Desktop.Pointer().X : Desktop.Pointer().Y;
            using (Om om = new Om())
            {
                om.Menu(entry);
                // A new guide's line is first drawn 307 px across.
                Assert.True(Desktop.WaitFor(() => line(P(307, 400))));
                // Pressing at 38 along, 308 across, grabs the slide handle. Moving in two steps to
                // 500 drags the line to 507.
                Desktop.Xdo("mousemove " + P(308, 38).X + " " + P(308, 38).Y + " mousedown 1");
                Desktop.Xdo("mousemove " + P(400, 38).X + " " + P(400, 38).Y);
                Desktop.Xdo("mousemove " + P(500, 38).X + " " + P(500, 38).Y);
                Rectangle label = new Rectangle(P(500, 48), vertical ? new Size(16, 48) : new Size(48, 16));
                // The pale yellow position label shows beside the handle while the guide is being
                // dragged.
                Assert.True(Desktop.WaitFor(() => Desktop.Shows(label, Color.FromArgb(255, 255, 200))));
                Desktop.Xdo("mouseup 1");
                Assert.True(Desktop.WaitFor(() => line(P(507, 400)) && !line(P(307, 400))));
                Desktop.Xdo("mousemove " + P(503, 400).X + " " + P(503, 400).Y);
                System.Threading.Thread.Sleep(500);
                // Before snap is clicked, the pointer stays where xdotool put it.
                Assert.Equal(503, pointer());
                // 22 along is the snap button. After it is clicked, moving near the guide pulls
                // the pointer to 500.
                Desktop.Click(P(508, 22).X, P(508, 22).Y);
                Desktop.Xdo("mousemove " + P(503, 400).X + " " + P(503, 400).Y);
                Assert.True(Desktop.WaitFor(() => pointer() == 500));
                // 8 along is the close button, which removes the line.
                Desktop.Click(P(508, 8).X, P(508, 8).Y);
                Assert.True(Desktop.WaitFor(() => !line(P(507, 400))));
            }
        }

        [Fact]
        public void VerticalGuide_SlidesSnapsAndCloses()
        {
            GuideSlidesSnapsAndCloses("add Vertical", true);
        }

        [Fact]
        public void HorizontalGuide_SlidesSnapsAndCloses()
        {
            GuideSlidesSnapsAndCloses("add Horizontal", false);
        }

        [Fact]
        public void Guides_TwentyAtMostAndAClosedSlotIsTakenAgain()
        {
            using (Om om = new Om())
            {
                om.Menu("add Vertical");
                // The first guide appears at 307, with no second one 10 px further on.
                Assert.True(Desktop.WaitFor(() => Desktop.Pixel(307, 400) == GuideLine));
                Assert.NotEqual(GuideLine, Desktop.Pixel(317, 400));
                // Twenty-one more requests are made, but only twenty guides show, 10 px apart at
                // 307..497, with nothing at 507.
                for (int n = 1; n < 21; n++)
                    om.Menu("add Vertical");
                for (int n = 0; n < 20; n++)
                    Assert.True(Desktop.WaitFor(() => Desktop.Pixel(307 + n * 10, 400) == GuideLine), "guide " + n);
                Assert.NotEqual(GuideLine, Desktop.Pixel(507, 400));
                // The close button of the guide in slot 3, left of slot 4's guide.
                Desktop.Click(335, 8);
                Assert.True(Desktop.WaitFor(() => Desktop.Pixel(337, 400) != GuideLine));
                // The next guide takes the freed slot 3 rather than appearing at 507 as a
                // twenty-first.
                om.Menu("add Vertical");
                Assert.True(Desktop.WaitFor(() => Desktop.Pixel(337, 400) == GuideLine));
                Assert.NotEqual(GuideLine, Desktop.Pixel(507, 400));
            }
        }

        [Fact]
        public void CheckForUpdates_TheUpdaterReportsInABox()
        {
            using (Om om = new Om())
            {
                om.Menu("Check for Updates");
                Desktop.Window("^Live update$");
                // The updater's box would stay open after om is disposed; pkill ends it so later
                // tests find no Live update window.
                Desktop.Run("pkill", "-f io_update.exe");
            }
        }

        [Fact]
        public void Help_ShowsTheTips()
        {
            using (Om om = new Om())
            {
                om.Menu("Help");
                Desktop.Window("^Help / Tips$");
            }
        }

        [Fact]
        public void About_ShowsReleaseBuildDateAndWebsite()
        {
            using (Om om = new Om())
            {
                om.Menu("About");
                // The label's text, built from Form1's release, build and date, is found as a
                // window name.
                Desktop.Window("^Release 2\\.10, build 2100, 05/21/2006$");
                Desktop.Window("^http://www\\.welronex\\.example/$");
            }
        }

        [Fact]
        public void Exit_EndsTheProgram()
        {
            using (Om om = new Om())
            {
                om.Menu("Exit");
                Point icon = Om.Icon;
                // The icon leaving the tray and the process ending are checked separately.
                Assert.True(Desktop.WaitFor(() => Desktop.Pixel(icon.X, icon.Y) != Om.IconColor));
                Assert.True(om.Exited(10000));
            }
        }
    }
}
