/*
 * Implements ISubtitlesAutotagger over native subtitle finder and synchronizer objects supplied by
 * the caller. Dispose and the finalizer both route to dispose_native.
 */
using System;
using TormeraComponents;

unsafe partial class SubtitlesAutotaggerWrapper : ISubtitlesAutotagger, IDisposable
{
    private IMovieSubtitlesFinder*      m_pMovieSubtitlesFinder;
    private IMovieSubtitlesSynchronizer*     m_pMovieSubtitlesSynchronizer;


    /// <summary>
    /// Stores the given native pointers as they are, without allocating new native objects or
    /// checking them for null.
    /// </summary>
    public SubtitlesAutotaggerWrapper(IMovieSubtitlesFinder* pMovieSubtitlesFinder, IMovieSubtitlesSynchronizer *pMovieSubtitlesSynchronizer)
    {
        m_pMovieSubtitlesFinder = pMovieSubtitlesFinder;
        m_pMovieSubtitlesSynchronizer = pMovieSubtitlesSynchronizer;
    }

    ~SubtitlesAutotaggerWrapper()
    {
        dispose_native();
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.dispose_native();
        }
        else
        {
            this.dispose_native();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // The finalizer is suppressed because native cleanup has already run.
        System.GC.SuppressFinalize(this);
    }
}
