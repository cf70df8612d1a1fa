/*
 * Builds one GeneralParameters store and wraps each of its values in a Setting or NumericSetting.
 * Each wrapper carries the parameter's bounds and initial value plus the store's own getter and
 * setter. The constructor does all the wiring. The store is created first because every wrapper is
 * bound to its methods. Numeric parameters get NumericSetting with limits, while boolean flags and
 * the flat-surface mode get plain Setting. Afterwards the wrappers are handed out through
 * read-only properties. The store itself is never exposed, so outside code reaches it only through
 * them.
 */
using API;
using Utilities;

namespace SensorModel
{
    public class GeneralSettings
    {

        //===========================================================
        // Local data
        //===========================================================

        private GeneralParameters m_generalParams = null;

        NumericSetting<float> m_signalRateStemMax = null;

        NumericSetting<float> m_signalRateDisplayMax = null;

        NumericSetting<int> m_range3dDisplayMax = null;
        /// <summary>
        /// RangeDisplayMax and RangeDisplayMin act on linked state in the store: an accepted value
        /// for one moves the other's bound by 20.
        /// </summary>
        NumericSetting<int> m_rangeDisplayMax = null;
        NumericSetting<int> m_rangeDisplayProxMax = null;
        NumericSetting<int> m_rangeDisplayMin = null;

        /// <summary>
        /// Wrappers for the proximity threshold, its hysteresis and the proximity sample count.
        /// </summary>
        NumericSetting<int> m_proxThreshMm = null;
        NumericSetting<int> m_proxThreshMmHysteresis = null;
        NumericSetting<int> m_proxSamples = null;

        NumericSetting<int> m_rangeFilterSamples = null;

        /// <summary>
        /// Flags and the mode use plain Setting, which takes no bounds.
        /// </summary>
        Setting<bool> m_showAdditionalInfo = null;

        Setting<bool> m_developerMode = null;

        Setting<bool> m_softSurfaceDetectOn = null;
        Setting<bool> m_flatSurfaceDetectOn = null;
        Setting<bool> m_ewokBarShowAll = null;

        Setting<bool> m_showSoftSurfaceGraph = null;

        Setting<FlatSurfaceDetector.Mode> m_flatSurfaceDetectMode = null;


        //===========================================================
        // Interface
        //===========================================================

        // Constructor
        public GeneralSettings(DelegateStringArg notifyChangeDelegate, Setting<VL53L1_SERIAL_COMMS_DLL.RangingMode> rangingMode)
        {
            // Construct main sensorModel general parameters and get/set interface

            m_generalParams = new GeneralParameters(notifyChangeDelegate, rangingMode);

            // Uses the mode-aware getter and setter pair, so reads and writes go to the
            // single-zone or MultiZone copy by the ranging mode at call time. The initial value is
            // the one for the mode in effect now. The float limits are read once from the
            // properties and passed as numbers.
            m_signalRateStemMax = new NumericSetting<float>(m_generalParams.SignalRateStemMaxUpperLimit,
                                                           m_generalParams.SignalRateStemMaxLowerLimit,
                                                           m_generalParams.getSignalRateStemMax_mcps(),
                                                           m_generalParams.setSignalRateStemMax_mcps,
                                                           m_generalParams.getSignalRateStemMax_mcps,
                                                           Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Limits of 5 and 350 are passed as values, and the initial value is 300.
            m_range3dDisplayMax = new NumericSetting<int>(m_generalParams.Range3dDisplayMaxUpperLimit,
                                                   m_generalParams.Range3dDisplayMaxLowerLimit,
                                                   m_generalParams.getRange3dDisplayMax(),
                                                   m_generalParams.setRange3dDisplayMax,
                                                   m_generalParams.getRange3dDisplayMax,
                                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The limit getters are passed as method groups, not called, so the wrapper receives
            // delegates rather than numbers fixed at construction. This matters because the store
            // moves this maximum's lower bound whenever setRangeDisplayMin accepts a value. The
            // initial value comes from getRangeDisplayMax, which gives 400 in MultiZone and 300
            // otherwise.
            m_rangeDisplayMax = new NumericSetting<int>(m_generalParams.getRangeDisplayMaxUpperLimit,
                                                   m_generalParams.getRangeDisplayMaxLowerLimit,
                                                   m_generalParams.getRangeDisplayMax(),
                                                   m_generalParams.setRangeDisplayMax,
                                                   m_generalParams.getRangeDisplayMax,
                                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Same delegate form as the maximum, although these two limits are the constants 20
            // and 300.
            m_rangeDisplayProxMax = new NumericSetting<int>(m_generalParams.getRangeDisplayProxMaxUpperLimit,
                                                   m_generalParams.getRangeDisplayProxMaxLowerLimit,
                                                   m_generalParams.getRangeDisplayProxMax(),
                                                   m_generalParams.setRangeDisplayProxMax,
                                                   m_generalParams.getRangeDisplayProxMax,
                                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Mirror of the maximum wrapper. Its upper bound is a delegate onto the ceiling that
            // setRangeDisplayMax lowers to max - 20, starting at 330. The initial value is 0 in
            // either mode.
            m_rangeDisplayMin = new NumericSetting<int>(m_generalParams.getRangeDisplayMinUpperLimit,
                                                   m_generalParams.getRangeDisplayMinLowerLimit,
                                                   m_generalParams.getRangeDisplayMin(),
                                                   m_generalParams.setRangeDisplayMin,
                                                   m_generalParams.getRangeDisplayMin,
                                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Bounds are 0.1 and 200, with a starting value of 100.
            m_signalRateDisplayMax = new NumericSetting<float>(m_generalParams.SignalRateDisplayMaxUpperLimit,
                                                               m_generalParams.SignalRateDisplayMaxLowerLimit,
                                                               m_generalParams.getSignalRateDisplayMax(),
                                                               m_generalParams.setSignalRateDisplayMax,
                                                               m_generalParams.getSignalRateDisplayMax,
                                                               Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Setting<bool> takes setter, getter, initial value and mode in that order.
            // NumericSetting instead puts the limits first and the setter and getter after the
            // initial value.
            m_showAdditionalInfo = new Setting<bool>(m_generalParams.setShowAdditionalInfo,
                                                     m_generalParams.getShowAdditionalInfo,
                                                     m_generalParams.getShowAdditionalInfo(),
                                                     Setting<bool>.Mode.OVERRIDE_ALWAYS);
            // Both of these flags start false, as the store's fields do.
            m_developerMode = new Setting<bool>(m_generalParams.setDeveloperMode,
                                                m_generalParams.getDeveloperMode,
                                                m_generalParams.getDeveloperMode(),
                                                Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // Unlike the wrappers above, these take the store's default methods for their initial
            // value instead of reading the current one. Right after the store is built the two are
            // equal: threshold 50, hysteresis 0, filter samples 1 and proximity samples 3.
            m_proxThreshMm = new NumericSetting<int>(m_generalParams.ProxThreshMmUpperLimit(),
                                                             m_generalParams.ProxThreshMmLowerLimit(),
                                                             m_generalParams.ProxThreshMmDflt(),
                                                             m_generalParams.setProxThreshMm,
                                                             m_generalParams.getProxThreshMm,
                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);
            m_proxThreshMmHysteresis = new NumericSetting<int>(m_generalParams.ProxThreshMmHysteresisUpperLimit(),
                                                             m_generalParams.ProxThreshMmHysteresisLowerLimit(),
                                                             m_generalParams.ProxThreshMmHysteresisDflt(),
                                                             m_generalParams.setProxThreshMmHysteresis,
                                                             m_generalParams.getProxThreshMmHysteresis,
                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_rangeFilterSamples = new NumericSetting<int>(m_generalParams.RangeFilterSamplesUpperLimit(),
                                                             m_generalParams.RangeFilterSamplesLowerLimit(),
                                                             m_generalParams.RangeFilterSamplesDflt(),
                                                             m_generalParams.setRangeFilterSamples,
                                                             m_generalParams.getRangeFilterSamples,
                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxSamples = new NumericSetting<int>(m_generalParams.ProxSamplesUpperLimit(),
                                                       m_generalParams.ProxSamplesLowerLimit(),
                                                       m_generalParams.ProxSamplesDflt(),
                                                       m_generalParams.setProxSamples,
                                                       m_generalParams.getProxSamples,
                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The detection and graph flags all start false.
            m_softSurfaceDetectOn = new Setting<bool>(m_generalParams.setSoftSurfaceDetectOn,
                                                             m_generalParams.getSoftSurfaceDetectOn,
                                                             m_generalParams.getSoftSurfaceDetectOn(),
                                                             Setting<bool>.Mode.OVERRIDE_ALWAYS);
            m_flatSurfaceDetectOn = new Setting<bool>(m_generalParams.setFlatSurfaceDetectOn,
                                                             m_generalParams.getFlatSurfaceDetectOn,
                                                             m_generalParams.getFlatSurfaceDetectOn(),
                                                             Setting<bool>.Mode.OVERRIDE_ALWAYS);
            m_showSoftSurfaceGraph = new Setting<bool>(m_generalParams.setShowSoftSurfaceGraph,
                                                             m_generalParams.getShowSoftSurfaceGraph,
                                                             m_generalParams.getShowSoftSurfaceGraph(),
                                                             Setting<bool>.Mode.OVERRIDE_ALWAYS);
            // The setter bound here is setFlatSurfaceDetectMode. Any call this wrapper makes to it
            // also fires the notify delegate given to this constructor, with
            // "FlatSurfaceSelection".
            m_flatSurfaceDetectMode = new Setting<FlatSurfaceDetector.Mode>(m_generalParams.setFlatSurfaceDetectMode,
                                                                                      m_generalParams.getFlatSurfaceDetectMode,
                                                                                      m_generalParams.getFlatSurfaceDetectMode(),
                                                                                      Setting<FlatSurfaceDetector.Mode>.Mode.OVERRIDE_ALWAYS);

            m_ewokBarShowAll = new Setting<bool>(m_generalParams.setEwokBarShowAll,
                                                             m_generalParams.getEwokBarShowAll,
                                                             m_generalParams.getEwokBarShowAll(),
                                                             Setting<bool>.Mode.OVERRIDE_ALWAYS);


        }   // Constructor ends here

        // ==========================================================
        // External Interface Functions

        public NumericSetting<float> SignalRateStemMax
        {
            // Each property returns the same wrapper built in the constructor, so all callers
            // share one instance per parameter.
            get
            {
                return m_signalRateStemMax;
            }
        }

        public NumericSetting<float> SignalRateDisplayMax
        {
            get
            {
                return m_signalRateDisplayMax;
            }
        }

        public NumericSetting<int> Range3dDisplayMax
        {
            get
            {
                return m_range3dDisplayMax;
            }
        }
        /// <summary>
        /// This wrapper's lower bound is not fixed: it rises as RangeDisplayMin is set.
        /// </summary>
        public NumericSetting<int> RangeDisplayMax
        {
            get
            {
                return m_rangeDisplayMax;
            }
        }
        public NumericSetting<int> RangeDisplayMin
        {
            get
            {
                return m_rangeDisplayMin;
            }
        }
        public NumericSetting<int> RangeDisplayProxMax
        {
            get
            {
                return m_rangeDisplayProxMax;
            }
        }

        public NumericSetting<int> ProxThreshMm
        {
            get
            {
                return m_proxThreshMm;
            }
        }
        public NumericSetting<int> ProxThreshMmHysteresis
        {
            get
            {
                return m_proxThreshMmHysteresis;
            }
        }
        /// <summary>
        /// Exposed under the name ProxFilterSamples but backed by m_proxSamples and the store's
        /// ProxSamples methods.
        /// </summary>
        public NumericSetting<int> ProxFilterSamples
        {
            get
            {
                return m_proxSamples;
            }
        }
        public NumericSetting<int> RangeFilterSamples
        {
            get
            {
                return m_rangeFilterSamples;
            }
        }

        public Setting<bool> ShowAdditionalInfo
        {
            get
            {
                return m_showAdditionalInfo;
            }
        }

        public Setting<bool> DeveloperMode
        {
            get
            {
                return m_developerMode;
            }
        }

        public Setting<bool> SoftSurfaceDetectOn
        {
            get
            {
                return m_softSurfaceDetectOn;
            }
        }
        public Setting<bool> FlatSurfaceDetectOn
        {
            get
            {
                return m_flatSurfaceDetectOn;
            }
        }
        public Setting<bool> ShowSoftSurfaceGraph
        {
            get
            {
                return m_showSoftSurfaceGraph;
            }
        }
        /// <summary>
        /// Writes through this wrapper notify listeners, as wired in the constructor.
        /// </summary>
        public Setting<FlatSurfaceDetector.Mode> FlatSurfaceDetectMode
        {
            get
            {
                return m_flatSurfaceDetectMode;
            }
        }
        public Setting<bool> EwokBarShowAll
        {
            get
            {
                return m_ewokBarShowAll;
            }
        }

    }
}
