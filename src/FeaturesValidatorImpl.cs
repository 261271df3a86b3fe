/*
 * Wraps a natively allocated license manager so managed code can query feature permissions, demo
 * counters and limits, and remove licenses. The constructor allocates raw CRT memory and
 * constructs the native object in place. Every query passes that pointer to a static native
 * function and then calls GC.KeepAlive. Teardown runs from Dispose or from the finalizer through
 * dispose_native, which destructs and frees the native object once and nulls the pointer. A
 * listener registered through registerLicenseChangeListener is also cached, so
 * ChangeViewFromBuyNowDialog can ask it to restart the application.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Dialog_API;
using ManagedInterfaces;
using TormeraComponents;
using TormeraComponents.TormeraSessions;
using BelsaTra.Utils;
using TormeraComponents.TormeraServerAPI;

public unsafe class FeaturesValidatorImpl : LicensesManager, IFeaturesValidator, IDisposable
{
    /// <summary>
    /// Owned native license manager; it is null before construction completes and after
    /// dispose_native has run.
    /// </summary>
    private CRSLicenseManagerImpl *m_pLicenseManager;
    /// <summary>
    /// Holds the current license key as a string; nothing in this class assigns it.
    /// </summary>
    private String currentLicenseKey;
    /// <summary>
    /// Cached listener used by ChangeViewFromBuyNowDialog to restart the application; it is null
    /// until registerLicenseChangeListener is called.
    /// </summary>
    private IRSManagedLicenseManagerListener licenseManagerListener;

    public FeaturesValidatorImpl()
    {
        // Allocates exactly sizeof(CRSLicenseManagerImpl) bytes, then runs the native constructor
        // in that memory; dispose_native releases it in the reverse order.
        m_pLicenseManager = (CRSLicenseManagerImpl*)CrtMemory.New(sizeof(CRSLicenseManagerImpl));
        CRSLicenseManagerImpl_native.Construct(m_pLicenseManager);
    }

    ~FeaturesValidatorImpl()
    {
        dispose_native();
    }

    private void dispose_native()
    {
        // if we have a native object associated with this class, we dispose it
        if ((this.m_pLicenseManager) != null)
        {
            // Destruct runs before Delete so the native destructor sees valid memory; nulling the
            // field afterwards makes a second call a no-op.
            CRSLicenseManagerImpl* licenseManager = this.m_pLicenseManager;
            CRSLicenseManagerImpl_native.Destruct(licenseManager);
            CrtMemory.Delete(licenseManager, sizeof(CRSLicenseManagerImpl));
            this.m_pLicenseManager = null;
        }
        // Keeps this object reachable until the native teardown has returned.
        System.GC.KeepAlive(this);
    }

    public virtual bool isFeatureAllowed(EnumTormeraFeatures feature, bool showLicenseDlg, Window owner)
    {
        // KeepAlive after the call stops the finalizer from freeing the native manager while the
        // native call is still using the pointer.
        bool result = FeaturesValidatorImpl_native.isFeatureAllowed(m_pLicenseManager, feature, showLicenseDlg, owner);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual bool isFeatureAllowed(EnumTormeraFeatures feature, bool showLicenseDlg)
    {
        // Same as the overload above, but passes no owner window for any license dialog.
        bool result = FeaturesValidatorImpl_native.isFeatureAllowed(m_pLicenseManager, feature, showLicenseDlg, null);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual bool isFeatureVisible(EnumTormeraFeatures feature)
    {
        bool result = FeaturesValidatorImpl_native.isFeatureVisible(m_pLicenseManager, feature);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual bool isFeatureLimited(EnumTormeraFeatures feature)
    {
        bool result = FeaturesValidatorImpl_native.isFeatureLimited(m_pLicenseManager, feature);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual void incrementDemoCounter(EnumTormeraFeatures feature, int value, bool showLicenseDlg)
    {
        FeaturesValidatorImpl_native.incrementDemoCounter(m_pLicenseManager, feature, value, showLicenseDlg);
        System.GC.KeepAlive(this);
    }

    public virtual int getFeatureTimeLimit(EnumTormeraFeatures feature, bool silent)
    {
        int result = FeaturesValidatorImpl_native.getFeatureTimeLimit(m_pLicenseManager, feature, silent);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual int getFeatureSizeLimit(EnumTormeraFeatures feature, bool silent)
    {
        int result = FeaturesValidatorImpl_native.getFeatureSizeLimit(m_pLicenseManager, feature, silent);
        System.GC.KeepAlive(this);
        return result;
    }

    public virtual void onLimitExceeded(EnumTormeraFeatures feature)
    {
        // Shows the feature-unavailable dialog and does not touch the native manager.
        Dialog_API.DialogAPI.Instance.featureUnavailable(feature);
    }

    public override void removeLicense(int serialNumberIndex)
    {
        // A negative index wraps around in the uint cast; for example, -1 becomes 4294967295.
        FeaturesValidatorImpl_native.removeLicense(m_pLicenseManager, (uint)serialNumberIndex);

        // After the license is removed, a forced new session is started with reason LicenseChanged
        // and no account or session data.
        TormeraSession.Instance.createNewSession(null /* account */, force: true, sessionData: null, reason: TormeraSessionBase.NewSessionRequestReason.LicenseChanged);
        System.GC.KeepAlive(this);
    }

    public override bool IsLicenseContainingAbo()
    {
        bool result;
        // Unlike the other queries, this one checks for a null pointer, so it returns false after
        // disposal instead of passing null to native code.
        if (m_pLicenseManager != null)
        {
            result = FeaturesValidatorImpl_native.IsLicenseContainingAbo(m_pLicenseManager);
            System.GC.KeepAlive(this);
        }
        else
        {
            System.GC.KeepAlive(this);
            result = false;
        }
        return result;
    }

    public override void ChangeViewFromBuyNowDialog(int newView, bool restartApp)
    {
        // The visible-tabs config is reset only when the view actually changes; choosing the
        // current view leaves the tabs untouched.
        if (ManagedConfig.CommonConfig.Instance.TormeraView != newView)
        {
            ManagedConfig.CommonConfig.Instance.TormeraView = newView;
            ManagedConfig.VisibleTabsConfig.Instance.ResetToDefaults();
        }

        if (restartApp)
        {                
            // Requires a listener registered through registerLicenseChangeListener, because
            // licenseManagerListener is used here without a null check.
            licenseManagerListener.restartTormeraOnActiveViewChanged();
        }
    }

    public override bool IsDemoLicense()
    {
        // Reads a global demo flag rather than asking the native manager.
        return FeatureLimitations.IsDemoVersion;
    }

    public override bool IsGenericPremiumLicense()
    {
        // Only the first entry of the sorted list is examined; a list whose first entry has
        // regtype 1 returns false even if a later entry has 2, and an empty list returns false.
        List<LicenseDetailedInfo> licenseDetailedListSorted = getLicensesDetailedListSorted();
        if (licenseDetailedListSorted.Count > 0)
        {
            LicenseDetailedInfo li = licenseDetailedListSorted[0];
            if (li.regtype == 2)
                return true;
        }

        return false;
    }

    public void registerLicenseChangeListener(IRSManagedLicenseManagerListener listener)
    {
        // Hands the native listener slot inside the manager to the wrapper, then caches the
        // managed listener for later restart requests.
        RSLicenseManagerListenerWrapper.registerLicenseChangeListener(&m_pLicenseManager->listener, listener);
        licenseManagerListener = listener;
        System.GC.KeepAlive(this);
    }

    public void unregisterLicenseChangeListener()
    {
        // Passes null to the same registration call on the native slot, then clears the cached
        // listener.
        RSLicenseManagerListenerWrapper.registerLicenseChangeListener(&m_pLicenseManager->listener, null);

        licenseManagerListener = null;
        System.GC.KeepAlive(this);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose(bool disposing)
    {
        // Both paths release only native memory, so the disposing and finalizer routes behave the
        // same.
        if (disposing)
        {
            this.dispose_native();
        }
        else
        {
            this.dispose_native();
        }
    }

    public sealed override void Dispose()
    {
        Dispose(true);
        // The finalizer is suppressed because the native object has already been released.
        System.GC.SuppressFinalize(this);
    }
}
