/*
 * Tests that settings written through the configuration wrappers reach the settings file. Each
 * test sets values, calls NativeConfig.ReadSettingsFile, and checks the values through newly built
 * wrappers. The values are chosen distinct, so one stored in the wrong place shows up as a
 * mismatch. One test writes RSConfig.json itself to check settings with no setter and the defaults
 * for missing keys. Another checks that the config root hands back one instance per part and that
 * Dispose takes its listener out of Clrdll.rsConfigListeners.
 */
using System;
using System.ComponentModel;
using System.IO;
using BelsaTra.Utils;
using ManagedConfig;
using TormeraComponents;
using Xunit;
using static TestSupport;

public unsafe class SettingsTests
{
    /// <summary>
    /// The JSON file the native config reads, in the local app data Settings folder.
    /// </summary>
    static string SettingsFile
    {
        get { return Path.Combine(GenUtils.GetLocalAppDataFolder("Settings"), "RSConfig.json"); }
    }

    [Fact]
    public void OptionsSetThroughTheBridgeSurviveANewRead()
    {
        IOptionsBridge options = StartKernel().getOptionsBridge();
        options.SetTrimSilence(true);
        options.SetRetryDownloadCount(4);
        options.SetVideoResolution(720);
        options.SetVideoFps(29.97);
        options.SetVideoFPSAutodetection(true);
        // -1 goes in as an int, but the native field is unsigned, so it reads back as
        // uint.MaxValue, 4294967295.
        options.SetSimultaneousRecordingsNr(-1);

        // The asserts read through a new wrapper after the file is read again, so they check
        // stored values and not what is held in memory.
        NativeConfig.ReadSettingsFile();
        IOptionsBridge other = new SyvoNix.COptionsBridgeWrapper();
        Assert.True(other.IsTrimSilenceEnabled());
        Assert.Equal(4, other.GetRetryDownloadCount());
        Assert.Equal(720, other.GetVideoResolution());
        // Exact equality expects 29.97 to round-trip unchanged as a double.
        Assert.Equal(29.97, other.GetVideoFps());
        Assert.True(other.GetVideoFPSAutodetection());
        Assert.Equal(-1, other.GetSimultaneousRecordingsNr());
        Assert.Equal(uint.MaxValue, NativeConfig.GetNativeInst().simultaneousRecordingsNr);
    }

    [Fact]
    public void CaptureSettingsSurviveANewRead()
    {
        StartKernel();
        ICaptureAudioConfig audio = RSConfigWrapper.Instance.getCaptureAudioConfig();
        ICaptureVideoConfig video = RSConfigWrapper.Instance.getCaptureVideoConfig();
        audio.ShowFilterBar = true;
        audio.ShowItemsInTableView = true;
        video.VSyncAnalysis = true;
        video.ShowFilterBar = true;
        video.AlwaysUseSelectedBrowser = true;
        video.FirefoxForceFullHDAddonInstalled = true;
        video.DoNotShowRAMLimitsWarningAgain = true;
        video.DoNotCheckForIncompatibleAppsAgain = true;

        NativeConfig.ReadSettingsFile();
        ICaptureAudioConfig otherAudio = new TormeraConfig.CaptureAudioConfig();
        ICaptureVideoConfig otherVideo = new TormeraConfig.CaptureVideoConfig();
        // DoNotCheckForIncompatibleAppsAgain was set only on the video config, yet the audio
        // config must report it too, so both read one stored value.
        Assert.True(otherAudio.ShowFilterBar && otherAudio.ShowItemsInTableView && otherAudio.DoNotCheckForIncompatibleAppsAgain);
        Assert.True(otherVideo.VSyncAnalysis && otherVideo.ShowFilterBar && otherVideo.AlwaysUseSelectedBrowser);
        Assert.True(otherVideo.FirefoxForceFullHDAddonInstalled && otherVideo.DoNotShowRAMLimitsWarningAgain);
        Assert.Equal(Path.Combine(GenUtils.GetLocalAppDataFolder("CaptureVideo"), "QueuedRecording.xml"), otherVideo.QueuedRecordingStorageFilePath);
    }

    [Fact]
    public void GetOnlySettingsComeFromTheFileAndMissingOnesAreDefaults()
    {
        // Get-only settings can be set only through the file, so it is written before the settings
        // are read and the kernel starts.
        File.WriteAllText(SettingsFile, "{\"forcedMainWndMinHeight\":600,\"captureUpdateEnabled\":true,\"videoItemsSortOrder_Property\":2,"
            + "\"videoItemsSortOrder_Direction\":1,\"capture\":{\"queuedRecordingTestingEnabled\":true,\"queuedRecordingTestingTimePerTrack\":45}}");
        NativeConfig.ReadSettingsFile();
        StartKernel();
        RSConfigWrapper config = RSConfigWrapper.Instance;

        Assert.Equal(600, config.getCommonConfig().getForcedMainWndMinHeight());
        Assert.True(config.getCaptureBackendConfig().UpdateEnabled);
        ICaptureVideoConfig video = config.getCaptureVideoConfig();
        Assert.True(video.QueuedRecordingTestingEnabled);
        Assert.Equal(45, video.QueuedRecordingTestingTimePerTrack);
        Assert.Equal(2, (int)video.ItemsSortOrder.Property);
        Assert.Equal(1, (int)video.ItemsSortOrder.Direction);
        // Keys missing from the file must give defaults: false here and 0 for the column view.
        Assert.False(video.ShowFilterBar);
        Assert.Equal(0, config.getRadioLeftSideRestrictionConfig().getColumnView());
    }

    [Fact]
    public void TableViewChangeIsNotifiedOnce()
    {
        StartKernel();
        ICaptureAudioConfig audio = RSConfigWrapper.Instance.getCaptureAudioConfig();
        // Setting false before subscribing makes the next true a real change, without counting
        // this one.
        audio.ShowItemsInTableView = false;
        int notified = 0;
        ((INotifyPropertyChanged)audio).PropertyChanged += (sender, e) => notified++;

        audio.ShowItemsInTableView = true;
        // Assigning the same value again must raise nothing, so the count stays at 1.
        audio.ShowItemsInTableView = true;
        Assert.Equal(1, notified);
    }

    [Fact]
    public void CommonSettingsSurviveANewRead()
    {
        StartKernel();
        ICommonConfig common = RSConfigWrapper.Instance.getCommonConfig();
        common.setShowPinCategoriesWarningMessage(true);
        common.ShowLegalWarning_MusicWishes = true;

        NativeConfig.ReadSettingsFile();
        ICommonConfig other = new TormeraConfig.CommonConfig();
        Assert.True(other.getShowPinCategoriesWarningMessage());
        Assert.True(other.ShowLegalWarning_MusicWishes);
    }

    [Fact]
    public void RestrictionsSurviveANewReadEachInItsOwnPlace()
    {
        StartKernel();
        IRadioStationsRestrictionsCfg restrictions = RSConfigWrapper.Instance.getRadioStationsRestrictionsCfg();
        // Each value from 1 to 10 is used once, so a value written to another setting's place
        // shows up as a mismatch.
        restrictions.setCurrentSettingsView(1);
        restrictions.setRadioSettingsSimpleMode(2);
        restrictions.setMinMP3BrowseBitrate(3);
        restrictions.setMinAACBrowseBitrate(4);
        restrictions.setMinMP3MassRippingBitrate(5);
        restrictions.setMinAACMassRippingBitrate(6);
        restrictions.setShowMultiStreamsFilter(7);
        restrictions.setBrowsingSongDetectionRate(8);
        restrictions.setMassRippingSongDetectionRate(9);
        restrictions.setEnableMP3Browse(true);
        restrictions.setEnableAACBrowse(false);
        restrictions.setEnableMP3MassRipping(true);
        restrictions.setEnableAACMassRipping(false);
        restrictions.setBrowsingRecordabilityStationsCompleteSongs(true);
        restrictions.setMassRippingRecordabilityStationsCompleteSongs(false);
        restrictions.setShowBlackListedStations(true);
        // The column view belongs to a separate config, so it is read back through a new
        // RadioLeftSideRestrictionConfig.
        RSConfigWrapper.Instance.getRadioLeftSideRestrictionConfig().setColumnView(10);

        NativeConfig.ReadSettingsFile();
        IRadioStationsRestrictionsCfg other = new TormeraConfig.RadioStationsRestrictionsCfg();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, new[] { other.getCurrentSettingsView(), other.getRadioSettingsSimpleMode(),
            other.getMinMP3BrowseBitrate(), other.getMinAACBrowseBitrate(), other.getMinMP3MassRippingBitrate(), other.getMinAACMassRippingBitrate(),
            other.getShowMultiStreamsFilter(), other.getBrowsingSongDetectionRate(), other.getMassRippingSongDetectionRate(),
            new TormeraConfig.RadioLeftSideRestrictionConfig().getColumnView() });
        // The booleans alternate, so swapping any two neighbouring settings is caught.
        Assert.Equal(new[] { true, false, true, false, true, false, true }, new[] { other.getEnableMP3Browse(), other.getEnableAACBrowse(),
            other.getEnableMP3MassRipping(), other.getEnableAACMassRipping(), other.getBrowsingRecordabilityStationsCompleteSongs(),
            other.getMassRippingRecordabilityStationsCompleteSongs(), other.getShowBlackListedStations() });
    }

    [Fact]
    public void ConfigRootHandsOnItsPartsAndDisposeRemovesItsListener()
    {
        StartKernel();
        RSConfigWrapper config = RSConfigWrapper.Instance;
        Assert.IsType<TormeraConfig.CommonConfig>(config.getCommonConfig());
        Assert.Same(config.getCaptureAudioConfig(), config.getCaptureAudioConfig());
        Assert.Same(config.getCaptureVideoConfig(), config.getCaptureVideoConfig());
        Assert.Same(config.getCaptureBackendConfig(), config.getCaptureBackendConfig());
        Assert.Same(config.getAutoRipConfig(), config.getAutoRipConfig());
        // The unmanaged config pointer must be the native settings block itself.
        Assert.Equal((IntPtr)NativeConfig.Settings, config.getUnmanagedRSConfig());

        // The listener's pointer must be in the list while the config is live, and Dispose must
        // both remove it and zero the field.
        IntPtr listener = (IntPtr)NativeField(config, "m_pListener");
        Assert.Contains(listener, Clrdll.rsConfigListeners);
        config.Dispose();
        Assert.DoesNotContain(listener, Clrdll.rsConfigListeners);
        Assert.Equal(IntPtr.Zero, (IntPtr)NativeField(config, "m_pListener"));
    }
}
