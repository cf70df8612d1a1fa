/*
 * Builds the settings for one sensor session. Each setting object is wired to a getter and setter
 * pair, so its reads and writes go either to fields kept in this object or to the device parameter
 * object exposed by the API. The constructor first creates the display and logging settings, which
 * use fixed limits and local storage. It then registers the change-notification delegate on the
 * device parameters and creates the device-backed settings, mostly seeded with the device's
 * current or default value. update retunes the timing budget's lower limit. The
 * apply-offset-correction flag is not stored; it is derived from the ranging and offset-correction
 * mode settings and written back through them.
 */
using System.Linq;
using Utilities;

namespace SensorModel
{
    public class RangeSettings_1_0 : RangeSettings
    {
        /// <summary>
        /// API handle whose DeviceParameters object supplies the getters, setters, limits and
        /// defaults for every device-backed setting built in the constructor.
        /// </summary>
        private API.VL53L1_NucleoApi m_vl53l1_Api;
        /// <summary>
        /// Backing store for m_calDataFile; initialised so getCalDataFile returns a non-null string
        /// before any value has been set.
        /// </summary>
        private string m_calFile = "";

        /// <summary>
        /// The order of steps matters here: the resize callback and the sensor id are stored first,
        /// then the locally backed settings are built, and only then is m_deviceParams cached for
        /// the device-backed settings. The applied-offset setting is created after the two settings
        /// it reads.
        /// </summary>
        public RangeSettings_1_0(API.VL53L1_NucleoApi vl53l1_Api, DelegateStringArg notifyChangeDelegate, SensorId sensorId, ResizeDataFilterCallBack resizeCallback)
        {
            m_vl53l1_Api = vl53l1_Api;

            m_sensorId = sensorId;

            // Stored before m_statsFilterSize is created, because setStatsFilterSize calls this
            // delegate every time that setting is written.
            resizeRangeDataFilterCallBack = resizeCallback;

            // The dynamic data log flag starts false and uses OVERRIDE_ALWAYS, like the other
            // boolean flags built here.
            m_dynamicDataLog = new Setting<bool>(setDynamicDataLog, getDynamicDataLog, false,
                                       Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // NumericSetting arguments run upper limit, lower limit, default, setter, getter,
            // mode, so the Max constant comes before the Min constant. The display settings use
            // class constants and FORCE_DFLT_SETTING instead of reading the device.
            m_rangeDisplayUpper = new NumericSetting<int>(cRangeUpperMax, cRangeUpperMin, cRangeUpperDflt, setRangeDisplayUpper, getRangeDisplayUpper,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_rangeDisplayLower = new NumericSetting<int>(cRangeLowerMax, cRangeLowerMin, cRangeLowerDflt, setRangeDisplayLower, getRangeDisplayLower,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_displaySamples = new NumericSetting<int>(cDisplaySamplesMax, cDisplaySamplesMin, cDisplaySamplesDflt, setDisplaySamples, getDisplaySamples,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_smoothSamples = new NumericSetting<int>(cSmoothSamplesMax, cSmoothSamplesMin, cSmoothSamplesDflt, setSmoothSamples, getSmoothSamples,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            // Unlike its neighbours, this setting's setter also resizes the range data filter
            // through resizeRangeDataFilterCallBack.
            m_statsFilterSize = new NumericSetting<int>(cStatsFilterSizeMax, cStatsFilterSizeMin, cStatsFilterSizeDflt, setStatsFilterSize, getStatsFilterSize,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_dataLogSamples = new NumericSetting<int>(cDataLogSamplesMax, cDataLogSamplesMin, cDataLogSamplesDflt, setDataLogSamples, getDataLogSamples,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_signalRateDisplayUpper = new NumericSetting<int>(cSignalRateUpperMax, cSignalRateUpperMin, cSignalRateUpperDflt, setSignalRateDisplayUpper, getSignalRateDisplayUpper,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            m_signalRateDisplayLower = new NumericSetting<int>(cSignalRateLowerMax, cSignalRateLowerMin, cSignalRateLowerDflt, setSignalRateDisplayLower, getSignalRateDisplayLower,
                                               Setting<int>.Mode.FORCE_DFLT_SETTING);

            // A fresh SystemData instance is created for each settings object; nothing else in
            // this class reads it.
            m_sysData = new SystemData();

            
            // Hooks the caller's notify delegate into the device parameters before any
            // device-backed setting is created from them.
            m_vl53l1_Api.DeviceParameters.setNotifyDataChange(notifyChangeDelegate);

            m_deviceParams = m_vl53l1_Api.DeviceParameters;
            
            // Enum-valued device settings pass the device's current value, read once at
            // construction, as the initial value and use OVERRIDE_ALWAYS.
            m_rangingMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.RangingMode>(m_deviceParams.setRangingMode, m_deviceParams.getRangingMode, m_deviceParams.getRangingMode(),
                                               Setting<API.VL53L1_SERIAL_COMMS_DLL.RangingMode>.Mode.OVERRIDE_ALWAYS);

            // The three ROI mode settings go through the RoiMzParams sub-object rather than
            // directly through the device parameters.
            m_roiMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiMode>(m_deviceParams.RoiMzParams.setRoiMode, m_deviceParams.RoiMzParams.getRoiMode, m_deviceParams.RoiMzParams.getRoiMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiMode>.Mode.OVERRIDE_ALWAYS);

            m_roiModeMultiObj = new Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiModeMultiObj>(m_deviceParams.RoiMzParams.setRoiModeMultiObj, m_deviceParams.RoiMzParams.getRoiModeMultiObj, m_deviceParams.RoiMzParams.getRoiModeMultiObj(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiModeMultiObj>.Mode.OVERRIDE_ALWAYS);

            m_roiModePresetOnly = new Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiModePresetOnly>(m_deviceParams.RoiMzParams.setRoiModePresetOnly, m_deviceParams.RoiMzParams.getRoiModePresetOnly, m_deviceParams.RoiMzParams.getRoiModePresetOnly(),
                                Setting<API.VL53L1_SERIAL_COMMS_DLL.RoiModePresetOnly>.Mode.OVERRIDE_ALWAYS);

            // Limits and default here are properties, not method calls. update later replaces
            // LowerLimit, so the lower limit given here is only the starting bound.
            m_timingBudget = new NumericSetting<int>(m_deviceParams.timingBudgetUpperLimit, m_deviceParams.timingBudgetLowerLimit, m_deviceParams.getTimingBudgetDflt_ms,
                                            m_deviceParams.setTimingBudget_ms, m_deviceParams.getTimingBudget_ms,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Ranging ROI edges: each edge has its own upper and lower limit and is seeded with
            // the edge the device reports at construction, with PRESERVE_DEVICE_INITIAL_STATE.
            m_roiLeft = new NumericSetting<int>(m_deviceParams.RangingRoi.roiLeftUpperLimit, m_deviceParams.RangingRoi.roiLeftLowerLimit, m_deviceParams.RangingRoi.getRoiLeft(),
                                            m_deviceParams.RangingRoi.setRoiLeft, m_deviceParams.RangingRoi.getRoiLeft,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_roiTop = new NumericSetting<int>(m_deviceParams.RangingRoi.roiTopUpperLimit, m_deviceParams.RangingRoi.roiTopLowerLimit, m_deviceParams.RangingRoi.getRoiTop(),
                                            m_deviceParams.RangingRoi.setRoiTop, m_deviceParams.RangingRoi.getRoiTop,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_roiRight = new NumericSetting<int>(m_deviceParams.RangingRoi.roiRightUpperLimit, m_deviceParams.RangingRoi.roiRightLowerLimit, m_deviceParams.RangingRoi.getRoiRight(),
                                            m_deviceParams.RangingRoi.setRoiRight, m_deviceParams.RangingRoi.getRoiRight,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_roiBottom = new NumericSetting<int>(m_deviceParams.RangingRoi.roiBottomUpperLimit, m_deviceParams.RangingRoi.roiBottomLowerLimit, m_deviceParams.RangingRoi.getRoiBottom(),
                                            m_deviceParams.RangingRoi.setRoiBottom, m_deviceParams.RangingRoi.getRoiBottom,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Proximity ROI edges mirror the ranging ROI edges above but go through the separate
            // ProximityRoi object, so the two regions are configured independently.
            m_proxRoiLeft = new NumericSetting<int>(m_deviceParams.ProximityRoi.roiLeftUpperLimit, m_deviceParams.ProximityRoi.roiLeftLowerLimit, m_deviceParams.ProximityRoi.getRoiLeft(),
                                            m_deviceParams.ProximityRoi.setRoiLeft, m_deviceParams.ProximityRoi.getRoiLeft,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxRoiTop = new NumericSetting<int>(m_deviceParams.ProximityRoi.roiTopUpperLimit, m_deviceParams.ProximityRoi.roiTopLowerLimit, m_deviceParams.ProximityRoi.getRoiTop(),
                                            m_deviceParams.ProximityRoi.setRoiTop, m_deviceParams.ProximityRoi.getRoiTop,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxRoiRight = new NumericSetting<int>(m_deviceParams.ProximityRoi.roiRightUpperLimit, m_deviceParams.ProximityRoi.roiRightLowerLimit, m_deviceParams.ProximityRoi.getRoiRight(),
                                            m_deviceParams.ProximityRoi.setRoiRight, m_deviceParams.ProximityRoi.getRoiRight,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxRoiBottom = new NumericSetting<int>(m_deviceParams.ProximityRoi.roiBottomUpperLimit, m_deviceParams.ProximityRoi.roiBottomLowerLimit, m_deviceParams.ProximityRoi.getRoiBottom(),
                                            m_deviceParams.ProximityRoi.setRoiBottom, m_deviceParams.ProximityRoi.getRoiBottom,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // SPAD arrays are reference values, so they use ObjectSetting and take the array the
            // device returns at construction as their initial value.
            m_rangingRoiSpads = new ObjectSetting<API.SPADArray>(m_deviceParams.RangingRoi.setRoiSpads, m_deviceParams.RangingRoi.getRoiSpads, m_deviceParams.RangingRoi.getRoiSpads(),
                                            Setting<API.SPADArray>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxRoiSpads = new ObjectSetting<API.SPADArray>(m_deviceParams.ProximityRoi.setRoiSpads, m_deviceParams.ProximityRoi.getRoiSpads, m_deviceParams.ProximityRoi.getRoiSpads(),
                                            Setting<API.SPADArray>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_outputMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.OutputMode>(m_deviceParams.setOutputMode, m_deviceParams.getOutputMode, m_deviceParams.getOutputMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.OutputMode>.Mode.OVERRIDE_ALWAYS);

            m_distanceMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.DistanceMode>(m_deviceParams.setDistanceMode, m_deviceParams.getDistanceMode, m_deviceParams.getDistanceMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.DistanceMode>.Mode.OVERRIDE_ALWAYS);

            // This is the setting that getApplyOffsetCorrection reads and setApplyOffsetCorrection
            // writes.
            m_offsetCorrectionMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode>(m_deviceParams.setOffsetCorrectionMode, m_deviceParams.getOffsetCorrectionMode, m_deviceParams.getOffsetCorrectionMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode>.Mode.OVERRIDE_ALWAYS);

            // getApplyOffsetCorrection is called here to get the initial value, and it reads
            // m_rangingMode and m_offsetCorrectionMode. This line must therefore stay after both
            // of those settings are created.
            m_applyOffsetCorrection = new Setting<bool>(setApplyOffsetCorrection, getApplyOffsetCorrection, getApplyOffsetCorrection(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            
            m_outputModeSingleObj = new Setting<API.VL53L1_SERIAL_COMMS_DLL.OutputModeSingleObj>(m_deviceParams.setOutputModeSingleObj, m_deviceParams.getOutputModeSingleObj, m_deviceParams.getOutputModeSingleObj(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.OutputModeSingleObj>.Mode.OVERRIDE_ALWAYS);

            // Both display enums are nested in VL53L1_DeviceParameters rather than in the serial
            // comms enum set used above.
            m_opm3Display = new Setting<API.VL53L1_DeviceParameters.Mode3Display>(m_deviceParams.setOpm3Display, m_deviceParams.getOpm3Display, m_deviceParams.getOpm3Display(),
                                            Setting<API.VL53L1_DeviceParameters.Mode3Display>.Mode.OVERRIDE_ALWAYS);

            m_opm3DisplayCustomer = new Setting<API.VL53L1_DeviceParameters.Mode3DisplayCustomer>(m_deviceParams.setOpm3DisplayCustomer, m_deviceParams.getOpm3DisplayCustomer, m_deviceParams.getOpm3DisplayCustomer(),
                                            Setting<API.VL53L1_DeviceParameters.Mode3DisplayCustomer>.Mode.OVERRIDE_ALWAYS);

            // File-name settings are strings; ROI and range-adjust files are held by the device
            // parameter objects, while the calibration data file below is held locally in
            // m_calFile.
            m_roiFile = new Setting<string>(m_deviceParams.RoiMzParams.setRoiFile, m_deviceParams.RoiMzParams.getRoiFile, m_deviceParams.RoiMzParams.getRoiFile(),
                                            Setting<string>.Mode.OVERRIDE_ALWAYS);

            // Getter and setter are the private pair at the end of this class, so this value never
            // goes through the device parameters.
            m_calDataFile = new Setting<string>(setCalDataFile, getCalDataFile, getCalDataFile(),
                                            Setting<string>.Mode.OVERRIDE_ALWAYS);

            m_rangeAdjustFile = new Setting<string>(m_deviceParams.setRangeAdjustFile, m_deviceParams.getRangeAdjustFile, m_deviceParams.getRangeAdjustFile(),
                                            Setting<string>.Mode.OVERRIDE_ALWAYS);

            m_debugOutput = new Setting<bool>(m_deviceParams.setDebugOutput, m_deviceParams.getDebugOutput, m_deviceParams.getDebugOutput(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_simulation = new Setting<bool>(m_deviceParams.setSimulation, m_deviceParams.getSimulation, m_deviceParams.getSimulation(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // Float correction limits and defaults come from method calls on the device
            // parameters; the full and lite correction factors are separate settings with their
            // own ranges.
            m_rangeCorrection = new NumericSetting<float>(m_deviceParams.RangeCorrectionUpperLimit(), m_deviceParams.RangeCorrectionLowerLimit(), m_deviceParams.RangeCorrectionDflt(),
                                            m_deviceParams.setRangeCorrection, m_deviceParams.getRangeCorrection,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_rangeCorrectionLite = new NumericSetting<float>(m_deviceParams.RangeCorrectionLiteUpperLimit(), m_deviceParams.RangeCorrectionLiteLowerLimit(), m_deviceParams.RangeCorrectionLiteDflt(),
                                            m_deviceParams.setRangeCorrectionLite, m_deviceParams.getRangeCorrectionLite,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Range offset uses a fixed default from rangeOffsetDflt, not the device's current
            // value.
            m_rangeOffset = new NumericSetting<int>(m_deviceParams.rangeOffsetUpperLimit(), m_deviceParams.rangeOffsetLowerLimit(), m_deviceParams.rangeOffsetDflt(),
                                            m_deviceParams.setRangeOffset, m_deviceParams.getRangeOffset,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Unlike most numeric settings here, the offset calibration height is seeded with the
            // device's current value instead of a default method.
            m_offsetCalHeight = new NumericSetting<int>(m_deviceParams.offsetCalHeightUpperLimit(), m_deviceParams.offsetCalHeightLowerLimit(), m_deviceParams.getOffsetCalHeight(),
                                            m_deviceParams.setOffsetCalHeight, m_deviceParams.getOffsetCalHeight,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Crosstalk compensation rate, its calibration height and its enable flag are three
            // separate settings; the enable flag below is a plain boolean with OVERRIDE_ALWAYS.
            m_xTalkComp = new NumericSetting<float>(m_deviceParams.signalRateXTalkCompUpperLimit(), m_deviceParams.signalRateXTalkCompLowerLimit(), m_deviceParams.signalRateXTalkCompDflt(),
                                            m_deviceParams.setSignalRateXTalkComp, m_deviceParams.getSignalRateXTalkComp,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_xTalkCalHeight = new NumericSetting<int>(m_deviceParams.xTalkCalHeightUpperLimit(), m_deviceParams.xTalkCalHeightLowerLimit(), m_deviceParams.xTalkCalHeightDflt(),
                                            m_deviceParams.setXTalkCalHeight, m_deviceParams.getXTalkCalHeight,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_xTalkCompEnable = new Setting<bool>(m_deviceParams.setXTalkCompEnable, m_deviceParams.getXTalkCompEnable, m_deviceParams.getXTalkCompEnable(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // The four calibration-status flags start false, not read from the device, and are
            // backed by the accessor pairs below.
            m_xTalkCalibrated = new Setting<bool>(setXTalkCalibrated, getXTalkCalibrated, false,
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_offsetCalibrated = new Setting<bool>(setOffsetCalibrated, getOffsetCalibrated, false,
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_xTalkManualCalibrated = new Setting<bool>(setXTalkManualCalibrated, getXTalkManualCalibrated, false,
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_offsetManualCalibrated = new Setting<bool>(setOffsetManualCalibrated, getOffsetManualCalibrated, false,
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // Threshold detection mode selects how thresholds apply, and distance and rate
            // thresholds each have their own ThresholdMode setting.
            m_thresholdDetectionMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode>(m_deviceParams.setThresholdDetectionMode, m_deviceParams.getThresholdDetectionMode, m_deviceParams.getThresholdDetectionMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode>.Mode.OVERRIDE_ALWAYS);

            m_distanceThresholdMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode>(m_deviceParams.setDistanceThresholdMode, m_deviceParams.getDistanceThresholdMode, m_deviceParams.getDistanceThresholdMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode>.Mode.OVERRIDE_ALWAYS);

            m_rateThresholdMode = new Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode>(m_deviceParams.setRateThresholdMode, m_deviceParams.getRateThresholdMode, m_deviceParams.getRateThresholdMode(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode>.Mode.OVERRIDE_ALWAYS);

            // Low and high distance thresholds, in millimetres, have independent limits and
            // defaults taken from the device parameters.
            m_thresholdDistanceLow = new NumericSetting<int>(m_deviceParams.ThresholdDistanceLowMmUpperLimit(), m_deviceParams.ThresholdDistanceLowMmLowerLimit(), m_deviceParams.ThresholdDistanceLowMmDflt(),
                                            m_deviceParams.setThresholdDistanceLowMm, m_deviceParams.getThresholdDistanceLowMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_thresholdDistanceHigh = new NumericSetting<int>(m_deviceParams.ThresholdDistanceHighMmUpperLimit(), m_deviceParams.ThresholdDistanceHighMmLowerLimit(), m_deviceParams.ThresholdDistanceHighMmDflt(),
                                            m_deviceParams.setThresholdDistanceHighMm, m_deviceParams.getThresholdDistanceHighMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Rate thresholds are floats, in Mcps, built the same way as the distance thresholds.
            m_thresholdRateHighMcps = new NumericSetting<float>(m_deviceParams.ThresholdRateHighMcpsUpperLimit(), m_deviceParams.ThresholdRateHighMcpsLowerLimit(), m_deviceParams.ThresholdRateHighMcpsDflt(),
                                            m_deviceParams.setThresholdRateHighMcps, m_deviceParams.getThresholdRateHighMcps,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_thresholdRateLowMcps = new NumericSetting<float>(m_deviceParams.ThresholdRateLowMcpsUpperLimit(), m_deviceParams.ThresholdRateLowMcpsLowerLimit(), m_deviceParams.ThresholdRateLowMcpsDflt(),
                                            m_deviceParams.setThresholdRateLowMcps, m_deviceParams.getThresholdRateLowMcps,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_ThresholdNoTargetInterrupt = new Setting<bool>(m_deviceParams.setThresholdNoTargetInterrupt, m_deviceParams.getThresholdNoTargetInterrupt, m_deviceParams.getThresholdNoTargetInterrupt(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // Inter-measurement period, in milliseconds, keeps the device's initial state like the
            // other numeric device settings.
            m_InterMeasPeriodMs = new NumericSetting<int>(m_deviceParams.InterMeasPeriodMsUpperLimit(), m_deviceParams.InterMeasPeriodMsLowerLimit(), m_deviceParams.InterMeasPeriodMsDflt(),
                                            m_deviceParams.setInterMeasPeriodMs, m_deviceParams.getInterMeasPeriodMs,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Display and calculation modes for SPAD and soft-surface views are enums nested in
            // the device parameters class.
            m_modeSpadDisplay = new Setting<API.VL53L1_DeviceParameters.ModeSpadDisplay>(m_deviceParams.setModeSpadDisplay, m_deviceParams.getModeSpadDisplay, m_deviceParams.getModeSpadDisplay(),
                                            Setting<API.VL53L1_DeviceParameters.ModeSpadDisplay>.Mode.OVERRIDE_ALWAYS);

            m_modeSoftSurfaceDisplay = new Setting<API.VL53L1_DeviceParameters.ModeSoftSurfaceDisplay>(m_deviceParams.setModeSoftSurfaceDisplay, m_deviceParams.getModeSoftSurfaceDisplay, m_deviceParams.getModeSoftSurfaceDisplay(),
                                            Setting<API.VL53L1_DeviceParameters.ModeSoftSurfaceDisplay>.Mode.OVERRIDE_ALWAYS);

            m_modeSoftSurfaceCalc = new Setting<API.VL53L1_DeviceParameters.ModeSoftSurfaceCalc>(m_deviceParams.setModeSoftSurfaceCalc, m_deviceParams.getModeSoftSurfaceCalc, m_deviceParams.getModeSoftSurfaceCalc(),
                                            Setting<API.VL53L1_DeviceParameters.ModeSoftSurfaceCalc>.Mode.OVERRIDE_ALWAYS);

            m_smudgeDetectionOn = new Setting<bool>(m_deviceParams.setSmudgeDetectionOn, m_deviceParams.getSmudgeDetectionOn, m_deviceParams.getSmudgeDetectionOn(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // The two tuning settings use OVERRIDE_ALWAYS, unlike the other numeric device
            // settings, which use PRESERVE_DEVICE_INITIAL_STATE.
            m_TuningParamID = new NumericSetting<int>(m_deviceParams.TuningParamIDUpperLimit(), m_deviceParams.TuningParamIDLowerLimit(), m_deviceParams.TuningParamIDDflt(),
                                            m_deviceParams.setTuningParamID, m_deviceParams.getTuningParamID,
                                            Setting<int>.Mode.OVERRIDE_ALWAYS);

            m_TuningParam = new NumericSetting<int>(m_deviceParams.TuningParamUpperLimit(), m_deviceParams.TuningParamLowerLimit(), m_deviceParams.TuningParamDflt(),
                                            m_deviceParams.setTuningParam, m_deviceParams.getTuningParam,
                                            Setting<int>.Mode.OVERRIDE_ALWAYS);

            // Reflectance limits and defaults are properties rather than method calls, unlike most
            // numeric device settings.
            m_reflectanceCal = new NumericSetting<float>(m_deviceParams.ReflectanceCalUpperLimit, m_deviceParams.ReflectanceCalLowerLimit, m_deviceParams.ReflectanceCalDflt,
                                            m_deviceParams.setReflectanceCal, m_deviceParams.getReflectanceCal,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_reflectanceMaxThreshold = new NumericSetting<int>(m_deviceParams.ReflectanceMaxThresholdUpperLimit, m_deviceParams.ReflectanceMaxThresholdLowerLimit, m_deviceParams.ReflectanceMaxThresholdDflt,
                                            m_deviceParams.setReflectanceMaxThreshold, m_deviceParams.getReflectanceMaxThreshold,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_reflectanceMinThreshold = new NumericSetting<int>(m_deviceParams.ReflectanceMinThresholdUpperLimit, m_deviceParams.ReflectanceMinThresholdLowerLimit, m_deviceParams.ReflectanceMinThresholdDflt,
                                            m_deviceParams.setReflectanceMinThreshold, m_deviceParams.getReflectanceMinThreshold,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Crosstalk calibration override and the simulation file are plain pass-throughs to
            // the device parameters.
            m_xTalkCalOverride = new Setting<bool>(m_deviceParams.setXTalkCalOverride, m_deviceParams.getXTalkCalOverride, m_deviceParams.getXTalkCalOverride(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_simulationFile = new Setting<string>(m_deviceParams.setSimulationFile, m_deviceParams.getSimulationFile, m_deviceParams.getSimulationFile(),
                                            Setting<string>.Mode.OVERRIDE_ALWAYS);

            // Device selection setting, seeded with the device value current at construction.
            m_vl53l1Device = new Setting<API.VL53L1_SERIAL_COMMS_DLL.VL53L1Device>(m_deviceParams.setVl53l1Device, m_deviceParams.getVl53l1Device, m_deviceParams.getVl53l1Device(),
                                            Setting<API.VL53L1_SERIAL_COMMS_DLL.VL53L1Device>.Mode.OVERRIDE_ALWAYS);

            // Proximity threshold distance and its hysteresis are separate settings, both in
            // millimetres with their own limits.
            m_proxThreshMm = new NumericSetting<int>(m_deviceParams.ProxThreshDistanceMmUpperLimit(), m_deviceParams.ProxThreshDistanceMmLowerLimit(), m_deviceParams.ProxThreshDistanceMmDflt(),
                                            m_deviceParams.setProxThreshDistanceMm, m_deviceParams.getProxThreshDistanceMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_proxThreshMmHysteresis = new NumericSetting<int>(m_deviceParams.ProxThreshHysteresisMmUpperLimit(), m_deviceParams.ProxThreshHysteresisMmLowerLimit(), m_deviceParams.ProxThreshHysteresisMmDflt(),
                                            m_deviceParams.setProxThreshHysteresisMm, m_deviceParams.getProxThreshHysteresisMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Sigma and signal limits are float settings, and each is paired with a boolean enable
            // setting built just after it.
            m_sigmaLimit = new NumericSetting<float>(m_deviceParams.SigmaLimitUpperLimit(), m_deviceParams.SigmaLimitLowerLimit(), m_deviceParams.SigmaLimitDflt(),
                                            m_deviceParams.setSigmaLimit, m_deviceParams.getSigmaLimit,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_signalLimit = new NumericSetting<float>(m_deviceParams.SignalLimitUpperLimit(), m_deviceParams.SignalLimitLowerLimit(), m_deviceParams.SignalLimitDflt(),
                                            m_deviceParams.setSignalLimit, m_deviceParams.getSignalLimit,
                                            Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_sigmaCheckEnable = new Setting<bool>(m_deviceParams.setSigmaCheckEnable, m_deviceParams.getSigmaCheckEnable, m_deviceParams.getSigmaCheckEnable(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

            m_signalCheckEnable = new Setting<bool>(m_deviceParams.setSignalCheckEnable, m_deviceParams.getSignalCheckEnable, m_deviceParams.getSignalCheckEnable(),
                                            Setting<bool>.Mode.OVERRIDE_ALWAYS);

       }

        // In real settings data X-Talk/Offset calibration status from the device registers,
        // on Nucleo 53L1 this info is stored in a calibration data file.
        public void setXTalkCalibrated(bool calibrated)
        {
            // Only stores the flag in this object; nothing here writes it to the device.
            m_xtalkCalComplete = calibrated;
        }
        public bool getXTalkCalibrated()
        {
            return m_xtalkCalComplete;
        }
        public void setOffsetCalibrated(bool calibrated)
        {
            m_offsetCalComplete = calibrated;
        }
        public bool getOffsetCalibrated()
        {
            return m_offsetCalComplete;
        }

        // Manual X-Talk/Offset calibration status is not device related, but NUCLEO 53L1A1 application related 
        public void setXTalkManualCalibrated(bool calibrated)
        {
            // Stored only in this object and read back unchanged by the getter.
            m_xtalkManualCal = calibrated;
        }
        public bool getXTalkManualCalibrated()
        {
            return m_xtalkManualCal;
        }
        public void setOffsetManualCalibrated(bool calibrated)
        {
            m_offsetManualCal = calibrated;
        }
        public bool getOffsetManualCalibrated()
        {
            return m_offsetManualCal;
        }

        /// <summary>
        /// The display and logging accessors are private; the settings objects created in the
        /// constructor are their only callers.
        /// </summary>
        private int getRangeDisplayUpper()
        {
            return m_rangeDisplayUpperVal;
        }
        private void setRangeDisplayUpper(int displayUpper)
        {
            m_rangeDisplayUpperVal = displayUpper;
        }
        private int getRangeDisplayLower()
        {
            return m_rangeDisplayLowerVal;
        }
        private void setRangeDisplayLower(int displayLower)
        {
            m_rangeDisplayLowerVal = displayLower;
        }

        private int getDisplaySamples()
        {
            return m_displaySamplesVal;
        }
        private void setDisplaySamples(int displaySamples)
        {
            m_displaySamplesVal = displaySamples;
        }
        private int getSmoothSamples()
        {
            return m_smoothSamplesVal;
        }
        private void setSmoothSamples(int smoothSamples)
        {
            m_smoothSamplesVal = smoothSamples;
        }

        private int getStatsFilterSize()
        {
            return m_statsFilterSizeVal;
        }
        private void setStatsFilterSize(int statsFilterSize)
        {
            m_statsFilterSizeVal = statsFilterSize;
            // Called on every write, after the field is updated, so the callback receives the new
            // size. For example, writing 20 stores 20 and then calls the callback with 20, even if
            // 20 was already the value.
            resizeRangeDataFilterCallBack(m_statsFilterSizeVal);
        }

        private int getDataLogSamples()
        {
            return m_dataLogSamplesVal;
        }
        private void setDataLogSamples(int dataLogSamples)
        {
            m_dataLogSamplesVal = dataLogSamples;
        }
        private int getSignalRateDisplayUpper()
        {
            return m_signalRateDisplayUpperVal;
        }
        private void setSignalRateDisplayUpper(int displayUpper)
        {
            m_signalRateDisplayUpperVal = displayUpper;
        }
        private int getSignalRateDisplayLower()
        {
            return m_signalRateDisplayLowerVal;
        }
        private void setSignalRateDisplayLower(int displayLower)
        {
            m_signalRateDisplayLowerVal = displayLower;
        }

        private void setRangeUpper(int value)
        {
            m_rangeMax_cm = value;
        }

        private int getRangeUpper()
        {
            return m_rangeMax_cm;
        }

        private void setRangeLower(int value)
        {
            m_rangeMin_cm = value;
        }

        private int getRangeLower()
        {
            return m_rangeMin_cm;
        }

        private void setSignalRateUpper(int value)
        {
            m_signalRateMax_Mcps = value;
        }

        private int getSignalRateUpper()
        {
            return m_signalRateMax_Mcps;
        }

        private void setSignalRateLower(int value)
        {
            m_signalRateMin_Mcps = value;
        }

        private int getSignalRateLower()
        {
            return m_signalRateMin_Mcps;
        }

        private void setCalDataFile(string value)
        {
            // Accepts any string, including null, with no check; the value is returned unchanged
            // by getCalDataFile.
            m_calFile = value;
        }
     
        private string getCalDataFile()
        {
            return m_calFile;
        }

        /// <summary>
        /// Recomputes only the timing budget's lower limit and leaves its upper limit as set in the
        /// constructor. Developer mode takes precedence over ranging mode.
        /// </summary>
        public override void update(bool developerMode)
        {
            if (developerMode)
            {
                // In developer mode, the dev-mode lower limit applies whatever the ranging mode
                // is.
                m_timingBudget.LowerLimit = m_deviceParams.TimingBudgetLowerLimitDevMode;
            }
            else
            {
                // The ranging mode is read from the device parameters' RangingMode property, not
                // from m_rangingMode. For example, with developerMode false and LiteRanging, the
                // lower limit becomes TimingBudgetLowerLimitLiteMode; any other mode gets
                // TimingBudgetLowerLimit.
                if (m_deviceParams.RangingMode == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging)
                    m_timingBudget.LowerLimit = m_deviceParams.TimingBudgetLowerLimitLiteMode;
                else
                    m_timingBudget.LowerLimit = m_deviceParams.TimingBudgetLowerLimit;
            }
        }

        /// <summary>
        /// Derives the flag instead of storing it: the result is true only when the
        /// offset-correction mode matches the ranging mode. MultiZone needs MultiRoi; every other
        /// ranging mode needs SingleRoi.
        /// </summary>
        public bool getApplyOffsetCorrection()
        {
            bool val = false;
            // Example: MultiZone with SingleRoi offset correction returns false, and LiteRanging
            // with SingleRoi returns true.
            if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
            {

                if (m_offsetCorrectionMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi)
                        val = true;
            }
            else
            {
                if (m_offsetCorrectionMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi)
                    val = true;
            }

            return val;
        }

        /// <summary>
        /// Writes the flag by choosing an offset-correction mode, so no separate boolean is stored.
        /// The mode chosen for true is the one the getter checks for the same ranging mode.
        /// </summary>
        public void setApplyOffsetCorrection(bool enable)
        {
            // Disabling always sets Off, which the getter treats as false for any ranging mode.
            if (!enable)
                m_offsetCorrectionMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.Off);
            else
            {
                // The choice depends on the ranging mode at the time of the call. If the ranging
                // mode changes later, getApplyOffsetCorrection can return false even though
                // correction was enabled.
                if (m_rangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                    m_offsetCorrectionMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi);
                else
                    m_offsetCorrectionMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi);
            }
        }
    }
}
