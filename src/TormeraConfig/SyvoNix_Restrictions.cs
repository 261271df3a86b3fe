// SyvoNix_Restrictions.cs
using System;
using System.Runtime.InteropServices;
using ManagedInterfaces;
using ManagedConfig;
using static NativeConfig;

#region Restrictions


namespace TormeraConfig
{
    /// <summary>
    /// Wraps the radio-station restriction settings kept by the native settings object. Every
    /// getter and setter forwards straight to GetNativeInst(), which comes in through the static
    /// import of NativeConfig, so nothing is cached here and each read returns the current native
    /// value. Getters call GC.KeepAlive(this) after the native call, which keeps the wrapper
    /// reachable until that call has returned. The setters in this class do not.
    /// </summary>
    class RadioStationsRestrictionsCfg : IRadioStationsRestrictionsCfg, IDisposable
    {
        public RadioStationsRestrictionsCfg()
        {
        }

        /// <summary>
        /// Empty because the wrapper allocates nothing of its own, so the disposing path has
        /// nothing to release.
        /// </summary>
        void Dispose_native()
        {
        }

        /// <summary>
        /// Same getter pattern as the rest of the class: read from the native instance into a
        /// local, keep this wrapper alive past the call, then return the local.
        /// </summary>
        public virtual int getCurrentSettingsView()
        {
            int retVal = GetNativeInst().get_currentSettingsView();
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// The value goes to the native side unchanged, with no range check in managed code, so any
        /// int the caller passes is stored.
        /// </summary>
        public virtual void setCurrentSettingsView(int settings)
        {
            GetNativeInst().set_currentSettingsView(settings);

        }

        public virtual int getRadioSettingsSimpleMode()
        {
            int retVal = GetNativeInst().get_radioSettingsSimpleMode();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setRadioSettingsSimpleMode(int value)
        {
            GetNativeInst().set_radioSettingsSimpleMode(value);

        }
        /// <summary>
        /// MP3 and AAC have separate minimum-bitrate accessors, so changing one threshold leaves
        /// the other as it was.
        /// </summary>
        public virtual int getMinMP3BrowseBitrate()
        {
            int retVal = GetNativeInst().get_minMP3BrowseBitrate(); GC.KeepAlive(this);
            return retVal;
        }

        public virtual int getMinAACBrowseBitrate()
        {
            int retVal = GetNativeInst().get_minAACBrowseBitrate(); GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setMinMP3BrowseBitrate(int bitrate)
        {
            GetNativeInst().set_minMP3BrowseBitrate(bitrate);

        }

        public virtual void setMinAACBrowseBitrate(int bitrate)
        {
            GetNativeInst().set_minAACBrowseBitrate(bitrate);

        }

        public virtual bool getEnableMP3Browse()
        {
            bool retVal = GetNativeInst().get_enableMP3Browse();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual bool getEnableAACBrowse()
        {
            bool retVal = GetNativeInst().get_enableAACBrowse();
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// The bool parameter is marshaled as a single byte (UnmanagedType.U1) for callers that
        /// reach this method through interop.
        /// </summary>
        public virtual void setEnableMP3Browse([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_enableMP3Browse(b);

        }

        public virtual void setEnableAACBrowse([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_enableAACBrowse(b);

        }

        /// <summary>
        /// Mass-ripping bitrate thresholds use their own native accessors, separate from the browse
        /// thresholds above, so the two modes can be limited differently.
        /// </summary>
        public virtual int getMinMP3MassRippingBitrate()
        {
            int retVal = GetNativeInst().get_minMP3MassRippingBitrate(); GC.KeepAlive(this);
            return retVal;
        }

        public virtual int getMinAACMassRippingBitrate()
        {
            int retVal = GetNativeInst().get_minAACMassRippingBitrate(); GC.KeepAlive(this);
            return retVal;
        }


        public virtual void setMinMP3MassRippingBitrate(int bitrate)
        {
            GetNativeInst().set_minMP3MassRippingBitrate(bitrate);
        }

        public virtual void setMinAACMassRippingBitrate(int bitrate)
        {
            GetNativeInst().set_minAACMassRippingBitrate(bitrate);

        }
        public virtual bool getEnableMP3MassRipping()
        {
            bool retVal = GetNativeInst().get_enableMP3MassRipping();
            GC.KeepAlive(this);
            return retVal;
        }
        public virtual bool getEnableAACMassRipping()
        {
            bool retVal = GetNativeInst().get_enableAACMassRipping();
            GC.KeepAlive(this);
            return retVal;
        }
        public virtual void setEnableMP3MassRipping([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_enableMP3MassRipping(b);

        }
        public virtual void setEnableAACMassRipping([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_enableAACMassRipping(b);

        }

        /// <summary>
        /// An int rather than a bool, so the stored value can be more than on or off. It is passed
        /// through unchanged in both directions.
        /// </summary>
        public virtual int getShowMultiStreamsFilter()
        {
            int retVal = GetNativeInst().get_showMultiStreamsFilter();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setShowMultiStreamsFilter(int multi)
        {
            GetNativeInst().set_showMultiStreamsFilter(multi);

        }
        /// <summary>
        /// Browsing and mass ripping each keep their own song-detection rate. This pair touches
        /// only the browsing value.
        /// </summary>
        public virtual int getBrowsingSongDetectionRate()
        {
            int retVal = GetNativeInst().get_browsingSongDetectionRate();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setBrowsingSongDetectionRate(int rate)
        {
            GetNativeInst().set_browsingSongDetectionRate(rate);

        }
        /// <summary>
        /// Mass-ripping counterpart of the browsing detection rate. It reads and writes a separate
        /// native field.
        /// </summary>
        public virtual int getMassRippingSongDetectionRate()
        {
            int retVal = GetNativeInst().get_massRippingSongDetectionRate();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setMassRippingSongDetectionRate(int rate)
        {
            GetNativeInst().set_massRippingSongDetectionRate(rate);

        }

        public virtual bool getBrowsingRecordabilityStationsCompleteSongs()
        {
            bool retVal = GetNativeInst().get_browsingRecordabilityStationsCompleteSongs();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setBrowsingRecordabilityStationsCompleteSongs([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_browsingRecordabilityStationsCompleteSongs(b);

        }

        public virtual bool getMassRippingRecordabilityStationsCompleteSongs()
        {
            bool retVal = GetNativeInst().get_massRippingRecordabilityStationsCompleteSongs();
            GC.KeepAlive(this);
            return retVal;
        }

        public virtual void setMassRippingRecordabilityStationsCompleteSongs([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_massRippingRecordabilityStationsCompleteSongs(b);

        }

        /// <summary>
        /// Setter declared before its getter. Both forward to the same native flag.
        /// </summary>
        public virtual void setShowBlackListedStations([MarshalAs(UnmanagedType.U1)] bool b)
        {
            GetNativeInst().set_showBlackListedStations(b);

        }

        public virtual bool getShowBlackListedStations()
        {
            bool retVal = GetNativeInst().get_showBlackListedStations();
            GC.KeepAlive(this);
            return retVal;
        }

        #region IDisposable Members

        /// <summary>
        /// Only the disposing path does any work, and Dispose_native is empty. The class declares
        /// no finalizer, so the false path is reached only when a subclass calls it that way.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_native();
            }
        }

        /// <summary>
        /// Runs the disposing path, then suppresses finalization because cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }



    /// <summary>
    /// Holds a single restriction, the column view of the radio left-side panel, read and written
    /// through the same native instance and with the same keep-alive rule as the class above.
    /// </summary>
    class RadioLeftSideRestrictionConfig : IRadioLeftSideRestrictionConfig, IDisposable
    {
        public RadioLeftSideRestrictionConfig()
        {
        }

        void Dispose_native()
        {
        }

        public virtual int getColumnView()
        {
            int retVal = GetNativeInst().get_columnView();
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// colCnt is forwarded without a range check, so validating the column count is left to the
        /// native side.
        /// </summary>
        public virtual void setColumnView(int colCnt)
        {
            GetNativeInst().set_columnView(colCnt);

        }
        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Dispose_native();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

}
#endregion
