// Stand-in for the session with the program's server, which cannot be had here: it writes the
// request it was given.
namespace TormeraComponents.TormeraSessions
{
    using System;

    public class TormeraSessionBase
    {
        public enum NewSessionRequestReason { LicenseChanged }
    }

    public class TormeraSession : TormeraSessionBase
    {
        public static TormeraSession Instance { get; } = new TormeraSession();

        public void createNewSession(object account, bool force, object sessionData, NewSessionRequestReason reason)
        {
            Console.WriteLine($"TormeraSession: would ask the server for a new session (force: {force}, reason: {reason})");
        }
    }
}
