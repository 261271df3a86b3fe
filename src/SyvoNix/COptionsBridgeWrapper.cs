/*
 * Forwards each option getter and setter to a static native function, so an instance carries no
 * option state of its own. Each call is followed by GC.KeepAlive. The simultaneous-recordings pair
 * differs from the others: it also passes the recordings scheduler singleton and converts between
 * int and uint.
 */
namespace SyvoNix
{
    using System;
    using TormeraComponents;

    /// <summary>
    /// Forwards option reads and writes to native settings; the m_pTormeraManager field is not
    /// used by these members.
    /// </summary>
    public unsafe class COptionsBridgeWrapper : IOptionsBridge
    {
        private ITormeraManager* m_pTormeraManager;

        #region IOptionsBridge Members
        /// <summary>
        /// SignOut has no effect in this class.
        /// </summary>
        public virtual void SignOut()
        {
        }

        public virtual bool IsTrimSilenceEnabled()
        {
            // Each result comes straight from native storage, so every call reads the current
            // value.
            bool result = COptionsBridgeWrapper_native.IsTrimSilenceEnabled();
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The value is written through immediately; there is no batching or validation here.
        /// </summary>
        public virtual void SetTrimSilence(bool newValue)
        {
            COptionsBridgeWrapper_native.SetTrimSilence(newValue);
            System.GC.KeepAlive(this);
        }

        public virtual int GetRetryDownloadCount()
        {
            int result = COptionsBridgeWrapper_native.GetRetryDownloadCount();
            System.GC.KeepAlive(this);
            return result;
        }

        public virtual void SetRetryDownloadCount(int newValue)
        {
            COptionsBridgeWrapper_native.SetRetryDownloadCount(newValue);
            System.GC.KeepAlive(this);
        }

        public virtual int GetVideoResolution()
        {
            int result = COptionsBridgeWrapper_native.GetVideoResolution();
            System.GC.KeepAlive(this);
            return result;
        }

        public virtual void SetVideoResolution(int newValue)
        {
            COptionsBridgeWrapper_native.SetVideoResolution(newValue);
            System.GC.KeepAlive(this);
        }

        public virtual int GetSimultaneousRecordingsNr()
        {
            // Values above int.MaxValue become negative in the int cast; for example, 4294967295
            // is returned as -1.
            uint result = COptionsBridgeWrapper_native.GetSimultaneousRecordingsNr(RecordingsSchedulerWrapper.getInstance());
            System.GC.KeepAlive(this);
            return (int)result;
        }

        public virtual void SetSimultaneousRecordingsNr(int newValue)
        {
            // A negative value wraps around in the uint cast; for example, -1 is stored as
            // 4294967295.
            COptionsBridgeWrapper_native.SetSimultaneousRecordingsNr(RecordingsSchedulerWrapper.getInstance(), (uint)newValue);
            System.GC.KeepAlive(this);
        }

        public virtual double GetVideoFps()
        {
            double result = COptionsBridgeWrapper_native.GetVideoFps();
            System.GC.KeepAlive(this);
            return result;
        }

        public virtual void SetVideoFps(double newValue)
        {
            // The frame rate passes to native code as a double without rounding.
            COptionsBridgeWrapper_native.SetVideoFps(newValue);
            System.GC.KeepAlive(this);
        }

        public virtual bool GetVideoFPSAutodetection()
        {
            bool result = COptionsBridgeWrapper_native.GetVideoFPSAutodetection();
            System.GC.KeepAlive(this);
            return result;
        }

        public virtual void SetVideoFPSAutodetection(bool newValue)
        {
            COptionsBridgeWrapper_native.SetVideoFPSAutodetection(newValue);
            System.GC.KeepAlive(this);
        }
        #endregion
    }
}
