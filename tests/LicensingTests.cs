/*
 * Tests the licence layer through the FeaturesValidatorImpl that LicensesManager.Instance holds
 * once a kernel is started. The demo tests drive a feature's counter up to
 * CRSLicenseManagerImpl.DemoAllowance, starting the kernel again in between to check that the
 * count is kept. They use the dialog lines each call wrote, read through Output, to tell a silent
 * call from one that informs the user. Other tests check the licence queries, the view change that
 * restarts the program, and that unregistering and Dispose clear the native license manager and
 * its listener.
 */
using System;
using ManagedConfig;
using SyvoNix;
using TormeraComponents;
using Xunit;
using static TestSupport;

public unsafe class LicensingTests
{
    /// <summary>
    /// Starting the kernel is what sets LicensesManager.Instance; the cast fails if it holds
    /// another type.
    /// </summary>
    static FeaturesValidatorImpl StartValidator()
    {
        StartKernel();
        return (FeaturesValidatorImpl)LicensesManager.Instance;
    }

    [Fact]
    public void DemoFeatureIsAllowedUntilItsCounterReachesTheAllowanceAcrossRestarts()
    {
        EnumTormeraFeatures feature = (EnumTormeraFeatures)1;
        IFeaturesValidator validator = StartValidator();
        Assert.True(validator.isFeatureVisible(feature));
        Assert.True(validator.isFeatureLimited(feature));

        // Counting to one below the allowance writes nothing and leaves the feature allowed; with
        // an allowance of N, the counter now stands at N-1.
        Assert.Equal(string.Empty, Output(() => validator.incrementDemoCounter(feature, CRSLicenseManagerImpl.DemoAllowance - 1, true)));
        Assert.True(validator.isFeatureAllowed(feature, true));

        // A second start must still see the count, so one more increment reaches the allowance and
        // shows the licence dialog.
        IFeaturesValidator restarted = StartValidator();
        Assert.True(restarted.isFeatureAllowed(feature, true));
        Assert.Equal("DialogAPI: would show the licence dialog" + Environment.NewLine, Output(() => restarted.incrementDemoCounter(feature, 1, true)));
        Assert.False(restarted.isFeatureAllowed(feature, false));
        // With the notifying flag set, a refused feature writes the unavailable line carrying its
        // number, 1.
        Assert.Contains("feature 1 is not available", Output(() => Assert.False(restarted.isFeatureAllowed(feature, true, null))));
        // Feature 2 was never counted, so it stays allowed while feature 1 is refused.
        Assert.True(restarted.isFeatureAllowed((EnumTormeraFeatures)2, false));
    }

    [Fact]
    public void DemoLimitsAreToldUnlessSilent()
    {
        EnumTormeraFeatures feature = (EnumTormeraFeatures)3;
        IFeaturesValidator validator = StartValidator();
        // Silent calls write nothing and return the demo limits; the non-silent calls also tell
        // the user those limits as text.
        Assert.Equal(string.Empty, Output(() => Assert.Equal(CRSLicenseManagerImpl.DemoTimeLimitSeconds, validator.getFeatureTimeLimit(feature, true))));
        Assert.Contains("30 seconds", Output(() => validator.getFeatureTimeLimit(feature, false)));
        Assert.Equal(string.Empty, Output(() => Assert.Equal(CRSLicenseManagerImpl.DemoSizeLimitMB, validator.getFeatureSizeLimit(feature, true))));
        Assert.Contains("10 MB", Output(() => validator.getFeatureSizeLimit(feature, false)));
        Assert.Contains("feature 3 is not available", Output(() => validator.onLimitExceeded(feature)));
    }

    [Fact]
    public void NoLicenceIsHeldAndRemovingOneAsksForANewSession()
    {
        FeaturesValidatorImpl validator = StartValidator();
        Assert.True(validator.IsDemoLicense());
        Assert.False(validator.IsGenericPremiumLicense());
        Assert.False(validator.IsLicenseContainingAbo());

        // Removing a licence asks the session for a new one, with LicenseChanged as the reason;
        // the list stays empty because no licence was held.
        Assert.Contains("reason: LicenseChanged", Output(() => validator.removeLicense(3)));
        Assert.Empty(validator.getLicensesDetailedListSorted());
    }

    [Fact]
    public void ViewChangeResetsTabsOnlyForANewViewAndRestartsThroughTheKernel()
    {
        FeaturesValidatorImpl validator = StartValidator();
        int view = CommonConfig.Instance.TormeraView;
        // visibleTabs is set to 5 so that a later reset to 0 can be seen.
        NativeConfig.Store(ref NativeConfig.GetNativeInst().visibleTabs, 5);

        validator.ChangeViewFromBuyNowDialog(view, false);
        Assert.Equal(5, NativeConfig.GetNativeInst().visibleTabs);

        // A different view restarts the program through the main window and stores the new view,
        // which is read back below.
        Assert.Equal("TormeraWpfWindow: would close and start the program again" + Environment.NewLine, Output(() => validator.ChangeViewFromBuyNowDialog(view + 1, true)));
        NativeConfig.ReadSettingsFile();
        Assert.Equal(view + 1, CommonConfig.Instance.TormeraView);
        Assert.Equal(0, NativeConfig.GetNativeInst().visibleTabs);

        // The native manager is private; its listener pointer must be set while registered and
        // cleared by unregistering.
        CRSLicenseManagerImpl* licenseManager = (CRSLicenseManagerImpl*)NativeField(validator, "m_pLicenseManager");
        Assert.NotEqual(IntPtr.Zero, licenseManager->listener.listener);
        validator.unregisterLicenseChangeListener();
        Assert.Equal(IntPtr.Zero, licenseManager->listener.listener);
    }

    [Fact]
    public void DemoShowsTheLicenceDialogAtStartAndEndAndDisposeFreesTheManagerOnce()
    {
        ManagedKernel kernel = StartKernel();
        string licenceDialog = "DialogAPI: would show the licence dialog" + Environment.NewLine;
        Assert.Equal(licenceDialog, Output(kernel.showLicenseDialogOnAppStart));
        Assert.Equal(licenceDialog, Output(kernel.showLicenseDialogOnAppEnd));
        Assert.Equal(licenceDialog, Output(kernel.showAppStartDialog_FromDialogAPI));

        FeaturesValidatorImpl validator = (FeaturesValidatorImpl)LicensesManager.Instance;
        validator.Dispose();
        // The first Dispose must clear the pointer; the second call then has to return without
        // failing.
        Assert.True(NativeField(validator, "m_pLicenseManager") == null);
        validator.Dispose();
    }
}
