/*
 * Exposes a static entry point that installs the native crash handlers through Tormera_native.
 */
namespace SyvoNix
{
    using BelsaTra.BaseServices.StorageServices;

    public class SetupCrashHandlerManagedWrapper 
    {
        public static void InstallCrashHandlers()
        {
            Tormera_native.InstallCrashHandlers();
        }
    }
}
