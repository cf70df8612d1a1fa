/*
 * Holds one sensor session's settings in memory. These cover the ranging mode and timing budget,
 * reference SPAD values, reflectance thresholds, range correction and offset, crosstalk and
 * calibration values, two threshold-interrupt blocks, proximity trigger settings, signal and sigma
 * limits, and display choices. Most settings pair a property with get/set methods over one private
 * field, and their limits and defaults are constants reported through accessors. Setters mostly
 * store values unchecked. A few setters also change linked state: setRangingMode refreshes the
 * cached default budget and calls the listener registered through setNotifyDataChange, and
 * setOpm3Display and setOutputModeSingleObj can rewrite the multizone ROI mode or the output mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Utilities;

namespace API
{
    using static VL53L1_SERIAL_COMMS_DLL;

    //----------------------------------------------------
    // VL53L1_DeviceParameters
    //----------------------------------------------------
    public class VL53L1_DeviceParameters
    {
        //------------------------------------------------
        // Constants
        //------------------------------------------------
        const int cRoiguard = 3;
        /// <summary>
        /// The default ranging ROI spans index 0 to 15 on both axes, with top numerically above
        /// bottom. The proximity defaults below keep the full width but narrow the vertical span to
        /// indices 2 through 13.
        /// </summary>
        const int cRoiLeftDflt = 0;
        const int cRoiTopDflt = 15;
        const int cRoiRightDflt = 15;
        const int cRoiBottomDflt = 0;
        const int cProxRoiLeftDflt = 0;
        const int cProxRoiTopDflt = 13;
        const int cProxRoiRightDflt = 15;
        const int cProxRoiBottomDflt = 2;
        /// <summary>
        /// Default budgets in milliseconds, chosen per ranging mode by updateTimingBudget.
        /// LiteRanging takes the 30 ms "Long" value, Autonomous 96, LowPowerAutonomous 33 and any
        /// other mode 16.
        /// </summary>
        const int cTimingBudgetDfltLite_ms = 10;
        const int cTimingBudgetDfltAutonomousMode_ms = 96;
        const int cTimingBudgetDfltLPAutonomousMode_ms = 33;
        const int cTimingBudgetDflt_ms = 16;
        const int cTimingBudgetDfltLong_ms = 30;
        /// <summary>
        /// Initial values for m_refSpadMinRate and m_refSpadMaxRate. Nothing here checks that the
        /// minimum stays below the maximum once either is changed.
        /// </summary>
        const float cRefSpadMinRate = 10.0f;
        const float cRefSpadMaxRate = 40.0f;
        /// <summary>
        /// Timing budget range. The upper bound is fixed at 1000. The lower bound is 5, or 33 when
        /// m_rangingMode is Autonomous, as chosen by timingBudgetLowerLimit. These are only
        /// reported to callers and are not applied by the budget setters.
        /// </summary>
        const int cTimingBudgetUpperLimit = 1000;
        const int cTimingBudgetLowerLimit = 5;
        const int cTimingBudgetLowerLimitDevMode = 5;
        const int cTimingBudgetLowerLimitAutonomousMode = 33;
        /// <summary>
        /// Reflectance calibration factor range and default, exposed by ReflectanceCalUpperLimit,
        /// ReflectanceCalLowerLimit and ReflectanceCalDflt. Neither setter clamps to them.
        /// </summary>
        const float cReflectanceCalDflt = 1.3f;
        const float cReflectanceCalUpperLimit = 20.0f;
        const float cReflectanceCalLowerLimit = 0.1f;
        /// <summary>
        /// The defaults 40 and 25 satisfy the max &gt; min rule that setReflectanceMaxThreshold and
        /// setReflectanceMinThreshold keep. The min upper limit of 99 sits one below the max upper
        /// limit of 100, which leaves room for a larger max.
        /// </summary>
        const int cReflectanceMaxThresholdDflt = 40;
        const int cReflectanceMaxThresholdUpperLimit = 100;
        const int cReflectanceMaxThresholdLowerLimit = 1;
        const int cReflectanceMinThresholdDflt = 25;
        const int cReflectanceMinThresholdUpperLimit = 99;
        const int cReflectanceMinThresholdLowerLimit = 1;
        const RangingMode cRangingModeDflt = RangingMode.LiteRanging;
        const RangingModeX cRangingModeXDflt = RangingModeX.LiteRanging;
        /// <summary>
        /// Both range correction factors default to 1.0 and are reported with a 0 to 2 range.
        /// setRangeCorrection and setRangeCorrectionLite store any float given.
        /// </summary>
        const float cRangeCorrectionUpperLimit = 2.0f;
        const float cRangeCorrectionLowerLimit = 0.0f;
        const float cRangeCorrectionDfltVal = 1.0f;
        const float cRangeCorrectionLiteUpperLimit = 2.0f;
        const float cRangeCorrectionLiteLowerLimit = 0.0f;
        const float cRangeCorrectionLiteDfltVal = 1.0f;
        /// <summary>
        /// rangeOffsetDflt reports 19, but m_rangeOffset has no initializer and holds 0 until
        /// setRangeOffset is called.
        /// </summary>
        const int cRangeOffsetUpperLimit = 1000;
        const int cRangeOffsetLowerLimit = -1000;
        const int cRangeOffsetDfltVal = 19;
        const int cOffsetCalHeightUpperLimit = 4000;
        const int cOffsetCalHeightLowerLimit = 10;
        const int cOffsetCalHeightDfltVal = 140;
        /// <summary>
        /// Crosstalk compensation rate range 0 to 1000, default 0, matching the zero that
        /// m_signalRateXTalkComp holds before any set.
        /// </summary>
        const float cSignalRateXTalkCompUpperLimit = 1000.0f;
        const float cSignalRateXTalkCompLowerLimit = 0.0f;
        const float cSignalRateXTalkCompDfltVal = 0.0f;
        /// <summary>
        /// Timed crosstalk calibration period range 5 to 600, default 30; m_timedXTalkCalPeriod
        /// starts at that default.
        /// </summary>
        const int cTimedXTalkCalPeriodUpperLimit = 600;
        const int cTimedXTalkCalPeriodLowerLimit = 5;
        const int cTimedXTalkCalPeriodDfltVal = 30;
        const int cXTalkCalHeightUpperLimit = 4000;
        const int cXTalkCalHeightLowerLimit = 50;
        const int cXTalkCalHeightDfltVal = 600;
        /// <summary>
        /// Crosstalk measurement timeout range 10 to 1000, default 50. m_xTalkMeasTimeout has no
        /// initializer, so it reads 0 until setXTalkMeasTimeout runs.
        /// </summary>
        const int cXTalkMeasTimeoutUpperLimit = 1000;
        const int cXTalkMeasTimeoutLowerLimit = 10;
        const int cXTalkMeasTimeoutDfltVal = 50;
        /// <summary>
        /// Distance thresholds in millimetres. The constructor seeds the general threshold block
        /// with 500 low and 1000 high.
        /// </summary>
        const int cThresholdDistanceLowMmUpperLimit = 5000;
        const int cThresholdDistanceLowMmLowerLimit = 0;
        const int cThresholdDistanceLowMmDfltVal = 500;
        const int cThresholdDistanceHighMmUpperLimit = 5000;
        const int cThresholdDistanceHighMmLowerLimit = 0;
        const int cThresholdDistanceHighMmDfltVal = 1000;
        /// <summary>
        /// Rate thresholds in Mcps. They pass through encodeFixPoint16_16 before storage, so the
        /// defaults 10 and 15 are held in encoded form.
        /// </summary>
        const float cThresholdRateLowMcpsUpperLimit = 100.0f;
        const float cThresholdRateLowMcpsLowerLimit = 0.0f;
        const float cThresholdRateLowMcpsDfltVal = 10.0f;
        const float cThresholdRateHighMcpsUpperLimit = 100.0f;
        const float cThresholdRateHighMcpsLowerLimit = 0.0f;
        const float cThresholdRateHighMcpsDfltVal = 15.0f;
        /// <summary>
        /// Inter-measurement period range 10 to 10000 ms, default 100; m_interMeasPeriodMs starts
        /// at that default.
        /// </summary>
        const int cInterMeasPeriodMsUpperLimit = 10000;
        const int cInterMeasPeriodMsLowerLimit = 10;
        const int cInterMeasPeriodMsDfltVal = 100;
        /// <summary>
        /// Tuning parameter ID range and default. m_tuningParamID starts at 0, below this lower
        /// limit, until setTuningParamID stores a value.
        /// </summary>
        const int cTuningParamIDUpperLimit = 32903;
        const int cTuningParamIDLowerLimit = 32768;
        const int cTuningParamIDDfltVal = 32899;
        /// <summary>
        /// Equal to int.MaxValue, so every non-negative int is within range.
        /// </summary>
        const int cTuningParamUpperLimit = 2147483647;
        const int cTuningParamLowerLimit = 0;
        const int cTuningParamDfltVal = 880;
        /// <summary>
        /// Proximity trigger distance and hysteresis ranges. With both at their upper limits,
        /// ProxyThresholdParams builds a low of 300 and a high of 300 + 50 = 350.
        /// </summary>
        const int cProxThreshDistanceMmUpperLimit = 300;
        const int cProxThreshDistanceMmLowerLimit = 0;
        const int cProxThreshDistanceMmDfltVal = 200;
        const int cProxThreshHysteresisMmUpperLimit = 50;
        const int cProxThreshHysteresisMmLowerLimit = 0;
        const int cProxThreshHysteresisMmDfltVal = 10;
        /// <summary>
        /// Signal and sigma limit ranges and defaults, which seed m_signalLimit and m_sigmaLimit.
        /// Their setters do not clamp.
        /// </summary>
        const float cSignalLimitUpperLimit = 65.5f;
        const float cSignalLimitLowerLimit = 0.0f;
        const float cSignalLimitDfltVal = 0.1f;
        const float cSigmaLimitUpperLimit = 655.0f;
        const float cSigmaLimitLowerLimit = 0.0f;
        const float cSigmaLimitDfltVal = 32.0f;

        //------------------------------------------------
        // Enumerations
        //------------------------------------------------
        public enum Mode3Display
        {
            /// <summary>
            /// Member order matters here. Opm3DisplayCustomer casts between this enum and
            /// Mode3DisplayCustomer by numeric value, so RoiArray and DepthMap3D must keep the same
            /// positions, 0 and 1, in both enums.
            /// </summary>
            RoiArray,
            DepthMap3D,
            MeshGrid3D,
            HeatMap
        }

        /// <summary>
        /// A two-member view of Mode3Display, mapped only by numeric cast through
        /// Opm3DisplayCustomer and its get/set methods.
        /// </summary>
        public enum Mode3DisplayCustomer
        {
            RoiArray,
            DepthMap3D
        }

        //------------------------------------------------
        // SPAD Display Modes
        //------------------------------------------------
        public enum ModeSpadDisplay
        {
            /// <summary>
            /// Selected through SpadDisplay or setModeSpadDisplay; the field starts at Return.
            /// </summary>
            Reference,
            Return,
            Both
        }

        public enum ModeSoftSurfaceDisplay
        {
            /// <summary>
            /// Held in m_modeSoftSurfaceDisplay, which starts at Webcam.
            /// </summary>
            Webcam,
            Graph
        }

        public enum ModeSoftSurfaceCalc
        {
            /// <summary>
            /// Held in m_modeSoftSurfaceCalc, which starts at Reflectance.
            /// </summary>
            Signal,
            Reflectance,
        }

        //------------------------------------------------
        // Class Variables
        //------------------------------------------------
        private RangingMode m_rangingMode = RangingMode.Proximity;
        /// <summary>
        /// Tracked apart from m_rangingMode, and nothing here keeps the two in step. The
        /// timing-budget default, the lower budget limit and both object totals read only
        /// m_rangingMode.
        /// </summary>
        private RangingModeX m_rangingModeX = RangingModeX.Proximity;
        /// <summary>
        /// Starts at 30 ms, matching the default computed for LiteRanging, and is not tied to the
        /// initial Proximity mode.
        /// </summary>
        private int m_timingBudget_ms = cTimingBudgetDfltLong_ms;
        /// <summary>
        /// Cached default budget. It holds 30 until the first recalculation. Every default getter
        /// recalculates first, and the initial Proximity mode then maps to 16.
        /// </summary>
        private int m_timingBudgetDflt_ms = cTimingBudgetDfltLong_ms;
        /// <summary>
        /// The reference SPAD values below have no initializers, so they start at zero until set.
        /// </summary>
        private float m_refSpadTargetRate;
        private int m_refSpadCenter;
        private float m_reflectanceCal = cReflectanceCalDflt;
        private int m_reflectanceMaxThreshold = cReflectanceMaxThresholdDflt;
        private int m_reflectanceMinThreshold = cReflectanceMinThresholdDflt;
        private int m_numOfRefSpads;
        private int m_refSpadLocation;
        private float m_refSpadMinRate = cRefSpadMinRate;
        private float m_refSpadMaxRate = cRefSpadMaxRate;
        private float m_offsetCorrection;
        /// <summary>
        /// Null until setRefGoodSpads or RefGoodSpads stores an array. The reference is held, not
        /// copied.
        /// </summary>
        private SPADArray m_RefGoodSpads;
        /// <summary>
        /// Filled by the constructor with MaxRoi fresh entries, and exposed only through
        /// MultiZoneRois.
        /// </summary>
        VL53L1_ROI[] m_multiZoneRois;
        /// <summary>
        /// Starts at All. setOpm3Display narrows it to Strongest when HeatMap is chosen.
        /// </summary>
        private OutputMode m_outputMode = OutputMode.All;
        private OffsetCorrectionMode m_offsetCorrectionMode = OffsetCorrectionMode.Off;
        /// <summary>
        /// Plain structs, so the field itself holds the data. The constructor fills the general
        /// block once; the proximity block is rebuilt in ProxyThresholdParams.
        /// </summary>
        private VL53L1_ThresholdParams m_thresholdParams;
        private VL53L1_ThresholdParams m_proxyThresholdParams;
        private bool m_debugOutput = false;
        private bool m_simulation = false;

        // Each mode has different media and ROI params
        // Currently remaining params are global
        private RoiParameter m_rangingRoi;
        private RoiParameter m_proxRoi;

        /// <summary>
        /// Changing this through setOpm3Display can also change m_mzRoiParams.RoiMode and
        /// m_outputMode. The property setter and the customer setters do not.
        /// </summary>
        private Mode3Display m_opm3Display = Mode3Display.RoiArray;
        private ModeSpadDisplay m_modeSpadDisplay = ModeSpadDisplay.Return;
        private ModeSoftSurfaceDisplay m_modeSoftSurfaceDisplay = ModeSoftSurfaceDisplay.Webcam;
        private ModeSoftSurfaceCalc m_modeSoftSurfaceCalc = ModeSoftSurfaceCalc.Reflectance;
        /// <summary>
        /// An empty name means no adjustment file. setRangeAdjustFile("") clears the list instead
        /// of reading.
        /// </summary>
        private string m_rangeAdjustFile = "";
        /// <summary>
        /// Created at field initialization, before the constructor body, so setNotifyDataChange can
        /// always forward its delegate to this object.
        /// </summary>
        private RoiMzParameters m_mzRoiParams = new RoiMzParameters();
        private List<float> m_rangeAdjustList = new List<float>();
        private float m_rangeCorrection = cRangeCorrectionDfltVal;
        private float m_rangeCorrectionLite = cRangeCorrectionLiteDfltVal;
        /// <summary>
        /// No initializer, so this starts at 0 rather than at the value rangeOffsetDflt reports.
        /// </summary>
        private int m_rangeOffset;
        private int m_offsetCalHeight = cOffsetCalHeightDfltVal;
        private float m_signalRateXTalkComp;
        private int m_timedXTalkCalPeriod = cTimedXTalkCalPeriodDfltVal;
        private int m_xTalkCalHeight = cXTalkCalHeightDfltVal;
        private int m_xTalkMeasTimeout;
        private DistanceMode m_distanceMode = DistanceMode.Long;
        private int m_interMeasPeriodMs = cInterMeasPeriodMsDfltVal;
        private bool m_xTalkCompEnable = false;
        private bool m_xTalkCalOverride = false;
        private bool m_smudgeDetectionOn = false;
        /// <summary>
        /// Starts at 0, which lies outside the reported ID range of 32768 to 32903.
        /// </summary>
        private int m_tuningParamID = 0;
        /// <summary>
        /// Starts at 0 rather than the 880 that TuningParamDflt reports.
        /// </summary>
        private int m_tuningParam;
        /// <summary>
        /// Built once from the per-user Debug data folder. setSimulationFile can replace it.
        /// </summary>
        public string m_simFile = Utility.appDataDir("Debug") + "\\" + "SerialCommsSimulation.txt";
        /// <summary>
        /// Changed through setVl53l1Device, which notifies the listener on every call.
        /// </summary>
        private VL53L1Device m_vl53l1Device = VL53L1Device.Center;
        private int m_proxThreshDistanceMm = cProxThreshDistanceMmDfltVal;
        private int m_proxThreshHysteresisMm = cProxThreshHysteresisMmDfltVal;
        /// <summary>
        /// Both the signal and sigma checks start enabled. Their limits start at 0.1 and 32.
        /// </summary>
        private bool m_signalCheckEnable = true;
        private bool m_sigmaCheckEnable = true;
        private float m_signalLimit = cSignalLimitDfltVal;
        private float m_sigmaLimit = cSigmaLimitDfltVal;
        /// <summary>
        /// Null until setNotifyDataChange is called, so every notification is guarded by a null
        /// check.
        /// </summary>
        SensorModel.DelegateStringArg notifyDataChange;
        //------------------------------------------------
        // Constructor
        //------------------------------------------------
        public VL53L1_DeviceParameters()
        {
            // Fills every slot, so MultiZoneRois never holds null entries, and its length is
            // always MaxRoi.
            m_multiZoneRois = new VL53L1_ROI[VL53L1_SERIAL_COMMS_DLL.MaxRoi];
            for (int i=0; i < VL53L1_SERIAL_COMMS_DLL.MaxRoi; i++)
            {
                m_multiZoneRois[i] = new VL53L1_ROI();
            }
            // Setup the default ranging ROI
            m_rangingRoi = new RoiParameter(cRoiLeftDflt,
                                cRoiTopDflt, cRoiRightDflt, cRoiBottomDflt);
            m_proxRoi = new RoiParameter(cProxRoiLeftDflt,
                                cProxRoiRightDflt, cProxRoiTopDflt, cProxRoiBottomDflt);

            // Setup default threshold parameters
            m_thresholdParams.thresholdDetectionMode = (byte)default(ThresholdDetectionMode);
            // default(ThresholdDetectionMode) is the enum member with numeric value zero.
            m_thresholdParams.thresholdDistanceMode = (byte)ThresholdMode.CrossedLowHigh;
            m_thresholdParams.thresholdRateMode = (byte)ThresholdMode.CrossedLowHigh;
            m_thresholdParams.thresholdIntrNoTarget = (byte)Utility.bool2Int(false);;
            m_thresholdParams.thresholdDistanceLowInMm = (uint)cThresholdDistanceLowMmDfltVal;
            m_thresholdParams.thresholdDistanceHighInMm = (uint)cThresholdDistanceHighMmDfltVal;
            // The rate thresholds are kept in the 16.16 fixed-point form that the threshold block
            // holds. The distance thresholds are stored as plain millimetres.
            m_thresholdParams.thresholdRateLowInMcps = Utility.encodeFixPoint16_16(cThresholdRateLowMcpsDfltVal);
            m_thresholdParams.thresholdRateHighInMcps = Utility.encodeFixPoint16_16(cThresholdRateHighMcpsDfltVal);
            // Proximity threshold params
            m_proxyThresholdParams.thresholdDetectionMode = (byte)ThresholdDetectionMode.DistanceOnly;
            m_proxyThresholdParams.thresholdDistanceMode = (byte)ThresholdMode.CrossedLow;
            m_proxyThresholdParams.thresholdRateMode = (byte)ThresholdMode.CrossedLowHigh;
            m_proxyThresholdParams.thresholdIntrNoTarget = (byte)Utility.bool2Int(false);;
            // These distances are placeholders; ProxyThresholdParams replaces them from the
            // proximity distance and hysteresis on every read.
            m_proxyThresholdParams.thresholdDistanceLowInMm = (uint)10;
            m_proxyThresholdParams.thresholdDistanceHighInMm = (uint)10;
            m_proxyThresholdParams.thresholdRateLowInMcps = Utility.encodeFixPoint16_16(cThresholdRateLowMcpsDfltVal);
            m_proxyThresholdParams.thresholdRateHighInMcps = Utility.encodeFixPoint16_16(cThresholdRateHighMcpsDfltVal);
        }

        /// <summary>
        /// Passes the same delegate to the multizone and ROI objects so that their changes also
        /// reach the listener. Calling this again replaces the delegate everywhere; passing null
        /// silences this class's own notifications.
        /// </summary>
        public void setNotifyDataChange(SensorModel.DelegateStringArg notifyChangeDelegate)
        {
            notifyDataChange = notifyChangeDelegate;
            // The same delegate goes to the multizone parameters and both ROI objects, so one
            // handler receives their change names as well as this class's own.
            m_mzRoiParams.setNotifyDataChange(notifyChangeDelegate);
            m_rangingRoi.setNotifyDataChange(notifyChangeDelegate);
            m_proxRoi.setNotifyDataChange(notifyChangeDelegate);
        }

        //------------------------------------------------
        // getRangingMode
        //------------------------------------------------
        public RangingMode getRangingMode()
        {
            // Same as the RangingMode getter. It does not refresh the cached default budget.
            return m_rangingMode;
        }

        /// <summary>
        /// Gets or sets Ranging Mode
        /// </summary>
        public RangingMode RangingMode
        {
            get { return m_rangingMode; }
            // Assigns without refreshing the timing-budget default or notifying listeners. Use
            // setRangingMode when either of those is needed.
            set { m_rangingMode = value; }
        }

        /// <summary>
        /// Listeners are notified and the default budget is recalculated only when the mode
        /// actually changes. Setting the same mode again does nothing.
        /// </summary>
        public void setRangingMode(RangingMode rangingMode)
        {
            // Equal values return at once, so no recalculation runs and no "RangingMode"
            // notification is sent.
            if (m_rangingMode != rangingMode)
            {
                m_rangingMode = rangingMode;
                // Runs before the listener, so a handler that reads the default budget sees the
                // value for the new mode. The working budget in m_timingBudget_ms is left
                // unchanged.
                updateTimingBudget();
                if (notifyDataChange != null)
                    notifyDataChange("RangingMode");
            }
        }

        /// <summary>
        /// Assigns without notification or any budget refresh; setRangingModeX does both when the
        /// value changes.
        /// </summary>
        public RangingModeX RangingModeX
        {
            get { return m_rangingModeX; }
            set { m_rangingModeX = value; }
        }

        public void setRangingModeX(RangingModeX rangingModeX)
        {
            if (m_rangingModeX != rangingModeX)
            {
                m_rangingModeX = rangingModeX;
                // updateTimingBudget looks only at m_rangingMode. A change of this X mode alone
                // therefore leaves the default budget where it was, though listeners still receive
                // "RangingModeX".
                updateTimingBudget();
                if (notifyDataChange != null)
                    notifyDataChange("RangingModeX");
            }
        }

        /// <summary>
        /// Gets Ranging ROI, No Set
        /// </summary>
        public RoiParameter RangingRoi
        {
            // Returns the stored object itself, so changes made through it alter this ranging ROI
            // directly.
            get { return m_rangingRoi; }
        }

        /// <summary>
        /// Gets Proximity ROI, No Set
        /// </summary>
        public RoiParameter ProximityRoi
        {
            get { return m_proxRoi; }
        }

        public SPADArray RangingRoiSpads
        {
            // Reads the SPAD array from the current ranging ROI object each time.
            get { return m_rangingRoi.RoiSpads; }
        }

        public SPADArray ProxRoiSpads
        {
            get { return m_proxRoi.RoiSpads; }
        }

        public RoiMzParameters RoiMzParams
        {
            // The live multizone ROI object. TotalObjects, TotalMzObjects and
            // RangeManualAdjustmentValid all read its RoiCount.
            get { return m_mzRoiParams; }
        }

        public float ReflectanceCal
        {
            get { return m_reflectanceCal; }
            // Stored without checking against the reported upper and lower calibration limits.
            set { m_reflectanceCal = value; }
        }

        public float ReflectanceCalUpperLimit
        {
            get { return cReflectanceCalUpperLimit; }
        }

        public float ReflectanceCalLowerLimit
        {
            get { return cReflectanceCalLowerLimit; }
        }

        public float ReflectanceCalDflt
        {
            get { return cReflectanceCalDflt; }
        }

        public void setReflectanceCal(float reflectanceCal)
        {
            m_reflectanceCal = reflectanceCal;
        }

        public float getReflectanceCal()
        {
            return m_reflectanceCal;
        }

        public int ReflectanceMaxThreshold
        {
            get { return m_reflectanceMaxThreshold; }
            // Routed through setReflectanceMaxThreshold, so the max > min rule holds when set
            // through the property.
            set { setReflectanceMaxThreshold(value); }
        }

        public int ReflectanceMaxThresholdUpperLimit
        {
            get { return cReflectanceMaxThresholdUpperLimit; }
        }

        public int ReflectanceMaxThresholdLowerLimit
        {
            get { return cReflectanceMaxThresholdLowerLimit; }
        }

        public int ReflectanceMaxThresholdDflt
        {
            get { return cReflectanceMaxThresholdDflt; }
        }

        /// <summary>
        /// Keeps max strictly above the current min. A request at or below min is raised to min +
        /// 1; for example, with min 25 a request of 20 stores 26. The upper limit is not enforced
        /// here.
        /// </summary>
        public void setReflectanceMaxThreshold(int reflectanceMaxThreshold)
        {
            // The check uses the min currently stored, so call order matters. To lower both, set
            // min first. With min 25 and max 40, asking for max 10 then min 5 gives max 26 and min
            // 5, but setting min 5 first then max 10 gives 5 and 10.
            if (reflectanceMaxThreshold <= m_reflectanceMinThreshold)
            {
                reflectanceMaxThreshold = m_reflectanceMinThreshold + 1;
            }
            m_reflectanceMaxThreshold = reflectanceMaxThreshold;
        }
  
        public int getReflectanceMaxThreshold()
        {
            return m_reflectanceMaxThreshold;
        }

        public int ReflectanceMinThreshold
        {
            get { return m_reflectanceMinThreshold; }
            // This setter assigns directly and skips the min < max check that
            // setReflectanceMinThreshold applies.
            set { m_reflectanceMinThreshold = value; }
        }

        public int ReflectanceMinThresholdUpperLimit
        {
            get { return cReflectanceMinThresholdUpperLimit; }
        }

        public int ReflectanceMinThresholdLowerLimit
        {
            get { return cReflectanceMinThresholdLowerLimit; }
        }

        public int ReflectanceMinThresholdDflt
        {
            get { return cReflectanceMinThresholdDflt; }
        }

        /// <summary>
        /// Keeps min strictly below the current max. A request at or above max is lowered to max -
        /// 1; for example, with max 40 a request of 45 stores 39.
        /// </summary>
        public void setReflectanceMinThreshold(int reflectanceMinThreshold)
        {
            // The same order rule applies when raising both: set max first. With max 40, asking
            // for min 50 first stores 39; setting max 60 first lets min 50 be stored as asked.
            if (reflectanceMinThreshold >= m_reflectanceMaxThreshold)
            {
                reflectanceMinThreshold = m_reflectanceMaxThreshold - 1;
            }
            m_reflectanceMinThreshold = reflectanceMinThreshold;
        }

        public int getReflectanceMinThreshold()
        {
            return m_reflectanceMinThreshold;
        }

        public int TimingBudget_ms 
        { 
            // Stores any value; neither the upper limit nor the mode-dependent lower limit is
            // applied here.
            get { return m_timingBudget_ms; }
            set { m_timingBudget_ms = value; }
        }

        public int TimingBudgetUpperLimit
        {
            get { return timingBudgetUpperLimit(); }
        }

        public int TimingBudgetLowerLimit
        {
            get { return timingBudgetLowerLimit(); }
        }

        public int timingBudgetUpperLimit()
        {
            return cTimingBudgetUpperLimit;
        }

        /// <summary>
        /// Autonomous mode needs at least 33 ms; every other mode, including LowPowerAutonomous,
        /// allows 5 ms. The limit is only reported, and setTimingBudget_ms does not apply it.
        /// </summary>
        public int timingBudgetLowerLimit()
        {
            // Reads m_rangingMode only, so a change to RangingModeX alone leaves this limit
            // unchanged.
            int timingBudgetLowerLimit = cTimingBudgetLowerLimit;
            if (m_rangingMode == RangingMode.Autonomous)
            {
                timingBudgetLowerLimit = cTimingBudgetLowerLimitAutonomousMode;
            }
            return timingBudgetLowerLimit;
        }

        public int TimingBudgetLowerLimitDevMode
        {
            get { return cTimingBudgetLowerLimitDevMode; }
        }
        public int TimingBudgetLowerLimitLiteMode
        {
            // Returns the general 5 ms constant regardless of the current ranging mode.
            get { return cTimingBudgetLowerLimit; }
        }

        public int TimingBudgetDflt_ms
        {
            // Recalculates before returning, because the RangingMode property setter can change
            // the mode without updating the cached default.
            get { updateTimingBudget();
                  return m_timingBudgetDflt_ms; }
        }

        /// <summary>
        /// Maps the ranging mode to its default budget: LiteRanging 30 ms, Autonomous 96 ms,
        /// LowPowerAutonomous 33 ms, and every other mode 16 ms. The Lite-specific and 10 ms
        /// constants are not used here.
        /// </summary>
        private void updateTimingBudget()
        {
            // Checks only m_rangingMode. For example, MultiZone and Proximity both fall to the
            // final branch and get 16 ms.
            if (m_rangingMode == RangingMode.LiteRanging)
            {
                m_timingBudgetDflt_ms = cTimingBudgetDfltLong_ms;
            }
            else if (m_rangingMode == RangingMode.Autonomous)
            {
                m_timingBudgetDflt_ms = cTimingBudgetDfltAutonomousMode_ms;
            }
            else if (m_rangingMode == RangingMode.LowPowerAutonomous)
            {
                m_timingBudgetDflt_ms = cTimingBudgetDfltLPAutonomousMode_ms;
            }
            else
            {
                m_timingBudgetDflt_ms = cTimingBudgetDflt_ms;
            }
        }

        public void setTimingBudget_ms(int timingBudget_ms)
        {
            // Stores the working budget as given. The limits and the per-mode default are not
            // consulted.
            m_timingBudget_ms = timingBudget_ms;
        }

        public int getTimingBudget_ms()
        {
            return m_timingBudget_ms;
        }
        
        public int getTimingBudgetDflt_ms()
        {
            // Recalculates first, as the TimingBudgetDflt_ms getter does, so the result follows
            // the current m_rangingMode even after a direct property assignment.
            updateTimingBudget();
            return m_timingBudgetDflt_ms;
        }

        public float RefSpadTargetRate
        {
            // The reference SPAD settings below are plain storage; each property and its get/set
            // pair share one field, with no scaling or range checks.
            get { return m_refSpadTargetRate; }
            set { m_refSpadTargetRate = value; }
        }
        
        public void setRefSpadTargetRate(float refSpadTargetRate)
        {
            m_refSpadTargetRate = refSpadTargetRate;
        }

        public float getRefSpadTargetRate()
        {
            return m_refSpadTargetRate;
        }

        public int RefSpadCenter
        {
            get { return m_refSpadCenter; }
            set { m_refSpadCenter = value; }
        }
        
        public void setRefSpadCenter(int refSpadCenter)
        {
            m_refSpadCenter = refSpadCenter;
        }

        public int getRefSpadCenter()
        {
            return m_refSpadCenter;
        }

         public float RefSpadMinRate
        {
            // Starts at 10, and RefSpadMaxRate at 40. The two are set independently, with no
            // ordering check.
            get { return m_refSpadMinRate; }
            set { m_refSpadMinRate = value; }
        }
        
        public void setRefSpadMinRate(float refSpadMinRate)
        {
            m_refSpadMinRate = refSpadMinRate;
        }

        public float getRefSpadMinRate()
        {
            return m_refSpadMinRate;
        }

        public float RefSpadMaxRate
        {
            get { return m_refSpadMaxRate; }
            set { m_refSpadMaxRate = value; }
        }
        
        public void setRefSpadMaxRate(float refSpadMaxRate)
        {
            m_refSpadMaxRate = refSpadMaxRate;
        }

        public float getRefSpadMaxRate()
        {
            return m_refSpadMaxRate;
        }

        public int NumOfRefSpads
        {
            get { return m_numOfRefSpads; }
            set { m_numOfRefSpads = value; }
        }
        
        public void setNumOfRefSpads(int numOfRefSpads)
        {
            m_numOfRefSpads = numOfRefSpads;
        }

        public int getNumOfRefSpads()
        {
            return m_numOfRefSpads;
        }

        public int RefSpadLocation
        {
            get { return m_refSpadLocation; }
            set { m_refSpadLocation = value; }
        }
        
        public void setRefSpadLocation(int refSpadLocation)
        {
            m_refSpadLocation = refSpadLocation;
        }

        public int getRefSpadLocation()
        {
            return m_refSpadLocation;
        }

        public float OffsetCorrection
        {
            get { return m_offsetCorrection; }
            set { m_offsetCorrection = value; }
        }
        
        public void setOffsetCorrection(float offsetCorrection)
        {
            m_offsetCorrection = offsetCorrection;
        }

        public float getOffsetCorrection()
        {
            return m_offsetCorrection;
        }

        public SPADArray RefGoodSpads
        {
            // May return null if nothing has been assigned yet.
            get { return m_RefGoodSpads; }
            set { m_RefGoodSpads = value; }
        }
        
        public void setRefGoodSpads(SPADArray refGoodSpads)
        {
            m_RefGoodSpads = refGoodSpads;
        }

        public SPADArray getRefGoodSpads()
        {
            return m_RefGoodSpads;
        }

        public VL53L1_ROI[] MultiZoneRois
        {
            // Returns the array itself, so callers can change its entries in place. The
            // constructor sized it to MaxRoi and filled every slot.
            get { return m_multiZoneRois; }
        }

        public OutputMode OutputMode
        {
            // Read-only here. The value changes through setOutputMode, setOutputModeSingleObj, or
            // setOpm3Display choosing HeatMap.
            get { return m_outputMode; }
        }

        public OutputMode getOutputMode()
        {
            return m_outputMode;
        }
        /// <summary>
        /// Stores the mode with no side effects on the multizone ROI layout.
        /// </summary>
        public void setOutputMode(OutputMode data)
        {
            m_outputMode = data;

            if (m_outputMode == OutputMode.All)
            {
                if (m_mzRoiParams.RoiMode == RoiMode.Roi10x10 || m_mzRoiParams.RoiMode == RoiMode.RoiCustom)
                {
                }
            }
        }

        public OffsetCorrectionMode OffsetCorrectionMode
        {
            get { return m_offsetCorrectionMode; }
        }

        public OffsetCorrectionMode getOffsetCorrectionMode()
        {
            return m_offsetCorrectionMode;
        }
        public void setOffsetCorrectionMode(OffsetCorrectionMode mode)
        {
            // Stored as given, with no effect on m_offsetCorrection or other settings.
            m_offsetCorrectionMode = mode;
        }

        /// <summary>
        /// Reinterprets the stored OutputMode by its numeric value, with no range check.
        /// </summary>
        public OutputModeSingleObj OutputModeSingleObj
        {
            get { return (OutputModeSingleObj)m_outputMode; }
        }
        public OutputModeSingleObj getOutputModeSingleObj()
        {
            return (OutputModeSingleObj)m_outputMode;
        }
        /// <summary>
        /// Stores the value through a cast, which relies on the two output enums sharing underlying
        /// values. Selecting All forces a 10x10 ROI layout down to 4x4.
        /// </summary>
        public void setOutputModeSingleObj(OutputModeSingleObj data)
        {
            m_outputMode = (OutputMode)data;

            if (m_outputMode == OutputMode.All)
            {
                // Only a 10x10 layout is narrowed on this path; RoiCustom is kept. setOpm3Display
                // treats both the same way.
                if (m_mzRoiParams.RoiMode == RoiMode.Roi10x10)
                {
                    m_mzRoiParams.RoiMode = RoiMode.Roi4x4;
                }
            }
        }

        public List<float> RangeAdjustList
        {
            // Returns the current list instance. RangeManualAdjustmentValid compares its Count
            // with the multizone ROI count.
            get { return m_rangeAdjustList; }
        }

        public List<float> getRangeAdjustList()
        {
            return m_rangeAdjustList;
        }

        public void setRangeAdjustList(List<float> data)
        {
            // Keeps the caller's list itself. A later setRangeAdjustFile("") clears that list in
            // place, and the caller's own copy is cleared with it.
            m_rangeAdjustList = data;
        }

        public string getRangeAdjustFile()
        {
            return m_rangeAdjustFile;
        }

        /// <summary>
        /// An empty name clears the current list in place. Any other name replaces the list with a
        /// new instance, so references taken earlier keep the old data. The file name is stored
        /// before reading, so it stays set even if the read throws. Failures are rethrown as a
        /// plain Exception whose message is prefixed with this method's name.
        /// </summary>
        public void setRangeAdjustFile(string fileName)
        {
            try
            {
                m_rangeAdjustFile = fileName;

                if (fileName == "")
                {
                    // File not specified so clear list
                    m_rangeAdjustList.Clear();
                }
                else
                {
                    // Read in manual range adjustment file
                    RangeAdjustReader rangeAdjustReader = new RangeAdjustReader(m_rangeAdjustFile);
                    // The reader's data is copied into a new list, so later changes to the
                    // reader's collection do not reach this one.
                    m_rangeAdjustList = new List<float>(rangeAdjustReader.Data);
                }
            }
            catch (Exception e)
            {
                // Only the message is carried over. The original exception is not attached as an
                // inner exception.
                throw new Exception(string.Format("{0}:{1}", Utility.methodName(), e.Message));
            }
        }

        public bool DebugOutput
        {
            get { return m_debugOutput; }
        }

        public bool getDebugOutput()
        {
            return m_debugOutput;
        }
        public void setDebugOutput(bool data)
        {
            m_debugOutput = data;
        }    
        
        /// <summary>
        /// True only when there is exactly one adjustment value per multizone ROI. A cleared list
        /// matches only when the ROI count is zero.
        /// </summary>
        public bool RangeManualAdjustmentValid
        {
            get 
            {
                // For example, with 4 multizone ROIs, a file that supplies 4 values gives true,
                // and 3 or 5 values give false.
                return ((m_mzRoiParams.RoiCount == m_rangeAdjustList.Count));
            }
        }

        public bool Simulation
        {
            get { return m_simulation; }
        }

        public bool getSimulation()
        {
            return m_simulation;
        }
        public void setSimulation(bool data)
        {
            m_simulation = data;
        }

        public Mode3Display Opm3Display
        {
            get { return m_opm3Display; }
            // This setter assigns directly and skips the ROI-mode and output-mode adjustments that
            // setOpm3Display makes.
            set { m_opm3Display = value; }
        }

        public Mode3Display getOpm3Display()
        {
            return m_opm3Display;
        }
        /// <summary>
        /// Changing the display can also change other settings. RoiArray cannot show 10x10 or
        /// custom ROI layouts, so those fall back to 2x2. HeatMap cannot show every object, so an
        /// All output mode is narrowed to Strongest.
        /// </summary>
        public void setOpm3Display(Mode3Display opm3Display)
        {
            m_opm3Display = opm3Display;

            // The check runs after the new display is stored. For example, choosing RoiArray while
            // a 10x10 layout is active switches the layout to 2x2; a 4x4 layout stays as it is.
            if ((m_opm3Display == Mode3Display.RoiArray) && (m_mzRoiParams.RoiMode == RoiMode.Roi10x10 || m_mzRoiParams.RoiMode == RoiMode.RoiCustom))
            {
                m_mzRoiParams.RoiMode = RoiMode.Roi2x2;
            }

            if (m_opm3Display == Mode3Display.HeatMap)
            {
                if (m_outputMode == OutputMode.All)
                { 
                    // Only All is narrowed. Leaving HeatMap later does not restore All.
                    m_outputMode = OutputMode.Strongest;
                }
            }
        }

        /// <summary>
        /// Casts by numeric value. Only RoiArray and DepthMap3D have counterparts here, so reading
        /// while MeshGrid3D or HeatMap is selected yields an undefined Mode3DisplayCustomer value.
        /// </summary>
        public Mode3DisplayCustomer Opm3DisplayCustomer
        {
            get { return (Mode3DisplayCustomer)m_opm3Display; }
            // Casts by numeric value and bypasses setOpm3Display, so none of its linked
            // adjustments run.
            set { m_opm3Display = (Mode3Display)value; }
        }

        public Mode3DisplayCustomer getOpm3DisplayCustomer()
        {
            return (Mode3DisplayCustomer)m_opm3Display;
        }
        public void setOpm3DisplayCustomer(Mode3DisplayCustomer opm3Display)
        {
            // Like the property setter, this stores by cast without the linked ROI or output-mode
            // changes.
            m_opm3Display = (Mode3Display)opm3Display;
        }

        public ModeSoftSurfaceDisplay SoftSurfaceDisplay
        {
            get { return m_modeSoftSurfaceDisplay; }
            set { m_modeSoftSurfaceDisplay = value; }
        }

        public ModeSoftSurfaceDisplay getModeSoftSurfaceDisplay()
        {
            return m_modeSoftSurfaceDisplay;
        }

        public void setModeSoftSurfaceDisplay(ModeSoftSurfaceDisplay softSurfaceDisplay)
        {
            m_modeSoftSurfaceDisplay = softSurfaceDisplay;
        }

        public ModeSoftSurfaceCalc SoftSurfaceCalc
        {
            get { return m_modeSoftSurfaceCalc; }
            set { m_modeSoftSurfaceCalc = value; }
        }

        public ModeSoftSurfaceCalc getModeSoftSurfaceCalc()
        {
            return m_modeSoftSurfaceCalc;
        }

        public void setModeSoftSurfaceCalc(ModeSoftSurfaceCalc softSurfaceCalc)
        {
            m_modeSoftSurfaceCalc = softSurfaceCalc;
        }

        /// <summary>
        /// Outside MultiZone this is MaxObjectsPerRoi. In MultiZone it is one object per ROI,
        /// multiplied by MaxObjectsPerRoi when every object is output. For example, 4 ROIs with
        /// OutputMode.All give 4 * MaxObjectsPerRoi.
        /// </summary>
        public int TotalObjects
        {
            get
            {
                // MaxObjectsPerRoi comes from the statically imported VL53L1_SERIAL_COMMS_DLL.
                // Only m_rangingMode decides which branch applies; RangingModeX is not read.
                int total = (int)MaxObjectsPerRoi;
                if (m_rangingMode == RangingMode.MultiZone)
                {
                    total = m_mzRoiParams.RoiCount;
                    if (m_outputMode == OutputMode.All)
                    {
                        // In multizone ranging with any output mode other than All, the total
                        // stays at one object per ROI, so 4 ROIs give 4.
                        total = total * (int)MaxObjectsPerRoi;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// The same rule as TotalObjects, but it uses the multizone per-ROI object limit.
        /// </summary>
        public int TotalMzObjects
        {
            get
            {
                // Same shape as TotalObjects. For example, 4 ROIs with All give 4 *
                // MaxObjectsPerMzRoi, and any other output mode gives 4.
                int total = (int)MaxObjectsPerMzRoi;
                if (m_rangingMode == RangingMode.MultiZone)
                {
                    total = m_mzRoiParams.RoiCount;
                    if (m_outputMode == OutputMode.All)
                    {
                        total = total * (int)MaxObjectsPerMzRoi;
                    }
                }
                return total;
            }
        }

        public float RangeCorrection
        {
            // Read-only; the value changes only through setRangeCorrection.
            get { return m_rangeCorrection; }
        }

        public float RangeCorrectionUpperLimit()
        {
            return cRangeCorrectionUpperLimit;
        }
        public float RangeCorrectionLowerLimit()
        {
            return cRangeCorrectionLowerLimit;
        }
        public float RangeCorrectionDflt()
        {
            return cRangeCorrectionDfltVal;
        }
        public float getRangeCorrection()
        {
            return m_rangeCorrection;
        }
        public void setRangeCorrection(float data)
        {
            // Stored without checking the 0 to 2 range that RangeCorrectionUpperLimit and
            // RangeCorrectionLowerLimit report.
            m_rangeCorrection = data;
        }

        public float RangeCorrectionLite
        {
            get { return m_rangeCorrectionLite; }
        }

        public float RangeCorrectionLiteUpperLimit()
        {
            return cRangeCorrectionLiteUpperLimit;
        }
        public float RangeCorrectionLiteLowerLimit()
        {
            return cRangeCorrectionLiteLowerLimit;
        }
        public float RangeCorrectionLiteDflt()
        {
            return cRangeCorrectionLiteDfltVal;
        }
        public float getRangeCorrectionLite()
        {
            return m_rangeCorrectionLite;
        }
        public void setRangeCorrectionLite(float data)
        {
            // Kept apart from m_rangeCorrection and stored unchecked against its own 0 to 2 range.
            m_rangeCorrectionLite = data;
        }

        public int rangeOffsetUpperLimit()
        {
            return cRangeOffsetUpperLimit;
        }
        public int rangeOffsetLowerLimit()
        {
            return cRangeOffsetLowerLimit;
        }
        public int rangeOffsetDflt()
        {
            return (cRangeOffsetDfltVal);
        }
        public int getRangeOffset()
        {
            return m_rangeOffset;
        }
        public void setRangeOffset(int data)
        {
            // Stored without checking the reported range of -1000 to 1000.
            m_rangeOffset = data;
        }

        public int offsetCalHeightUpperLimit()
        {
            return cOffsetCalHeightUpperLimit;
        }
        public int offsetCalHeightLowerLimit()
        {
            return cOffsetCalHeightLowerLimit;
        }
        public int offsetCalHeightDflt()
        {
            return (cOffsetCalHeightDfltVal);
        }
        public int getOffsetCalHeight()
        {
            return m_offsetCalHeight;
        }
        public void setOffsetCalHeight(int data)
        {
            // Stored without checking the reported range of 10 to 4000.
            m_offsetCalHeight = data;
        }

        public float signalRateXTalkCompUpperLimit()
        {
            return cSignalRateXTalkCompUpperLimit;
        }
        public float signalRateXTalkCompLowerLimit()
        {
            return cSignalRateXTalkCompLowerLimit;
        }
        public float signalRateXTalkCompDflt()
        {
            return cSignalRateXTalkCompDfltVal;
        }
        public float getSignalRateXTalkComp()
        {
            return m_signalRateXTalkComp;
        }
        public void setSignalRateXTalkComp(float data)
        {
            // Stored without checking the reported range of 0 to 1000.
            m_signalRateXTalkComp = data;
        }

        public int timedXTalkCalPeriodUpperLimit()
        {
            return cTimedXTalkCalPeriodUpperLimit;
        }
        public int timedXTalkCalPeriodLowerLimit()
        {
            return cTimedXTalkCalPeriodLowerLimit;
        }
        public int timedXTalkCalPeriodDflt()
        {
            return (cTimedXTalkCalPeriodDfltVal);
        }
        public int getTimedXTalkCalPeriod()
        {
            return m_timedXTalkCalPeriod;
        }
        public void setTimedXTalkCalPeriod(int data)
        {
            // Stored without checking the reported range of 5 to 600.
            m_timedXTalkCalPeriod = data;
        }

        public int xTalkCalHeightUpperLimit()
        {
            return cXTalkCalHeightUpperLimit;
        }
        public int xTalkCalHeightLowerLimit()
        {
            return cXTalkCalHeightLowerLimit;
        }
        public int xTalkCalHeightDflt()
        {
            return (cXTalkCalHeightDfltVal);
        }
        public int getXTalkCalHeight()
        {
            return m_xTalkCalHeight;
        }
        public void setXTalkCalHeight(int data)
        {
            // Stored without checking the reported range of 50 to 4000.
            m_xTalkCalHeight = data;
        }

        public int xTalkMeasTimeoutUpperLimit()
        {
            return cXTalkMeasTimeoutUpperLimit;
        }
        public int xTalkMeasTimeoutLowerLimit()
        {
            return cXTalkMeasTimeoutLowerLimit;
        }
        public int xTalkMeasTimeoutDflt()
        {
            return (cXTalkMeasTimeoutDfltVal);
        }
        public int getXTalkMeasTimeout()
        {
            return m_xTalkMeasTimeout;
        }
        public void setXTalkMeasTimeout(int data)
        {
            // Stored without checking the reported range of 10 to 1000.
            m_xTalkMeasTimeout = data;
        }

        public bool getXTalkCompEnable()
        {
            return m_xTalkCompEnable;
        }
        public void setXTalkCompEnable(bool data)
        {
            // A plain flag; m_signalRateXTalkComp is not changed when compensation is switched on
            // or off.
            m_xTalkCompEnable = data;
        }

        public int ThresholdDistanceLowMmUpperLimit()
        {
            return cThresholdDistanceLowMmUpperLimit;
        }
        public int ThresholdDistanceLowMmLowerLimit()
        {
            return cThresholdDistanceLowMmLowerLimit;
        }
        public int ThresholdDistanceLowMmDflt()
        {
            return (cThresholdDistanceLowMmDfltVal);
        }
        public int getThresholdDistanceLowMm()
        {
            // The uint to int cast reverses the cast in the setter for any int. For example,
            // storing -5 gives 4294967291, and reading it back returns -5.
            return ((int)m_thresholdParams.thresholdDistanceLowInMm);
        }
        /// <summary>
        /// An int is cast to uint with no range check, so a negative value becomes a large unsigned
        /// distance.
        /// </summary>
        public void setThresholdDistanceLowMm(int data)
        {
            m_thresholdParams.thresholdDistanceLowInMm = (uint)data;
        }

        public int ThresholdDistanceHighMmUpperLimit()
        {
            return cThresholdDistanceHighMmUpperLimit;
        }
        public int ThresholdDistanceHighMmLowerLimit()
        {
            return cThresholdDistanceHighMmLowerLimit;
        }
        public int ThresholdDistanceHighMmDflt()
        {
            return (cThresholdDistanceHighMmDfltVal);
        }
        public int getThresholdDistanceHighMm()
        {
            return ((int)m_thresholdParams.thresholdDistanceHighInMm);
        }
        public void setThresholdDistanceHighMm(int data)
        {
            // Low and high are set independently. Nothing checks that low stays below high or
            // within 0 to 5000.
            m_thresholdParams.thresholdDistanceHighInMm= (uint)data;
        }

        public float ThresholdRateLowMcpsUpperLimit()
        {
            return cThresholdRateLowMcpsUpperLimit;
        }
        public float ThresholdRateLowMcpsLowerLimit()
        {
            return cThresholdRateLowMcpsLowerLimit;
        }
        public float ThresholdRateLowMcpsDflt()
        {
            return (cThresholdRateLowMcpsDfltVal);
        }
        public float getThresholdRateLowMcps()
        {
            // Decodes the 16.16 value stored by the setter or the constructor.
            return Utility.decodeFixPoint16_16(m_thresholdParams.thresholdRateLowInMcps);
        }
        public void setThresholdRateLowMcps(float data)
        {
            // Rates are stored as 16.16 fixed point, so reading back can return a slightly rounded
            // value.
            m_thresholdParams.thresholdRateLowInMcps = Utility.encodeFixPoint16_16(data);
        }

        public float ThresholdRateHighMcpsUpperLimit()
        {
            return cThresholdRateHighMcpsUpperLimit;
        }
        public float ThresholdRateHighMcpsLowerLimit()
        {
            return cThresholdRateHighMcpsLowerLimit;
        }
        public float ThresholdRateHighMcpsDflt()
        {
            return (cThresholdRateHighMcpsDfltVal);
        }
        public float getThresholdRateHighMcps()
        {
            return Utility.decodeFixPoint16_16(m_thresholdParams.thresholdRateHighInMcps);
        }
        public void setThresholdRateHighMcps(float data)
        {
            // Encoded the same way as the low rate; neither rate is checked against the 0 to 100
            // range.
            m_thresholdParams.thresholdRateHighInMcps = Utility.encodeFixPoint16_16(data);
        }

        public ThresholdDetectionMode getThresholdDetectionMode()
        {
            // The byte is cast back to the enum, so only values stored through the setter or the
            // constructor are expected here.
            return ((ThresholdDetectionMode)m_thresholdParams.thresholdDetectionMode);
        }
        public void setThresholdDetectionMode(ThresholdDetectionMode data)
        {
            m_thresholdParams.thresholdDetectionMode = (byte)data;
        }

        public ThresholdMode getDistanceThresholdMode()
        {
            return ((ThresholdMode)m_thresholdParams.thresholdDistanceMode);
        }
        public void setDistanceThresholdMode(ThresholdMode data)
        {
            m_thresholdParams.thresholdDistanceMode = (byte)data;
        }

        public ThresholdMode getRateThresholdMode()
        {
            return ((ThresholdMode)m_thresholdParams.thresholdRateMode);
        }
        public void setRateThresholdMode(ThresholdMode data)
        {
            // Both distance and rate modes start at CrossedLowHigh in the general block; the
            // proximity block fixes distance at CrossedLow.
            m_thresholdParams.thresholdRateMode = (byte)data;
        }

        public bool getThresholdNoTargetInterrupt()
        {
            return (Utility.int2Bool(m_thresholdParams.thresholdIntrNoTarget));
        }
        public void setThresholdNoTargetInterrupt(bool data)
        {
            // Stored as a byte through bool2Int. The getter turns it back with int2Bool.
            m_thresholdParams.thresholdIntrNoTarget = (byte)(Utility.bool2Int(data));
        }

        /// <summary>
        /// The threshold block is a struct, so this returns a copy. Changing the returned value
        /// does not affect these settings; use the setters instead.
        /// </summary>
        public VL53L1_ThresholdParams ThresholdParams
        {
            get { return m_thresholdParams; }
        }

        public int InterMeasPeriodMsUpperLimit()
        {
            return cInterMeasPeriodMsUpperLimit;
        }
        public int InterMeasPeriodMsLowerLimit()
        {
            return cInterMeasPeriodMsLowerLimit;
        }
        public int InterMeasPeriodMsDflt()
        {
            return (cInterMeasPeriodMsDfltVal);
        }
        public int getInterMeasPeriodMs()
        {
            return m_interMeasPeriodMs;
        }
        public void setInterMeasPeriodMs(int data)
        {
            // Stored without checking the reported range of 10 to 10000 ms.
            m_interMeasPeriodMs = data;
        }

        public ModeSpadDisplay SpadDisplay
        {
            get { return m_modeSpadDisplay; }
            set { m_modeSpadDisplay = value; }
        }

        public ModeSpadDisplay getModeSpadDisplay()
        {
            return m_modeSpadDisplay;
        }

        public void setModeSpadDisplay(ModeSpadDisplay modeSpadDisplay)
        {
            m_modeSpadDisplay = modeSpadDisplay;
        }

        public DistanceMode DistanceMode
        {
            get { return m_distanceMode; }
        }

        public DistanceMode getDistanceMode()
        {
            return m_distanceMode;
        }
        public void setDistanceMode(DistanceMode data)
        {
            // Stored without notifying listeners, unlike the ranging mode and device setters.
            m_distanceMode = data;
        }

        public bool SmudgeDetectionOn
        {
            get { return m_smudgeDetectionOn; }
        }

        public bool getSmudgeDetectionOn()
        {
            return m_smudgeDetectionOn;
        }

        public void setSmudgeDetectionOn(bool data)
        {
            // A plain flag with no linked settings.
            m_smudgeDetectionOn = data;
        }

        public int TuningParamIDUpperLimit()
        {
            return cTuningParamIDUpperLimit;
        }
        public int TuningParamIDLowerLimit()
        {
            return cTuningParamIDLowerLimit;
        }
        public int TuningParamIDDflt()
        {
            return (cTuningParamIDDfltVal);
        }
        public int getTuningParamID()
        {
            return m_tuningParamID;
        }
        public void setTuningParamID(int data)
        {
            // Stored without checking the reported ID range.
            m_tuningParamID = data;
        }

        public int TuningParamUpperLimit()
        {
            return cTuningParamUpperLimit;
        }
        public int TuningParamLowerLimit()
        {
            return cTuningParamLowerLimit;
        }
        public int TuningParamDflt()
        {
            return cTuningParamDfltVal;
        }

        public int getTuningParam()
        {
            return m_tuningParam;
        }
        public void setTuningParam(int data)
        {
            // Stored without checking the reported range of 0 to int.MaxValue, so a negative value
            // is kept as given.
            m_tuningParam = data;
        }

        public bool getXTalkCalOverride()
        {
            return m_xTalkCalOverride;
        }

        public void setXTalkCalOverride(bool data)
        {
            m_xTalkCalOverride = data;
        }

        public string SimulationFile
        {
            get { return m_simFile; }
        }

        public void setSimulationFile(string value)
        {
            // Replaces the path built at field initialization. The path is not checked here.
            m_simFile = value;
        }

        public string getSimulationFile()
        {
            return m_simFile;
        }

        public VL53L1Device getVl53l1Device()
        {
            return m_vl53l1Device;
        }

        /// <summary>
        /// Notifies even when the device is unchanged, unlike setRangingMode.
        /// </summary>
        public void setVl53l1Device(VL53L1Device data)
        {
            m_vl53l1Device = data;
            if (notifyDataChange != null)
                notifyDataChange("VL53L1Device");
        }

        //---------------------------------------------
        // Proximity settings
        //---------------------------------------------
        public int ProxThreshDistanceMmUpperLimit()
        {
            return cProxThreshDistanceMmUpperLimit;
        }
        public int ProxThreshDistanceMmLowerLimit()
        {
            return cProxThreshDistanceMmLowerLimit;
        }
        public int ProxThreshDistanceMmDflt()
        {
            return (cProxThreshDistanceMmDfltVal);
        }
        public int getProxThreshDistanceMm()
        {
            return(m_proxThreshDistanceMm);
        }
        public void setProxThreshDistanceMm(int data)
        {
            // Takes effect the next time ProxyThresholdParams is read, since that getter rebuilds
            // the block from this field.
            m_proxThreshDistanceMm = data;
        }

        public int ProxThreshHysteresisMmUpperLimit()
        {
            return cProxThreshHysteresisMmUpperLimit;
        }
        public int ProxThreshHysteresisMmLowerLimit()
        {
            return cProxThreshHysteresisMmLowerLimit;
        }
        public int ProxThreshHysteresisMmDflt()
        {
            return (cProxThreshHysteresisMmDfltVal);
        }
        public int getProxThreshHysteresisMm()
        {
            return(m_proxThreshHysteresisMm);
        }
        public void setProxThreshHysteresisMm(int data)
        {
            // Also read by ProxyThresholdParams, where it is added to the trigger distance to form
            // the high threshold.
            m_proxThreshHysteresisMm = data;
        }

        /// <summary>
        /// Rebuilds the proximity threshold block on every read, so it always reflects the current
        /// proximity distance and hysteresis. Any values stored into it elsewhere are overwritten
        /// here. The high distance is the trigger distance plus the hysteresis; with the defaults
        /// of 200 mm and 10 mm that gives low 200 and high 210.
        /// </summary>
        public VL53L1_ThresholdParams ProxyThresholdParams
        {
            get 
            {
                m_proxyThresholdParams.thresholdDetectionMode = (byte)ThresholdDetectionMode.DistanceOnly;
                m_proxyThresholdParams.thresholdDistanceMode = (byte)ThresholdMode.CrossedLow;
                m_proxyThresholdParams.thresholdRateMode = (byte)ThresholdMode.CrossedLowHigh;
                m_proxyThresholdParams.thresholdIntrNoTarget = (byte)Utility.bool2Int(false);;
                m_proxyThresholdParams.thresholdDistanceLowInMm = (uint)m_proxThreshDistanceMm;
                // Values that fit int and are not negative give a high limit at least as large as
                // the low limit, which opens a hysteresis band above the trigger distance.
                m_proxyThresholdParams.thresholdDistanceHighInMm = (uint)(m_proxThreshDistanceMm + m_proxThreshHysteresisMm);
                // The proximity rate thresholds always use the default 10 and 15 Mcps. Changes
                // made through setThresholdRateLowMcps and setThresholdRateHighMcps apply only to
                // the general block.
                m_proxyThresholdParams.thresholdRateLowInMcps = Utility.encodeFixPoint16_16(cThresholdRateLowMcpsDfltVal);
                m_proxyThresholdParams.thresholdRateHighInMcps = Utility.encodeFixPoint16_16(cThresholdRateHighMcpsDfltVal);
                // Returns a struct copy, so callers cannot change the stored block through it.
                return m_proxyThresholdParams;
            }
        }

        public bool getSignalCheckEnable()
        {
            return m_signalCheckEnable;
        }

        public void setSignalCheckEnable(bool data)
        {
            // A plain flag; m_signalLimit is kept whether the check is on or off.
            m_signalCheckEnable = data;
        }

        public bool getSigmaCheckEnable()
        {
            return m_sigmaCheckEnable;
        }

        public void setSigmaCheckEnable(bool data)
        {
            // A plain flag; m_sigmaLimit is kept whether the check is on or off.
            m_sigmaCheckEnable = data;
        }

        public float SignalLimitUpperLimit()
        {
            return cSignalLimitUpperLimit;
        }
        public float SignalLimitLowerLimit()
        {
            return cSignalLimitLowerLimit;
        }
        public float SignalLimitDflt()
        {
            return (cSignalLimitDfltVal);
        }
        public float getSignalLimit()
        {
            return(m_signalLimit);
        }
        public void setSignalLimit(float data)
        {
            // Stored without checking the reported range of 0 to 65.5.
            m_signalLimit = data;
        }

        public float SigmaLimitUpperLimit()
        {
            return cSigmaLimitUpperLimit;
        }
        public float SigmaLimitLowerLimit()
        {
            return cSigmaLimitLowerLimit;
        }
        public float SigmaLimitDflt()
        {
            return (cSigmaLimitDfltVal);
        }
        public float getSigmaLimit()
        {
            return(m_sigmaLimit);
        }
        public void setSigmaLimit(float data)
        {
            // Stored without checking the reported range of 0 to 655.
            m_sigmaLimit = data;
        }
    }
}
