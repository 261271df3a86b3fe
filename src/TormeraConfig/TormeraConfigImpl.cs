// TormeraConfigImpl.cs
using System;
using TormeraComponents;
using System.IO;
using System.Runtime.InteropServices;
using ManagedConfig;
using ManagedInterfaces;

using BelsaTra;
using SyvoNix;
using static NativeConfig;


namespace TormeraConfig
{
    /// <summary>
    /// Audio capture settings stored on the native capture instance. BindableObject supplies
    /// Notify, which this class uses only when ShowItemsInTableView actually changes.
    /// </summary>
    class CaptureAudioConfig : BindableObject, ICaptureAudioConfig, IDisposable
    {
        public CaptureAudioConfig()
        {
        }

        void Dispose_native()
        {
        }

        /// <summary>
        /// Finalize_native calls the public Dispose(), which runs Dispose(true) and then suppresses
        /// finalization. The finalizer path therefore ends in the same, empty, disposing cleanup
        /// without recursing.
        /// </summary>
        void Finalize_native()
        {
            Dispose();
        }

        public virtual bool ShowFilterBar
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_audioShowFilterBar();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_audioShowFilterBar(value);
                GC.KeepAlive(this);
            }
        }

        public virtual bool ShowItemsInTableView
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_audioShowItemsInTableView();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                // The native value is compared first, so Notify fires only when the value changes.
                // For example, setting true when it is already true writes nothing and raises no
                // notification. ShowFilterBar has no such check and never notifies.
                if (GetCaptureNativeInst().get_audioShowItemsInTableView() != value)
                {
                    GetCaptureNativeInst().set_audioShowItemsInTableView(value);
                    Notify("ShowItemsInTableView");
                }
                GC.KeepAlive(this);
            }
        }

        public virtual bool DoNotCheckForIncompatibleAppsAgain
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_doNotCheckForIncompatibleAppsAgain();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_doNotCheckForIncompatibleAppsAgain(value);
                GC.KeepAlive(this);
            }
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_native();
            }
            else
            {
                Finalize_native();
            }
        }

        /// <summary>
        /// Overrides a virtual Dispose from BindableObject and is sealed, so subclasses customise
        /// cleanup through Dispose(bool) instead.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Exposes a single read-only flag taken from the static NativeConfig.isCaptureUpdateEnabled
    /// rather than from a native instance.
    /// </summary>
    class CaptureBackendConfig : ICaptureBackendConfig, IDisposable
    {
        public CaptureBackendConfig()
        {
        }

        void Dispose_native()
        {
        }

        void Finalize_native()
        {
            Dispose();
        }

        /// <summary>
        /// Read-only with no setter. Each read queries the native function again.
        /// </summary>
        public virtual bool UpdateEnabled
        {
            get
            {
                bool retVal = NativeConfig.isCaptureUpdateEnabled();
                GC.KeepAlive(this);
                return retVal;
            }
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_native();
            }
            else
            {
                Finalize_native();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Video capture settings drawn from several sources: the MetaWebConfig singleton for sort
    /// order, static NativeConfig functions for VSync analysis, the native capture instance for
    /// most flags, and a computed file path.
    /// </summary>
    class CaptureVideoConfig : ICaptureVideoConfig, IDisposable
    {
        public CaptureVideoConfig()
        {
        }

        void Dispose_native()
        {
        }

        void Finalize_native()
        {
            Dispose();
        }

        public virtual CaptureVideoSortOrder ItemsSortOrder
        {
            get
            {
                // The stored integers are cast to the enums without a range check. A stored value
                // with no matching member produces an enum holding that raw number.
                CaptureVideoSortOrder.EProperty property = (CaptureVideoSortOrder.EProperty)MetaWebConfig.Instance.VideoItemsSortOrder_Property;
                CaptureVideoSortOrder.EDirection direction = (CaptureVideoSortOrder.EDirection)MetaWebConfig.Instance.VideoItemsSortOrder_Direction;
                // A new CaptureVideoSortOrder is built on every read and the property has no
                // setter, so changing the returned object does not write back to MetaWebConfig.
                return new CaptureVideoSortOrder(property, direction);
            }
        }

        public virtual bool VSyncAnalysis
        {
            get
            {
                bool retVal = NativeConfig.getVSyncAnalysis();
                GC.KeepAlive(this);
                return retVal;
            }
            // Writes through the static NativeConfig function, the same source the getter reads.
            set
            {
                NativeConfig.setVSyncAnalysis(value);
            }
        }

        public virtual bool ShowFilterBar
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_videoShowFilterBar();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_videoShowFilterBar(value);
            }
        }

        public virtual string QueuedRecordingStorageFilePath
        {
            get
            {
                // Built on every read: the fixed file name is appended to the local app-data
                // folder that GenUtils returns for "CaptureVideo", so the folder can differ per
                // user.
                string fileName = "QueuedRecording.xml";
                return Path.Combine(BelsaTra.Utils.GenUtils.GetLocalAppDataFolder("CaptureVideo"), fileName);
            }
        }

        /// <summary>
        /// Read-only testing switches. They can be changed only on the native side.
        /// </summary>
        public virtual bool QueuedRecordingTestingEnabled
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_queuedRecordingTestingEnabled();
                GC.KeepAlive(this);
                return retVal;
            }
        }

        public virtual int QueuedRecordingTestingTimePerTrack
        {
            get
            {
                int retVal = GetCaptureNativeInst().get_queuedRecordingTestingTimePerTrack();
                GC.KeepAlive(this);
                return retVal;
            }
        }

        public virtual bool AlwaysUseSelectedBrowser
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_alwaysUseSelectedBrowser();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_alwaysUseSelectedBrowser(value);
            }
        }

        public virtual bool FirefoxForceFullHDAddonInstalled
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_firefoxForceFullHDAddonInstalled();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_firefoxForceFullHDAddonInstalled(value);
            }
        }

        public virtual bool DoNotShowRAMLimitsWarningAgain
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_doNotShowRAMLimitsWarningAgain();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_doNotShowRAMLimitsWarningAgain(value);
            }
        }

        public virtual bool DoNotCheckForIncompatibleAppsAgain
        {
            get
            {
                bool retVal = GetCaptureNativeInst().get_doNotCheckForIncompatibleAppsAgain();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                GetCaptureNativeInst().set_doNotCheckForIncompatibleAppsAgain(value);
            }
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_native();
            }
            else
            {
                Finalize_native();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}

/// <summary>
/// Holds a raw mediator pointer given by the caller. Dispose_native is empty and nothing here frees
/// the pointer, so its lifetime stays with whoever created it.
/// </summary>
public class COMediatorWraper
    : ManagedInterfaces.ICOMediatorManaged, IDisposable
{
    unsafe ICOMediator* m_pMediator;
    unsafe ICOInitiator* m_Initiator;
    unsafe ICODisturber* m_Disturber;

    /// <summary>
    /// Stores the pointer without a null check and without taking ownership.
    /// </summary>
    public unsafe COMediatorWraper(ICOMediator* mediator)
    {
        m_pMediator = mediator;
    }

    void Dispose_native()
    {
    }


    #region IDisposable Members

    /// <summary>
    /// Dispose function.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only explicit disposal reaches Dispose_native. The class has no finalizer that would
        // pass false.
        if (disposing)
        {
            Dispose_native();
        }
    }

    /// <summary>
    /// Dispose function.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    #endregion
}

namespace TormeraConfig
{

    /// <summary>
    /// General settings. Most members forward to static NativeConfig functions, while getTempFolder
    /// returns a field held in this object.
    /// </summary>
    class CommonConfig : ICommonConfig
    {
        string tempFolder;

        public virtual string getTempFolder()
        {

            return tempFolder;
        }


        public virtual bool getShowPinCategoriesWarningMessage()
        {
            bool retVal = NativeConfig.getShowPinCategoriesWarningMessage();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setShowPinCategoriesWarningMessage([MarshalAs(UnmanagedType.U1)] bool b)
        {
            NativeConfig.setShowPinCategoriesWarningMessage(b);
            GC.KeepAlive(this);

        }

        /// <summary>
        /// Read-only here. The value comes from NativeConfig on every call.
        /// </summary>
        public virtual int getForcedMainWndMinHeight()
        {
            int retVal = NativeConfig.getForcedMainWndMinHeight();
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Read and write both go through static NativeConfig accessors. GC.KeepAlive(this) follows
        /// each call, as in the other members of this class.
        /// </summary>
        public virtual bool ShowLegalWarning_MusicWishes
        {
            get
            {
                bool retVal = NativeConfig.get_ShowLegalWarning_MusicWishes();
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                NativeConfig.set_ShowLegalWarning_MusicWishes(value);
                GC.KeepAlive(this);

            }
        }
    }
}
/// <summary>
/// Top-level configuration object. It holds the native settings pointer, registers a native
/// listener for its own lifetime, and hands out the sub-configuration objects. The common config is
/// created eagerly in the constructor, while the others are created on first request and reused
/// afterwards.
/// </summary>
public class TormeraConfigImpl : RSConfigWrapper, IDisposable
{
    unsafe RSConfig* m_pRSConfig;
    ICommonConfig commonConfig;
    IAutoRipConfig m_autoRipConfig;
    ICaptureBackendConfig m_captureBackendConfig;
    ICaptureAudioConfig m_captureAudioConfig;
    ICaptureVideoConfig m_captureVideoConfig;
    /// <summary>
    /// Owned by this object: allocated and registered in the constructor, unregistered and freed in
    /// Finalize_native.
    /// </summary>
    unsafe CDummyRSConfigListener* m_pListener;

    /// <summary>
    /// Has no access modifier, so it is private, and instances come only from
    /// CreateTormeraConfigImpl.
    /// </summary>
    unsafe TormeraConfigImpl()
    {
        commonConfig = new TormeraConfig.CommonConfig();
        m_pRSConfig = NativeConfig.Settings;
        // The listener memory is allocated before registration, so the pointer handed to
        // AddListener points at a live block.
        m_pListener = (CDummyRSConfigListener*)CrtMemory.New(sizeof(CDummyRSConfigListener));
        Clrdll.RSConfig_RSConfig_AddListener((IRSConfigListener*)m_pListener);
    }

    /// <summary>
    /// Each call builds a new instance and replaces Instance. A previous instance is not disposed
    /// here and keeps its listener registered until it is disposed.
    /// </summary>
    public static RSConfigWrapper CreateTormeraConfigImpl()
    {
        Instance = new TormeraConfigImpl();
        return Instance;
    }

    #region IDisposable Members

    /// <summary>
    /// Both branches end in Finalize_native, because Dispose_native only calls it. Explicit
    /// disposal and finalization therefore do the same unregister-and-free work.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            Dispose_native();
        }
        else
        {
            Finalize_native();
        }
    }

    public sealed override void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    #endregion

    void Dispose_native()
    {
        Finalize_native();
    }

    /// <summary>
    /// The listener is removed from the native config before its memory is freed, so the native
    /// side holds no pointer to a freed block. Nulling the field makes a repeated call skip the
    /// delete.
    /// </summary>
    unsafe void Finalize_native()
    {
        Clrdll.RSConfig_RSConfig_RemoveListener((IRSConfigListener*)m_pListener);
        if (m_pListener != null)
        {
            Kernel32.delete(m_pListener);
            m_pListener = null;
        }

        GC.KeepAlive(this);
    }


    public override ICommonConfig getCommonConfig()
    {
        return commonConfig;
    }

    /// <summary>
    /// The first call creates the object and later calls return the same instance. The other
    /// capture getters below follow the same pattern.
    /// </summary>
    public override IAutoRipConfig getAutoRipConfig()
    {
        if (m_autoRipConfig == null) m_autoRipConfig = new TormeraConfig.AutoRipConfig();
        return m_autoRipConfig;
    }

    public override ICaptureBackendConfig getCaptureBackendConfig()
    {
        if (m_captureBackendConfig == null) m_captureBackendConfig = new TormeraConfig.CaptureBackendConfig();
        return m_captureBackendConfig;
    }

    public override ICaptureAudioConfig getCaptureAudioConfig()
    {
        if (m_captureAudioConfig == null) m_captureAudioConfig = new TormeraConfig.CaptureAudioConfig();
        return m_captureAudioConfig;
    }

    public override ICaptureVideoConfig getCaptureVideoConfig()
    {
        if (m_captureVideoConfig == null) m_captureVideoConfig = new TormeraConfig.CaptureVideoConfig();
        return m_captureVideoConfig;
    }

    /// <summary>
    /// Returns the NativeConfig.Settings pointer captured in the constructor as an IntPtr. It is
    /// not re-read if Settings changes later.
    /// </summary>
    public override unsafe IntPtr getUnmanagedRSConfig()
    {
        return (IntPtr)m_pRSConfig;
    }



}


class LicenseValidatorImpl : LicenseValidator
{
    /// <summary>
    /// The new modifier hides the base CreateInstance. Calling it through LicenseValidatorImpl sets
    /// the shared Instance to this subclass, replacing any earlier value.
    /// </summary>
    public static new void CreateInstance()
    {
        LicenseValidator.Instance = new LicenseValidatorImpl();
    }
}


public partial class TormeraHttpProxy : ITormeraHttpProxy
{
    /// <summary>
    /// Stored as given and returned as is. It is null until the Credentials setter assigns it.
    /// </summary>
    System.Net.ICredentials credentials;
    string currentTormeraProxyString;
    System.Uri currentTormeraProxyUri;
    int requestsCounter;
    /// <summary>
    /// Starts at zero in the constructor. It is kept with the other proxy fields for
    /// EnsureProxyIsRecentEnough to use.
    /// </summary>
    ulong lastProxyCheck;


    /// <summary>
    /// All fields are reset before EnsureProxyIsRecentEnough runs, so the first check starts from
    /// an empty proxy string, a null URI, a zero counter and lastProxyCheck = 0.
    /// </summary>
    public TormeraHttpProxy()
    {
        credentials = null;
        requestsCounter = 0;
        currentTormeraProxyString = string.Empty;
        currentTormeraProxyUri = null;
        lastProxyCheck = 0;
        EnsureProxyIsRecentEnough();
    }

    public virtual System.Net.ICredentials Credentials
    {
        get { return credentials; }
        set { credentials = value; }
    }


    /// <summary>
    /// EnsureProxyIsRecentEnough runs on every call before the field is read, so the string
    /// returned is whatever that check leaves in currentTormeraProxyString.
    /// </summary>
    public virtual string getHttpProxyValue()
    {
        EnsureProxyIsRecentEnough();
        return currentTormeraProxyString;
    }
}
namespace SyvoNix
{




    /// <summary>
    /// Shared registry of service interfaces. Only the kernel interface is supplied at
    /// construction, and the others start as null until their setters are called, so a getter
    /// returns null for any service not yet registered.
    /// </summary>
    public class TormeraInterfaces : ITormeraInterfaces, ManagedInterfaces.InterfacesCollector
    {
        public unsafe TormeraManagerImpl* m_pTormeraManagerImpl;
        public ManagedInterfaces.ISyvoNix syvoNixInterface;
        public PostProcessing.IPostProcessing postProcessingInterface;
        public CaptureCore.ICaptureCoreManaged captureCoreManagedInterface;
        public ManagedInterfaces.IMediaDetector mediaDetector;
        public Converter.IConverterTrackCollectionAdder converterTrackCollectionAdder;
        public Converter.IConverterService converterService;
        public ManagedInterfaces.IAdaptiveStreamingJoiner adaptiveStreamingJoiner;

        /// <summary>
        /// Only kernel is taken here. Every other field is explicitly set to null, so getters are
        /// safe to call before registration but return null.
        /// </summary>
        public unsafe TormeraInterfaces(ISyvoNix kernel)
        {
            syvoNixInterface = kernel;
            m_pTormeraManagerImpl = null;
            postProcessingInterface = null;
            captureCoreManagedInterface = null;
            converterTrackCollectionAdder = null;
            converterService = null;
            adaptiveStreamingJoiner = null;
            mediaDetector = null;
        }


        /// <summary>
        /// The manager pointer is exposed as an IntPtr and is null unless m_pTormeraManagerImpl
        /// has been assigned from outside.
        /// </summary>
        public virtual unsafe IntPtr getTormeraManager()
        {
            return (IntPtr)m_pTormeraManagerImpl;
        }
        public virtual ISyvoNix getSyvoNix()
        {
            return syvoNixInterface;
        }

        public virtual PostProcessing.IPostProcessing getPostProcessing()
        {
            return postProcessingInterface;
        }

        public virtual CaptureCore.ICaptureCoreManaged getCaptureCoreManaged()
        {
            return captureCoreManagedInterface;
        }

        public virtual IMediaDetector getMediaDetector()
        {
            return mediaDetector;
        }

        public virtual Converter.IConverterTrackCollectionAdder getConverterTrackCollectionAdder()
        {
            return converterTrackCollectionAdder;
        }

        public virtual Converter.IConverterService getConverterService()
        {
            return converterService;
        }

        public virtual IAdaptiveStreamingJoiner getAdaptiveStreamingJoiner()
        {
            return adaptiveStreamingJoiner;
        }

        /// <summary>
        /// The setters replace the stored reference without checks. Passing null clears a
        /// registration, and setting again overwrites the earlier service.
        /// </summary>
        public virtual void setPostProcessing(PostProcessing.IPostProcessing postProcessing)
        {
            postProcessingInterface = postProcessing;
        }

        public virtual void setCaptureCoreManaged(CaptureCore.ICaptureCoreManaged captureCoreManaged)
        {
            captureCoreManagedInterface = captureCoreManaged;
        }

        public virtual void setMediaDetector(IMediaDetector mediaDetector)
        {
            this.mediaDetector = mediaDetector;
        }

        public virtual void setConverterTrackCollectionAdder(Converter.IConverterTrackCollectionAdder converterTrackCollectionAdder)
        {
            this.converterTrackCollectionAdder = converterTrackCollectionAdder;
        }

        public virtual void setConverterService(Converter.IConverterService converterService)
        {
            this.converterService = converterService;
        }

        public virtual void setAdaptiveStreamingJoiner(IAdaptiveStreamingJoiner value)
        {
            adaptiveStreamingJoiner = value;
        }
    }
}
