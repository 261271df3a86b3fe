// The native licence manager: it holds the demo counters and the listener slot. Only the licence
// server could add a licence, and nothing here talks to it, so no licence is held and the program runs
// as the demo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using BelsaTra.Utils;
using Dialog_API;
using ManagedInterfaces;
using TormeraComponents;
using TormeraComponents.TormeraServerAPI;

/// <summary>
/// The native licence manager's layout: 40 bytes, the listener slot at 0x1c.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct CRSLicenseManagerImpl
{
    /// <summary>
    /// How often a limited feature may be used in the demo, and its demo limits.
    /// </summary>
    public const int DemoAllowance = 10;
    public const int DemoTimeLimitSeconds = 30;
    public const int DemoSizeLimitMB = 10;

    /// <summary>
    /// A GCHandle of the demo counters, by feature.
    /// </summary>
    [FieldOffset(0)] public IntPtr demoCounters;
    [FieldOffset(0x1c)] public listenerCallbackPtr listener;
}

/// <summary>
/// Holds a GCHandle of the managed licence listener, or zero.
/// </summary>
public struct listenerCallbackPtr
{
    public IntPtr listener;
}

static unsafe class CRSLicenseManagerImpl_native
{
    /// <summary>
    /// The demo counters are kept in the local data folder, so that the trial survives a restart.
    /// </summary>
    internal static string DemoCountersPath
    {
        get { return Path.Combine(GenUtils.GetLocalAppDataFolder("Licensing"), "DemoCounters.json"); }
    }

    public static void Construct(CRSLicenseManagerImpl* licenseManager)
    {
        string path = DemoCountersPath;
        Dictionary<int, int> counters = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<int, int>>(File.ReadAllText(path))
            : new Dictionary<int, int>();
        licenseManager->demoCounters = GCHandle.ToIntPtr(GCHandle.Alloc(counters));
    }

    public static void Destruct(CRSLicenseManagerImpl* licenseManager)
    {
        GCHandle.FromIntPtr(licenseManager->demoCounters).Free();
        RSLicenseManagerListenerWrapper.registerLicenseChangeListener(&licenseManager->listener, null);
    }

    internal static Dictionary<int, int> DemoCounters(CRSLicenseManagerImpl* licenseManager)
    {
        return (Dictionary<int, int>)GCHandle.FromIntPtr(licenseManager->demoCounters).Target;
    }
}

static unsafe class RSLicenseManagerListenerWrapper
{
    /// <summary>
    /// Puts the listener into the slot, releasing the one there; null leaves the slot empty.
    /// </summary>
    public static void registerLicenseChangeListener(listenerCallbackPtr* slot, IRSManagedLicenseManagerListener listener)
    {
        if (slot->listener != IntPtr.Zero)
            GCHandle.FromIntPtr(slot->listener).Free();
        slot->listener = listener == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(listener));
    }
}

static unsafe class FeaturesValidatorImpl_native
{
    public static bool isFeatureVisible(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature)
    {
        return true;
    }

    public static bool isFeatureLimited(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature)
    {
        return FeatureLimitations.IsDemoVersion;
    }

    public static bool isFeatureAllowed(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature, bool showLicenseDlg, Window owner)
    {
        Dictionary<int, int> counters = CRSLicenseManagerImpl_native.DemoCounters(licenseManager);
        if (!isFeatureLimited(licenseManager, feature) || counters.GetValueOrDefault((int)feature) < CRSLicenseManagerImpl.DemoAllowance)
            return true;
        if (showLicenseDlg)
            DialogAPI.Instance.featureUnavailable(feature);
        return false;
    }

    public static void incrementDemoCounter(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature, int value, bool showLicenseDlg)
    {
        Dictionary<int, int> counters = CRSLicenseManagerImpl_native.DemoCounters(licenseManager);
        counters[(int)feature] = counters.GetValueOrDefault((int)feature) + value;
        File.WriteAllText(CRSLicenseManagerImpl_native.DemoCountersPath, JsonSerializer.Serialize(counters));
        if (showLicenseDlg && counters[(int)feature] >= CRSLicenseManagerImpl.DemoAllowance)
            DialogAPI.Instance.showLicenseDialog();
    }

    public static int getFeatureTimeLimit(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature, bool silent)
    {
        return DemoLimit(licenseManager, feature, silent, CRSLicenseManagerImpl.DemoTimeLimitSeconds, "seconds");
    }

    public static int getFeatureSizeLimit(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature, bool silent)
    {
        return DemoLimit(licenseManager, feature, silent, CRSLicenseManagerImpl.DemoSizeLimitMB, "MB");
    }

    static int DemoLimit(CRSLicenseManagerImpl* licenseManager, EnumTormeraFeatures feature, bool silent, int limit, string unit)
    {
        if (!isFeatureLimited(licenseManager, feature))
            return 0;
        if (!silent)
            DialogAPI.Instance.showNotification($"The demo version limits this feature to {limit} {unit}.");
        return limit;
    }

    public static void removeLicense(CRSLicenseManagerImpl* licenseManager, uint serialNumberIndex)
    {
        if (serialNumberIndex < (uint)FeatureLimitations.heldLicenses.Count)
            FeatureLimitations.heldLicenses.RemoveAt((int)serialNumberIndex);
    }

    public static bool IsLicenseContainingAbo(CRSLicenseManagerImpl* licenseManager)
    {
        return FeatureLimitations.heldLicenses.Exists(license => license.isSubscription);
    }
}

namespace TormeraComponents.TormeraServerAPI
{
    public class LicenseDetailedInfo
    {
        public int regtype;
        public bool isSubscription;
    }
}

namespace TormeraComponents
{
    public static class FeatureLimitations
    {
        /// <summary>
        /// The licences that the licence server gave; none, since nothing here talks to it.
        /// </summary>
        internal static readonly List<LicenseDetailedInfo> heldLicenses = new List<LicenseDetailedInfo>();

        public static bool IsDemoVersion
        {
            get { return heldLicenses.Count == 0; }
        }
    }

    public abstract class LicensesManager
    {
        /// <summary>
        /// The kernel's licence manager, handed on to the front end.
        /// </summary>
        public static LicensesManager Instance { get; set; }

        public abstract void removeLicense(int serialNumberIndex);
        public abstract bool IsLicenseContainingAbo();
        public abstract void ChangeViewFromBuyNowDialog(int newView, bool restartApp);
        public abstract bool IsDemoLicense();
        public abstract bool IsGenericPremiumLicense();

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The held licences, the best (highest registration type) first.
        /// </summary>
        public List<LicenseDetailedInfo> getLicensesDetailedListSorted()
        {
            return FeatureLimitations.heldLicenses.OrderByDescending(license => license.regtype).ToList();
        }

        public void ShowLicenseDialogOnAppStartOrExit(bool appStart)
        {
            if (IsDemoLicense())
                DialogAPI.Instance.showLicenseDialog();
        }
    }

    public class LicenseValidator
    {
        public static LicenseValidator Instance { get; protected set; }

        public static void CreateInstance()
        {
            Instance = new LicenseValidator();
        }
    }
}
