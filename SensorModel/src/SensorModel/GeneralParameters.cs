/*
 * Keeps the general display and filtering parameters as plain fields. Each field has fixed
 * default, upper and lower limit constants that callers read to bound their edits. Most setters
 * store what they are given, so the limits are only published. The exception is the display range
 * pair: setting the minimum raises the floor of the maximum, and setting the maximum lowers the
 * ceiling of the minimum, keeping them cRangeDisplayMargin apart. A shared ranging-mode setting is
 * checked on each mode-dependent access, so some getters and one setter act differently in
 * MultiZone mode. Changing the flat-surface mode is the only change reported through the notify
 * delegate.
 */
using System;


using API;

using Utilities;
using static SensorModel.FlatSurfaceDetector;

namespace SensorModel
{
    public class GeneralParameters
    {

        //===========================================================
        // Local data
        //===========================================================

        // Common to all derivative RangingSensor models

        private const float cSignalRateStemMaxDflt_mcps = 4.0F;
        /// <summary>
        /// Published bounds for the stem signal rate. Both the single-zone and MultiZone values
        /// start at the 4.0 default, and neither setter checks them against 0.1..50.
        /// </summary>
        private const float cSignalRateStemMaxUpperLimit = 50.0F;
        private const float cSignalRateStemMaxLowerLimit = 0.1F;

        /// <summary>
        /// Single-zone copy. The SignalRateStemMax_mcps property reads and writes this field
        /// directly, whatever the ranging mode.
        /// </summary>
        private float m_signalRateStemMax_mcps = cSignalRateStemMaxDflt_mcps;
        /// <summary>
        /// MultiZone copy, reached only through setSignalRateStemMax_mcps and
        /// getSignalRateStemMax_mcps while the mode is MultiZone.
        /// </summary>
        private float m_signalRateMzStemMax_mcps = cSignalRateStemMaxDflt_mcps;

        /// <summary>
        /// The 3D display maximum has limits 5..350 and a default of 300, and it is stored as
        /// given.
        /// </summary>
        private const int cRange3dDisplayMaxDflt = 300;
        private const int cRange3dDisplayMaxUpperLimit = 350;
        private const int cRange3dDisplayMaxLowerLimit = 5;
        private int m_range3dDisplayMax = cRange3dDisplayMaxDflt;

        /// <summary>
        /// The 400 upper limit is also the value getRangeDisplayMax reports in MultiZone mode,
        /// whatever is stored.
        /// </summary>
        private const int cRangeDisplayMaxDflt = 300;
        private const int cRangeDisplayMaxUpperLimit = 400;
        private const int cRangeDisplayMaxLowerLimit = 20;
        private int m_rangeDisplayMax = cRangeDisplayMaxDflt;

        private const int cRangeDisplayProxMaxDflt = 50;
        private const int cRangeDisplayProxMaxUpperLimit = 300;
        private const int cRangeDisplayProxMaxLowerLimit = 20;
        private int m_rangeDisplayProxMax = cRangeDisplayProxMaxDflt;

        /// <summary>
        /// The minimum's default and lower limit are both 0. The 330 upper limit is only the
        /// starting ceiling: it is replaced by max - 20 once setRangeDisplayMax accepts a value.
        /// </summary>
        private const int cRangeDisplayMinDflt = 0;
        private const int cRangeDisplayMinUpperLimit = 330;
        private const int cRangeDisplayMinLowerLimit = 0;
        private int m_rangeDisplayMin = cRangeDisplayMinDflt;

        // Limit range max lower adjustment to (range display min + margin)
        private const int cRangeDisplayMargin = 20;
        /// <summary>
        /// Moving floor for the display maximum. It starts at the fixed 20 and then follows
        /// setRangeDisplayMin as min + 20. RangeDisplayMaxLowerLimit and
        /// getRangeDisplayMaxLowerLimit return this field, not the constant. Its partner
        /// m_rangeDisplayMinUpper plays the same role for the minimum.
        /// </summary>
        private int m_rangeDisplayMaxLower = cRangeDisplayMaxLowerLimit;
        // Limit range min upper adjustment to (range display max - margin)
        private int m_rangeDisplayMinUpper = cRangeDisplayMinUpperLimit;

        /// <summary>
        /// The signal-rate display maximum has limits 0.1..200 and a default of 100. It is stored
        /// without a check.
        /// </summary>
        private const float cSignalRateDisplayMaxDflt = 100.0F;
        private const float cSignalRateDisplayMaxUpperLimit = 200.0F;
        private const float cSignalRateDisplayMaxLowerLimit = 0.1F;
        private float m_signalRateDisplayMax = cSignalRateDisplayMaxDflt;

        private bool m_showAdditionalInfo = false;

        private bool m_developerMode = false;

        /// <summary>
        /// Proximity threshold 0..100 mm (default 50), hysteresis 0..30 (default 0), proximity
        /// samples 1..30 (default 3) and range filter samples 1..20 (default 1).
        /// </summary>
        private const int cProxThreshMmUpperLimit = 100;
        private const int cProxThreshMmLowerLimit = 0;
        private const int cProxThreshMmDfltVal = 50;

        private const int cProxThreshMmHysteresisUpperLimit = 30;
        private const int cProxThreshMmHysteresisLowerLimit = 0;
        private const int cProxThreshMmHysteresisDfltVal = 0;

        private const int cProxSamplesUpperLimit = 30;
        private const int cProxSamplesLowerLimit = 1;
        private const int cProxSamplesDfltVal = 3;

        private const int cRangeFilterSamplesUpperLimit = 20;
        private const int cRangeFilterSamplesLowerLimit = 1;
        private const int cRangeFilterSamplesDfltVal = 1;

        /// <summary>
        /// These four are set without clamping. GeneralSettings hands the matching limit methods to
        /// its NumericSetting wrappers.
        /// </summary>
        private int m_proxThreshMm = cProxThreshMmDfltVal;
        private int m_proxThreshMmHysteresis = cProxThreshMmHysteresisDfltVal;
        private int m_proxSamples = cProxSamplesDfltVal;
        private int m_rangeFilterSamples = cRangeFilterSamplesDfltVal;

        private bool m_softSurfaceDetectOn = false;
        private bool m_flatSurfaceDetectOn = false;
        private bool m_showSoftSurfaceGraph = false;
        /// <summary>
        /// Starts Off. Changing it through setFlatSurfaceDetectMode is the one path that fires
        /// notifyDataChange.
        /// </summary>
        private FlatSurfaceDetector.Mode m_flatSurfaceDetectMode = FlatSurfaceDetector.Mode.Off;

        private bool m_ewokBarShowAll = false;

        // Pointer to RangingSensor Mode - Single or Multiple Zone
        Setting<API.VL53L1_SERIAL_COMMS_DLL.RangingMode> m_rangingMode;

        // Delegate to notify sensor state change
        DelegateStringArg notifyDataChange = null;


        //===========================================================
        // Interface
        //===========================================================

        // Constructor
        public GeneralParameters(DelegateStringArg notifyChangeDelegate, Setting<API.VL53L1_SERIAL_COMMS_DLL.RangingMode> rangingMode)
        {
            // Save rangingMode pointer to evaluate Mode in Get methods
            m_rangingMode = rangingMode;
            // The delegate is stored but invoked only from setFlatSurfaceDetectMode. The
            // ranging-mode setting's getVal() is queried at every mode-dependent get or set rather
            // than once here.
            notifyDataChange = notifyChangeDelegate;
        }

        // SignalRateStemMax
        public float SignalRateStemMax_mcps
        {
            get { return m_signalRateStemMax_mcps; }
            // Unlike getSignalRateStemMax_mcps, this property always uses the single-zone field,
            // even in MultiZone mode.
            set { m_signalRateStemMax_mcps = value; }
        }
        public float SignalRateStemMaxUpperLimit
        {
            get { return cSignalRateStemMaxUpperLimit; }
        }
        public float SignalRateStemMaxLowerLimit
        {
            get { return cSignalRateStemMaxLowerLimit; }
        }
        public float SignalRateStemMaxDflt_mcps
        {
            get { return cSignalRateStemMaxDflt_mcps; }
        }
        /// <summary>
        /// Routes the value by the mode at call time. In MultiZone only the MultiZone copy changes,
        /// otherwise only the single-zone copy, so each mode keeps its own last value across
        /// switches.
        /// </summary>
        public void setSignalRateStemMax_mcps(float signalRateStemMax_mcps)
        {
            // Set seperate values in MultiZone Mode
            if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                m_signalRateMzStemMax_mcps = signalRateStemMax_mcps;
            else
                m_signalRateStemMax_mcps = signalRateStemMax_mcps;
            return;
        }
        /// <summary>
        /// Starts from the single-zone value and swaps in the MultiZone copy when in MultiZone.
        /// After setting 10 in MultiZone and 4 in another mode, it returns 10 or 4 depending on the
        /// mode at the time of the call.
        /// </summary>
        public float getSignalRateStemMax_mcps()
        {
            // Get seperate values in MultiZone Mode
            float signalRateStemMax_mcps = m_signalRateStemMax_mcps;
            if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                signalRateStemMax_mcps = m_signalRateMzStemMax_mcps;
            return signalRateStemMax_mcps;
        }

        // Range3dDisplayMax
        public int Range3dDisplayMaxUpperLimit
        {
            get { return cRange3dDisplayMaxUpperLimit; }
        }
        public int Range3dDisplayMaxLowerLimit
        {
            get { return cRange3dDisplayMaxLowerLimit; }
        }
        public int Range3dDisplayMaxDflt
        {
            get { return cRange3dDisplayMaxDflt; }
        }
        public void setRange3dDisplayMax(int range3dDisplayMax)
        {
            // Don't "throw" an exception here - could be called during "reset" after lowering other higher limits
            m_range3dDisplayMax = range3dDisplayMax;
            return;
        }
        public int getRange3dDisplayMax()
        {
            return m_range3dDisplayMax;
        }

        // RangeDisplayMax
        public int RangeDisplayMaxUpperLimit
        {
            get { return cRangeDisplayMaxUpperLimit; }
        }
        public int RangeDisplayMaxLowerLimit
        {
            // Reads the moving floor: after setRangeDisplayMin(100) it returns 120, not 20.
            get { return m_rangeDisplayMaxLower; }
        }
        public int RangeDisplayMaxDflt
        {
            get { return cRangeDisplayMaxDflt; }
        }
        /// <summary>
        /// Method forms of the limits, returning the same values as the properties. GeneralSettings
        /// passes these as delegates.
        /// </summary>
        public int getRangeDisplayMaxUpperLimit()
        {
            return cRangeDisplayMaxUpperLimit;
        }
        public int getRangeDisplayMaxLowerLimit()
        {
            return m_rangeDisplayMaxLower;
        }
        /// <summary>
        /// A value is accepted only if it is strictly above the current floor, and then the
        /// minimum's ceiling becomes value - 20. Trace: with a floor of 120, setting 250 stores 250
        /// and makes the ceiling 230. Setting 110 stores 120 and leaves the ceiling as it was. A
        /// value equal to the floor also takes the else branch.
        /// </summary>
        public void setRangeDisplayMax(int rangeDisplayMax)
        {
            // Don't "throw" an exception here - could be called during "reset" after raising other lower limits
            if (rangeDisplayMax > m_rangeDisplayMaxLower)
            {
                m_rangeDisplayMax = rangeDisplayMax;
                m_rangeDisplayMinUpper = m_rangeDisplayMax - cRangeDisplayMargin;
            }
            else
                m_rangeDisplayMax = m_rangeDisplayMaxLower;
            return;
        }
        /// <summary>
        /// In MultiZone this ignores the stored value and returns 400. Setters still update the
        /// stored value in that mode, and it is returned again once the mode changes.
        /// </summary>
        public int getRangeDisplayMax()
        {
            int rangeDisplayMax = m_rangeDisplayMax;
            // Get seperate values in MultiZone Mode
            if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                rangeDisplayMax = cRangeDisplayMaxUpperLimit;
            return rangeDisplayMax;
        }

        // RangeDisplayMin
        public int RangeDisplayMinUpperLimit
        {
            // The moving ceiling starts at 330 and becomes max - 20 after each accepted
            // setRangeDisplayMax.
            get { return m_rangeDisplayMinUpper; }
        }
        public int RangeDisplayMinLowerLimit
        {
            get { return cRangeDisplayMinLowerLimit; }
        }
        public int RangeDisplayMinDflt
        {
            get { return cRangeDisplayMinDflt; }
        }
        public int getRangeDisplayMinUpperLimit()
        {
            return m_rangeDisplayMinUpper;
        }
        public int getRangeDisplayMinLowerLimit()
        {
            return cRangeDisplayMinLowerLimit;
        }
        /// <summary>
        /// Mirror of setRangeDisplayMax: a value is accepted only if it is strictly below the
        /// ceiling, and then the maximum's floor becomes value + 20. Trace: with a ceiling of 330,
        /// setting 100 stores 100 and floor 120. After the maximum is set to 250 (ceiling 230),
        /// setting 240 stores 230 and the floor stays 120.
        /// </summary>
        public void setRangeDisplayMin(int rangeDisplayMin)
        {
            // Don't "throw" an exception here - could be called during "reset" after lowering other higher limits
            if (rangeDisplayMin < m_rangeDisplayMinUpper)
            {
                m_rangeDisplayMin = rangeDisplayMin;
                m_rangeDisplayMaxLower = m_rangeDisplayMin + cRangeDisplayMargin;
            }
            else
                m_rangeDisplayMin = m_rangeDisplayMinUpper;
            return;
        }
        /// <summary>
        /// In MultiZone this returns the default 0 regardless of the stored minimum.
        /// </summary>
        public int getRangeDisplayMin()
        {
            int rangeDisplayMin = m_rangeDisplayMin;
            // Get seperate values in MultiZone Mode
            if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                rangeDisplayMin = cRangeDisplayMinDflt;
            return rangeDisplayMin;
        }

        // RangeDisplayProxMax
        public int RangeDisplayProxMaxUpperLimit
        {
            get { return cRangeDisplayProxMaxUpperLimit; }
        }
        public int RangeDisplayProxMaxLowerLimit
        {
            get { return cRangeDisplayProxMaxLowerLimit; }
        }
        public int RangeDisplayProxMaxDflt
        {
            get { return cRangeDisplayProxMaxDflt; }
        }
        public int getRangeDisplayProxMaxUpperLimit()
        {
            return cRangeDisplayProxMaxUpperLimit;
        }
        public int getRangeDisplayProxMaxLowerLimit()
        {
            return cRangeDisplayProxMaxLowerLimit;
        }
        /// <summary>
        /// Stored as given; the 20..300 limits are not applied here.
        /// </summary>
        public void setRangeDisplayProxMax(int rangeDisplayProxMax)
        {
            // Don't "throw" an exception here - could be called during "reset" after lowering other higher limits
            m_rangeDisplayProxMax = rangeDisplayProxMax;
            return;
        }
        public int getRangeDisplayProxMax()
        {
            return m_rangeDisplayProxMax;
        }

        // SignalRateDisplayMax
        public float SignalRateDisplayMaxUpperLimit
        {
            get { return cSignalRateDisplayMaxUpperLimit; }
        }
        public float SignalRateDisplayMaxLowerLimit
        {
            get { return cSignalRateDisplayMaxLowerLimit; }
        }
        public float SignalRateDisplayMaxDflt
        {
            get { return cSignalRateDisplayMaxDflt; }
        }
        public void setSignalRateDisplayMax(float signalRateDisplayMax)
        {
            // Don't "throw" an exception here - could be called during "reset" after lowering other higher limits
            m_signalRateDisplayMax = signalRateDisplayMax;
            return;
        }
        public float getSignalRateDisplayMax()
        {
            return m_signalRateDisplayMax;
        }

        // ShowAdditionalInfo
        public bool getShowAdditionalInfo()
        {
            return m_showAdditionalInfo;
        }
        public void setShowAdditionalInfo(bool data)
        {
            m_showAdditionalInfo = data;
            return;
        }

        // Developer Mode
        public bool getDeveloperMode()
        {
            return m_developerMode;
        }
        public void setDeveloperMode(bool data)
        {
            m_developerMode = data;
            return;
        }


        // ProxistyThreshMm
        public int ProxThreshMmUpperLimit()
        {
            return cProxThreshMmUpperLimit;
        }
        public int ProxThreshMmLowerLimit()
        {
            return cProxThreshMmLowerLimit;
        }
        public int ProxThreshMmDflt()
        {
            return cProxThreshMmDfltVal;
        }
        public int getProxThreshMm()
        {
            return m_proxThreshMm;
        }
        public void setProxThreshMm(int data)
        {
            // No check against the limits above, so the caller supplies bounds.
            m_proxThreshMm = data;
        }

        // Proximty Threshold Hysteresis mm
        public int ProxThreshMmHysteresisUpperLimit()
        {
            return cProxThreshMmHysteresisUpperLimit;
        }
        public int ProxThreshMmHysteresisLowerLimit()
        {
            return cProxThreshMmHysteresisLowerLimit;
        }
        public int ProxThreshMmHysteresisDflt()
        {
            return cProxThreshMmHysteresisDfltVal;
        }
        public int getProxThreshMmHysteresis()
        {
            return m_proxThreshMmHysteresis;
        }
        public void setProxThreshMmHysteresis(int data)
        {
            m_proxThreshMmHysteresis = data;
        }

        // ProxistyFilterSamples
        public int ProxSamplesUpperLimit()
        {
            return cProxSamplesUpperLimit;
        }
        public int ProxSamplesLowerLimit()
        {
            return cProxSamplesLowerLimit;
        }
        public int ProxSamplesDflt()
        {
            return cProxSamplesDfltVal;
        }
        public int getProxSamples()
        {
            return m_proxSamples;
        }
        public void setProxSamples(int data)
        {
            m_proxSamples = data;
        }

        // SoftSurfaceDetect
        public bool getSoftSurfaceDetectOn()
        {
            return m_softSurfaceDetectOn;
        }
        public void setSoftSurfaceDetectOn(bool data)
        {
            m_softSurfaceDetectOn = data;
        }
        public bool getShowSoftSurfaceGraph()
        {
            return m_showSoftSurfaceGraph;
        }
        public void setShowSoftSurfaceGraph(bool data)
        {
            m_showSoftSurfaceGraph = data;
        }

        // FlatSurfaceDetect
        public bool getFlatSurfaceDetectOn()
        {
            return m_flatSurfaceDetectOn;
        }
        public void setFlatSurfaceDetectOn(bool data)
        {
            m_flatSurfaceDetectOn = data;
        }

        // EwokBarShowAll
        public bool getEwokBarShowAll()
        {
            return m_ewokBarShowAll;
        }
        public void setEwokBarShowAll(bool data)
        {
            m_ewokBarShowAll = data;
        }

        // RangeFilterSamples
        public int RangeFilterSamplesUpperLimit()
        {
            return cRangeFilterSamplesUpperLimit;
        }
        public int RangeFilterSamplesLowerLimit()
        {
            return cRangeFilterSamplesLowerLimit;
        }
        public int RangeFilterSamplesDflt()
        {
            return cRangeFilterSamplesDfltVal;
        }
        public int getRangeFilterSamples()
        {
            return m_rangeFilterSamples;
        }
        public void setRangeFilterSamples(int data)
        {
            m_rangeFilterSamples = data;
        }

        // Flat top filtering mode
        public FlatSurfaceDetector.Mode getFlatSurfaceDetectMode()
        {
            return m_flatSurfaceDetectMode;
        }
        /// <summary>
        /// The new mode is stored before the delegate is called with the key
        /// "FlatSurfaceSelection", so a listener that reads getFlatSurfaceDetectMode sees the new
        /// value. The delegate is called without a null check, so a null delegate throws
        /// NullReferenceException here.
        /// </summary>
        public void setFlatSurfaceDetectMode(FlatSurfaceDetector.Mode data)
        {
            m_flatSurfaceDetectMode = data;
            notifyDataChange("FlatSurfaceSelection");
        }
    }
}
