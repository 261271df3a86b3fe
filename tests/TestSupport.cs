using System;
using SyvoNix;
using TormeraComponents;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSupport
{
    /// <summary>
    /// The tests keep the local data folder in a temporary folder, never in the user's.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTemporaryDataFolder()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("syvonix-tests").FullName);
    }

    /// <summary>
    /// A kernel started as the front end starts it.
    /// </summary>
    public static ManagedKernel StartKernel(params ITormeraComponent[] components)
    {
        ManagedKernel kernel = new ManagedKernel();
        kernel.SetMainEnteredTime(DateTime.Now, Environment.TickCount);
        kernel.InitDPISettings();
        kernel.AddComponentDlls(components);
        kernel.registerLicenseManagerListener();
        return kernel;
    }

    /// <summary>
    /// What the stand-ins write while <paramref name="action"/> runs.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// The native object that a private pointer field of <paramref name="owner"/> points to.
    /// </summary>
    public static unsafe void* NativeField(object owner, string name)
    {
        return Pointer.Unbox(owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner));
    }
}
