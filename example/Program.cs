// Plays the WPF front end's part: starts the kernel as the program's Main does, uses a feature check,
// an option and a setting, and shuts down.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ManagedConfig;
using SyvoNix;
using TormeraComponents;

// Read before anything else runs, so that the start time handed to the kernel below is as close as
// possible to the moment Main was entered.
DateTime mainEntered = DateTime.Now;
// Sends every Trace.WriteLine, such as the start-up traces, to the console.
Trace.Listeners.Add(new ConsoleTraceListener());

SetupCrashHandlerManagedWrapper.InstallCrashHandlers();
ManagedKernel kernel = new ManagedKernel();
kernel.SetMainEnteredTime(mainEntered, Environment.TickCount);
kernel.InitDPISettings();
kernel.AddComponentDlls(new List<ITormeraComponent>());
kernel.registerLicenseManagerListener();
kernel.showLicenseDialogOnAppStart();
kernel.StartShowDialogInitProfiling();

// The cast is checked at run time: it throws InvalidCastException unless the object held in
// Instance implements IFeaturesValidator.
IFeaturesValidator validator = (IFeaturesValidator)LicensesManager.Instance;
Console.WriteLine($"feature 1 allowed: {validator.isFeatureAllowed((EnumTormeraFeatures)1, true)}, limited: {validator.isFeatureLimited((EnumTormeraFeatures)1)}");

IOptionsBridge options = kernel.getOptionsBridge();
// Reads, adds one and writes back, so the count printed next is one more than the one read.
options.SetRetryDownloadCount(options.GetRetryDownloadCount() + 1);
Console.WriteLine($"retry download count: {options.GetRetryDownloadCount()}");

ICommonConfig common = RSConfigWrapper.Instance.getCommonConfig();
common.ShowLegalWarning_MusicWishes = !common.ShowLegalWarning_MusicWishes;
Console.WriteLine($"show legal warning for music wishes: {common.ShowLegalWarning_MusicWishes}");

kernel.setTormeraStateForCrashHandlerOnShutdown();
kernel.showLicenseDialogOnAppEnd();
