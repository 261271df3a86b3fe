unsafe partial class SubtitlesAutotaggerWrapper
{
    /// <summary>
    /// Frees the finder and the synchroniser; the fields are cleared, so a second call frees nothing.
    /// </summary>
    private void dispose_native()
    {
        if (m_pMovieSubtitlesFinder != null)
        {
            Kernel32.delete(m_pMovieSubtitlesFinder);
            m_pMovieSubtitlesFinder = null;
        }
        if (m_pMovieSubtitlesSynchronizer != null)
        {
            Kernel32.delete(m_pMovieSubtitlesSynchronizer);
            m_pMovieSubtitlesSynchronizer = null;
        }
        System.GC.KeepAlive(this);
    }
}
