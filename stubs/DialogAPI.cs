// Stand-in for the front end's dialogs (WPF, which does not run here): each call writes one line
// saying what the real dialog would show.
namespace Dialog_API
{
    using System;
    using TormeraComponents;

    public class DialogAPI
    {
        public static DialogAPI Instance { get; } = new DialogAPI();

        public void featureUnavailable(EnumTormeraFeatures feature)
        {
            Console.WriteLine($"DialogAPI: would show that feature {(int)feature} is not available in the demo");
        }

        public void showLicenseDialog()
        {
            Console.WriteLine("DialogAPI: would show the licence dialog");
        }

        public void showNotification(string message)
        {
            Console.WriteLine($"DialogAPI: would show the notification: {message}");
        }
    }
}
