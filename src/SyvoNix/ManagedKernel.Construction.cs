/*
 * Builds the kernel by allocating native structs with CrtMemory.New, filling each through its
 * _native Construct helper, and creating the managed services and shared instances. RC_LoadSkin
 * later sets the ringtone creator's skin to the pointer that GetSPManager returns.
 */
namespace SyvoNix
{
    using System.Runtime.InteropServices;
    using BelsaTra.Utils;
    using Dialog_API;
    using TormeraComponents;

    unsafe public partial class ManagedKernel
    {
        /// <summary>
        /// Below this many free megabytes on the drive of the local data folder, the user is warned.
        /// </summary>
        const long MinFreeDiskSpaceMB = 500;

        /// <summary>
        /// Kept here so that the callback that the disk-space checker holds is not collected.
        /// </summary>
        readonly OnDiskSpaceNotificationDelegate diskSpaceNotification;

        public ManagedKernel()
        {
            tormeraInterfacesImpl = new TormeraInterfaces(this);
            tormeraInterfacesImpl.m_pTormeraManagerImpl = (TormeraManagerImpl*)CrtMemory.New(sizeof(TormeraManagerImpl));
            TormeraConfigImpl.CreateTormeraConfigImpl();
            LicenseValidatorImpl.CreateInstance();
            featuresValidatorImpl = new FeaturesValidatorImpl();
            // The features validator is published as the licence manager, so calls on
            // LicensesManager.Instance reach it.
            LicensesManager.Instance = featuresValidatorImpl;

            diskSpaceNotification = DialogAPI.Instance.showNotification;
            m_pTormeraDiskSpaceChecker = (CTormeraDiskSpaceChecker*)CrtMemory.New(sizeof(CTormeraDiskSpaceChecker));
            // For example, with 300 MB free on that drive, 300 < 500, so RestartDiskSpaceChecker
            // calls the notification.
            CTormeraDiskSpaceChecker_native.Construct(m_pTormeraDiskSpaceChecker, Marshal.GetFunctionPointerForDelegate(diskSpaceNotification),
                GenUtils.GetLocalAppDataFolder(string.Empty), MinFreeDiskSpaceMB);

            m_pCOMediator = (CCOMediator*)CrtMemory.New(sizeof(CCOMediator));
            // Construct must run before Register or Unregister, which read the disturber list
            // through its handle.
            CCOMediator_native.Construct(m_pCOMediator);
            fingerprintManager = new FingerprintManagerWrapper();
            tormeraWpfWindow = new TormeraWpfWindow();
            m_pRCInstance = (CRingtoneCreator*)CrtMemory.New(sizeof(CRingtoneCreator));
        }

        void RC_LoadSkin()
        {
            m_pRCInstance->m_pSkin = GetSPManager();
            // Keeps this kernel alive until the native write has finished.
            System.GC.KeepAlive(this);
        }
    }
}
