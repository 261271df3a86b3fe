// The native services that the kernel drives: start-up traces, the crash handler, the disk-space
// checker, the CO mediator, the kernel manager and the ringtone creator.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using BelsaTra.Tormera;
using BelsaTra.Utils;
using Dialog_API;
using ManagedInterfaces;

namespace BelsaTra.BaseServices.DebugUtils
{
    /// <summary>
    /// A named trace from its start to its end: a GCHandle of the name, and the start time's ticks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct ScopedTrace
    {
        public IntPtr name;
        public long startTicks;
    }

    static unsafe class ScopedTrace_interop
    {
        public static void Construct(ScopedTrace* trace, string name, DateTime mainEnteredTimeStamp)
        {
            trace->name = GCHandle.ToIntPtr(GCHandle.Alloc(name));
            trace->startTicks = DateTime.Now.Ticks;
            Trace.WriteLine($"{name} started {(DateTime.Now - mainEnteredTimeStamp).TotalMilliseconds:F0} ms after Main was entered");
        }

        public static void Destruct(ScopedTrace* trace)
        {
            Trace.WriteLine($"{Name(trace)} ended after {TimeSpan.FromTicks(DateTime.Now.Ticks - trace->startTicks).TotalMilliseconds:F0} ms");
            GCHandle.FromIntPtr(trace->name).Free();
        }

        public static void NotifyShutdown(ScopedTrace* trace)
        {
            Trace.WriteLine($"{Name(trace)}: the program is shutting down");
        }

        static string Name(ScopedTrace* trace)
        {
            return (string)GCHandle.FromIntPtr(trace->name).Target;
        }
    }
}

namespace BelsaTra.Tormera
{
    public enum TormeraState { ERunning, EShuttingDown }
}

static class Tormera_native
{
    static TormeraState crashHandlerState;

    public static void InstallCrashHandlers()
    {
        AppDomain.CurrentDomain.UnhandledException += WriteCrashReport;
    }

    public static void SetTormeraStateForCrashHandler(TormeraState state)
    {
        crashHandlerState = state;
    }

    static void WriteCrashReport(object sender, UnhandledExceptionEventArgs e)
    {
        string report = Path.Combine(GenUtils.GetLocalAppDataFolder("CrashReports"), $"crash-{DateTime.Now:yyyyMMdd-HHmmss-fff}.txt");
        File.WriteAllText(report, $"State: {crashHandlerState}{Environment.NewLine}{e.ExceptionObject}{Environment.NewLine}");
    }
}

namespace SyvoNix
{
    static class SyvoNixInfrastructure
    {
        /// <summary>
        /// Windows XP and older: Windows before version 6 (Vista).
        /// </summary>
        public static bool isWinXpOrLower()
        {
            return OperatingSystem.IsWindows() && Environment.OSVersion.Version.Major < 6;
        }
    }
}

namespace BelsaTra.Utils
{
    public static class GUIUtils
    {
        public static bool useWinXpStyleScaling;
    }
}

namespace TormeraComponents
{
    public class TormeraInfo
    {
        /// <summary>
        /// The name of the TV player build's program.
        /// </summary>
        const string TVPlayerProgramName = "TormeraTVPlayer";

        public static TormeraInfo Instance { get; } = new TormeraInfo();

        readonly bool isTormeraTVPlayer = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name == TVPlayerProgramName;

        public bool IsTormeraTVPlayer
        {
            get { return isTormeraTVPlayer; }
        }
    }
}

namespace TormeraComponents.ManagedUtils
{
    public static class PingUtils
    {
        public static void OnPingWarning()
        {
            DialogAPI.Instance.showNotification("The connection to the server is slow.");
        }

        public static void OnPingError()
        {
            DialogAPI.Instance.showNotification("The connection to the server is lost.");
        }
    }
}

/// <summary>
/// Watches the free space on the drive of a folder: the callback (a function pointer of an
/// OnDiskSpaceNotificationDelegate), a GCHandle of the folder, and the minimum free megabytes.
/// </summary>
public struct CTormeraDiskSpaceChecker
{
    public IntPtr callback;
    public IntPtr folder;
    public long minFreeMB;
}

static unsafe class CTormeraDiskSpaceChecker_native
{
    public static void Construct(CTormeraDiskSpaceChecker* checker, IntPtr callback, string folder, long minFreeMB)
    {
        checker->callback = callback;
        checker->folder = GCHandle.ToIntPtr(GCHandle.Alloc(folder));
        checker->minFreeMB = minFreeMB;
    }

    public static void RestartDiskSpaceChecker(CTormeraDiskSpaceChecker* checker)
    {
        string folder = (string)GCHandle.FromIntPtr(checker->folder).Target;
        long freeMB = new DriveInfo(folder).AvailableFreeSpace / (1024 * 1024);
        if (freeMB < checker->minFreeMB)
        {
            OnDiskSpaceNotificationDelegate notify = Marshal.GetDelegateForFunctionPointer<OnDiskSpaceNotificationDelegate>(checker->callback);
            notify($"Only {freeMB} MB are free on the drive of {folder}.");
        }
    }
}

/// <summary>
/// The CO mediator: a GCHandle of the registered disturbers.
/// </summary>
public struct CCOMediator
{
    public IntPtr disturbers;
}

static unsafe class CCOMediator_native
{
    public static void Construct(CCOMediator* mediator)
    {
        mediator->disturbers = GCHandle.ToIntPtr(GCHandle.Alloc(new List<ICODisturberManaged>()));
    }

    internal static List<ICODisturberManaged> Disturbers(CCOMediator* mediator)
    {
        return (List<ICODisturberManaged>)GCHandle.FromIntPtr(mediator->disturbers).Target;
    }

    public static void Register(CCOMediator* mediator, ICODisturberManaged disturber)
    {
        List<ICODisturberManaged> disturbers = Disturbers(mediator);
        if (!disturbers.Contains(disturber))
            disturbers.Add(disturber);
    }

    public static void Unregister(CCOMediator* mediator, ICODisturberManaged disturber)
    {
        Disturbers(mediator).Remove(disturber);
    }
}

public struct CSkinParsersManager { }

/// <summary>
/// The native kernel manager: the language module, and the skin-parsers manager at offset 8.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct TormeraManagerImpl
{
    [FieldOffset(0)] public int languageModuleId;
    [FieldOffset(8)] public CSkinParsersManager skinParsersManager;
}

static unsafe class TormeraManagerImpl_native
{
    public static void SetLanguageInDll(TormeraManagerImpl* manager, int moduleId)
    {
        manager->languageModuleId = moduleId;
    }
}

/// <summary>
/// The ringtone creator's native instance, with the skin it draws with.
/// </summary>
public unsafe struct CRingtoneCreator
{
    public CSkinParsersManager* m_pSkin;
}
