// The settings: one native RSConfig, read from a JSON file in the local data folder at first use and
// written back when a value is set; a value missing from the file is the field's default.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using static NativeConfig;

/// <summary>
/// The native settings store.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct RSConfig
{
    /// <summary>
    /// Fields, not properties, because the file format serializes fields by name: each field name
    /// is the JSON key, so renaming one leaves an existing file's value for it unread and the field
    /// stays at its default.
    /// </summary>
    public int currentSettingsView, radioSettingsSimpleMode, minMP3BrowseBitrate, minAACBrowseBitrate,
        minMP3MassRippingBitrate, minAACMassRippingBitrate, showMultiStreamsFilter, browsingSongDetectionRate,
        massRippingSongDetectionRate, columnView, forcedMainWndMinHeight, retryDownloadCount, videoResolution,
        tormeraView, visibleTabs, videoItemsSortOrder_Property, videoItemsSortOrder_Direction;
    /// <summary>
    /// A flag missing from the file reads as false, since the struct starts as default before the
    /// file is parsed.
    /// </summary>
    public bool enableMP3Browse, enableAACBrowse, enableMP3MassRipping, enableAACMassRipping,
        browsingRecordabilityStationsCompleteSongs, massRippingRecordabilityStationsCompleteSongs,
        showBlackListedStations, captureUpdateEnabled, vSyncAnalysis, showPinCategoriesWarningMessage,
        showLegalWarning_MusicWishes, trimSilence, videoFPSAutodetection;
    public double videoFps;
    /// <summary>
    /// Unsigned, unlike the int that IOptionsBridge uses for the same number.
    /// </summary>
    public uint simultaneousRecordingsNr;
    /// <summary>
    /// Held by value, so it is written into the same file as a nested JSON object.
    /// </summary>
    public CaptureConfig capture;

    /// <summary>
    /// Getters read the field; setters go through Store, which also rewrites the file. A setter
    /// only reaches the file when called on the struct in native memory, as through
    /// GetNativeInst(); on a copy, the copy changes but Store serializes the unchanged native
    /// settings.
    /// </summary>
    public int get_currentSettingsView() { return currentSettingsView; }
    public void set_currentSettingsView(int value) { Store(ref currentSettingsView, value); }
    public int get_radioSettingsSimpleMode() { return radioSettingsSimpleMode; }
    public void set_radioSettingsSimpleMode(int value) { Store(ref radioSettingsSimpleMode, value); }
    public int get_minMP3BrowseBitrate() { return minMP3BrowseBitrate; }
    public void set_minMP3BrowseBitrate(int value) { Store(ref minMP3BrowseBitrate, value); }
    public int get_minAACBrowseBitrate() { return minAACBrowseBitrate; }
    public void set_minAACBrowseBitrate(int value) { Store(ref minAACBrowseBitrate, value); }
    public bool get_enableMP3Browse() { return enableMP3Browse; }
    public void set_enableMP3Browse(bool value) { Store(ref enableMP3Browse, value); }
    public bool get_enableAACBrowse() { return enableAACBrowse; }
    public void set_enableAACBrowse(bool value) { Store(ref enableAACBrowse, value); }
    public int get_minMP3MassRippingBitrate() { return minMP3MassRippingBitrate; }
    public void set_minMP3MassRippingBitrate(int value) { Store(ref minMP3MassRippingBitrate, value); }
    public int get_minAACMassRippingBitrate() { return minAACMassRippingBitrate; }
    public void set_minAACMassRippingBitrate(int value) { Store(ref minAACMassRippingBitrate, value); }
    public bool get_enableMP3MassRipping() { return enableMP3MassRipping; }
    public void set_enableMP3MassRipping(bool value) { Store(ref enableMP3MassRipping, value); }
    public bool get_enableAACMassRipping() { return enableAACMassRipping; }
    public void set_enableAACMassRipping(bool value) { Store(ref enableAACMassRipping, value); }
    public int get_showMultiStreamsFilter() { return showMultiStreamsFilter; }
    public void set_showMultiStreamsFilter(int value) { Store(ref showMultiStreamsFilter, value); }
    public int get_browsingSongDetectionRate() { return browsingSongDetectionRate; }
    public void set_browsingSongDetectionRate(int value) { Store(ref browsingSongDetectionRate, value); }
    public int get_massRippingSongDetectionRate() { return massRippingSongDetectionRate; }
    public void set_massRippingSongDetectionRate(int value) { Store(ref massRippingSongDetectionRate, value); }
    public bool get_browsingRecordabilityStationsCompleteSongs() { return browsingRecordabilityStationsCompleteSongs; }
    public void set_browsingRecordabilityStationsCompleteSongs(bool value) { Store(ref browsingRecordabilityStationsCompleteSongs, value); }
    public bool get_massRippingRecordabilityStationsCompleteSongs() { return massRippingRecordabilityStationsCompleteSongs; }
    public void set_massRippingRecordabilityStationsCompleteSongs(bool value) { Store(ref massRippingRecordabilityStationsCompleteSongs, value); }
    public bool get_showBlackListedStations() { return showBlackListedStations; }
    public void set_showBlackListedStations(bool value) { Store(ref showBlackListedStations, value); }
    public int get_columnView() { return columnView; }
    public void set_columnView(int value) { Store(ref columnView, value); }
}

/// <summary>
/// The native capture settings, kept inside RSConfig.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CaptureConfig
{
    /// <summary>
    /// Lives inside RSConfig.capture, so it is saved and loaded together with the rest of the
    /// settings.
    /// </summary>
    public bool audioShowFilterBar, audioShowItemsInTableView, doNotCheckForIncompatibleAppsAgain, videoShowFilterBar,
        queuedRecordingTestingEnabled, alwaysUseSelectedBrowser, firefoxForceFullHDAddonInstalled, doNotShowRAMLimitsWarningAgain;
    public int queuedRecordingTestingTimePerTrack;

    /// <summary>
    /// Same rule as RSConfig: call these on the ref from GetCaptureNativeInst(), or the change does
    /// not reach the file.
    /// </summary>
    public bool get_audioShowFilterBar() { return audioShowFilterBar; }
    public void set_audioShowFilterBar(bool value) { Store(ref audioShowFilterBar, value); }
    public bool get_audioShowItemsInTableView() { return audioShowItemsInTableView; }
    public void set_audioShowItemsInTableView(bool value) { Store(ref audioShowItemsInTableView, value); }
    public bool get_doNotCheckForIncompatibleAppsAgain() { return doNotCheckForIncompatibleAppsAgain; }
    public void set_doNotCheckForIncompatibleAppsAgain(bool value) { Store(ref doNotCheckForIncompatibleAppsAgain, value); }
    public bool get_videoShowFilterBar() { return videoShowFilterBar; }
    public void set_videoShowFilterBar(bool value) { Store(ref videoShowFilterBar, value); }
    /// <summary>
    /// The queued-recording testing values have getters only; they change only through the file or
    /// direct field access.
    /// </summary>
    public bool get_queuedRecordingTestingEnabled() { return queuedRecordingTestingEnabled; }
    public int get_queuedRecordingTestingTimePerTrack() { return queuedRecordingTestingTimePerTrack; }
    public bool get_alwaysUseSelectedBrowser() { return alwaysUseSelectedBrowser; }
    public void set_alwaysUseSelectedBrowser(bool value) { Store(ref alwaysUseSelectedBrowser, value); }
    public bool get_firefoxForceFullHDAddonInstalled() { return firefoxForceFullHDAddonInstalled; }
    public void set_firefoxForceFullHDAddonInstalled(bool value) { Store(ref firefoxForceFullHDAddonInstalled, value); }
    public bool get_doNotShowRAMLimitsWarningAgain() { return doNotShowRAMLimitsWarningAgain; }
    public void set_doNotShowRAMLimitsWarningAgain(bool value) { Store(ref doNotShowRAMLimitsWarningAgain, value); }
}

public static unsafe class NativeConfig
{
    /// <summary>
    /// Null until the first read; after that it points at the single native copy that every
    /// accessor shares.
    /// </summary>
    static RSConfig* s_pConfig;
    /// <summary>
    /// IncludeFields is needed because System.Text.Json skips public fields by default: without it
    /// the file would hold {} and reading would leave every value at default.
    /// </summary>
    static readonly JsonSerializerOptions fileFormat = new JsonSerializerOptions { IncludeFields = true };

    static string FilePath
    {
        // Calling GenUtils each time makes sure the folder exists before a read or write.
        get { return Path.Combine(BelsaTra.Utils.GenUtils.GetLocalAppDataFolder("Settings"), "RSConfig.json"); }
    }

    internal static RSConfig* Settings
    {
        // The first access loads the file; later ones return the same pointer without reading
        // again.
        get { return s_pConfig != null ? s_pConfig : ReadSettingsFile(); }
    }

    /// <summary>
    /// Reads the settings file into the native settings, allocated at the first read.
    /// </summary>
    internal static RSConfig* ReadSettingsFile()
    {
        // Allocated once and reused, so calling ReadSettingsFile again reloads into the same
        // memory and pointers taken earlier stay valid.
        if (s_pConfig == null)
            s_pConfig = (RSConfig*)CrtMemory.New(sizeof(RSConfig));
        string path = FilePath;
        *s_pConfig = File.Exists(path) ? JsonSerializer.Deserialize<RSConfig>(File.ReadAllText(path), fileFormat) : default;
        return s_pConfig;
    }

    /// <summary>
    /// field must be a ref into *Settings: the whole settings struct, not just the changed field,
    /// is serialized and written over the file. For example, set_ShowLegalWarning_MusicWishes(true)
    /// sets that field, then writes a file holding every int, bool, double and the nested capture
    /// object.
    /// </summary>
    internal static void Store<T>(ref T field, T value)
    {
        field = value;
        // Settings loads the file first if nothing has been read yet, so the write does not start
        // from an unallocated pointer.
        File.WriteAllText(FilePath, JsonSerializer.Serialize(*Settings, fileFormat));
    }

    /// <summary>
    /// Returns a ref, not a copy, so callers such as CommonConfig and the options bridge change
    /// native memory directly and pass that ref on to Store.
    /// </summary>
    public static ref RSConfig GetNativeInst() { return ref *Settings; }
    /// <summary>
    /// A ref into the capture part of the same native struct.
    /// </summary>
    public static ref CaptureConfig GetCaptureNativeInst() { return ref Settings->capture; }
    public static bool isCaptureUpdateEnabled() { return Settings->captureUpdateEnabled; }
    public static bool getVSyncAnalysis() { return Settings->vSyncAnalysis; }
    public static void setVSyncAnalysis(bool value) { Store(ref Settings->vSyncAnalysis, value); }
    public static bool getShowPinCategoriesWarningMessage() { return Settings->showPinCategoriesWarningMessage; }
    public static void setShowPinCategoriesWarningMessage(bool value) { Store(ref Settings->showPinCategoriesWarningMessage, value); }
    /// <summary>
    /// Read-only here; the value comes only from the file.
    /// </summary>
    public static int getForcedMainWndMinHeight() { return Settings->forcedMainWndMinHeight; }
    public static bool get_ShowLegalWarning_MusicWishes() { return Settings->showLegalWarning_MusicWishes; }
    public static void set_ShowLegalWarning_MusicWishes(bool value) { Store(ref Settings->showLegalWarning_MusicWishes, value); }
}

/// <summary>
/// The listeners that RSConfig tells of its changes.
/// </summary>
public static unsafe class Clrdll
{
    /// <summary>
    /// Raw pointers to native listeners; Add keeps duplicates and Remove takes out only the first
    /// match.
    /// </summary>
    internal static readonly System.Collections.Generic.List<IntPtr> rsConfigListeners = new System.Collections.Generic.List<IntPtr>();

    public static void RSConfig_RSConfig_AddListener(IRSConfigListener* listener) { rsConfigListeners.Add((IntPtr)listener); }
    public static void RSConfig_RSConfig_RemoveListener(IRSConfigListener* listener) { rsConfigListeners.Remove((IntPtr)listener); }
}

namespace BelsaTra
{
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string name)
        {
            // With no subscribers the null check makes this do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Empty here; a subclass may override it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

namespace BelsaTra.Utils
{
    public static class GenUtils
    {
        /// <summary>
        /// The folder <paramref name="name"/> in the program's folder under the user's local
        /// application data folder, created if missing.
        /// </summary>
        public static string GetLocalAppDataFolder(string name)
        {
            // DoNotVerify returns the path even when the folder does not yet exist;
            // CreateDirectory below then makes every missing level, and does nothing when it is
            // there.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            // For example, name "Settings" gives the folder Tormera/Settings under local app data,
            // which holds RSConfig.json.
            return Directory.CreateDirectory(Path.Combine(localAppData, "Tormera", name)).FullName;
        }
    }
}

namespace ManagedConfig
{
    public abstract class RSConfigWrapper
    {
        /// <summary>
        /// The setter is protected, so only a subclass can put an instance here.
        /// </summary>
        public static RSConfigWrapper Instance { get; protected set; }

        /// <summary>
        /// Filled on first request and then reused.
        /// </summary>
        IRadioStationsRestrictionsCfg radioStationsRestrictionsCfg;
        IRadioLeftSideRestrictionConfig radioLeftSideRestrictionConfig;

        public abstract ICommonConfig getCommonConfig();
        public abstract IAutoRipConfig getAutoRipConfig();
        public abstract ICaptureBackendConfig getCaptureBackendConfig();
        public abstract ICaptureAudioConfig getCaptureAudioConfig();
        public abstract ICaptureVideoConfig getCaptureVideoConfig();
        public abstract IntPtr getUnmanagedRSConfig();

        public virtual void Dispose()
        {
        }

        public virtual IRadioStationsRestrictionsCfg getRadioStationsRestrictionsCfg()
        {
            // Created on the first call; later calls return that same object.
            if (radioStationsRestrictionsCfg == null) radioStationsRestrictionsCfg = new TormeraConfig.RadioStationsRestrictionsCfg();
            return radioStationsRestrictionsCfg;
        }

        public virtual IRadioLeftSideRestrictionConfig getRadioLeftSideRestrictionConfig()
        {
            if (radioLeftSideRestrictionConfig == null) radioLeftSideRestrictionConfig = new TormeraConfig.RadioLeftSideRestrictionConfig();
            return radioLeftSideRestrictionConfig;
        }
    }

    public class CommonConfig
    {
        /// <summary>
        /// One shared instance; it keeps no state of its own, reading and writing the native
        /// settings.
        /// </summary>
        public static CommonConfig Instance { get; } = new CommonConfig();

        public int TormeraView
        {
            get { return GetNativeInst().tormeraView; }
            // Writes through the ref from GetNativeInst, so the new view is stored and saved in
            // one step.
            set { Store(ref GetNativeInst().tormeraView, value); }
        }
    }

    public class VisibleTabsConfig
    {
        public static VisibleTabsConfig Instance { get; } = new VisibleTabsConfig();

        public void ResetToDefaults()
        {
            // Sets visibleTabs to 0 and saves the whole settings file.
            Store(ref GetNativeInst().visibleTabs, default(int));
        }
    }

    public class MetaWebConfig
    {
        public static MetaWebConfig Instance { get; } = new MetaWebConfig();

        /// <summary>
        /// Plain ints, read-only here; no conversion into CaptureVideoSortOrder's enums happens in
        /// this class.
        /// </summary>
        public int VideoItemsSortOrder_Property { get { return GetNativeInst().videoItemsSortOrder_Property; } }
        public int VideoItemsSortOrder_Direction { get { return GetNativeInst().videoItemsSortOrder_Direction; } }
    }
}

namespace TormeraComponents
{
    /// <summary>
    /// Immutable: both values are fixed in the constructor. Its enums declare no members, so values
    /// come from casting ints.
    /// </summary>
    public class CaptureVideoSortOrder
    {
        public enum EProperty { }
        public enum EDirection { }

        public CaptureVideoSortOrder(EProperty property, EDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        public EProperty Property { get; }
        public EDirection Direction { get; }
    }
}

namespace SyvoNix
{
    /// <summary>
    /// The recordings scheduler; how many recordings may run at once is kept in the settings.
    /// </summary>
    public class RecordingsSchedulerWrapper
    {
        /// <summary>
        /// Created once when the class is first used, so every caller shares it.
        /// </summary>
        static readonly RecordingsSchedulerWrapper instance = new RecordingsSchedulerWrapper();

        public static RecordingsSchedulerWrapper getInstance() { return instance; }

        public uint SimultaneousRecordingsNr
        {
            // Keeps its value in RSConfig rather than in the object, so it survives a restart
            // through the settings file.
            get { return GetNativeInst().simultaneousRecordingsNr; }
            set { Store(ref GetNativeInst().simultaneousRecordingsNr, value); }
        }
    }

    static class COptionsBridgeWrapper_native
    {
        /// <summary>
        /// Each getter reads the shared native settings and each setter saves them to the file at
        /// once through Store.
        /// </summary>
        public static bool IsTrimSilenceEnabled() { return GetNativeInst().trimSilence; }
        public static void SetTrimSilence(bool value) { Store(ref GetNativeInst().trimSilence, value); }
        public static int GetRetryDownloadCount() { return GetNativeInst().retryDownloadCount; }
        public static void SetRetryDownloadCount(int value) { Store(ref GetNativeInst().retryDownloadCount, value); }
        public static int GetVideoResolution() { return GetNativeInst().videoResolution; }
        public static void SetVideoResolution(int value) { Store(ref GetNativeInst().videoResolution, value); }
        public static double GetVideoFps() { return GetNativeInst().videoFps; }
        public static void SetVideoFps(double value) { Store(ref GetNativeInst().videoFps, value); }
        public static bool GetVideoFPSAutodetection() { return GetNativeInst().videoFPSAutodetection; }
        public static void SetVideoFPSAutodetection(bool value) { Store(ref GetNativeInst().videoFPSAutodetection, value); }
        /// <summary>
        /// The recordings number goes through the scheduler, which stores it in the same RSConfig
        /// field; these take uint.
        /// </summary>
        public static uint GetSimultaneousRecordingsNr(RecordingsSchedulerWrapper scheduler) { return scheduler.SimultaneousRecordingsNr; }
        public static void SetSimultaneousRecordingsNr(RecordingsSchedulerWrapper scheduler, uint value) { scheduler.SimultaneousRecordingsNr = value; }
    }
}
