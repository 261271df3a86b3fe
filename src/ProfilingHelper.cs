/*
 * Measures startup timing with native ScopedTrace objects that are anchored to the time Main was
 * entered. The constructor only records that timestamp. Traces are allocated on demand in CRT
 * memory, and dispose_native destructs and frees whichever of the two traces exist. Dispose and
 * the finalizer both route to that teardown.
 */
using System;
using BelsaTra.BaseServices.DebugUtils;
using BelsaTra.BaseServices.Storage.Internal;
using BelsaTra.BaseServices.Storage.Access;
using TormeraComponents;

unsafe class ProfilingHelper : IDisposable
{
    #region Fields
    /// <summary>
    /// Start time passed to every trace constructed here, so each trace measures time from Main
    /// being entered.
    /// </summary>
    private DateTime mainEnteredTimeStamp;
    private ScopedTrace* showDialogScopedTrace;
    private ScopedTrace* runningScopedTrace;
    /// <summary>
    /// Tick values stored by SetStarterElapsedTicks; both stay 0 until it is called.
    /// </summary>
    private int m_starterElapsedTicks;
    private int m_preloadCompletedElapsedTicks;
    #endregion

    #region .ctor
    public ProfilingHelper(DateTime _mainEnteredTimeStamp)
    {
        mainEnteredTimeStamp = _mainEnteredTimeStamp;
        showDialogScopedTrace = null;
        runningScopedTrace = null;
        m_starterElapsedTicks = 0;
        m_preloadCompletedElapsedTicks = 0;
    }

    ~ProfilingHelper()
    {
        dispose_native();
    }
    #endregion

    #region Private members
    private void dispose_native()
    {
        if (showDialogScopedTrace != null)
        {
            // Each trace is destructed before its memory is freed and then nulled, so repeated
            // disposal does nothing.
            ScopedTrace* trace = showDialogScopedTrace;
            ScopedTrace_interop.Destruct(trace);
            CrtMemory.Delete(trace, sizeof(ScopedTrace));
            showDialogScopedTrace = null;
        }
        if (runningScopedTrace != null)
        {
            ScopedTrace* trace = runningScopedTrace;
            ScopedTrace_interop.Destruct(trace);
            CrtMemory.Delete(trace, sizeof(ScopedTrace));
            runningScopedTrace = null;
        }
        // Keeps this object reachable until both native teardowns have finished.
        System.GC.KeepAlive(this);
    }
    #endregion
    #region Public members
    public void SetStarterElapsedTicks(int starterElapsedTicks, int preloadElapsedTicks)
    {
        m_starterElapsedTicks = starterElapsedTicks;
        m_preloadCompletedElapsedTicks = preloadElapsedTicks;
    }

    /// <summary>
    /// Starts the trace that times showing the first dialog, from the time Main was entered.
    /// </summary>
    public void StartShowDialogProfiling()
    {
        // The trace lives in CRT memory owned by this helper and is released only by
        // dispose_native.
        showDialogScopedTrace = (ScopedTrace*)CrtMemory.New(sizeof(ScopedTrace));
        ScopedTrace_interop.Construct(showDialogScopedTrace, "ShowDialog", mainEnteredTimeStamp);
        System.GC.KeepAlive(this);
    }

    public void NotifyShutdown()
    {
        // Does nothing when no running trace exists.
        if (runningScopedTrace != null)
        {
            ScopedTrace_interop.NotifyShutdown(runningScopedTrace);
        }
        System.GC.KeepAlive(this);
    }

    #region IDisposable Implementation
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose(bool disposing)
    {
        // Both branches free only native traces, so the finalizer and Dispose do the same work.
        if (disposing)
        {
            this.dispose_native();
        }
        else
        {
            this.dispose_native();
        }
    }

    // Public implementation of Dispose pattern callable by consumers
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    #endregion //IDisposable Implementation
    #endregion

    #region Constants
    /// <summary>
    /// Full registry path under HKEY_CURRENT_USER, paired with the value name below.
    /// </summary>
    private const string STARTUP_COMPLETE_KEY_NAME = "HKEY_CURRENT_USER\\Software\\BelsaTra\\Starter";
    private const string STARTUP_COMPLETE_VALUE_NAME = "StartupComplete";
    #endregion
}
