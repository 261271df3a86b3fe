// Stand-in for the front end's main window (WPF, which does not run here): each call writes one line
// saying what the real window would do.
using System;

public class TormeraWpfWindow
{
    public void showStationsRestrictionsDialog()
    {
        Console.WriteLine("TormeraWpfWindow: would show the radio stations restrictions dialog");
    }

    public void reloadSkin()
    {
        Console.WriteLine("TormeraWpfWindow: would reload its skin");
    }

    public void restartTormera()
    {
        Console.WriteLine("TormeraWpfWindow: would close and start the program again");
    }
}
