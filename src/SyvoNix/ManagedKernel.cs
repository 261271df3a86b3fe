/*
 * Hosts the application kernel. It holds raw pointers to many native services, the license
 * validator, a profiling helper and lazily created component wrappers. Startup callers set the
 * Main-entered time before starting dialog profiling, and they register components through
 * AddComponentDlls. Most ISyvoNix members either forward to native functions, with GC.KeepAlive
 * keeping the kernel alive during the call, or delegate to featuresValidatorImpl. The kernel
 * passes itself as the license-change listener, which lets the validator request an application
 * restart.
 */
namespace SyvoNix
{
    using System;
    using System.Collections.Generic;
    using ManagedInterfaces;
    using ManagedConfig;
    using System.Windows.Interop;
    using Microsoft.Win32;
    using BelsaTra.Utils;
    using TormeraComponents;
    using TormeraComponents.ManagedUtils;
    using BelsaTra.BaseServices.StorageServices.Internal.Exceptions;
    using BelsaTra.Math;
    using System.Windows;
    using BelsaTra.BaseServices.StorageServices;
    using BelsaTra.Dialogs.CommonDialogs;
    using TormeraComponents.TormeraSessions;
    using TormeraComponents.XMLServices.FileSystem;
    using ManagedConfig.AudiosUI;
    using Log4NetWrapperLibrary;
    using BaseServices;
    using BaseServices.LocalizationServices;
    using StarterLib;

    unsafe public partial class ManagedKernel : SyvoNixBase, IUnmanagedFeatures
    {
        #region Members

        /// <summary>
        /// Interfaces object returned under two types by GetTormeraInterfaces and
        /// GetTormeraInterfacesCollector; it also supplies the native manager pointer used by
        /// GetTormeraManager.
        /// </summary>
        private TormeraInterfaces tormeraInterfacesImpl;

        /// <summary>
        /// Validator used for license dialogs and listener registration; the members here call it
        /// without a null check.
        /// </summary>
        FeaturesValidatorImpl featuresValidatorImpl;

        //For profiling
        ProfilingHelper m_profilingHelper;

        PluginsManager.PluginsManagerComponent pluginsManagerComponent;
        EncodingProfiles.EncodingProfilesComponent encodingProfilesComponent;
        CTormeraDiskSpaceChecker* m_pTormeraDiskSpaceChecker;
        CKernelConfigListener* m_pKernelConfigListener;
        CTormeraWpfWrapper* m_pWpfWrapper;
        HWND__* tormeraWpfWindowHwnd;
        CTormeraCmdLineParser* m_pCommandLine;
        CTormeraHelp* m_pTormeraHelp;
        CCOMediator* m_pCOMediator;
        CDriverOnDemandManager* m_pDriverOnDemandManager;
        CJobSectionManager* m_pJobSectionManager;
        CLanguageSupport* m_pLanguageSupport;
        CSystemWideFlag* m_pAppRunning;
        boost.global_downloader_shared_ptr* m_pGlobalDownloaderSP;
        CUDESignalSender* m_pUDESignalSender;
        ATL.CString* invalidTempFolder;
        #endregion

        public void SetMainEnteredTime(DateTime mainEnteredDateTime, int mainEnteredTicks)
        {
            // Creates the profiling helper; StartShowDialogInitProfiling relies on this call
            // having happened first.
            m_profilingHelper = new ProfilingHelper(mainEnteredDateTime);
            this.m_ticksAtStartup = mainEnteredTicks;
        }

        public void InitDPISettings()
        {
            // The scaling style is chosen from the OS version check: XP or lower selects XP-style
            // scaling.
            GUIUtils.useWinXpStyleScaling = SyvoNixInfrastructure.isWinXpOrLower();
            System.GC.KeepAlive(this);
        }

        #region ISyvoNix Members
        public void AddComponentDlls(ICollection<ITormeraComponent> componentDlls)
        {
            // The order is CaptureCore, then EncodingProfiles, then PluginsManager unless this is
            // the TV player build, then the caller's components in enumeration order.
            tormeraComponentsList.AddComponent(new CaptureCore.CaptureCoreComponent());
            EncodingProfiles.EncodingProfilesComponent encodingProfiles = new EncodingProfiles.EncodingProfilesComponent();
            tormeraComponentsList.AddComponent(encodingProfiles);
            if (!TormeraInfo.Instance.IsTormeraTVPlayer)
            {
                // For the TV player build, pluginsManagerComponent stays null.
                pluginsManagerComponent = new PluginsManager.PluginsManagerComponent();
                tormeraComponentsList.AddComponent(pluginsManagerComponent);
            }
            foreach (ITormeraComponent component in componentDlls)
            {
                tormeraComponentsList.AddComponent(component);
            }
        }


        public void onFoldersListChange()
        {
            // Restarts the native disk-space checker so the changed folder list is picked up.
            CTormeraDiskSpaceChecker_native.RestartDiskSpaceChecker(m_pTormeraDiskSpaceChecker);
            System.GC.KeepAlive(this);
        }

        public void StartShowDialogInitProfiling()
        {
            // Throws NullReferenceException if SetMainEnteredTime has not run.
            this.m_profilingHelper.StartShowDialogProfiling();
        }

        public virtual TormeraComponents.IAudioCutter getAudioCutter()
        {
            // Created on the first call and then reused; later calls return the same instance.
            if (audioCutter == null)
            {
                audioCutter = new AudioCutterCoreManaged.CAudioCutterCoreWrapper();
            }
            return audioCutter;
        }

        public virtual TormeraComponents.IOptionsBridge getOptionsBridge()
        {
            if (optionsBridge == null)
            {
                this.optionsBridge = new COptionsBridgeWrapper();
            }
            return optionsBridge;
        }

        public virtual IFingerPrintManager getFingerPrintManager()
        {
            // Returns the field as it is, without lazy creation, so the result can be null.
            return fingerprintManager;
        }

        public virtual void registerTormeraDisturber(ICODisturberManaged disturber)
        {
            // Registration and unregistration both go through the native mediator with the same
            // disturber reference.
            CCOMediator_native.Register(m_pCOMediator, disturber);
            System.GC.KeepAlive(this);
        }

        public virtual void unregisterTormeraDisturber(ICODisturberManaged disturber)
        {
            CCOMediator_native.Unregister(m_pCOMediator, disturber);
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Private Methods
        private void SetLanguageInDll(int moduleId)
        {
            TormeraManagerImpl_native.SetLanguageInDll(this.tormeraInterfacesImpl.m_pTormeraManagerImpl, moduleId);
            System.GC.KeepAlive(this);
        }

        private CSkinParsersManager* GetSPManager()
        {
            // Returns the address of a field inside the native manager, so the pointer is valid
            // only while that manager exists.
            return &GetTormeraManager()->skinParsersManager;
        }

        TormeraManagerImpl* GetTormeraManager()
        {
            return this.tormeraInterfacesImpl.m_pTormeraManagerImpl;
        }
        #endregion

        #region ISyvoNix Members
        public override void ShowRadioStationsRestrictionsDialog()
        {
            // Does nothing until the WPF window exists.
            if (null == tormeraWpfWindow)
                return;

            tormeraWpfWindow.showStationsRestrictionsDialog();
        }

        public override ManagedInterfaces.ITormeraInterfaces GetTormeraInterfaces()
        {
            return this.tormeraInterfacesImpl;
        }

        public override ManagedInterfaces.InterfacesCollector GetTormeraInterfacesCollector()
        {
            return this.tormeraInterfacesImpl;
        }

        public override void setTormeraStateForCrashHandlerOnShutdown()
        {
            Tormera_native.SetTormeraStateForCrashHandler(BelsaTra.Tormera.TormeraState.EShuttingDown);
            System.GC.KeepAlive(this);
        }
        
        public override void registerLicenseManagerListener()
        {
            // Registers the kernel itself as the listener, so license view changes can call back
            // into it to restart.
            featuresValidatorImpl.registerLicenseChangeListener(this);
        }

        public override void showLicenseDialogOnAppStart()
        {
            featuresValidatorImpl.ShowLicenseDialogOnAppStartOrExit(true);
        }

        public override void showLicenseDialogOnAppEnd()
        {
            featuresValidatorImpl.ShowLicenseDialogOnAppStartOrExit(false);
        }

        public override void reloadSkin()
        {
            // The base reload runs before RC_LoadSkin reloads the native skin.
            base.reloadSkin();
            RC_LoadSkin();
        }

        public override void OnPingWarning()
        {
            PingUtils.OnPingWarning();
            System.GC.KeepAlive(this);
        }

        public override void OnPingError()
        {
            PingUtils.OnPingError();
            System.GC.KeepAlive(this);
        }
        #endregion

        public override void showAppStartDialog_FromDialogAPI()
        {
            // Makes the same call as showLicenseDialogOnAppStart.
            featuresValidatorImpl.ShowLicenseDialogOnAppStartOrExit(true);
        }

        public override void DumpHeapAllocs(String header)
        {
        }

        #region Private members

        bool showSplashScreen;
        bool checkForCompatibilityMode;

        CRingtoneCreator* m_pRCInstance;
        CCDWizardFeature* m_pCDWizard;
        #endregion
    }
}
