/*
 * Provides the abstract base for a range sensor's configuration. It holds one setting object per
 * option: display limits, ROI bounds, ranging and output modes, calibration and crosstalk values,
 * threshold detection and tuning parameters. The public properties return the protected setting
 * fields, so callers change values through the returned object rather than by assigning the
 * property. The constructor builds only the four placeholder "null" settings and the table of zone
 * counts per ROI mode. A subclass must create every other setting and set m_deviceParams before
 * the accessors that depend on them are read, and must implement update.
 */
using API;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace SensorModel {
    /// <summary>
    /// Settings base class for range data
    /// </summary>
    public abstract class RangeSettings {

        #region constants
        /// <summary>
        /// Each display or filter option has a Max/Min/Dflt triple of constants; the Dflt values
        /// seed the plain int fields further down, such as m_rangeDisplayUpperVal and
        /// m_signalRateDisplayUpperVal.
        /// </summary>
        protected const int cSignalRateUpperMax = 100;
        protected const int cSignalRateUpperMin = 20;
        protected const int cSignalRateUpperDflt = 80;
        protected const int cSignalRateLowerMax = 1;
        protected const int cSignalRateLowerMin = 0;
        protected const int cSignalRateLowerDflt = 0;
        protected const int cRangeUpperMax = 400;
        protected const int cRangeUpperMin = 50;
        protected const int cRangeUpperDflt = 350;
        /// <summary>
        /// A second default for the upper range bound, kept next to cRangeUpperDflt (300 against
        /// 350); nothing in this class reads it.
        /// </summary>
        protected const int cRangeUpperEwokPlusDflt = 300;
        protected const int cRangeLowerMax = 10;
        protected const int cRangeLowerMin = 0;
        protected const int cRangeLowerDflt = 0;
        /// <summary>
        /// Display, smoothing, stats-filter and data-log sample counts share this pattern; note the
        /// data-log minimum and default are both 0, unlike the others.
        /// </summary>
        protected const int cDisplaySamplesMax = 1000;
        protected const int cDisplaySamplesMin = 20;
        protected const int cDisplaySamplesDflt = 50;
        protected const int cSmoothSamplesMax = 100;
        protected const int cSmoothSamplesMin = 1;
        protected const int cSmoothSamplesDflt = 5;
        protected const int cStatsFilterSizeMax = 200;
        protected const int cStatsFilterSizeMin = 5;
        protected const int cStatsFilterSizeDflt = 20;
        protected const int cDataLogSamplesMax = 1000;
        protected const int cDataLogSamplesMin = 0;
        protected const int cDataLogSamplesDflt = 0;
        #endregion

        #region properties
        /// <summary>
        /// These properties have an empty setter, so assigning the property compiles but discards
        /// the value; the setting keeps whatever object the subclass stored in the backing field.
        /// </summary>
        public NumericSetting<int> RangeDisplayUpper { get { return m_rangeDisplayUpper; } set { } }
        public NumericSetting<int> RangeDisplayLower { get { return m_rangeDisplayLower; } set { } }
        public NumericSetting<int> SignalRateDisplayUpper { get { return m_signalRateDisplayUpper; } set { } }
        public NumericSetting<int> SignalRateDisplayLower { get { return m_signalRateDisplayLower; } set { } }
        public NumericSetting<int> DisplaySamples { get { return m_displaySamples; } set { } }
        public NumericSetting<int> SmoothSamples { get { return m_smoothSamples; } set { } }
        public NumericSetting<int> StatsFilterSize { get { return m_statsFilterSize; } set { } }
        public NumericSetting<int> DataLogSamples { get { return m_dataLogSamples; } set { } }
        /// <summary>
        /// The ranging and proximity ROI bounds, timing budget and mode settings below are
        /// getter-only and return the field as a subclass created it; they are null until that
        /// happens.
        /// </summary>
        public NumericSetting<int> RoiLeft { get { return m_roiLeft; } }
        public NumericSetting<int> RoiTop { get { return m_roiTop; } }
        public NumericSetting<int> RoiRight { get { return m_roiRight; } }
        public NumericSetting<int> RoiBottom { get { return m_roiBottom; } }
        public NumericSetting<int> ProxRoiLeft { get { return m_proxRoiLeft; } }
        public NumericSetting<int> ProxRoiTop { get { return m_proxRoiTop; } }
        public NumericSetting<int> ProxRoiRight { get { return m_proxRoiRight; } }
        public NumericSetting<int> ProxRoiBottom { get { return m_proxRoiBottom; } }
        public NumericSetting<int> TimingBudget { get { return m_timingBudget; } }
        /// <summary>
        /// The SPAD array settings follow the same empty-setter pattern as the display settings
        /// above.
        /// </summary>
        public ObjectSetting<SPADArray> RangingRoiSpads { get { return m_rangingRoiSpads; } set { } }
        public ObjectSetting<SPADArray> ProxRoiSpads { get { return m_proxRoiSpads; } set { } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.RangingMode> RangingMode { get { return m_rangingMode; } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.RoiMode> RoiMode { get { return m_roiMode; } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.RoiModeMultiObj> RoiModeMultiObj { get { return m_roiModeMultiObj; } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.RoiModePresetOnly> RoiModePresetOnly { get { return m_roiModePresetOnly; } }
        public Setting<string> RoiFile { get { return m_roiFile; } }
        public Setting<string> CalDataFile { get { return m_calDataFile; } }
        public Setting<string> RangeAdjustFile { get { return m_rangeAdjustFile; } }
        public Setting<bool> DeveloperMode { get { return m_developerMode; } set { } }
        public Setting<bool> DynamicDataLog { get { return m_dynamicDataLog; } set { } }
        /// <summary>
        /// Public access to the placeholder settings built in the constructor; these are the only
        /// settings this class itself creates, so they are non-null for any instance.
        /// </summary>
        public Setting<string> NullStringSetting { get { return m_nullStringSetting; } }
        public Setting<float> NullFloatSetting { get { return m_nullFloatSetting; } }
        public Setting<int> NullIntSetting { get { return m_nullIntSetting; } }
        public Setting<bool> NullBoolSetting { get { return m_nullBoolSetting; } }

        public NumericSetting<float> OffsetCorrection { get { return m_offsetCorrection; } }
        /// <summary>
        /// Returns the same m_developerMode object as DeveloperMode; the two names differ only in
        /// case.
        /// </summary>
        public Setting<bool> developerMode { get { return (m_developerMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.OutputMode> OutputMode { get { return (m_outputMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.OutputModeSingleObj> OutputModeSingleObj { get { return (m_outputModeSingleObj); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.DistanceMode> DistanceMode { get { return (m_distanceMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode> OffsetCorrectionMode { get { return (m_offsetCorrectionMode); } }
        public Setting<bool> ApplyOffsetCorrection { get { return (m_applyOffsetCorrection); } }
        /// <summary>
        /// RoiCount, RoiList, RangeAdjustList and the totals further down read through
        /// m_deviceParams, which this class never assigns, so reading them before a subclass sets
        /// it throws a NullReferenceException.
        /// </summary>
        public int RoiCount { get { return (m_deviceParams.RoiMzParams.RoiCount); } }
        public List<VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI> RoiList { get { return (m_deviceParams.RoiMzParams.RoiList); } }
        public List<float> RangeAdjustList { get { return  (m_deviceParams.RangeAdjustList); } }

        public Setting<bool> DebugOutput { get { return (m_debugOutput); } }
        public Setting<bool> Simulation { get { return (m_simulation); } }
        public VL53L1_DeviceParameters DeviceParameters { get { return m_deviceParams; } }
        public Setting<VL53L1_DeviceParameters.Mode3Display> Opm3Display { get { return (m_opm3Display); } }
        public Setting<VL53L1_DeviceParameters.Mode3DisplayCustomer> Opm3DisplayCustomer { get { return (m_opm3DisplayCustomer); } }
        public int TotalObjects { get { return (m_deviceParams.TotalObjects); } }
        public int TotalMzObjects { get { return (m_deviceParams.TotalMzObjects); } }
        /// <summary>
        /// Reports a flag computed by the device parameters object rather than a setting of this
        /// class.
        /// </summary>
        public bool RangeManualAdjustmentValid { get { return ( m_deviceParams.RangeManualAdjustmentValid ); } }
        public NumericSetting<float> RangeCorrection { get { return (m_rangeCorrection); } }
        public NumericSetting<float> RangeCorrectionLite { get { return (m_rangeCorrectionLite); } }
        public NumericSetting<int> RangeOffset { get { return (m_rangeOffset); } }
        public NumericSetting<int> OffsetCalHeight { get { return (m_offsetCalHeight); } }
        public NumericSetting<float> XTalkComp {  get { return (m_xTalkComp); } }
        public NumericSetting<int> XTalkCalHeight { get { return (m_xTalkCalHeight); } }
        public NumericSetting<float> SigmaLimit { get { return (m_sigmaLimit); } }
        public NumericSetting<float> SignalLimit { get { return (m_signalLimit); } }
        public Setting<bool> XTalkCompEnable {  get { return (m_xTalkCompEnable); } }
        /// <summary>
        /// The calibration status settings use the empty-setter pattern; the separate bool fields
        /// m_xtalkCalComplete and m_offsetCalComplete are not read by these getters.
        /// </summary>
        public Setting<bool> XTalkCalibrated { get { return (m_xTalkCalibrated); } set { } }
        public Setting<bool> OffsetCalibrated { get { return (m_offsetCalibrated); } set { } }
        public Setting<bool> XTalkManualCalibrated { get { return (m_xTalkManualCalibrated); } set { } }
        public Setting<bool> OffsetManualCalibrated { get { return (m_offsetManualCalibrated); } set { } }
        public Setting<bool> XTalkCalOverride { get { return (m_xTalkCalOverride); } }
        public Setting<bool> SigmaCheckEnable { get { return (m_sigmaCheckEnable); } }
        public Setting<bool> SignalCheckEnable { get { return (m_signalCheckEnable); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode> ThresholdDetectionMode {  get { return (m_thresholdDetectionMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdMode> DistanceThresholdMode {  get { return (m_distanceThresholdMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdMode> RateThresholdMode {  get { return (m_rateThresholdMode); } }
        public Setting<VL53L1_SERIAL_COMMS_DLL.VL53L1Device> VL53L1Device { get { return (m_vl53l1Device); } }
        public Setting<bool> ThresholdNoTargetInterrupt {  get { return (m_ThresholdNoTargetInterrupt); } }
        public NumericSetting<int> DistanceThresholdLow {  get { return (m_thresholdDistanceLow); } }
        public NumericSetting<int> DistanceThresholdHigh {  get { return (m_thresholdDistanceHigh); } }
        public NumericSetting<float> RateThresholdHighMcps {  get { return (m_thresholdRateHighMcps); } }
        public NumericSetting<float> RateThresholdLowMcps {  get { return (m_thresholdRateLowMcps); } }
        /// <summary>
        /// Returns m_InterMeasPeriodMs, not the similarly named m_interMeasPeriod_ms field, which
        /// no property here exposes.
        /// </summary>
        public NumericSetting<int> InterMeasPeriodMs {  get { return (m_InterMeasPeriodMs); } }
        public NumericSetting<int> TuningParam { get { return (m_TuningParam); } }
        public NumericSetting<int> TuningParamID { get { return (m_TuningParamID); } }

        public NumericSetting<float> ReflectanceCal { get { return (m_reflectanceCal); } }
        public NumericSetting<int> ReflectanceMaxThreshold { get { return (m_reflectanceMaxThreshold); } }
        public NumericSetting<int> ReflectanceMinThreshold { get { return (m_reflectanceMinThreshold); } }
        public NumericSetting<int> ProxThreshMm { get { return (m_proxThreshMm); } }
        public NumericSetting<int> ProxThreshMmHysteresis { get { return (m_proxThreshMmHysteresis); } }
        public Setting<string> SimulationFile { get { return (m_simulationFile); } }
        public Setting<VL53L1_DeviceParameters.ModeSpadDisplay> ModeSpadDisplay {  get { return (m_modeSpadDisplay); } }
        public Setting<bool> SmudgeDetectionOn {  get { return (m_smudgeDetectionOn); } }
        public Setting<VL53L1_DeviceParameters.ModeSoftSurfaceDisplay> ModeSoftSurfaceDisplay {  get { return (m_modeSoftSurfaceDisplay); } }
        public Setting<VL53L1_DeviceParameters.ModeSoftSurfaceCalc> ModeSoftSurfaceCalc {  get { return (m_modeSoftSurfaceCalc); } }
        /// <summary>
        /// Starts from the library's per-ROI object maximum and drops to one only when both
        /// conditions hold. For example, MultiZone ranging with an output mode other than All gives
        /// 1, while MultiZone with All, or any other ranging mode, keeps the maximum.
        /// </summary>
        public int ObjectsPerRoi {
            get {
                int objectsPerRoi = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi;
                // Requires both m_rangingMode and m_outputMode to be set by a subclass; otherwise
                // getVal is called on null.
                if ((RangingMode.getVal() == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone) && (OutputMode.getVal() != VL53L1_SERIAL_COMMS_DLL.OutputMode.All))
                    {
                        objectsPerRoi = 1;
                    }
                return (objectsPerRoi);
            }
        }
        /// <summary>
        /// Same rule as ObjectsPerRoi but starting from the multizone maximum, so the two values
        /// differ only outside the reduced case.
        /// </summary>
        public int ObjectsPerMzRoi {
            get {
                int objectsPerRoi = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerMzRoi;
                if ((RangingMode.getVal() == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone) && (OutputMode.getVal() != VL53L1_SERIAL_COMMS_DLL.OutputMode.All))
                    {
                        objectsPerRoi = 1;
                    }
                return (objectsPerRoi);
            }
        }

        #endregion

        #region protected

        /// <summary>
        /// Plain int values initialised from the defaults; they exist separately from the
        /// NumericSetting objects below, which this class does not create.
        /// </summary>
        protected int m_rangeDisplayUpperVal = cRangeUpperDflt;
        protected int m_rangeDisplayLowerVal = cRangeLowerDflt;
        protected int m_displaySamplesVal = cDisplaySamplesDflt;
        protected int m_smoothSamplesVal = cSmoothSamplesDflt;
        protected int m_statsFilterSizeVal = cStatsFilterSizeDflt;
        protected int m_dataLogSamplesVal = cDataLogSamplesDflt;
        protected int m_signalRateDisplayUpperVal = cSignalRateUpperDflt;
        protected int m_signalRateDisplayLowerVal = cSignalRateLowerDflt;

        /// <summary>
        /// Setting objects behind the display properties; null until a subclass constructs them.
        /// </summary>
        protected NumericSetting<int> m_rangeDisplayUpper;
        protected NumericSetting<int> m_rangeDisplayLower;
        protected NumericSetting<int> m_signalRateDisplayUpper;
        protected NumericSetting<int> m_signalRateDisplayLower;
        protected NumericSetting<int> m_displaySamples;
        protected NumericSetting<int> m_smoothSamples;
        protected NumericSetting<int> m_statsFilterSize;
        protected NumericSetting<int> m_dataLogSamples;

        /// <summary>
        /// Range and signal-rate limits in the units the names give, seeded with the same defaults
        /// as the display values above.
        /// </summary>
        protected int m_rangeMax_cm = cRangeUpperDflt;
        protected int m_rangeMin_cm = cRangeLowerDflt;
        protected int m_signalRateMax_Mcps = cSignalRateUpperDflt;
        protected int m_signalRateMin_Mcps = cSignalRateLowerDflt;

        /// <summary>
        /// Not the field behind InterMeasPeriodMs; that property returns m_InterMeasPeriodMs.
        /// </summary>
        protected NumericSetting<int> m_interMeasPeriod_ms;
        protected Setting<bool> m_developerMode;
        protected Setting<bool> m_dynamicDataLog;
        /// <summary>
        /// Shared system data and the device parameters object; m_deviceParams is the source for
        /// the ROI list, ROI count, range adjust list and object totals exposed above.
        /// </summary>
        protected SystemData m_sysData;
        protected VL53L1_DeviceParameters m_deviceParams;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.RangingMode> m_rangingMode;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.RoiMode> m_roiMode;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.RoiModeMultiObj> m_roiModeMultiObj;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.RoiModePresetOnly> m_roiModePresetOnly;
        protected NumericSetting<float> m_offsetCorrection;
        protected NumericSetting<int> m_roiLeft;
        protected NumericSetting<int> m_roiTop;
        protected NumericSetting<int> m_roiRight;
        protected NumericSetting<int> m_roiBottom;
        protected NumericSetting<int> m_proxRoiLeft;
        protected NumericSetting<int> m_proxRoiTop;
        protected NumericSetting<int> m_proxRoiRight;
        protected NumericSetting<int> m_proxRoiBottom;
        protected NumericSetting<int> m_timingBudget;
        /// <summary>
        /// Has no public property in this class, so only subclasses reach it.
        /// </summary>
        protected NumericSetting<float> m_signalRateLimit;
        protected ObjectSetting<SPADArray> m_rangingRoiSpads;
        protected ObjectSetting<SPADArray> m_proxRoiSpads;
        protected Setting<string> m_roiFile;
        protected Setting<string> m_calDataFile;
        protected Setting<string> m_rangeAdjustFile;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.OutputMode> m_outputMode;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.OutputModeSingleObj> m_outputModeSingleObj;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode> m_offsetCorrectionMode;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.DistanceMode> m_distanceMode;
        protected Setting<bool> m_applyOffsetCorrection;
        protected Setting<bool> m_smudgeDetectionOn;
        protected Setting<bool> m_xTalkCalOverride;

        /// <summary>
        /// Fields from here through m_nullFloat are the backing storage for the placeholder
        /// settings' get and set delegates.
        /// </summary>
        protected SensorId m_sensorId;
        protected bool m_nullBool = false;
        protected string m_nullString = "";
        protected int m_nullInt = 0;
        /// <summary>
        /// This value and m_nullUIntSetting below have no accessor methods here, and the
        /// constructor does not build a uint setting.
        /// </summary>
        protected int m_nullUInt = 0;
        protected float m_nullFloat = 0;
        /// <summary>
        /// Plain flags, separate from the m_dynamicDataLog and m_developerMode setting objects;
        /// setDynamicDataLog changes only the first one.
        /// </summary>
        protected bool m_dynamicDataLogEnabled = false;
        protected bool m_developerModeEnabled = false;
        /// <summary>
        /// A delegate slot for resizing the range data filter; it is stored but not invoked in this
        /// class.
        /// </summary>
        protected ResizeDataFilterCallBack resizeRangeDataFilterCallBack;
        protected Setting<string> m_nullStringSetting;
        protected Setting<bool> m_nullBoolSetting;
        protected NumericSetting<int> m_nullIntSetting;
        protected NumericSetting<uint> m_nullUIntSetting;
        protected NumericSetting<float> m_nullFloatSetting;

        protected Setting<bool> m_debugOutput;
        protected Setting<bool> m_simulation;

        /// <summary>
        /// Maps each fixed-grid ROI mode to its zone count; filled in the constructor and read by
        /// roisPerMode. RoiCustom is deliberately absent because its count comes from the ROI list.
        /// </summary>
        Dictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, int> m_roisPerMode = new Dictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, int>();

        // lite mode constants
        protected Setting<VL53L1_DeviceParameters.Mode3DisplayCustomer> m_opm3DisplayCustomer;
        /// <summary>
        /// Display mode choices, typed by enums from the device parameters class.
        /// </summary>
        protected Setting<VL53L1_DeviceParameters.Mode3Display> m_opm3Display;

        // Range correction
        protected NumericSetting<float> m_rangeCorrection;
        /// <summary>
        /// The range correction settings have separate full and lite variants, plus an integer
        /// offset and a calibration height.
        /// </summary>
        protected NumericSetting<float> m_rangeCorrectionLite;
        protected NumericSetting<int> m_rangeOffset;
        protected NumericSetting<int> m_offsetCalHeight;

        // crosstalk compensation
        protected NumericSetting<float> m_xTalkComp;
        /// <summary>
        /// The crosstalk fields pair setting objects with plain bool flags; only the setting
        /// objects are exposed through properties.
        /// </summary>
        protected NumericSetting<int> m_xTalkCalHeight;
        protected Setting<bool> m_xTalkCompEnable;
        protected Setting<bool> m_xTalkCalibrated;
        protected Setting<bool> m_offsetCalibrated;
        protected bool m_xtalkCalComplete = false;
        protected bool m_offsetCalComplete = false;
        protected Setting<bool> m_xTalkManualCalibrated;
        protected bool m_xtalkManualCal = false;
        protected Setting<bool> m_offsetManualCalibrated;
        protected bool m_offsetManualCal = false;

        // checks
        protected Setting<bool> m_sigmaCheckEnable;
        /// <summary>
        /// Enable flags for the sigma and signal checks, whose limits are m_sigmaLimit and
        /// m_signalLimit below.
        /// </summary>
        protected Setting<bool> m_signalCheckEnable;

        // threshold detector
        protected Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode> m_thresholdDetectionMode;
        /// <summary>
        /// Distance and rate thresholds share the ThresholdMode enum but hold separate settings,
        /// each with its own low and high values.
        /// </summary>
        protected Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdMode> m_distanceThresholdMode;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.ThresholdMode> m_rateThresholdMode;
        protected Setting<bool> m_ThresholdNoTargetInterrupt;
        protected NumericSetting<int> m_thresholdDistanceLow;
        protected NumericSetting<int> m_thresholdDistanceHigh;
        protected NumericSetting<float> m_thresholdRateHighMcps;
        protected NumericSetting<float> m_thresholdRateLowMcps;
        protected NumericSetting<int> m_InterMeasPeriodMs;

        // SPAD Reporting
        protected Setting<VL53L1_DeviceParameters.ModeSpadDisplay> m_modeSpadDisplay;

        // InWindow/PileUp filtering
        protected Setting<VL53L1_DeviceParameters.ModeSoftSurfaceDisplay> m_modeSoftSurfaceDisplay;

        // Tuning Parameters
        protected Setting<VL53L1_DeviceParameters.ModeSoftSurfaceCalc> m_modeSoftSurfaceCalc;
        /// <summary>
        /// Tuning parameter identifier and value are separate numeric settings.
        /// </summary>
        protected NumericSetting<int> m_TuningParamID;
        protected NumericSetting<int> m_TuningParam;

        /// <summary>
        /// Reflectance calibration and thresholds, proximity thresholds with hysteresis, the
        /// simulation file and the device selector; all are assigned by subclasses.
        /// </summary>
        protected NumericSetting<float> m_reflectanceCal;
        protected NumericSetting<float> m_sigmaLimit;
        protected NumericSetting<float> m_signalLimit;
        protected NumericSetting<int> m_reflectanceMaxThreshold;
        protected NumericSetting<int> m_reflectanceMinThreshold;
        protected NumericSetting<int> m_proxThreshMm;
        protected NumericSetting<int> m_proxThreshMmHysteresis;
        protected Setting<string> m_simulationFile;
        protected Setting<VL53L1_SERIAL_COMMS_DLL.VL53L1Device> m_vl53l1Device;
        #endregion
        #region methods
        /// <summary>
        /// Subclasses implement the refresh of their settings; the argument tells them whether
        /// developer mode is on.
        /// </summary>
        public abstract void update(bool developerMode);

        public RangeSettings()
        {
            // Each placeholder setting gets delegates bound to this instance's private get/set
            // methods, so reads and writes touch only the m_null fields. The float and int
            // versions share the arguments 100, 0 and 1 with mode FORCE_DFLT_SETTING.
            m_nullFloatSetting = new NumericSetting<float>(100.0f, 0.0f, 1, new Setting<float>.SetDelegate(setNullFloat), new Setting<float>.GetDelegate(getNullFloat), Setting<float>.Mode.FORCE_DFLT_SETTING);
            m_nullIntSetting = new NumericSetting<int>(100, 0, 1, new Setting<int>.SetDelegate(setNullInt), new Setting<int>.GetDelegate(getNullInt), Setting<int>.Mode.FORCE_DFLT_SETTING);
            // The bool and string placeholders take an initial value (false and Utility.cNullStr)
            // and use mode PRESERVE_DEVICE_INITIAL_STATE instead.
            m_nullBoolSetting = new Setting<bool>(new Setting<bool>.SetDelegate(setNullBool), new Setting<bool>.GetDelegate(getNullBool), false, Setting<bool>.Mode.PRESERVE_DEVICE_INITIAL_STATE);
            m_nullStringSetting = new Setting<string>(new Setting<string>.SetDelegate(setNullString), new Setting<string>.GetDelegate(getNullString), Utility.cNullStr, Setting<string>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Counts are the grid side squared: 2x2 gives 4, 3x3 gives 9, 4x4 gives 16 and 10x10
            // gives 100.
            m_roisPerMode[VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2] = 2 * 2;
            m_roisPerMode[VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3] = 3 * 3;
            m_roisPerMode[VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4] = 4 * 4;
            m_roisPerMode[VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10] = 10 * 10;
        }

        /// <summary>
        /// Sets only the plain flag read by getDynamicDataLog; the DynamicDataLog setting object is
        /// not touched.
        /// </summary>
        public void setDynamicDataLog(bool enable)
        {
            m_dynamicDataLogEnabled = enable;
        }

        public bool getDynamicDataLog()
        {
            return m_dynamicDataLogEnabled;
        }

        /// <summary>
        /// Get delegate for m_nullStringSetting; returns the last value its set delegate stored,
        /// starting as an empty string.
        /// </summary>
        private string getNullString()
        {
            return m_nullString;
        }

        /// <summary>
        /// Null set for string setting type
        /// </summary>
        /// <param name="nullString"></param>
        private void setNullString(string nullString)
        {
            m_nullString = nullString;
        }

        /// <summary>
        /// Get delegate for m_nullIntSetting; starts at 0.
        /// </summary>
        private int getNullInt()
        {
            return m_nullInt;
        }

        /// <summary>
        /// Null set for int setting type
        /// </summary>
        /// <param name="nullInt"></param>
        private void setNullInt(int nullInt)
        {
            m_nullInt = nullInt;
        }

        /// <summary>
        /// Get delegate for m_nullFloatSetting; starts at 0.
        /// </summary>
        private float getNullFloat()
        {
            return m_nullFloat;
        }

        /// <summary>
        /// Null set for float setting type
        /// </summary>
        /// <param name="nullFloat"></param>
        private void setNullFloat(float nullFloat)
        {
            m_nullFloat = nullFloat;
        }

        /// <summary>
        /// Get delegate for m_nullBoolSetting; starts at false.
        /// </summary>
        private bool getNullBool()
        {
            return m_nullBool;
        }

        /// <summary>
        /// Null set for bool setting type
        /// </summary>
        /// <param name="nullBool"></param>
        private void setNullBool(bool nullBool)
        {
            m_nullBool = nullBool;
        }

        /// <summary>
        /// Looks up fixed-grid modes in the table, so Roi4x4 returns 16. RoiCustom instead returns
        /// the current RoiList count, which needs m_deviceParams to be set. Any other mode that is
        /// not in the table throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public int roisPerMode(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode)
        {
            int retVal = 0;
            if (roiMode != VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom)
            {
                retVal = m_roisPerMode[roiMode];
            }
            else
            {
                retVal = RoiList.Count;
            }
            // The 0 initial value is always overwritten by one of the two branches.
            return retVal;
        }
        #endregion methods
    }
}
