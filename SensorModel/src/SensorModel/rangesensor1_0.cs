using System;
using System.Collections.Generic;
using System.Diagnostics;
using API;
using Utilities;
using static API.VL53L1_SERIAL_COMMS_DLL;

namespace SensorModel
{
    /// <summary>
    /// This class can represent a neoVL53L1 sensor and/or the Arduino device.
    ///
    /// It abstracts the comms api to provide a set of logical operations that the higher level
    /// sw can use to ramge etc
    ///
    /// </summary>
    public class RangeSensor1_0 : RangeSensor
    {
        /// <summary>
        /// settings specific to these devices
        /// </summary>
        protected RangeSettings_1_0 m_rangeSettings;
        protected GeneralSettings m_generalSettings;

        // logging
        private RangeLogData[] m_rangeLogData = new RangeLogData[(int)VL53L1_SERIAL_COMMS_DLL.MaxObjects];
        private bool m_vl53l1x = false;
        private SingleZoneRangeLogData[] m_multiZoneRoiData = new SingleZoneRangeLogData[(int)VL53L1_SERIAL_COMMS_DLL.MaxRoi];

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="vl53l1Api">vl53l1api</param>
        public RangeSensor1_0(VL53L1_NucleoApi vl53l1Api, SensorId sensorId, Stopwatch stopWatch, bool vl53l1x = false) : base(vl53l1Api, sensorId, stopWatch)
        {
            m_vl53l1x = vl53l1x;
            // settings
            ResizeDataFilterCallBack cb = new ResizeDataFilterCallBack(resizeStatsDataFilter);
            m_rangeSettings = new RangeSettings_1_0(vl53l1Api, new DelegateStringArg(settingChanged), sensorId, cb);
            m_generalSettings = new GeneralSettings(new DelegateStringArg(settingChanged), m_rangeSettings.RangingMode);
            // auto cals
            m_autoCal = new AutoCalibration(vl53l1Api, sensorId, m_rangeSettings);
        }

        /// <summary>
        /// get the sensor settings for this class
        /// </summary>
        /// <returns>the sensor settings</returns>
        public RangeSettings_1_0 rangeSettings()
        {
            return m_rangeSettings;
        }
        /// <summary>
        /// get the general app settings
        /// </summary>
        /// <returns>the general app settings</returns>
        public GeneralSettings generalSettings()
        {
            return m_generalSettings;
        }

        /// <summary>
        /// replace the range data   
        /// </summary>
        public override void updateRangeData()
        {
            // 1..4  ROIs, else 1 (default)
            int totalObjects = m_rangeSettings.TotalObjects;
            m_rangeDataFilter = new List<DataFilter>();
            m_displayRangeDataFilter = new List<DataFilter>();
            m_signalRateDataFilter = new List<DataFilter>();
            // The log buffer is resized to the current object count. performDataLogging indexes it
            // by object, so it must be rebuilt whenever TotalObjects changes.
            m_rangeLogData = new RangeLogData[totalObjects];

            for (int obj = 0; obj < totalObjects; obj++)
            {
                // The range filter keeps 100 samples, enough for mean and standard deviation over
                // a long window. The display filter starts at 20 and readRange grows it to
                // RangeFilterSamples.
                m_rangeDataFilter.Add(new DataFilter(cDataFilterSize, false));
                m_displayRangeDataFilter.Add(new DataFilter(cDisplayRangeDataFilterSize, false));
                m_signalRateDataFilter.Add(new DataFilter(cSignalRateDataFilterSize, false));
            }
        }

        /// <summary>
        /// open/close data log file
        /// </summary>
        /// <param name="enabled">open/close</param>
        public override void logData(bool enabled, string logFolderPath = null)
        {
            if (enabled)
            {
                m_logData = enabled;
                // data log details
                m_dataLogSampleCount = 0;
                m_dataLogMaxSamples = m_rangeSettings.DataLogSamples.getVal();
                // A sample limit of 0 means log without any limit.
                m_dataLogInfinite = m_dataLogMaxSamples == 0;

                // create and open the data log file and create headers
                String logPath = Utility.appDataDir(SensorId.DeviceName);
                if (null != logFolderPath)
                {
                    logPath = logFolderPath;
                }

                // The heading type must match the record type that performDataLogging writes for
                // the same RangingMode. Otherwise the columns will not line up.
                if (m_rangeSettings.RangingMode.getVal() == RangingMode.Ranging)
                {
                    m_rangeDataLog = new DataLog(logPath, "RangeData");
                    m_rangeDataLog.open();
                    m_rangeDataLog.addHeading(new MultiRangeLogData(), true, true);
                }
                else if (m_rangeSettings.RangingMode.getVal() == RangingMode.Proximity)
                {
                    m_rangeDataLog = new DataLog(logPath, "RangeData");
                    m_rangeDataLog.open();
                    m_rangeDataLog.addHeading(new RangeLogData(), true, true);
                }
                else if (m_rangeSettings.RangingMode.getVal() == RangingMode.MultiZone)
                {
                    m_rangeDataLog = new DataLog(logPath, "RangeData");
                    m_rangeDataLog.open();
                    int roiCount = m_rangeSettings.DeviceParameters.RoiMzParams.RoiCount;
                    MultiZoneLogData mzLogData = new MultiZoneLogData(roiCount);
                    FlatSurfaceDetector.Mode fdaMode = m_generalSettings.FlatSurfaceDetectMode.getVal();
                    // With flat surface detection on, the multizone heading is left open (its
                    // end-of-line flag is false) so the detector delta headings can follow on the
                    // same line.
                    bool dataLog = fdaMode == FlatSurfaceDetector.Mode.Off;
                    m_rangeDataLog.addHeading(mzLogData, true, dataLog);
                    if (fdaMode != FlatSurfaceDetector.Mode.Off)
                    {
                        m_rangeDataLog.addHeading(new FlatSurfaceDetector.FlatSurfaceDetectDeltas(), false, true);
                    }
                }
                else
                {
                    m_rangeDataLog = new DataLog(logPath, "RangeData");
                    m_rangeDataLog.open();
                    if (m_vl53l1x)
                    {
                        m_rangeDataLog.addHeading(new VL53L1XRangeLogData(), true, true);
                    }                    
                    else
                    {
                        m_rangeDataLog.addHeading(new RangeLogData(), true, true);
                    }
                }
            }
            else
            {
                closeDataLog();
            }
        }

        /// <summary>
        /// close the data log file
        /// </summary>
        override public void closeDataLog()
        {
            // This guard makes a repeated close, or a close with no log open, do nothing.
            if (m_logData)
            {
                m_logData = false;
                m_rangeDataLog.close();
            }
        }

        /// <summary>
        /// The per-object work and the sample count advance only when the api reports new data.
        /// Filters, soft surface checks and log rows are all indexed 0..TotalObjects-1, so
        /// updateRangeData must have sized the filter lists for the current TotalObjects first.
        /// </summary>
        override public void readRange(ref List<RangeData> rangeData, out bool newData, out Utility.Status status)
        {
            int totalObjects = m_rangeSettings.TotalObjects;
            FlatSurfaceDetector.Mode fdaMode = m_generalSettings.FlatSurfaceDetectMode.getVal();

            m_api.readRange(ref rangeData, out newData, out status);

            if (newData)
            {
                for (int obj = 0; obj < totalObjects; obj++)
                {
                    rangeData[obj].count++;
                    rangeData[obj].timestamp_ms = m_stopWatch.ElapsedMilliseconds;

                    // filtering code - allow min/max range changes to update data filters
                    int filterSamples = m_generalSettings.RangeFilterSamples.getVal();
                    // The display filter only ever grows to match RangeFilterSamples and is never
                    // shrunk here. The mean and median calls below pass filterSamples so that a
                    // smaller setting still limits the window.
                    if (m_displayRangeDataFilter[obj].size() < filterSamples)
                    {
                        m_displayRangeDataFilter[obj].resize(filterSamples);
                    }
                    // Samples with an error status are kept out of all three filters. The
                    // statistics below are still recomputed, so a failed frame reports the last
                    // good filtered values rather than zero.
                    if (rangeData[obj].status == (uint)VL53L1_Error.NONE)
                    {
                        m_rangeDataFilter[obj].add(rangeData[obj].trueRange_cm);
                        m_displayRangeDataFilter[obj].add(rangeData[obj].trueRange_cm);
                        m_signalRateDataFilter[obj].add(rangeData[obj].signalRate_Mcps);
                    }
                    rangeData[obj].trueRangeMean = m_rangeDataFilter[obj].mean(filterSamples);
                    rangeData[obj].trueRangeStdDev = m_rangeDataFilter[obj].stdDev();
                    rangeData[obj].trueRangeSmoothed = m_displayRangeDataFilter[obj].median(filterSamples);
                    rangeData[obj].signalRateMedian_Mcps = m_signalRateDataFilter[obj].median();

                    performSoftSurfaceCheck(ref rangeData, obj);
                    performDataLogging(ref rangeData, obj, totalObjects);
                }
                // Counted once per frame, not once per object, so every object in a frame shares
                // the same dataLogCount.
                m_dataLogSampleCount++; // for data logging

                // data from non-multi-zone modes is only sent for ROI1, so the FDA multi-point module will
                // not have had access to all the ROI data, so send it now
                if ( fdaMode != FlatSurfaceDetector.Mode.Off)
                {
                    performFlatSurfaceCheck(fdaMode, rangeData);
                    if (m_logData && (m_dataLogInfinite || (m_dataLogSampleCount <= m_dataLogMaxSamples)))
                    {
                        // The flat surface results go on the same log line as the multizone row.
                        // That row was written with its end-of-line flag false in this case (see
                        // the dataLog flag in performDataLogging).
                        m_rangeDataLog.addData(m_flatSurfaceDetector.NinePtDetectResults, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// read bar range data
        /// </summary>
        public override void readBarRange(ref BarRangeData rangeData, ref bool newData)
        {
            m_api.readBarRange(ref rangeData, ref newData);
        }

        /// <summary>
        /// a Sigma/SPADS based algo to return true surface type
        /// </summary>
        /// <param name="rangeData">sensor range data inc targets</param>
        /// <param name="obj">target to check</param>
        private void performSoftSurfaceCheck(ref List<RangeData> rangeData, int obj)
        {
            // detect soft surface if (to be enabled) && (not in multizone mode)
            if ((m_generalSettings.SoftSurfaceDetectOn.getVal()))
            {
                try
                {
                    // The detector keeps state across frames. Only valid frames feed it, and an
                    // error frame flushes it so that the next target starts fresh.
                    if (rangeData[obj].status == (uint)VL53L1_Error.NONE)
                    {
                        // detect current frame soft surface and filtered range and write result for this frame to data log
                        rangeData[obj].softSurface = m_softSurfaceDetector.isSoftSurface(rangeData[obj].trueRange_cm * cMmPerCm, rangeData[obj].signalRate_Mcps, rangeData[obj].ambientRate_Mcps, rangeData[obj].effectiveRtnSpads);
                        if (m_rangeSettings.ModeSoftSurfaceCalc.getVal() == VL53L1_DeviceParameters.ModeSoftSurfaceCalc.Reflectance)
                        {
                            // update reflectance display but under any conditions it doesn't affect soft surface true/false
                            // a target than needs moderation will always be false
                            rangeData[obj].reflectance = m_softSurfaceDetector.Reflectance;
                        }

                        // request soft surface diagnostics
                        if (!rangeData[obj].softSurface)
                        {
                            rangeData[obj].softSurfaceTooClose = m_softSurfaceDetector.ObjectTooClose;
                            rangeData[obj].softSurfaceTooFar = m_softSurfaceDetector.ObjectTooFar;
                            rangeData[obj].softSurfaceVeryLightConditions = m_softSurfaceDetector.VeryLightConditions;
                        }
                    }
                    else // no target detected but initialise still to preserve last
                    {
                        // set no target data logging data
                        rangeData[obj].softSurface = false;

                        // clear for next target soft surface detection
                        m_softSurfaceDetector.flush();
                    }
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// perform flat surface detection analysis of multiple ROIs
        ///     only analyse all 9, 5 or 4 if all lower right ROI were ok, else set the found bool to false for the upper left etc
        /// </summary>
        /// <param name="mode">detection mode</param>
        /// <param name="rangeData">sensor range data inc targets</param>
        private void performFlatSurfaceCheck(FlatSurfaceDetector.Mode mode, List<RangeData> rangeData)
        {
            // The default of 5 covers both five point modes; only NinePtDetect needs 9.
            int roisRequired = 5;
            int roisOk = 0;
            List<RangeData> detectData = new List<RangeData>();
            bool detect = false;

            try
            {
                if (mode == FlatSurfaceDetector.Mode.NinePtDetect)
                {
                    roisRequired = 9;
                }

                // Detection runs only when the configured object count matches the mode exactly
                // and every one of those ROIs has no error. If even one ROI fails, the detector is
                // not called and its results keep their previous values.
                if (m_rangeSettings.TotalObjects == roisRequired)
                {
                    for (int obj = 0; obj < roisRequired; obj++)
                    {
                        if (rangeData[obj].status == (uint)VL53L1_Error.NONE)
                        {
                            roisOk++;
                            detectData.Add(rangeData[obj]);
                        }
                    }
                    detect = roisOk == roisRequired;
                }
                if (detect)
                {
                    m_flatSurfaceDetector.performCheck(m_rangeSettings.RoiList, detectData);
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// an output of frame by frame range data for export to csv for analysis after a test run
        /// </summary>
        /// <param name="rangeData">sensor range data inc targets</param>
        /// <param name="obj">target of interest</param>
        private void performDataLogging(ref List<RangeData> rangeData, int obj, int totalObjects)
        {
            if (m_logData)
            {
                // A DataLogSamples value of 0 means log without limit. Otherwise logging stops
                // once m_dataLogSampleCount reaches the maximum, but the file stays open until
                // closeDataLog.
                if (m_dataLogInfinite || (m_dataLogSampleCount < m_dataLogMaxSamples))
                {
                    rangeData[obj].dataLogCount = m_dataLogSampleCount;
                    m_rangeLogData[obj] = rangeData[obj].rangeLogData();

                    if (m_rangeSettings.RangingMode.getVal() == RangingMode.Ranging)
                    {
                        // Runs once per frame, after the last object of the frame has filled its
                        // entry. The log row always reads rangeData[0] to rangeData[3], so Ranging
                        // mode needs at least four entries in rangeData whatever TotalObjects is.
                        if (obj == totalObjects - 1) // do once as soon as we have collected last ROI result, hard code to 4 but may need more flexibility
                        {
                            m_rangeDataLog.addData(new MultiRangeLogData(
                                rangeData[0].count,
                                rangeData[0].timestamp_ms,
                                rangeData[0].dataLogCount,
                                rangeData[0].timingBudget_ms,
                                rangeData[0].recommendedDistanceMode,
                                rangeData[0].roi,
                                rangeData[0].rangeFreq_Hz,
                                rangeData[0].uid, rangeData[0].trueRange_cm, rangeData[0].signalRate_Mcps, rangeData[0].ambientRate_Mcps, rangeData[0].effectiveRtnSpads, rangeData[0].xtalkPlaneOffset_kcps, rangeData[0].status, rangeData[0].reflectance, rangeData[0].softSurface,
                                rangeData[1].uid, rangeData[1].trueRange_cm, rangeData[1].signalRate_Mcps, rangeData[1].ambientRate_Mcps, rangeData[1].effectiveRtnSpads, rangeData[1].xtalkPlaneOffset_kcps, rangeData[1].status, rangeData[1].reflectance, rangeData[1].softSurface,
                                rangeData[2].uid, rangeData[2].trueRange_cm, rangeData[2].signalRate_Mcps, rangeData[2].ambientRate_Mcps, rangeData[2].effectiveRtnSpads, rangeData[2].xtalkPlaneOffset_kcps, rangeData[2].status, rangeData[2].reflectance, rangeData[2].softSurface,
                                rangeData[3].uid, rangeData[3].trueRange_cm, rangeData[3].signalRate_Mcps, rangeData[3].ambientRate_Mcps, rangeData[3].effectiveRtnSpads, rangeData[3].xtalkPlaneOffset_kcps, rangeData[3].status, rangeData[3].reflectance, rangeData[3].softSurface), true, true);
                        }
                    }
                    else if (m_rangeSettings.RangingMode.getVal() == RangingMode.Proximity ||
                             m_rangeSettings.RangingMode.getVal() == RangingMode.LiteRanging ||
                             m_rangeSettings.RangingMode.getVal() == RangingMode.Autonomous ||
                             m_rangeSettings.RangingMode.getVal() == RangingMode.LowPowerAutonomous)
                    {
                        // Single-object modes log only ROI1, that is object 0.
                        if (obj == 0)
                        {
                            if (m_vl53l1x && m_rangeSettings.RangingMode.getVal() != RangingMode.Proximity)
                            {
                                m_rangeDataLog.addData(new VL53L1XRangeLogData(
                                    rangeData[0].count, rangeData[0].dataLogCount, rangeData[0].trueRange_cm, rangeData[0].trueRangeStdDev, rangeData[0].signalRate_Mcps, rangeData[0].ambientRate_Mcps,
                                    rangeData[0].effectiveRtnSpads, rangeData[0].status, rangeData[0].timingBudget_ms, rangeData[0].roi, rangeData[0].rangeFreq_Hz), true, true);
                            }
                            else
                            {
                                m_rangeDataLog.addData(new RangeLogData(
                                    rangeData[0].count, rangeData[0].timestamp_ms, rangeData[0].dataLogCount, rangeData[0].trueRange_cm, rangeData[0].trueRangeMean, rangeData[0].trueRangeStdDev, 
                                    rangeData[0].signalRate_Mcps, rangeData[0].ambientRate_Mcps,
                                    rangeData[0].effectiveRtnSpads, rangeData[0].status, rangeData[0].timingBudget_ms, rangeData[0].roi, rangeData[0].proximity,
                                    rangeData[0].recommendedDistanceMode, rangeData[0].rangeFreq_Hz), true, true);
                            }
                        }
                    }
                    else if (m_rangeSettings.RangingMode.getVal() == RangingMode.MultiZone)
                    {
                        if (obj == totalObjects - 1) // do once as soon as we have collected last ROI result
                        {
                            // The array is rebuilt each frame so that its length matches the
                            // current TotalObjects.
                            m_multiZoneRoiData = new SingleZoneRangeLogData[totalObjects];
                            for (int i = 0; i < totalObjects; i++)
                            {
                                m_multiZoneRoiData[i] = new SingleZoneRangeLogData(
                                    rangeData[i].roi, rangeData[i].uid, rangeData[i].trueRange_cm, rangeData[i].signalRate_Mcps,
                                    rangeData[i].ambientRate_Mcps, rangeData[i].effectiveRtnSpads, 
                                    rangeData[i].status, rangeData[i].reflectance, rangeData[i].softSurface);
                            }
                            FlatSurfaceDetector.Mode fdaMode = m_generalSettings.FlatSurfaceDetectMode.getVal();
                            // When flat surface detection is on, the end-of-line flag is false so
                            // that readRange can add the detector results to the same line.
                            bool dataLog = fdaMode == FlatSurfaceDetector.Mode.Off;
                            m_rangeDataLog.addData(new MultiZoneLogData(
                                rangeData[0].count, rangeData[0].timestamp_ms, rangeData[0].dataLogCount, rangeData[0].timingBudget_ms, 
                                rangeData[0].rangeFreq_Hz, m_multiZoneRoiData), true, dataLog);
                        }
                    }
                    else
                    {
                        // Any other mode logs object 0's stored entry. When obj is not 0, this
                        // writes a row that repeats object 0's data.
                        rangeData[obj].dataLogCount = m_dataLogSampleCount;
                        m_rangeDataLog.addData(m_rangeLogData[0], true, true);
                    }
                }
            }
        }

        /// <summary>
        /// shut down device when app closes
        /// </summary>
        public override void shutDown()
        {
            // The pipe log may never have been created, so it is null-checked before closing.
            if (null != m_rangePipeDataLog)
            {
                m_rangePipeDataLog.close();
            }
            m_autoCal.shutdown();    // abort any auto cals
        }

        /// <summary>
        /// whether ranging is on or off
        /// </summary>
        public override bool ranging()
        {
            return m_api.Ranging;
        }

        public override void performXTalkAutoCal()
        {
        }

        public override void performXTalkAutoMeas()
        {
        }

        public override void performOffsetAutoCal()
        {
        }

        public override void initialiseCalState()
        {
        }

        /// <summary>
        /// api allows us to perform conditional actions on
        /// setting changed messages
        /// </summary>
        /// <param name="setting"></param>
        public void settingChanged(string setting)
        {
            try
            {
                if (setting == "FlatSurfaceSelection")
                {
                    // if selecting any flat surface options ensure that we have the correct ROI settings
                    FlatSurfaceDetector.Mode fdaMode = m_generalSettings.FlatSurfaceDetectMode.getVal();
                    if (fdaMode != FlatSurfaceDetector.Mode.Off)
                    {
                        // Flat surface detection needs custom ROIs, so choosing any mode other
                        // than Off forces RoiCustom. The preset's ROI count must equal the count
                        // that performFlatSurfaceCheck requires: 9 for NinePtDetect and 5 for
                        // either five point mode.
                        m_rangeSettings.RoiMode.setVal(RoiMode.RoiCustom);
                        ROI_Def.CustomPreset roiPreset = ROI_Def.CustomPreset.None;
                        if (fdaMode == FlatSurfaceDetector.Mode.NinePtDetect)
                        {
                            roiPreset = ROI_Def.CustomPreset.Roi3X3;
                        }
                        else if (fdaMode == FlatSurfaceDetector.Mode.FivePtDetect)
                        {
                            roiPreset = ROI_Def.CustomPreset.Roi5;
                        }
                        else if (fdaMode == FlatSurfaceDetector.Mode.FivePtDetectX)
                        {
                            roiPreset = ROI_Def.CustomPreset.Roi5X;
                        }
                        m_rangeSettings.DeviceParameters.RoiMzParams.setRoiList(ROI_Def.getRoiList(roiPreset));
                    }
                }
                else if (setting == "ROI")
                {
                    // if we have changed the number of reported ROIs then perform a load of cal data 
                    // from file (if we have a saved config for this number of ROIs) and immed apply. This 
                    // ignores predefined ROI cals related to 1 ROI modes.
                    if (m_rangeSettings.RangingMode.getVal() != RangingMode.MultiZone)
                    {
                        m_autoCal.load(m_sensorId.PartIdStr);
                        if (m_autoCal.CalDataLoaded)
                        {
                            m_autoCal.writeCalData();
                        }
                    }
                }
                else if (setting == "RoiMode")
                {
                    m_api.enableDebug();
                    m_api.initialiseSettings();
                    // Leaving custom ROI mode turns flat surface detection Off. The detector
                    // requires 5 or 9 ROIs, which a preset ROI mode cannot supply.
                    if (m_rangeSettings.RoiMode.getVal() != RoiMode.RoiCustom)
                    {
                        // turn off any flat surface options since we no longer have high enough ROIs
                        m_generalSettings.FlatSurfaceDetectMode.setVal(FlatSurfaceDetector.Mode.Off);
                        // zero xtalk data when modifying ROI mode
                        m_autoCal.writeNullXTalkCalData();  // changes cal, prepare for autocal
                        // The part id is re-read before the cal load, because the load is keyed on
                        // PartIdStr.
                        m_sensorId.readId();
                        m_autoCal.load(m_sensorId.PartIdStr);    // see if we have good data for this device, if so
                        if (m_autoCal.CalDataLoaded)
                        {
                            m_autoCal.writeCalData();	// use it
                        }
                    }
                    m_api.disableDebug();
                }
                else if (setting == "VL53L1Device")
                {
                    VL53L1Device lastDev = m_api.activeSensor();
                    m_api.setActiveSensor();
                    // The device is re-initialised only when the active sensor has actually
                    // changed. Re-selecting the same device does nothing.
                    if (lastDev != m_api.activeSensor())
                    {
                        m_sensorId.readId();    // MUST be before primitive/msg init as it writes to primitive settings/cals
                        m_api.initialiseSettings();
                        m_api.enableDebug();
                        // zero xtalk data when modifying ROI mode
                        m_autoCal.writeNullXTalkCalData();  // changes cal, prepare for autocal
                        m_api.disableDebug();
                        m_sensorId.readId();    // MUST be before primitive/msg init as it writes to primitive settings/cals
                        m_autoCal.load(m_sensorId.PartIdStr);    // see if we have good data for this device, if so
                        if (m_autoCal.CalDataLoaded)
                        {
                            m_autoCal.writeCalData();	// use it
                        }
                    }
                }
                else if (setting == "RangingMode")
                {
                    bool applyTuning = false;
                    m_api.enableDebug();
                    m_api.initialiseSettings();
                    if (m_rangeSettings.RangingMode.getVal() == RangingMode.LowPowerAutonomous)
                    {
                        // LowPowerAutonomous sets these two tuning parameters to 360 and 192, and
                        // every other mode sets them back to 60 and 128, so switching modes always
                        // restores them. Each call overwrites applyTuning, so only the second
                        // call's result decides whether the parameters are read back.
                        m_api.setTuningParameter(0x8029, 360, out applyTuning, false);
                        m_api.setTuningParameter(0x802C, 192, out applyTuning, false);
                    }
                    else
                    {
                        m_api.setTuningParameter(0x8029, 60, out applyTuning, false);
                        m_api.setTuningParameter(0x802C, 128, out applyTuning, false);               
                    }

                    if (applyTuning)
                    {
                        m_api.readTuningParametersFromDevice();
                    } 
                    m_api.disableDebug();
                    // zero xtalk data when modifying ROI mode
                    m_api.enableDebug();
                    m_autoCal.writeNullXTalkCalData();  // changes cal, prepare for autocal
                    m_api.disableDebug();
                    // Stored cal data is written only if a saved set exists for this part id.
                    // Otherwise the xtalk cal stays at the null values written just above.
                    m_sensorId.readId();    // MUST be before primitive/msg init as it writes to primitive settings/cals
                    m_autoCal.load(m_sensorId.PartIdStr);    // see if we have good data for this device, if so
                    if (m_autoCal.CalDataLoaded)
                    {
                        m_autoCal.writeCalData();	// use it
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown with the method name added in front of its message.
                // Only the message is kept, and the original exception is not attached.
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
    }
}
