// The declarations that the kernel's files name: namespaces they only import, the native objects they
// only point to, and the interfaces and components that the program's other modules would hold.
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TormeraComponents.OnlineMusicBrowse { }
namespace TormeraComponents.XMLServices.FileSystem { }
namespace TormeraComponents.MetadataServices { }
namespace TormeraComponents.MusicStore { }
namespace TormeraComponents.MetadataAttachment { }
namespace BelsaTra.BaseServices.Storage.Internal { }
namespace BelsaTra.BaseServices.Storage.Access { }
namespace BelsaTra.BaseServices.StorageServices { }
namespace BelsaTra.BaseServices.StorageServices.Internal.Exceptions { }
namespace BelsaTra.Math { }
namespace BelsaTra.Dialogs.CommonDialogs { }
namespace ManagedConfig.AudiosUI { }
namespace Log4NetWrapperLibrary { }
namespace BaseServices.LocalizationServices { }
namespace StarterLib { }

/// <summary>
/// The C runtime's allocator: native objects live in unmanaged, zeroed memory.
/// </summary>
public static unsafe class CrtMemory
{
    /// <summary>
    /// Returns memory filled with zeros, so every field of a native object made with it starts as
    /// zero, false or a null pointer; the long size is converted to nuint for NativeMemory.
    /// </summary>
    public static void* New(long size)
    {
        return NativeMemory.AllocZeroed((nuint)size);
    }

    /// <summary>
    /// Only the pointer is used, not the size, and the pointer must come from New, since
    /// NativeMemory.Free releases what NativeMemory allocated.
    /// </summary>
    public static void Delete(void* p, long size)
    {
        NativeMemory.Free(p);
    }
}

public static unsafe class Kernel32
{
    /// <summary>
    /// Frees with NativeMemory, the same as CrtMemory.Delete, so it takes pointers from
    /// CrtMemory.New.
    /// </summary>
    public static void delete(void* p)
    {
        NativeMemory.Free(p);
    }
}

/// <summary>
/// These structs have no fields; code uses them only as the types that pointers point to, as Clrdll
/// does with IRSConfigListener.
/// </summary>
public struct CKernelConfigListener { }
public struct CTormeraWpfWrapper { }
public struct HWND__ { }
public struct CTormeraCmdLineParser { }
public struct CTormeraHelp { }
public struct CDriverOnDemandManager { }
public struct CJobSectionManager { }
public struct CLanguageSupport { }
public struct CSystemWideFlag { }
public struct CUDESignalSender { }
public struct CCDWizardFeature { }
public struct CFingerprintManager { }
public struct ITormeraManager { }
public struct ICOMediator { }
public struct ICOInitiator { }
public struct ICODisturber { }
public struct IRSConfigListener { }
public struct CDummyRSConfigListener { }
public struct IMovieSubtitlesFinder { }
public struct IMovieSubtitlesSynchronizer { }

namespace ATL
{
    /// <summary>
    /// Empty, like the native structs above, and used the same way.
    /// </summary>
    public struct CString { }
}

namespace ManagedInterfaces
{
    /// <summary>
    /// Given to the licence manager, which keeps it in a GCHandle in its listener slot until
    /// another listener or null replaces it.
    /// </summary>
    public interface IRSManagedLicenseManagerListener
    {
        void restartTormeraOnActiveViewChanged();
    }

    /// <summary>
    /// getTormeraManager hands out the native manager as a raw pointer, while every other getter
    /// returns a managed interface.
    /// </summary>
    public interface ITormeraInterfaces
    {
        IntPtr getTormeraManager();
        ISyvoNix getSyvoNix();
        PostProcessing.IPostProcessing getPostProcessing();
        CaptureCore.ICaptureCoreManaged getCaptureCoreManaged();
        IMediaDetector getMediaDetector();
        Converter.IConverterTrackCollectionAdder getConverterTrackCollectionAdder();
        Converter.IConverterService getConverterService();
        IAdaptiveStreamingJoiner getAdaptiveStreamingJoiner();
    }

    /// <summary>
    /// Each setter here matches one getter of ITormeraInterfaces; the tormera manager and SyvoNix
    /// have getters but no setters.
    /// </summary>
    public interface InterfacesCollector
    {
        void setPostProcessing(PostProcessing.IPostProcessing postProcessing);
        void setCaptureCoreManaged(CaptureCore.ICaptureCoreManaged captureCoreManaged);
        void setMediaDetector(IMediaDetector mediaDetector);
        void setConverterTrackCollectionAdder(Converter.IConverterTrackCollectionAdder converterTrackCollectionAdder);
        void setConverterService(Converter.IConverterService converterService);
        void setAdaptiveStreamingJoiner(IAdaptiveStreamingJoiner value);
    }

    public interface ICOMediatorManaged { }
    public interface ICODisturberManaged { }
    public interface IMediaDetector { }
    public interface IAdaptiveStreamingJoiner { }
    public interface IUnmanagedFeatures { }
}

namespace TormeraComponents
{
    /// <summary>
    /// Each setting is a Get/Set pair of one type: the retry count, resolution and recordings
    /// number are int, the frame rate double, trim silence and frame-rate autodetection bool.
    /// </summary>
    public interface IOptionsBridge
    {
        void SignOut();
        bool IsTrimSilenceEnabled();
        void SetTrimSilence(bool newValue);
        int GetRetryDownloadCount();
        void SetRetryDownloadCount(int newValue);
        int GetVideoResolution();
        void SetVideoResolution(int newValue);
        int GetSimultaneousRecordingsNr();
        void SetSimultaneousRecordingsNr(int newValue);
        double GetVideoFps();
        void SetVideoFps(double newValue);
        bool GetVideoFPSAutodetection();
        void SetVideoFPSAutodetection(bool newValue);
    }

    /// <summary>
    /// The two isFeatureAllowed overloads differ only in the owner Window parameter.
    /// </summary>
    public interface IFeaturesValidator
    {
        bool isFeatureAllowed(EnumTormeraFeatures feature, bool showLicenseDlg, Window owner);
        bool isFeatureAllowed(EnumTormeraFeatures feature, bool showLicenseDlg);
        bool isFeatureVisible(EnumTormeraFeatures feature);
        bool isFeatureLimited(EnumTormeraFeatures feature);
        void incrementDemoCounter(EnumTormeraFeatures feature, int value, bool showLicenseDlg);
        int getFeatureTimeLimit(EnumTormeraFeatures feature, bool silent);
        int getFeatureSizeLimit(EnumTormeraFeatures feature, bool silent);
        void onLimitExceeded(EnumTormeraFeatures feature);
    }

    public interface ITormeraHttpProxy
    {
        /// <summary>
        /// Read and written, so a caller can change the credentials after the proxy is made;
        /// getHttpProxyValue returns the proxy as a string.
        /// </summary>
        System.Net.ICredentials Credentials { get; set; }
        string getHttpProxyValue();
    }

    /// <summary>
    /// Marker types with no members, named only as types by other declarations.
    /// </summary>
    public interface IEqualizerBusinessLogic { }
    public class EqualizerDataModel { }
    public interface IFingerPrintManager { }
    public interface ISubtitlesAutotagger { }
    public interface IAudioCutter { }
    public interface ITormeraComponent { }
    /// <summary>
    /// The enum declares no members, so features are named by casting an int, as the example does
    /// with (EnumTormeraFeatures)1.
    /// </summary>
    public enum EnumTormeraFeatures { }
}

namespace ManagedConfig
{
    /// <summary>
    /// Mixes get/set methods with a property: ShowLegalWarning_MusicWishes is the one value read
    /// and written as a property, and the forced minimum height can only be read.
    /// </summary>
    public interface ICommonConfig
    {
        string getTempFolder();
        bool getShowPinCategoriesWarningMessage();
        void setShowPinCategoriesWarningMessage(bool b);
        int getForcedMainWndMinHeight();
        bool ShowLegalWarning_MusicWishes { get; set; }
    }

    public interface ICaptureAudioConfig
    {
        bool ShowFilterBar { get; set; }
        bool ShowItemsInTableView { get; set; }
        bool DoNotCheckForIncompatibleAppsAgain { get; set; }
    }

    public interface ICaptureBackendConfig
    {
        /// <summary>
        /// Read-only: there is no setter through this interface.
        /// </summary>
        bool UpdateEnabled { get; }
    }

    /// <summary>
    /// ItemsSortOrder and the queued-recording values can only be read; the other flags are read
    /// and written.
    /// </summary>
    public interface ICaptureVideoConfig
    {
        TormeraComponents.CaptureVideoSortOrder ItemsSortOrder { get; }
        bool VSyncAnalysis { get; set; }
        bool ShowFilterBar { get; set; }
        string QueuedRecordingStorageFilePath { get; }
        bool QueuedRecordingTestingEnabled { get; }
        int QueuedRecordingTestingTimePerTrack { get; }
        bool AlwaysUseSelectedBrowser { get; set; }
        bool FirefoxForceFullHDAddonInstalled { get; set; }
        bool DoNotShowRAMLimitsWarningAgain { get; set; }
        bool DoNotCheckForIncompatibleAppsAgain { get; set; }
    }

    /// <summary>
    /// For each of MP3 and AAC there is a minimum bitrate and an enable flag, once for browsing and
    /// once for mass ripping; RSConfig carries a get_/set_ pair for each of these values.
    /// </summary>
    public interface IRadioStationsRestrictionsCfg
    {
        int getCurrentSettingsView();
        void setCurrentSettingsView(int settings);
        int getRadioSettingsSimpleMode();
        void setRadioSettingsSimpleMode(int value);
        int getMinMP3BrowseBitrate();
        int getMinAACBrowseBitrate();
        void setMinMP3BrowseBitrate(int bitrate);
        void setMinAACBrowseBitrate(int bitrate);
        bool getEnableMP3Browse();
        bool getEnableAACBrowse();
        void setEnableMP3Browse(bool b);
        void setEnableAACBrowse(bool b);
        int getMinMP3MassRippingBitrate();
        int getMinAACMassRippingBitrate();
        void setMinMP3MassRippingBitrate(int bitrate);
        void setMinAACMassRippingBitrate(int bitrate);
        bool getEnableMP3MassRipping();
        bool getEnableAACMassRipping();
        void setEnableMP3MassRipping(bool b);
        void setEnableAACMassRipping(bool b);
        int getShowMultiStreamsFilter();
        void setShowMultiStreamsFilter(int multi);
        int getBrowsingSongDetectionRate();
        void setBrowsingSongDetectionRate(int rate);
        int getMassRippingSongDetectionRate();
        void setMassRippingSongDetectionRate(int rate);
        bool getBrowsingRecordabilityStationsCompleteSongs();
        void setBrowsingRecordabilityStationsCompleteSongs(bool b);
        bool getMassRippingRecordabilityStationsCompleteSongs();
        void setMassRippingRecordabilityStationsCompleteSongs(bool b);
        void setShowBlackListedStations(bool b);
        bool getShowBlackListedStations();
    }

    public interface IRadioLeftSideRestrictionConfig
    {
        /// <summary>
        /// Plain int get/set pair, kept in RSConfig's columnView.
        /// </summary>
        int getColumnView();
        void setColumnView(int colCnt);
    }

    /// <summary>
    /// No members; AutoRipConfig below implements it without adding any.
    /// </summary>
    public interface IAutoRipConfig { }
}

namespace TormeraConfig
{
    /// <summary>
    /// Internal to its assembly, so outside code can only reach it as IAutoRipConfig.
    /// </summary>
    class AutoRipConfig : ManagedConfig.IAutoRipConfig { }
}

namespace PostProcessing
{
    public interface IPostProcessing { }
}

namespace CaptureCore
{
    public interface ICaptureCoreManaged { }
    /// <summary>
    /// Each of these component classes declares no members and takes part only as an
    /// ITormeraComponent, the type that AddComponentDlls gets a list of.
    /// </summary>
    public class CaptureCoreComponent : TormeraComponents.ITormeraComponent { }
}

namespace Converter
{
    public interface IConverterTrackCollectionAdder { }
    public interface IConverterService { }
}

namespace EncodingProfiles
{
    public class EncodingProfilesComponent : TormeraComponents.ITormeraComponent { }
}

namespace PluginsManager
{
    public class PluginsManagerComponent : TormeraComponents.ITormeraComponent { }
}

namespace AudioCutterCoreManaged
{
    /// <summary>
    /// Implements IAudioCutter, not ITormeraComponent, so it cannot go into that list.
    /// </summary>
    public class CAudioCutterCoreWrapper : TormeraComponents.IAudioCutter { }
}
