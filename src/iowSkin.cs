using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using om;

namespace iowSkin
{
    /// <summary>
    /// Loads the tray menu's icons 00.png, 01.png, ... from a folder, so trayIcons[NN] is icon NN.
    /// </summary>
    public class ioMenuIconProvider
    {
        public Image[] trayIcons;

        public ioMenuIconProvider(string folder)
        {
            List<Image> icons = new List<Image>();
            for (int n = 0; File.Exists(folder + n.ToString("00") + ".png"); n++)
            {
                icons.Add(Image.FromFile(folder + n.ToString("00") + ".png"));
            }
            trayIcons = icons.ToArray();
        }
    }

    /// <summary>
    /// Skins a menu: every entry is handed to an owner-drawn ioMenuItem. A leading "$NN" picks
    /// icon NN and a leading "&lt;" (a group header) is dropped from the text; "&gt;" and "-" stay for
    /// ioMenuItem.
    /// </summary>
    public class ioMenuItems
    {
        public ioMenuItems(Menu menu, Image[] trayIcons)
        {
            for (int n = 0; n < menu.MenuItems.Count; n++)
            {
                ioMenuItem item = new ioMenuItem(menu.MenuItems[n]);
                if (item.Text.StartsWith("$"))
                {
                    item.icon = trayIcons[int.Parse(item.Text.Substring(1, 2))];
                    item.Text = item.Text.Substring(3);
                }
                item.Text = item.Text.TrimStart('<');
                menu.MenuItems.RemoveAt(n);
                menu.MenuItems.Add(n, item);
            }
        }
    }
}
