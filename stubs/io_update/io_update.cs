// Stand-in for io_update.exe, the live updater that om checks at startup and starts with
// "<product> <build> <true|false>". No update server stands behind it: it reports what it was
// asked about, on the console for startup's "false" and in a message box for the menu's "true".
using System;
using System.Windows.Forms;

static class IoUpdate
{
    static void Main(string[] args)
    {
        string report = "Product " + (args.Length > 0 ? args[0] : "?") + ", build " + (args.Length > 1 ? args[1] : "?")
            + ": no update server stands behind this updater, so no update was looked for.";
        if (args.Length > 2 && args[2] == "true")
            MessageBox.Show(report, "Live update");
        else
            Console.WriteLine(report);
    }
}
