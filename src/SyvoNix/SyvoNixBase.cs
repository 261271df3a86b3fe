namespace ManagedInterfaces
{
    using System;
    using System.Collections.Generic;
    using TormeraComponents;

    /// <summary>
    /// What the front end calls on the kernel.
    /// </summary>
    public interface ISyvoNix
    {
        void ShowRadioStationsRestrictionsDialog();
        ITormeraInterfaces GetTormeraInterfaces();
        InterfacesCollector GetTormeraInterfacesCollector();
        void setTormeraStateForCrashHandlerOnShutdown();
        void registerLicenseManagerListener();
        void showLicenseDialogOnAppStart();
        void showLicenseDialogOnAppEnd();
        void reloadSkin();
        void OnPingWarning();
        void OnPingError();
        void showAppStartDialog_FromDialogAPI();
        void DumpHeapAllocs(String header);
    }

    /// <summary>
    /// The loaded components, in the order they were added.
    /// </summary>
    public class TormeraComponentsList : List<ITormeraComponent>
    {
        public void AddComponent(ITormeraComponent component)
        {
            Add(component);
        }
    }

    /// <summary>
    /// The kernel's base: the parts it holds and the main window it drives.
    /// </summary>
    public abstract class SyvoNixBase : ISyvoNix, IRSManagedLicenseManagerListener
    {
        protected int m_ticksAtStartup;
        public readonly TormeraComponentsList tormeraComponentsList = new TormeraComponentsList();
        protected IAudioCutter audioCutter;
        protected IOptionsBridge optionsBridge;
        protected IFingerPrintManager fingerprintManager;
        protected TormeraWpfWindow tormeraWpfWindow;

        public abstract void ShowRadioStationsRestrictionsDialog();
        public abstract ITormeraInterfaces GetTormeraInterfaces();
        public abstract InterfacesCollector GetTormeraInterfacesCollector();
        public abstract void setTormeraStateForCrashHandlerOnShutdown();
        public abstract void registerLicenseManagerListener();
        public abstract void showLicenseDialogOnAppStart();
        public abstract void showLicenseDialogOnAppEnd();
        public abstract void OnPingWarning();
        public abstract void OnPingError();
        public abstract void showAppStartDialog_FromDialogAPI();
        public abstract void DumpHeapAllocs(String header);

        public virtual void reloadSkin()
        {
            tormeraWpfWindow.reloadSkin();
        }

        /// <summary>
        /// A new view takes effect only after the program starts again.
        /// </summary>
        public void restartTormeraOnActiveViewChanged()
        {
            tormeraWpfWindow.restartTormera();
        }
    }
}
