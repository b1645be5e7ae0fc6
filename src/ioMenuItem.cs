/*
 * Paints a menu entry itself instead of using the system style. The constructor copies another
 * MenuItem and switches on owner drawing, so WinForms asks OnMeasureItem for the size and
 * OnDrawItem for the painting. Text "-" becomes a separator line. Text starting with ">" becomes a
 * group entry with a blue bar at its left. Disabled entries get small bold white text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace om {
	public class ioMenuItem : MenuItem {
		/// <summary>
		/// Loaded anew for each instance from the ui folder beside the executable; Image.FromFile
		/// throws if the file is absent.
		/// </summary>
		System.Drawing.Image imgSel = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + "/ui/selItem.PNG",true);
		Font font=new Font("Verdana", 8);
		Font fontGroup=new Font("Verdana", 6,FontStyle.Bold);
		SolidBrush brushFont=new SolidBrush(Color.Black);
		SolidBrush brushFontGroup=new SolidBrush(Color.White);
		SolidBrush brushGroup=new SolidBrush(Color.LightSteelBlue);
		Pen penSeperator=new Pen(new SolidBrush(Color.LightSteelBlue),1);
		/// <summary>
		/// The icon drawn at the entry's left, in the room the text's indent leaves.
		/// </summary>
		public Image icon;
		public ioMenuItem(MenuItem mi) {
			CloneMenu(mi);
			OwnerDraw = true;
		}
		protected override void OnDrawItem(DrawItemEventArgs e) {
			Console.WriteLine("draw");
			
			SolidBrush brush=null;
			string tmpText="";
			bool sel=false;
			bool trennLinie=false;
			bool istGroup = false;
			if (Text == "-") {
				trennLinie = true;
			}
			if (Text.StartsWith(">")) {
				istGroup = true;
				tmpText = Text.Substring(1);
				tmpText = "  " + tmpText;
			} else {
				tmpText = Text;
			}
			
			// Group entries get six leading spaces in all, so ">Files" is drawn as "      Files"
			// and clears the bar and the icon.
			tmpText = "    " + tmpText;
			
			if (!Enabled) {
				brush=new SolidBrush(Color.LightSteelBlue);
			} else if ((e.State & DrawItemState.Selected) != 0) {
				brush=new SolidBrush(Color.FromArgb(100,0,0,255));
				sel=true;
			} else {
				brush=new SolidBrush(SystemColors.Menu);
			}
			if (sel) {
				e.Graphics.DrawImage(imgSel,e.Bounds);
			} else {
				e.Graphics.FillRectangle(brush,e.Bounds);
			}
			brush.Dispose();
			// Text for selected enabled entries is drawn here, before the icon.
			if (sel && Enabled) {
				e.Graphics.DrawString(tmpText, font,brushFont, e.Bounds);
			}
			if (icon != null) {
				e.Graphics.DrawImage(icon, e.Bounds.Left + (istGroup ? 6 : 1), e.Bounds.Top + 3, 12, 12);
			}
			if (istGroup) {
				e.Graphics.FillRectangle(brushGroup,e.Bounds.Left,e.Bounds.Top,5,e.Bounds.Bottom-e.Bounds.Top);
			}
			if (trennLinie) {
				e.Graphics.DrawLine(penSeperator,new Point(e.Bounds.Left,e.Bounds.Top),new Point(e.Bounds.Right,e.Bounds.Top) );
				// Separators end here, so no text is drawn over the line.
				return;
			}
			if (!sel && Enabled) {
				e.Graphics.DrawString(tmpText, font,brushFont, e.Bounds);
			}
			if (!Enabled) {
				e.Graphics.DrawString(tmpText, fontGroup,brushFontGroup, e.Bounds);
			}
			
		}
		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			Console.WriteLine("mesure");
			// The width is fixed at 100 whatever the text's length.
			e.ItemWidth = 100;
			
			
			
			
			if (Text == "-") {
				e.ItemHeight = 1;
			} else if (!Enabled) {
				e.ItemHeight = 10;
			} else {
				e.ItemHeight = 18;
			}
			base.OnMeasureItem(e);
		}
	}
}
