/*
 * Tests the kernel against the calls the front end makes on it. Most tests start a kernel through
 * StartKernel, call one method, and then check either the text Output returned for that call or
 * what the call left in a native struct. NativeField reaches private native pointers that have no
 * public getter: the disk-space checker, the mediator that holds disturbers, and the ringtone
 * creator. The profiling helper is read by plain reflection. Shared static state changed by a
 * test, such as TormeraInfo's TV-player flag or a Trace listener, is put back in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BelsaTra.Utils;
using ManagedInterfaces;
using SyvoNix;
using TormeraComponents;
using Xunit;
using static TestSupport;

public unsafe class KernelTests
{
    /// <summary>
    /// An empty component, used only so the kernel's list can be checked by reference.
    /// </summary>
    class CallerComponent : ITormeraComponent { }
    class Disturber : ICODisturberManaged { }

    [Fact]
    public void StartedKernelHandsBackItsPartsAndLoadsBuiltInComponentsFirst()
    {
        // The two caller components are passed to StartKernel so the test can check that they
        // follow the built-in ones, in the order given.
        CallerComponent first = new CallerComponent(), second = new CallerComponent();
        ManagedKernel kernel = StartKernel(first, second);

        ITormeraInterfaces registry = kernel.GetTormeraInterfaces();
        // Assert.Same requires one object to serve as both the registry and the collector.
        Assert.Same(registry, kernel.GetTormeraInterfacesCollector());
        Assert.Same(kernel, registry.getSyvoNix());
        Assert.NotEqual(IntPtr.Zero, registry.getTormeraManager());
        Assert.NotNull(kernel.getFingerPrintManager());
        Assert.IsType<COptionsBridgeWrapper>(kernel.getOptionsBridge());
        // Getting the same object on two calls shows the bridge is created once and then reused.
        Assert.Same(kernel.getOptionsBridge(), kernel.getOptionsBridge());
        // The first three entries must be the built-in components in exactly this order; Take(3)
        // and Skip(3) together cover the whole list.
        Assert.Equal(new[] { typeof(CaptureCore.CaptureCoreComponent), typeof(EncodingProfiles.EncodingProfilesComponent), typeof(PluginsManager.PluginsManagerComponent) },
            kernel.tormeraComponentsList.Take(3).Select(component => component.GetType()));
        Assert.Equal(new ITormeraComponent[] { first, second }, kernel.tormeraComponentsList.Skip(3));
    }

    [Fact]
    public void TVPlayerBuildLeavesThePluginsManagerOut()
    {
        // isTormeraTVPlayer is private, so reflection sets it on the shared TormeraInfo instance;
        // finally sets it back so later tests start a full build.
        FieldInfo tvPlayer = typeof(TormeraInfo).GetField("isTormeraTVPlayer", BindingFlags.NonPublic | BindingFlags.Instance);
        tvPlayer.SetValue(TormeraInfo.Instance, true);
        try
        {
            ManagedKernel kernel = StartKernel();
            Assert.DoesNotContain(kernel.tormeraComponentsList, component => component is PluginsManager.PluginsManagerComponent);
            // With no caller components, the count of 2 is the built-ins that remain once the
            // plugins manager is left out.
            Assert.Equal(2, kernel.tormeraComponentsList.Count);
        }
        finally
        {
            tvPlayer.SetValue(TormeraInfo.Instance, false);
        }
    }

    [Fact]
    public void ShowDialogProfilingTracesTheTimeSinceMainWasEntered()
    {
        StringWriter trace = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(trace);
        // The listener collects what Trace writes during the calls; removing it in finally keeps
        // it from collecting other tests' output.
        Trace.Listeners.Add(listener);
        try
        {
            ManagedKernel kernel = new ManagedKernel();
            // Main is said to have been entered 5 seconds ago, so the traced delay must be at
            // least 5000 ms; the 60000 ceiling leaves room for a slow run.
            kernel.SetMainEnteredTime(DateTime.Now.AddSeconds(-5), Environment.TickCount);
            kernel.StartShowDialogInitProfiling();
            // Disposing twice, and shutdown after that, must leave the freed trace alone.
            ProfilingHelper profiling = (ProfilingHelper)typeof(ManagedKernel).GetField("m_profilingHelper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kernel);
            profiling.Dispose();
            profiling.Dispose();
            profiling.NotifyShutdown();
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
        Match started = Regex.Match(trace.ToString(), @"ShowDialog started (\d+) ms after Main");
        Assert.True(started.Success, trace.ToString());
        Assert.InRange(int.Parse(started.Groups[1].Value), 5000, 60000);
        // Single means the two Dispose calls and NotifyShutdown together wrote the end line
        // exactly once.
        Assert.Single(Regex.Matches(trace.ToString(), "ShowDialog ended after"));
    }

    [Fact]
    public void UnhandledExceptionLeavesACrashReportWithTheShutdownState()
    {
        // Single at the read below needs exactly one file in this folder, so a report left by an
        // earlier run makes the test fail.
        string reports = GenUtils.GetLocalAppDataFolder("CrashReports");
        SetupCrashHandlerManagedWrapper.InstallCrashHandlers();
        // The state set here is what the report must carry: "State: EShuttingDown" is checked
        // below.
        StartKernel().setTormeraStateForCrashHandlerOnShutdown();

        // What the runtime calls when an exception goes unhandled.
        typeof(AppContext).GetMethod("OnUnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { new InvalidOperationException("crash handler test") });

        string report = File.ReadAllText(Directory.GetFiles(reports).Single());
        Assert.Contains("State: EShuttingDown", report);
        Assert.Contains("crash handler test", report);
    }

    [Fact]
    public void DpiScalingIsNotXpStyleOnNewerSystems()
    {
        ManagedKernel kernel = new ManagedKernel();
        // The flag is set to true first, so a false afterwards can only come from InitDPISettings.
        GUIUtils.useWinXpStyleScaling = true;
        kernel.InitDPISettings();
        Assert.False(GUIUtils.useWinXpStyleScaling);
    }

    [Fact]
    public void FolderChangeWarnsThroughTheNotificationBelowTheMinimum()
    {
        ManagedKernel kernel = StartKernel();
        ((CTormeraDiskSpaceChecker*)NativeField(kernel, "m_pTormeraDiskSpaceChecker"))->minFreeMB = long.MaxValue;
        // A minFreeMB of long.MaxValue puts any disk below the minimum, so the folder-list change
        // must warn, naming the local app data folder.
        string output = Output(kernel.onFoldersListChange);
        Assert.StartsWith("DialogAPI: would show the notification: Only", output);
        Assert.Contains(GenUtils.GetLocalAppDataFolder(string.Empty), output);
    }

    [Fact]
    public void DiskSpaceCheckerWarnsOnlyBelowItsMinimum()
    {
        string folder = Path.GetTempPath();
        // Free space is counted in whole megabytes: for example, 5368709120 bytes divided by
        // 1048576 gives 5120 MB.
        long freeMB = new DriveInfo(folder).AvailableFreeSpace / (1024 * 1024);
        string warning = null;
        OnDiskSpaceNotificationDelegate notify = message => warning = message;
        CTormeraDiskSpaceChecker checker;

        // The minimum starts 100 MB below the free space, so the first check must not warn; native
        // code receives the delegate as a function pointer.
        CTormeraDiskSpaceChecker_native.Construct(&checker, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(notify), folder, freeMB - 100);
        CTormeraDiskSpaceChecker_native.RestartDiskSpaceChecker(&checker);
        Assert.Null(warning);

        // Raising the minimum to 100 MB above the free space must make the next check call the
        // delegate with the folder in the message.
        checker.minFreeMB = freeMB + 100;
        CTormeraDiskSpaceChecker_native.RestartDiskSpaceChecker(&checker);
        Assert.Contains(folder, warning);
        // KeepAlive keeps the delegate from being collected while the checker still holds its
        // function pointer.
        GC.KeepAlive(notify);
    }

    [Fact]
    public void DisturberIsKeptOnceAndRemovedOnUnregister()
    {
        ManagedKernel kernel = StartKernel();
        Disturber disturber = new Disturber();
        CCOMediator* mediator = (CCOMediator*)NativeField(kernel, "m_pCOMediator");

        kernel.registerTormeraDisturber(disturber);
        // Registering the same disturber twice must still leave only one entry in the mediator.
        kernel.registerTormeraDisturber(disturber);
        Assert.Equal(new ICODisturberManaged[] { disturber }, CCOMediator_native.Disturbers(mediator));

        kernel.unregisterTormeraDisturber(disturber);
        Assert.Empty(CCOMediator_native.Disturbers(mediator));
    }

    [Fact]
    public void PingWarningAndErrorReachTheUserDifferently()
    {
        ManagedKernel kernel = StartKernel();
        // Both calls must go through the notification, but with different text.
        string warning = Output(kernel.OnPingWarning), error = Output(kernel.OnPingError);
        Assert.StartsWith("DialogAPI: would show the notification:", warning);
        Assert.StartsWith("DialogAPI: would show the notification:", error);
        Assert.NotEqual(warning, error);
    }

    [Fact]
    public void ReloadSkinReachesTheMainWindowAndTheRingtoneCreator()
    {
        ManagedKernel kernel = StartKernel();
        Assert.Contains("TormeraWpfWindow: would reload its skin", Output(kernel.reloadSkin));
        CRingtoneCreator* ringtoneCreator = (CRingtoneCreator*)NativeField(kernel, "m_pRCInstance");
        // Ties the ringtone creator's skin pointer to a fixed 8-byte offset from the manager
        // pointer.
        Assert.Equal(kernel.GetTormeraInterfaces().getTormeraManager() + 8, (IntPtr)ringtoneCreator->m_pSkin);
    }

    [Fact]
    public void RestrictionsDialogReachesTheMainWindow()
    {
        Assert.Contains("would show the radio stations restrictions dialog", Output(StartKernel().ShowRadioStationsRestrictionsDialog));
    }
}
