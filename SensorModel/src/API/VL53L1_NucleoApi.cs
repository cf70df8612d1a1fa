/*
 * Drives a ranging sensor for the SensorApi base class, sending every device request through one
 * VL53L1_SERIAL_COMMS_DLL object, with a Bluetooth option. initialiseComms opens the link and
 * caches the device's tuning parameters. initialiseRanging then syncs tuning values from the
 * parameters file, sends the settings held in m_deviceParameters and restarts the stopwatch.
 * readRange is polled after that: it fills the fixed m_measData buffer, tracks cycle time and
 * rate, and copies entries into the caller's RangeData list, by object id or, in multi-zone mode,
 * by ROI and object slot, padding unused slots with null data. stopRanging only raises a flag that
 * the next readRange acts on. The calibration methods run device calibrations or move data between
 * CalibrationData objects and the shared m_calData buffers, and some of them switch the offset
 * correction mode kept in m_deviceParameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Utilities;

namespace API
{
    /// <summary>
    /// Keeps one comms object and a set of fixed-size buffers per instance and reuses them on every
    /// call; fields such as m_stopWatch, m_cycleTimes, m_ranging, m_commsInitialised and
    /// m_deviceName are not declared here, so they come from SensorApi.
    /// </summary>
    public class VL53L1_NucleoApi : SensorApi
    {
        /// <summary>
        /// Static, so one lock is shared by every instance in the process. It is taken by
        /// initialiseComms, the version and device queries, pingDevice and the three
        /// perform...Calibration methods; readRange, the settings calls and the calibration setters
        /// and getters don't take it.
        /// </summary>
        private static Object m_locker = new Object();

        public override Boolean CommsInitialised 
        { 
            get 
            { 
                return m_commsInitialised; 
            } 
        }

        /// <summary>
        /// Holds whatever text init wrote into m_commsInitMsg on the last initialiseComms call; it
        /// stays an empty string until then.
        /// </summary>
        public override String CommsInitMsg
        {
            get
            {
                return m_commsInitMsg;
            }
        }

        /// <summary>
        /// Receive buffer for ReadMeasurement, MaxObjectsPerRoi entries long. readRange resets
        /// every entry before each read, and the debug log headings and rows read entries 0 to 3,
        /// so the array must hold at least four.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] m_measData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi];

        /// <summary>
        /// Every device request in this class goes through this single instance.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL m_vl53l1_SerialComms = new VL53L1_SERIAL_COMMS_DLL();
        /// <summary>
        /// Receive buffer that readBarRange fills and then wraps in a new BarRangeData.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_BarData m_barMeasData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_BarData();
        /// <summary>
        /// True only until the first readRange call, which skips the cycle-time sample because
        /// there is no earlier timestamp to subtract; nothing here sets it back to true.
        /// </summary>
        private Boolean m_holdOff = true;
        /// <summary>
        /// Counts how many deferred stops readRange has carried out.
        /// </summary>
        private UInt32 m_stopCount = 0;
        private String m_commsInitMsg = "";
        private DebugLog m_debugLog;

        private VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] m_oldMeasData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[VL53L1_SERIAL_COMMS_DLL.MaxObjects];
        /// <summary>
        /// Template for empty slots: storeMeasData and the multi-zone store methods write it into
        /// every RangeData slot that receives no measurement, always with a correction factor of
        /// 1.0.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData m_nullMeasurementData;
        /// <summary>
        /// Set by initialiseRanging so that the first readRange after a start reads twice and keeps
        /// only the second result.
        /// </summary>
        private Boolean m_firstMeas = true;
        /// <summary>
        /// Passed to enableBlueTooth at the start of every initialiseComms.
        /// </summary>
        private Boolean m_blueTooth = false;
        /// <summary>
        /// Set by stopRanging and consumed by the next readRange, which performs the actual stop.
        /// </summary>
        private Boolean m_stopRanging = false;
        /// <summary>
        /// Stopwatch reading taken at entry of the previous readRange; the next call subtracts it
        /// to get the cycle time.
        /// </summary>
        private Int64 m_timestamp_ms = 0;
        /// <summary>
        /// Created in the non-bar branch of initialiseRanging; readRange calls isOpen on it, so
        /// readRange needs that branch to have run first.
        /// </summary>
        private DataLog m_rangeDataLog;
        private String dataSizeStrings;


        /// <summary>
        /// Valid is 0 and NoTarget is 1; the multi-zone store methods cast Valid to UInt32 to
        /// compare it with the raw rangeStatus and roiStatus fields.
        /// </summary>
        public enum RangeState
        {
            Valid,
            NoTarget
        }

        /// <summary>
        /// Shared buffer for single-zone calibration transfers: reference SPAD, offset, Dmax and
        /// cross-talk reads and writes all pass through it, so each call overwrites what the
        /// previous one left.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData m_calData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData();

        private VL53L1_SERIAL_COMMS_DLL.VL53L1_MZ_OffsetCalParams m_mzOffsetCalParams = new VL53L1_SERIAL_COMMS_DLL.VL53L1_MZ_OffsetCalParams();
        /// <summary>
        /// Per-ROI offset data, MaxRoi entries, filled by ReadMZOffsetCalData or from a
        /// CalibrationData and written back together with m_mzOffsetCalParams.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_SingleRoiOffsetCalData[] m_mzOffsetCalData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_SingleRoiOffsetCalData[VL53L1_SERIAL_COMMS_DLL.MaxRoi];


        private TuningParamReader m_tuningParamReader;
        /// <summary>
        /// Cache of the values last read from the device; applyTuningParametersIfChanged and
        /// setTuningParameter compare against it instead of querying the device.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1_TuningParameterArray m_deviceTuningParams = new VL53L1_SERIAL_COMMS_DLL.VL53L1_TuningParameterArray();
        /// <summary>
        /// Source of every setting sent by initialiseSettings and of the mode checks in readRange
        /// and the store methods; offset calibration and the offset setters also change its
        /// correction mode.
        /// </summary>
        private VL53L1_DeviceParameters m_deviceParameters = new VL53L1_DeviceParameters();
        /// <summary>
        /// Selects the bar path: initialiseRanging then only starts bar ranging, and stopRanging
        /// clears m_ranging at once.
        /// </summary>
        private Boolean m_ewokBar = false;
        /// <summary>
        /// When set, tuning parameters are neither read nor written, calibrations use the X
        /// variants, and Dmax data is not read.
        /// </summary>
        private Boolean m_lite = false;
        /// <summary>
        /// Starts as Center, so setActiveSensor sends nothing until a different device is chosen.
        /// </summary>
        private VL53L1_SERIAL_COMMS_DLL.VL53L1Device m_activeDevice = VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center;


        /// <summary>
        /// Only stores options and prepares buffers; no device traffic happens until
        /// initialiseComms. It throws if the tuning parameters reader can't be obtained.
        /// </summary>
        public VL53L1_NucleoApi(String deviceName, Boolean blueTooth = false, Boolean ewokBar = false, Boolean lite = false)
            : base()
        {
            // Created but not started here; initialiseRanging resets and starts it.
            m_stopWatch = new Stopwatch();
            m_cycleTimes = new DataFilter(cFreqFilterSamples, false);

            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());

            m_deviceName = deviceName;
            m_blueTooth = blueTooth;
            m_ewokBar = ewokBar;
            m_lite = lite;

            // Comma-separated marshaled byte sizes of the measurement struct and nine of its
            // fields, taken from the first element of m_measData.
            dataSizeStrings = String.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                                         Marshal.SizeOf(m_measData[0]),
                                         Marshal.SizeOf(m_measData[0].uid),
                                         Marshal.SizeOf(m_measData[0].roiId),
                                         Marshal.SizeOf(m_measData[0].roiStatus),
                                         Marshal.SizeOf(m_measData[0].rangeStatus),
                                         Marshal.SizeOf(m_measData[0].objectId),
                                         Marshal.SizeOf(m_measData[0].rangeMin_mm),
                                         Marshal.SizeOf(m_measData[0].rangeMax_mm),
                                         Marshal.SizeOf(m_measData[0].signalRate_mcps),
                                         Marshal.SizeOf(m_measData[0].ambientRate_mcps)
                                         );
            // Built with the same constructor argument that readRange uses to reset m_measData, so
            // a reset entry and a null slot hold the same values.
            m_nullMeasurementData = new VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData(true);

            // Allocated up front so m_calData carries arrays of these fixed lengths whenever it is
            // passed by ref to the comms object's read and write calls.
            m_calData.refSpadEnables = new Byte[VL53L1_SERIAL_COMMS_DLL.RefSpadEnablesBytes];
            m_calData.xTalkShapeBinData = new float[VL53L1_SERIAL_COMMS_DLL.MaxXTalkCalBins];
           
            // read tuning parameters file
            getTuningParamReader();

        }

        /// <summary>
        /// The rethrown exception carries only the original message, not its type or stack trace.
        /// </summary>
        private void getTuningParamReader()
        {
            try
            {
                // read tuning parameters file
                m_tuningParamReader = TuningParamReader.getTuningParamReader();
            }
            catch (Exception e1)
            {
                throw new Exception(e1.Message);
            }
        }

        /// <summary>
        /// Takes the static lock for the whole handshake. Any status other than the two detection
        /// results raises an exception, which the generic catch below wraps a second time; on
        /// SensorNotDetected the method returns normally with comms still marked uninitialised.
        /// </summary>
        public override void initialiseComms(Boolean resetDevice = false)
        {
            // Starting value only; init overwrites it before it is read.
            VL53L1_SERIAL_COMMS_DLL.ConnectionStatus status = VL53L1_SERIAL_COMMS_DLL.ConnectionStatus.NoRxMsgFromFw;
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    m_vl53l1_SerialComms.enableBlueTooth(m_blueTooth);

                    // Detection state is reset before init, so a thrown init leaves it at Other
                    // rather than at the previous result.
                    m_deviceDetectStatus = DeviceDetectState.Other;

                    // Cleared before the handshake so a failing init never leaves the previous
                    // true value in place.
                    m_commsInitialised = false;

                    status = m_vl53l1_SerialComms.init(ref m_commsInitMsg);

                    if (status == VL53L1_SERIAL_COMMS_DLL.ConnectionStatus.SensorDetected)
                    {
                        m_deviceDetectStatus = DeviceDetectState.SensorDetected;

                        // Set before the tuning parameter read that follows; if that read throws,
                        // the catch blocks clear it again.
                        m_commsInitialised = true;

                        // read device tuning parameters
                        readTuningParametersFromDevice();
                        m_debugLog.writeLine(Utility.methodName() + "init complete.");
                    }
                    else if (status == VL53L1_SERIAL_COMMS_DLL.ConnectionStatus.SensorNotDetected)
                    {
                        m_deviceDetectStatus = DeviceDetectState.SensorNotDetected;
                    }
                    else
                    {
                        // The message is just the method name; the catch below prefixes the name
                        // again with " : ".
                        throw new Exception(Utility.methodName());
                    }
                }
            }
            catch (AccessViolationException e1)
            {
                // Both catch paths clear the flag before rethrowing, so CommsInitialised reads
                // false after any failure; this path joins name and message with no separator.
                m_commsInitialised = false;
                throw new Exception(Utility.methodName() + e1.Message);
            }
            catch (Exception e2)
            {
                m_commsInitialised = false;
                throw new Exception(Utility.methodName() + " : " + e2.Message);
            }
        }


        /// <summary>
        /// Only clears m_commsInitialised; no call is made on the comms object.
        /// </summary>
        public override void closeComms()
        {
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                m_commsInitialised = false;
            }
            catch (Exception)
            {
            }
        }




        /// <summary>
        /// Returns m_deviceParameters, the object whose values initialiseSettings and the store
        /// methods read.
        /// </summary>
        public VL53L1_DeviceParameters DeviceParameters
        {
            get { return m_deviceParameters; }
        }

        /// <summary>
        /// Has two paths. With m_ewokBar it only starts bar ranging; otherwise it syncs tuning
        /// parameters, opens the debug data log, restarts the stopwatch, sends all settings and
        /// then starts ranging, in that order so the settings reach the device before ranging
        /// starts. Any failure clears m_ranging and rethrows with the method name.
        /// </summary>
        public override void initialiseRanging()
        {
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                // enableDebug repeats the DebugOutput check itself.
                if (m_deviceParameters.DebugOutput)
                {
                    enableDebug();
                }

                if (m_deviceParameters.Simulation)
                {
                    enableSimulation();
                }

                if (m_ewokBar)
                {
                    // The bar path skips tuning sync, the data log, the stopwatch reset and
                    // settings, so readRange's timing and data log are not prepared by it.
                    m_ranging = true;
                    m_vl53l1_SerialComms.startBarRanging();
                }
                else
                {

                    // check for changes to pre-set device parameters and apply them if necessary
                    applyTuningParametersIfChanged();

                    // debug data log for variable sized measurement data structure
                    String appFolderPath = Utility.appDataDir("VL53L1");
                    // A new DataLog is created on every start of ranging.
                    m_rangeDataLog = new DataLog(appFolderPath, "DebugMeasData");

                    // setup headings
                    if (m_rangeDataLog.isOpen())
                    {
                        // setup headings
                        m_rangeDataLog.addHeading(m_measData[0], true, false);
                        // Headings come from entries 0 to 3; only the first call passes true as
                        // the first flag and only the last passes true as the second, the same
                        // pattern readRange uses for rows.
                        m_rangeDataLog.addHeading(m_measData[1], false, false);
                        m_rangeDataLog.addHeading(m_measData[2], false, false);
                        m_rangeDataLog.addHeading(m_measData[3], false, true);
                    }

                    // Clears any stop request left over, so a stopRanging issued while stopped
                    // doesn't end the new run on its first readRange.
                    m_stopRanging = false;
                    m_ranging = true;
                    // Restarting makes readRange timestamps relative to this start; the next
                    // cycle-time check can then see a timestamp below m_timestamp_ms and skip that
                    // sample.
                    m_stopWatch.Reset();
                    m_stopWatch.Start();

                    // Settings go out before startRanging.
                    initialiseSettings();

                    // Start Ranging
                    m_vl53l1_SerialComms.startRanging();

                    // Set after startRanging so the next readRange does the priming double read.
                    m_firstMeas = true;

                }

            }
            catch (AccessViolationException e1)
            {
                m_ranging = false;
                throw new Exception(Utility.methodName() + e1.Message);
            }
            catch (Exception e2)
            {
                m_ranging = false;
                throw new Exception(Utility.methodName() + " : " + e2.Message);
            }
        }



        /// <summary>
        /// Sends the configuration for the current RangingMode. Offset correction mode goes first
        /// in every mode; Proximity uses fixed output, distance and budget values; MultiZone sends
        /// ROIs either one by one or as a firmware preset; every other mode sends one ranging ROI,
        /// with the autonomous modes adding thresholds, checks and the inter-measurement period.
        /// Smudge correction is sent only for Ranging and MultiZone.
        /// </summary>
        public override void initialiseSettings()
        {
            m_vl53l1_SerialComms.setOffsetCorrectionMode(m_deviceParameters.OffsetCorrectionMode);

            if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity)
            {
                m_vl53l1_SerialComms.setRangingMode(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity);

                // Proximity ignores OutputMode, DistanceMode and TimingBudget_ms from
                // m_deviceParameters and sends Nearest, Short and a budget of 60 instead.
                m_vl53l1_SerialComms.setOutputMode(VL53L1_SERIAL_COMMS_DLL.OutputMode.Nearest); 

                m_vl53l1_SerialComms.setDistanceMode(VL53L1_SERIAL_COMMS_DLL.DistanceMode.Short);

                m_vl53l1_SerialComms.setTimingBudget(60);

                // Uses ProximityRoi rather than RangingRoi.
                m_vl53l1_SerialComms.setRoi(m_deviceParameters.ProximityRoi.Roi);

                m_vl53l1_SerialComms.SetProxThresholdParams(m_deviceParameters.ProxyThresholdParams.thresholdDistanceLowInMm, m_deviceParameters.ProxyThresholdParams.thresholdDistanceHighInMm);

            }
            else if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
            {
                m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);

                m_vl53l1_SerialComms.setTimingBudget((UInt32)m_deviceParameters.TimingBudget_ms);

                m_vl53l1_SerialComms.setOutputMode(m_deviceParameters.OutputMode);

                
                m_vl53l1_SerialComms.setDistanceMode(m_deviceParameters.DistanceMode);

                if (m_deviceParameters.RoiMzParams.RoiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10 ||
                    m_deviceParameters.RoiMzParams.RoiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom)
                {
                    // need to set individual ROI coordinates
                    UInt32 roiIndex = 0;
                    // The count is sent before the ROIs; each ROI then gets the next index from 0,
                    // so the third entry of RoiList goes to index 2.
                    m_vl53l1_SerialComms.setRoiCount((UInt32)m_deviceParameters.RoiMzParams.RoiCount);

                    foreach (VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI roi in m_deviceParameters.RoiMzParams.RoiList)
                    {
                        m_vl53l1_SerialComms.setRoi(roi, roiIndex++);
                    }
                }
                else
                {
                    // allow firmware to set ROIs depending on preset selected
                    m_vl53l1_SerialComms.setRoiPreset(m_deviceParameters.RoiMzParams.RoiMode);
                }
            }
            else // high accuracy or disabled
            {
                // Reached for every mode other than Proximity and MultiZone, including Ranging and
                // the autonomous modes.
                m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);

                m_vl53l1_SerialComms.setTimingBudget((UInt32)m_deviceParameters.TimingBudget_ms);

                m_vl53l1_SerialComms.setOutputMode(m_deviceParameters.OutputMode);

                m_vl53l1_SerialComms.setDistanceMode(m_deviceParameters.DistanceMode);

                if ((m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous) ||
                    (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous))
                {
                    // Limits, check enables and the period are sent only in the autonomous modes;
                    // other modes in this branch leave them as the device has them.
                    m_vl53l1_SerialComms.setSignalLimit(m_deviceParameters.getSignalLimit());
                    
                    m_vl53l1_SerialComms.setSigmaLimit((UInt32)m_deviceParameters.getSigmaLimit());
                    
                    m_vl53l1_SerialComms.enableSigmaCheck(m_deviceParameters.getSigmaCheckEnable());

                    m_vl53l1_SerialComms.enableSignalCheck(m_deviceParameters.getSignalCheckEnable());

                    m_vl53l1_SerialComms.setInterMeasPeriod((UInt32)m_deviceParameters.getInterMeasPeriodMs());

                    m_vl53l1_SerialComms.SetThresholdParams(m_deviceParameters.ThresholdParams);
                }
                    // Sent for every mode in this branch, after any autonomous settings.
                    m_vl53l1_SerialComms.setRoi(m_deviceParameters.RangingRoi.Roi);
            }

            if ((m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging) ||
                (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)) 
            {
                // Ranging and MultiZone are the only modes that get the smudge setting.
                m_vl53l1_SerialComms.enableSmudgeCorrection(m_deviceParameters.SmudgeDetectionOn);
            }
        }

       



        /// <summary>
        /// Reloads the parameters file on every call, so edits to it take effect on the next start
        /// of ranging. Only keys already in the cached device list are compared; file keys the
        /// device didn't report are ignored. Example: the file has key 5 = 10 and the cache has key
        /// 5 = 8, so SetTuningParameter(5, 10) is sent and the cache is re-read once after the
        /// loop.
        /// </summary>
        public override void applyTuningParametersIfChanged()
        {
            if (m_lite == false)
            {
                // check for changes to tuning parameters file
                Boolean tuningParamsChanged = false;

                m_debugLog.writeLine(Utility.methodName());

                m_tuningParamReader.loadFile();

                // tuning parameters which can be read from device
                List<TuningParameter> tuningParamList = m_tuningParamReader.TuningParamList;
                // A snapshot of the cache taken once; the writes in the loop don't change it, so
                // each file entry is compared with the value read before this call.
                List<VL53L1_SERIAL_COMMS_DLL.VL53L1_TuningParameter> deviceTuningParamList = m_deviceTuningParams.tuningParameterArray.ToList();

                foreach (TuningParameter tuningParam in tuningParamList)
                {
                    int paramID = tuningParam.ParamKey;
                    int paramValue = tuningParam.Value;

                    // compare with read tuning parameters
                    if (deviceTuningParamList.Exists(item => item.paramKey == paramID))
                    {
                        // List.Find returns the first entry with the key, so if the device list
                        // repeats a key only its first value is compared.
                        if (paramValue != deviceTuningParamList.Find(item => item.paramKey == paramID).value)
                        {
                            m_vl53l1_SerialComms.SetTuningParameter(paramID, paramValue);
                            tuningParamsChanged = true;
                        }
                    }
                }

                // Re-read once after all writes, so the cache matches the device for later
                // comparisons.
                if (tuningParamsChanged)
                {
                    // need to re-read the device tuning parameters
                    readTuningParametersFromDevice();
                }
            }
        }


        /// <summary>
        /// Reads TuningParamsCount parameters into m_deviceTuningParams; with m_lite nothing is
        /// requested and the cache keeps its earlier contents.
        /// </summary>
        public override void readTuningParametersFromDevice()
        {
            UInt32 paramsCount = VL53L1_SERIAL_COMMS_DLL.TuningParamsCount;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                if (m_lite == false)
                {
                    m_vl53l1_SerialComms.ReadTuningParameters(ref m_deviceTuningParams, paramsCount);
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }

        /// <summary>
        /// One polling step. It resets and fills m_measData, performs a deferred stop if one was
        /// requested, updates the cycle-time filter, logs entries 0 to 3, and copies data into
        /// rangeData when at least one entry is present, or in the autonomous modes even when none
        /// is. Any exception clears m_ranging and is rethrown with the method name.
        /// </summary>
        public override void readRange(ref List<RangeData> rangeData, out Boolean newData, out Utility.Status status)
        {
            // Taken before the reads, so the cycle time is measured between the starts of
            // successive calls.
            Int64 timestamp_ms = m_stopWatch.ElapsedMilliseconds;
            Int64 elapsedTime_ms = 0;
            Int64 deltaTime_ms = 0;
            Single freq_hz = 0.0f;
            UInt32 actualObjects = 0;

 
            try
            {
                m_debugLog.writeLine(Utility.methodName());
                

                // status is an out parameter; it is set here and then replaced by
                // ReadMeasurement's result.
                status = Utility.Status.Fail;

                for (int i = 0; i < VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi; i++)
                {
                    // Each entry is reset before the read, so any entry the read leaves untouched
                    // holds the same values as m_nullMeasurementData, not the previous cycle's
                    // data.
                    m_measData[i] = new VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData(true);
                }

                status = m_vl53l1_SerialComms.ReadMeasurement(ref m_measData, ref actualObjects);

                // needed to prime the system
                if (m_firstMeas)
                {
                    m_firstMeas = false;
                    // The first read's data and status are replaced by this second read.
                    status = m_vl53l1_SerialComms.ReadMeasurement(ref m_measData, ref actualObjects);
                }

                // The stop happens after this call's read, so the measurement already read is
                // still logged and stored below.
                if (m_stopRanging)
                {
                    m_stopRanging = false;

                    m_vl53l1_SerialComms.stopRanging();

                    m_ranging = false;

                    m_stopCount++;

                    disableDebug();

                    // Debug output and simulation are turned off here, matching their enabling in
                    // initialiseRanging.
                    disableSimulation();
                }

                elapsedTime_ms = m_stopWatch.ElapsedMilliseconds;
                if (m_holdOff)
                {
                    m_holdOff = false;
                }
                else
                {
                    // After the stopwatch restarts, timestamp_ms can be below the stored value;
                    // deltaTime_ms then stays 0 and no sample is added.
                    if (timestamp_ms > m_timestamp_ms)
                    {
                        deltaTime_ms = timestamp_ms - m_timestamp_ms;
                    }

                    if (deltaTime_ms > 0)
                    {
                        m_cycleTimes.add(deltaTime_ms);

                        // The rate uses the filter mean, not this one delta. If cMsPerSec is 1000
                        // and the mean cycle is 25 ms, freq_hz is 40; it stays 0 on the first call
                        // and whenever no sample was added.
                        freq_hz = cMsPerSec / m_cycleTimes.mean();
                    }
                }

                // debug data log
                if (m_rangeDataLog.isOpen())
                {
                    // Rows use the same flag pattern as the headings written in initialiseRanging.
                    m_rangeDataLog.addData(m_measData[0], true, false);
                    m_rangeDataLog.addData(m_measData[1], false, false);
                    m_rangeDataLog.addData(m_measData[2], false, false);
                    m_rangeDataLog.addData(m_measData[3], false, true);
                }

                // check for new data
                newData = false;
                // A failed read never counts as new data, whatever the buffer holds.
                if (status != Utility.Status.Fail)
                {
                    newData = newRangeData(m_measData);
                }

                if (newData)
                {
                    if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                    {
                        // elapsedTime_ms - timestamp_ms is the time spent in this call so far,
                        // mostly the reads; an entry time of 1000 ms and 1012 ms here give a range
                        // time of 12.
                        storeMultiZoneMeasData(m_measData, ref rangeData, elapsedTime_ms, elapsedTime_ms - timestamp_ms, deltaTime_ms, freq_hz);
                    }
                    else
                    {
                        storeMeasData(m_measData, ref rangeData, elapsedTime_ms, elapsedTime_ms - timestamp_ms, deltaTime_ms, freq_hz);
                    }
                }
                else
                {
                    if ((m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous) ||
                        (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous))
                    {
                        // Autonomous modes pass the buffer even with no entries present, so every
                        // slot is rewritten with null data and the settings on each call.
                        storeMeasData(m_measData, ref rangeData, elapsedTime_ms, elapsedTime_ms - timestamp_ms, deltaTime_ms, freq_hz);
                    }
                }

                // Stored only after a successful pass; an exception leaves the previous timestamp.
                m_timestamp_ms = timestamp_ms;
            }
            catch (Exception e1)
            {
                m_ranging = false;
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }



        /// <summary>
        /// Reads one bar measurement and hands back a new BarRangeData built from it. newData is
        /// set true after every successful read; if the read throws, newData keeps the caller's
        /// value. This method does not look at m_stopRanging.
        /// </summary>
        public override void readBarRange(ref BarRangeData barRangeData, ref Boolean newData)
        {
            try
            {
                m_vl53l1_SerialComms.ReadBarMeasurement(ref m_barMeasData);

                // test assign bar range measurement data
                barRangeData = new BarRangeData(m_barMeasData);
                newData = true;
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }



        /// <summary>
        /// Counts entries whose uid is not 4095 among the first MaxObjectsPerRoi. Example: uids
        /// 4095, 12, 4095, 4095 give a count of 1 and a true result; four entries of 4095 give
        /// false.
        /// </summary>
        private Boolean newRangeData(VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] rangeMeasData)
        {
            int counter = 0;
            Boolean retVal = false;

            for (int i = 0; i < VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi; i++)
            {
                if (rangeMeasData[i].uid != 4095)
                {
                    counter++;
                }
            }
            retVal = (counter > 0);

            return retVal;
        }



        /// <summary>
        /// Fills rangeData for single-zone modes. An entry with objects above 0 and objectId below
        /// TotalObjects is written to the slot numbered by its objectId; otherwise slot i gets null
        /// data with factor 1.0. Every slot from 0 to MaxObjectsPerRoi - 1 then gets settings data
        /// for the current mode, so rangeData must hold at least that many items or the index
        /// throws and is rewrapped.
        /// </summary>
        private void storeMeasData(VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] rangeMeasData,
                                   ref List<RangeData> rangeData,
                                   Int64 timestamp_ms,
                                   Single rangeTime_ms,
                                   Single cycleTime_ms,
                                   Single freq_Hz)
        {
            int index = 0;

            try
            {
                m_debugLog.writeLine(Utility.methodName());
                for (int i = 0; i < VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi; i++)
                {
                    if ((rangeMeasData[i].objects > 0) && (rangeMeasData[i].objectId < TotalObjects))
                    {
                        // set rangeMeasData element
                        Single correction = DeviceParameters.RangeCorrection;
                        // LiteRanging uses its own correction value; every other mode here uses
                        // RangeCorrection.
                        if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging)
                        {
                            correction = DeviceParameters.RangeCorrectionLite;
                        }

                        // Example: entry 0 with objectId 2 goes to rangeData[2].
                        index = (Int32)rangeMeasData[i].objectId;
                        rangeData[index].setMeasurementData(rangeMeasData[i],
                                                                     timestamp_ms,
                                                                     rangeTime_ms,
                                                                     cycleTime_ms,
                                                                     freq_Hz,
                                                                     correction);
                    }
                    else
                   {
                        // fill out the remainder with null data
                        rangeData[i].setMeasurementData(m_nullMeasurementData,
                                                                 timestamp_ms,
                                                                 rangeTime_ms,
                                                                 cycleTime_ms,
                                                                 freq_Hz,
                                                                 1.0f);
                    }

                    if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity)
                    {
                        // Proximity records TimingBudget_ms with ProximityRoi.
                        rangeData[i].setSettingsData((UInt32)m_deviceParameters.TimingBudget_ms,
                                                        m_deviceParameters.ProximityRoi.Roi);
                    }
                    else if ((m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous) ||
                             (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous))
                    {
                        // Autonomous modes also record the inter-measurement period, paired with
                        // ProximityRoi.
                        rangeData[i].setSettingsData((UInt32)m_deviceParameters.TimingBudget_ms,
                                                        (UInt32)m_deviceParameters.getInterMeasPeriodMs(),
                                                        m_deviceParameters.ProximityRoi.Roi);
                    }
                    else // high accuracy or disabled
                    {
                        // Every other mode records the budget with RangingRoi, the ROI
                        // initialiseSettings sends for those modes.
                        rangeData[i].setSettingsData((UInt32)m_deviceParameters.TimingBudget_ms, 
                                                        m_deviceParameters.RangingRoi.Roi);
                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }



        /// <summary>
        /// Maps multi-zone entries to slots numbered roiId * objsPerRoi + objectId, examining the
        /// first objsPerRoi entries of rangeMeasData. An entry is used when its roiId is below the
        /// ROI count, rangeStatus equals Valid (0), roiStatus differs from 0 and objectId is below
        /// objsPerRoi. Used slots get measurement and settings data; every other slot up to
        /// totalObjs gets null data with factor 1.0. rangeData must hold at least totalObjs items.
        /// </summary>
        private void storeMultiZoneMeasData(VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] rangeMeasData,
                                               ref List<RangeData> rangeData,
                                               Int64 timestamp_ms,
                                               Single rangeTime_ms,
                                               Single cycleTime_ms,
                                               Single freq_Hz)
        {
            int index = -1;
            int roi = 0;
            int obj = 0;

            try
            {
                m_debugLog.writeLine(Utility.methodName());

                int totalObjs = TotalObjects;
                int roiCount = 0;
                int objsPerRoi = 0;
                // Tracks which slots got a measurement, so the final loop fills only the rest.
                Boolean[] dataMapped = new Boolean[totalObjs];

                // With totalObjs 0, roiCount and objsPerRoi stay 0 and both loops do nothing.
                if (totalObjs > 0)
                {
                    roiCount = m_deviceParameters.RoiMzParams.RoiCount;  // max 64;
                    // Integer division. With output All this equals MaxObjectsPerRoi; with any
                    // other output TotalObjects equals RoiCount, so objsPerRoi is 1. Example: 9
                    // ROIs with All and MaxObjectsPerRoi of 4 give 36 slots and 4 per ROI.
                    objsPerRoi = TotalObjects / roiCount; // max 4
                }

                for (int i = 0; i < totalObjs; i++)
                {
                    dataMapped[i] = false;
                }

                obj = 0;
                for (; obj < objsPerRoi; obj++)
                {
                    if (rangeMeasData[obj].roiId < roiCount)
                    {
                        if ((rangeMeasData[obj].rangeStatus == (UInt32)RangeState.Valid) &&
                            (rangeMeasData[obj].roiStatus != (UInt32)RangeState.Valid)
                            && (rangeMeasData[obj].objectId < objsPerRoi))
                        {
                            // Example: roiId 2, objectId 1 and objsPerRoi 4 give slot 9.
                            index = (int)((rangeMeasData[obj].roiId * objsPerRoi) + rangeMeasData[obj].objectId);

                            // manual manaual adjustment applied here
                            if (m_deviceParameters.RangeManualAdjustmentValid)
                            {
                                // Adds the ROI's manual adjustment to the entry's min, median and
                                // max in place, so the caller's buffer keeps the adjusted values;
                                // RangeAdjustList needs an entry for every roiId below roiCount.
                                rangeMeasData[obj].rangeMin_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMedian_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMax_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                            }

                            // set correction value for preset roi if correction required
                            Single correctionFactor = DeviceParameters.RangeCorrection;
                            // For the Roi3X3, Roi5 and Roi5X custom presets, entries from any
                            // roiId other than 4 use a factor of 1.0; with other presets every
                            // entry uses RangeCorrection.
                            if ( (ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi3X3 ) ||
                                 (ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi5 ) ||
                                 (ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi5X ) )
                            { 
                                if (rangeMeasData[obj].roiId != 4)
                                {
                                    correctionFactor = 1.0f;   // only correcting range in central ROI for certain custom presets
                                }
                            }

                            // set rangeMeasData element
                            rangeData[index].setMultiZoneMeasData(rangeMeasData[obj],
                                                                    timestamp_ms,
                                                                    rangeTime_ms,
                                                                    cycleTime_ms,
                                                                    freq_Hz,
                                                                    m_deviceParameters.RoiMzParams.RoiMode,
                                                                    (UInt32)totalObjs,
                                                                    correctionFactor);

                            dataMapped[index] = true;

                            // Settings data is written only for slots that received a measurement.
                            rangeData[index].setMultiZoneSettingsData((UInt32)m_deviceParameters.TimingBudget_ms);
                        }
                    }
                }
                
                // The null fill covers every slot from 0 to totalObjs - 1 without a measurement,
                // including all slots of ROIs that returned nothing.
                for (roi = 0; roi < totalObjs; roi++)
                {
                    if (!dataMapped[roi])
                    {
                        // fill in null data
                        rangeData[roi].setMultiZoneMeasData(m_nullMeasurementData,
                                                              timestamp_ms,
                                                              rangeTime_ms,
                                                              cycleTime_ms,
                                                              freq_Hz,
                                                              m_deviceParameters.RoiMzParams.RoiMode,
                                                              (UInt32)totalObjs,
                                                              1.0f);
                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }


        /// <summary>
        /// Same mapping as storeMultiZoneMeasData, but sizes come from TotalMzObjects and
        /// MaxObjectsPerMzRoi, and the loop examines all totalObjs entries of rangeMeasData, so the
        /// input array must hold at least totalObjs entries.
        /// </summary>
        private void storeMultiZoneMeasDataMZ(VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] rangeMeasData,
                                               ref List<RangeData> rangeData,
                                               Int64 timestamp_ms,
                                               Single rangeTime_ms,
                                               Single cycleTime_ms,
                                               Single freq_Hz)
        {
            int index = -1;
            int roi = 0;
            int obj = 0;

            try
            {
                m_debugLog.writeLine(Utility.methodName());

                int totalObjs = TotalMzObjects;
                int roiCount = 0;
                int objsPerRoi = 0;
                Boolean[] dataMapped = new Boolean[totalObjs];


                if (totalObjs > 0)
                {
                    roiCount = m_deviceParameters.RoiMzParams.RoiCount;  // max 64;
                    objsPerRoi = TotalMzObjects / roiCount; // max 4
                }

                for (int i = 0; i < totalObjs; i++)
                {
                    dataMapped[i] = false;
                }

                obj = 0;
                for (; obj < totalObjs; obj++)
                {
                    if (rangeMeasData[obj].roiId < roiCount)
                    {
                        if ((rangeMeasData[obj].rangeStatus == (UInt32)RangeState.Valid) &&
                            (rangeMeasData[obj].roiStatus != (UInt32)RangeState.Valid)
                            && (rangeMeasData[obj].objectId < objsPerRoi))
                        {
                            index = (int)((rangeMeasData[obj].roiId * objsPerRoi) + rangeMeasData[obj].objectId);

                            // manual manaual adjustment applied here
                            if (m_deviceParameters.RangeManualAdjustmentValid)
                            {
                                rangeMeasData[obj].rangeMin_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMedian_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMax_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                            }

                            // set correction value for preset roi if correction required
                            Single correctionFactor = DeviceParameters.RangeCorrection;
                            if ((ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi3X3) ||
                                 (ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi5) ||
                                 (ROI_Def.CustomRoiPreset == ROI_Def.CustomPreset.Roi5X))
                            {
                                if (rangeMeasData[obj].roiId != 4)
                                {
                                    correctionFactor = 1.0f;   // only correcting range in central ROI for certain custom presets
                                }
                            }

                            // set rangeMeasData element
                            rangeData[index].setMultiZoneMeasData(rangeMeasData[obj],
                                                                    timestamp_ms,
                                                                    rangeTime_ms,
                                                                    cycleTime_ms,
                                                                    freq_Hz,
                                                                    m_deviceParameters.RoiMzParams.RoiMode,
                                                                    (UInt32)totalObjs,
                                                                    correctionFactor);

                            dataMapped[index] = true;

                            rangeData[index].setMultiZoneSettingsData((UInt32)m_deviceParameters.TimingBudget_ms);
                        }
                    }
                }

                for (roi = 0; roi < totalObjs; roi++)
                {
                    if (!dataMapped[roi])
                    {
                        // fill in null data
                        rangeData[roi].setMultiZoneMeasData(m_nullMeasurementData,
                                                              timestamp_ms,
                                                              rangeTime_ms,
                                                              cycleTime_ms,
                                                              freq_Hz,
                                                              m_deviceParameters.RoiMzParams.RoiMode,
                                                              (UInt32)totalObjs,
                                                              1.0f);
                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }

        /// <summary>
        /// Same mapping again over all totalObjs entries, sized from TotalObjects, with no
        /// preset-specific factor: every used entry gets RangeCorrection. It also writes the input
        /// array length to the console.
        /// </summary>
        private void storeMultiZoneMeasDataPB(VL53L1_SERIAL_COMMS_DLL.VL53L1_RangeMeasurementData[] rangeMeasData,
                                              ref List<RangeData> rangeData,
                                              Int64 timestamp_ms,
                                              Single rangeTime_ms,
                                              Single cycleTime_ms,
                                              Single freq_Hz)
        {
            int index = -1;
            int roi = 0;
            int obj = 0;

            try
            {
                m_debugLog.writeLine(Utility.methodName());

                int totalObjs = TotalObjects;
                int roiCount = 0;
                int objsPerRoi = 0;
                Boolean[] dataMapped = new Boolean[totalObjs];

                if (totalObjs > 0)
                {
                    roiCount = m_deviceParameters.RoiMzParams.RoiCount;  // max 64;
                    objsPerRoi = TotalObjects / roiCount; // max 4
                }

                for (int i = 0; i < totalObjs; i++)
                {
                    dataMapped[i] = false;
                }

                System.Console.WriteLine(rangeMeasData.Length);
                obj = 0;
                for (; obj < totalObjs; obj++)
                {
                    if (rangeMeasData[obj].roiId < roiCount)
                    {
                        if ((rangeMeasData[obj].rangeStatus == (UInt32)RangeState.Valid) &&
                            (rangeMeasData[obj].roiStatus != (UInt32)RangeState.Valid)
                            && (rangeMeasData[obj].objectId < objsPerRoi))
                        {
                            index = (int)((rangeMeasData[obj].roiId * objsPerRoi) + rangeMeasData[obj].objectId);

                            // manual manaual adjustment applied here
                            if (m_deviceParameters.RangeManualAdjustmentValid)
                            {
                                rangeMeasData[obj].rangeMin_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMedian_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                                rangeMeasData[obj].rangeMax_mm += m_deviceParameters.RangeAdjustList[(int)rangeMeasData[obj].roiId];
                            }

                                // set rangeMeasData element
                                rangeData[index].setMultiZoneMeasData(rangeMeasData[obj],
                                                                        timestamp_ms,
                                                                        rangeTime_ms,
                                                                        cycleTime_ms,
                                                                        freq_Hz,
                                                                        m_deviceParameters.RoiMzParams.RoiMode,
                                                                        (UInt32)totalObjs,
                                                                        DeviceParameters.RangeCorrection);

                            dataMapped[index] = true;

                            rangeData[index].setMultiZoneSettingsData((UInt32)m_deviceParameters.TimingBudget_ms);
                        }
                    }
                }

                for (roi = 0; roi < totalObjs; roi++)
                {
                    if (!dataMapped[roi])
                    {
                        // fill in null data
                        rangeData[roi].setMultiZoneMeasData(m_nullMeasurementData,
                                                              timestamp_ms,
                                                              rangeTime_ms,
                                                              cycleTime_ms,
                                                              freq_Hz,
                                                              m_deviceParameters.RoiMzParams.RoiMode,
                                                              (UInt32)totalObjs,
                                                              1.0f);
                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }

        /// <summary>
        /// Slot count for rangeData. Outside MultiZone it is MaxObjectsPerRoi; in MultiZone it is
        /// RoiCount, multiplied by MaxObjectsPerRoi when output is All. Example: 16 ROIs give 16
        /// slots, or 64 with All if MaxObjectsPerRoi is 4.
        /// </summary>
        public int TotalObjects
        {

            get 
            {
                int totalObjects = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi;
                if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                {
                    totalObjects = m_deviceParameters.RoiMzParams.RoiCount;
                    if (m_deviceParameters.OutputMode ==  VL53L1_SERIAL_COMMS_DLL.OutputMode.All)
                    {
                        totalObjects *= (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi;
                    }
                }
                return totalObjects;
            }
            
        }

        /// <summary>
        /// Same rule using MaxObjectsPerMzRoi; storeMultiZoneMeasDataMZ sizes its slots from it.
        /// </summary>
        public int TotalMzObjects
        {

            get
            {
                int totalObjects = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerMzRoi;
                if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                {
                    totalObjects = m_deviceParameters.RoiMzParams.RoiCount;
                    if (m_deviceParameters.OutputMode == VL53L1_SERIAL_COMMS_DLL.OutputMode.All)
                    {
                        totalObjects *= (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerMzRoi;
                    }
                }
                return totalObjects;
            }

        }


        /// <summary>
        /// Relative check against val1: true when the difference is strictly below val1 *
        /// tolerancefactor. Example: 100 and 104 with 0.05 give 4 &lt; 5, so true; 100 and 106 give
        /// false. With val1 of 0 the bound is 0, so the result is false even for equal values.
        /// </summary>
        private Boolean approxEquals(Single val1, Single val2, Single tolerancefactor)
        {
            Boolean retVal = false;
            if (Math.Abs(val1 - val2) < (val1 * tolerancefactor))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Writes the method name to the debug log; reset calls it before clearing
        /// m_commsInitialised.
        /// </summary>
        public override void cyclePower()
        {
            m_debugLog.writeLine(Utility.methodName());
            try
            {
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }

       

        /// <summary>
        /// Takes the static lock and returns the string ReadVersionStr writes into verStr, which
        /// starts as an empty string.
        /// </summary>
        public override String versionInfo()
        {
            m_debugLog.writeLine(Utility.methodName());
            String verStr = ""; 
            try
            {
                lock (m_locker)
                {
                    m_vl53l1_SerialComms.ReadVersionStr(ref verStr);

                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
            return verStr;
        }

        public override String fwVersionInfo()
        {
            String verStr = "";
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    VL53L1_SERIAL_COMMS_DLL.VL53L1_VersionInfo version = new VL53L1_SERIAL_COMMS_DLL.VL53L1_VersionInfo();
                    m_vl53l1_SerialComms.ReadVersion(ref version);
                    verStr = string.Format("{0}.{1}.{2}.{3}", version.major, version.minor, version.sub, version.build);
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
            return verStr;
        }

        /// <summary>
        /// Fills the caller's deviceInfo by ref under the static lock; failures are rethrown with
        /// the method name.
        /// </summary>
        public override  void deviceId(ref VL53L1_SERIAL_COMMS_DLL.VL53L1_DeviceInfo deviceInfo)
        {
            try
            {
                lock (m_locker)
                {
                    m_debugLog.writeLine(Utility.methodName());
                    try
                    {
                        m_vl53l1_SerialComms.ReadDevice(ref deviceInfo);
                    }
                    catch (Exception e1)
                    {
                        throw new Exception(Utility.methodName() + " : " + e1.Message);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Only requests the stop: the next readRange stops the device, clears m_ranging and
        /// disables debug and simulation. In bar mode m_ranging is cleared here, and this method
        /// makes no device stop call.
        /// </summary>
        public override void stopRanging()
        {
            m_debugLog.writeLine(Utility.methodName());
            m_stopRanging = true;

            if (m_ewokBar)
            {
                m_ranging = false;
            }
        }

        /// <summary>
        /// Compares the device chosen in DeviceParameters with the cached one and sends
        /// setActiveSensor only on a change, then updates the cache. Choosing Center first sends
        /// nothing, because m_activeDevice starts as Center.
        /// </summary>
        public override void setActiveSensor()
        {
            m_debugLog.writeLine(Utility.methodName());
            VL53L1_SERIAL_COMMS_DLL.VL53L1Device curDevice = DeviceParameters.getVl53l1Device();
            if (curDevice != m_activeDevice)
            {
                m_vl53l1_SerialComms.setActiveSensor(curDevice);
                m_activeDevice = curDevice;
            }
        }

        /// <summary>
        /// Returns the cached choice; the device is not queried.
        /// </summary>
        public override VL53L1_SERIAL_COMMS_DLL.VL53L1Device activeSensor()
        {
            
            return m_activeDevice;
        }

        public override void TraceConfig(Boolean enable, String filename)
        {
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                // The StringBuilder holds filename unchanged; cDfltStrLen only sets its starting
                // capacity.
                StringBuilder tracingFile = new StringBuilder(filename, cDfltStrLen);
                if (enable)
                {
                    m_vl53l1_SerialComms.enableTrace(tracingFile.ToString());
                }
                else
                {
                    m_vl53l1_SerialComms.disableTrace();
                }
            }
            catch (Exception e1)
            {
                throw new Exception(Utility.methodName() + " : " + e1.Message);
            }
        }

        /// <summary>
        /// Clears m_commsInitialised whether or not cyclePower throws, and passes no exception on,
        /// so CommsInitialised reads false after any reset.
        /// </summary>
        public override void reset()
        {
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                cyclePower();
                m_commsInitialised = false;
            }
            catch (Exception)
            {
                m_commsInitialised = false;
            }
        }

        /// <summary>
        /// Plain accessor for the base-class field m_i2cEnabled.
        /// </summary>
        public override Boolean I2cEnabled
        {
            get
            {
                return m_i2cEnabled;
            }
            set
            {
                m_i2cEnabled = value;
            }
        }

        /// <summary>
        /// Exchanges one version-string request with the firmware under the static lock and
        /// discards the reply; in bar mode nothing is sent.
        /// </summary>
        public override void pingDevice()
        {
            String verStr;

            try
            {
                lock (m_locker)
                {
                    m_debugLog.writeLine(Utility.methodName());
                    // blank command to communicate with firmware
                    if (!m_ewokBar)
                    {
                        try
                        {
                            verStr = "";
                            m_vl53l1_SerialComms.ReadVersionStr(ref verStr);
                        }
                        catch (Exception e1)
                        {
                            throw new Exception(Utility.methodName() + " : " + e1.Message);
                        }
                    }

                }
            }
            finally
            {
            }
        }

        public override void testRefSpadCharacters()
        {
        }

        /// <summary>
        /// Does nothing unless DebugOutput is set; the log file SerialCommsLog.txt goes in a Debug
        /// folder under the application data folder for m_deviceName.
        /// </summary>
        public override void enableDebug()
        {
            if (m_deviceParameters.DebugOutput)
            {
                String dataFolderPath = Utility.appDataDir(m_deviceName + "\\Debug");
                m_vl53l1_SerialComms.enableDebug(dataFolderPath + "\\SerialCommsLog.txt");

            }
        }

        /// <summary>
        /// Gated on DebugOutput like enableDebug; the calibration methods pair the two calls around
        /// each calibration.
        /// </summary>
        public override void disableDebug()
        {
            if (m_deviceParameters.DebugOutput)
            {
                m_vl53l1_SerialComms.disableDebug();

            }
        }

        /// <summary>
        /// Feeds the comms object from SimulationFile; initialiseRanging calls this only when
        /// Simulation is set, while disableSimulation runs on every deferred stop.
        /// </summary>
        public void enableSimulation()
        {
            m_vl53l1_SerialComms.enableSimulation(m_deviceParameters.SimulationFile);
        }

        public void disableSimulation()
        {
            m_vl53l1_SerialComms.disableSimulation();
        }

        /// <summary>
        /// Creates a Testing folder under the device's application data folder if needed, then
        /// starts a test output file whose name holds the local time from day down to milliseconds
        /// followed by testID, so runs with the same ID get separate files unless started in the
        /// same millisecond.
        /// </summary>
        public override void testBegin(string testID)
        {
            String dataFolderPath = Utility.appDataDir(m_deviceName + "\\Testing");

            if (!System.IO.Directory.Exists(dataFolderPath))
            {
                System.IO.Directory.CreateDirectory(dataFolderPath);
            }

            String filename = dataFolderPath + "\\TestOutput_" + System.DateTime.Now.ToString("dd_MMM_yyyy_HHmm_ss_fff") + "_" + testID + "_.txt";
            m_vl53l1_SerialComms.testBegin(filename);
        }

        /// <summary>
        /// insertTestMsg and testEnd forward straight to the comms object.
        /// </summary>
        public override void insertTestMsg(string msg)
        {
            m_vl53l1_SerialComms.insertTestMsg(msg);
        }

        public override void testEnd()
        {
            m_vl53l1_SerialComms.testEnd();
        }

        /// <summary>
        /// Under the static lock it enables debug, sends the current ranging mode, runs the
        /// cross-talk calibration (the lite variant with the XTalkCalHeight), reads the result into
        /// m_calData and copies it with calStatus into calData. calStatus is filled by the
        /// calibration call.
        /// </summary>
        public override void performXTalkCalibration(ref CalibrationData calData, ref int calStatus)
        {

            try
            {
                lock (m_locker)
                {
                    enableDebug();

                    m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);

                    if (m_lite)
                    {
                        m_vl53l1_SerialComms.performXTalkCalX((UInt32)m_deviceParameters.getXTalkCalHeight(), ref calStatus);
                    }
                    else
                    {
                        m_vl53l1_SerialComms.performXTalkCal(ref calStatus);
                    }

                    
                    m_vl53l1_SerialComms.ReadXTalkCalData(ref m_calData);

                    disableDebug();

                    calData.setXTalkData(m_calData, calStatus);
                }
            }
            finally
            {

            }
        }

        public override float performXTalkMeasurement(int timeout_ms)
        {
            float xTalkRate = 0.0f;
            
            return xTalkRate;
        }

        /// <summary>
        /// Under the static lock it runs an offset calibration for the current ranging mode and
        /// copies the result into calData. MultiZone first sends the same ROI configuration
        /// initialiseSettings would and calibrates per zone; other modes calibrate a single zone,
        /// and the lite variant skips the Dmax read and the mode changes.
        /// </summary>
        public override void performOffsetCalibration(ref CalibrationData calData, Single calDist, ref int calStatus)
        {
            try
            {
                lock (m_locker)
                {
                    enableDebug();

                    UInt32 roiIndex;

                    m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);

                    if (m_deviceParameters.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
                    {
                        if (m_deviceParameters.RoiMzParams.RoiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10 ||
                            m_deviceParameters.RoiMzParams.RoiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom)
                        {
                            // need to set individual ROI coordinates
                            roiIndex = 0;
                            m_vl53l1_SerialComms.setRoiCount((UInt32)m_deviceParameters.RoiMzParams.RoiCount);

                            foreach (VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI roi in m_deviceParameters.RoiMzParams.RoiList)
                            {
                                m_vl53l1_SerialComms.setRoi(roi, roiIndex++);
                            }
                        }
                        else
                        {
                            // allow firmware to set ROIs depending on preset selected
                            m_vl53l1_SerialComms.setRoiPreset(m_deviceParameters.RoiMzParams.RoiMode);
                        }

                        // Passes the calibration height, the same fixed 17 that performOffsetCal
                        // gets, and the ROI count.
                        m_vl53l1_SerialComms.PerformMZOffsetCal((UInt32)m_deviceParameters.getOffsetCalHeight(),
                                                                17,
                                                                (UInt32)m_deviceParameters.RoiMzParams.RoiCount,
                                                                ref calStatus);

                        m_vl53l1_SerialComms.ReadMZOffsetCalData(ref m_mzOffsetCalParams, m_mzOffsetCalData);

                        calData.setMzOffsetData(m_mzOffsetCalParams.activeZones, m_mzOffsetCalData, calStatus);

                        // The correction mode is changed both on the device and in
                        // m_deviceParameters, so the next initialiseSettings, which sends
                        // m_deviceParameters.OffsetCorrectionMode, keeps MultiRoi.
                        m_vl53l1_SerialComms.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi);
                        m_deviceParameters.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi);

                        m_vl53l1_SerialComms.setOffsetCalibrationMode(VL53L1_SERIAL_COMMS_DLL.OffsetCalibrationMode.PerZone);
                    }
                    else
                    {
                        if (m_lite )
                        {
                            m_vl53l1_SerialComms.performOffsetCalX((UInt32)m_deviceParameters.getOffsetCalHeight(), ref calStatus);
                        }
                        else
                        {
                            m_vl53l1_SerialComms.performOffsetCal((UInt32)m_deviceParameters.getOffsetCalHeight(), 17, ref calStatus);
                        }
                        // Read for both variants; non-lite also reads Dmax into the same m_calData
                        // before it is copied out.
                        m_vl53l1_SerialComms.ReadOffsetCalData(ref m_calData);

                        if (m_lite == false)
                        {
                            m_vl53l1_SerialComms.ReadDmaxCalData(ref m_calData);

                            // Same pairing for SingleRoi; in lite mode neither the correction nor
                            // the calibration mode is changed.
                            m_vl53l1_SerialComms.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi);
                            m_deviceParameters.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi);

                            m_vl53l1_SerialComms.setOffsetCalibrationMode(VL53L1_SERIAL_COMMS_DLL.OffsetCalibrationMode.PreRange);
                        }
                        calData.setOffsetData(m_calData, calStatus);
                        
                    }

                    disableDebug();
                    
                }

            }
            finally
            {

            }

        }



        /// <summary>
        /// Same pattern as the cross-talk calibration: lock, debug on, mode, calibration, read into
        /// m_calData, debug off, copy with calStatus.
        /// </summary>
        public override void performRefSpadCalibration(ref CalibrationData calData, ref Int32 calStatus)
        {
            try
            {
                lock (m_locker)
                {
                    enableDebug();

                    m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);

                    m_vl53l1_SerialComms.performRefSpadCal(ref calStatus);

                    m_vl53l1_SerialComms.ReadRefSpadEnables(ref m_calData);

                    disableDebug();

                    calData.setRefSpadData(m_calData, calStatus);
                }
            }
            finally
            {

            }
        }


        /// <summary>
        /// Loads calData into m_calData, sends the ranging mode, then writes the reference SPAD
        /// enables; no lock is taken.
        /// </summary>
        public override void setRefSpadEnables(CalibrationData calData)
        {
            calData.getData(ref m_calData);
            m_vl53l1_SerialComms.setRangingMode(m_deviceParameters.RangingMode);
            m_vl53l1_SerialComms.WriteRefSpadEnables(ref m_calData);
        }


        /// <summary>
        /// Writes the offset data and switches correction to SingleRoi on the device and in
        /// m_deviceParameters, so later starts of ranging keep it.
        /// </summary>
        public override void setOffsetCalData(CalibrationData calData)
        {
            calData.getData(ref m_calData);
            m_vl53l1_SerialComms.WriteOffsetCalData(ref m_calData);

            // apply single roi offset correction
            m_vl53l1_SerialComms.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi);
            m_deviceParameters.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.SingleRoi);

        }

        public override void setMzOffsetCalData(CalibrationData calData)
        {
            // getMzOffsetData fills activeZones and the per-zone array by ref before both are
            // written together.
            calData.getMzOffsetData(ref m_mzOffsetCalParams.activeZones, ref m_mzOffsetCalData);
            m_vl53l1_SerialComms.WriteMZOffsetCalData(ref m_mzOffsetCalParams, m_mzOffsetCalData);

            // apply multi roi offset correction
            m_vl53l1_SerialComms.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi);
            m_deviceParameters.setOffsetCorrectionMode(VL53L1_SERIAL_COMMS_DLL.OffsetCorrectionMode.MultiRoi);
        }

        /// <summary>
        /// Writes the cross-talk data from calData through m_calData; the correction mode is left
        /// as it was.
        /// </summary>
        public override void setXTalkCalData(CalibrationData calData)
        {
            calData.getData(ref m_calData);
            m_vl53l1_SerialComms.WriteXTalkCalData(ref m_calData);

        }



        /// <summary>
        /// Each get... method reads from the device into the shared buffers and copies the result
        /// into calData with a status of 0.
        /// </summary>
        public override void getRefSpadEnables(ref CalibrationData calData)
        {
            m_vl53l1_SerialComms.ReadRefSpadEnables(ref m_calData);
            calData.setRefSpadData(m_calData, 0);
        }

        public override void getRetSpadEnables(ref CalibrationData calData)
        {
            m_vl53l1_SerialComms.ReadRetSpadEnables(ref m_calData);
            calData.setRetSpadEnables(m_calData);
        }

        /// <summary>
        /// Also reads Dmax unless m_lite, matching performOffsetCalibration.
        /// </summary>
        public override void getOffsetCalData(ref CalibrationData calData)
        {
            m_vl53l1_SerialComms.ReadOffsetCalData(ref m_calData);

            if (m_lite == false)
            {
                m_vl53l1_SerialComms.ReadDmaxCalData(ref m_calData);
            }
            calData.setOffsetData(m_calData, 0);
        }

        public override void getMzOffsetCalData(ref CalibrationData calData)
        {
            m_vl53l1_SerialComms.ReadMZOffsetCalData(ref m_mzOffsetCalParams, m_mzOffsetCalData);
            calData.setMzOffsetData(m_mzOffsetCalParams.activeZones, m_mzOffsetCalData, 0);
        }

        public override void getXTalkCalData(ref CalibrationData calData)
        {
            m_vl53l1_SerialComms.ReadXTalkCalData(ref m_calData);
            calData.setXTalkData(m_calData, 0);
        }

        public override void setCalibrationData(CalibrationData calData)
        {
        }

        /// <summary>
        /// Writes one tuning value when its key is in the cached device list and the value differs
        /// from the cache, or when force is set. Example: the cache holds 8 for the key, so asking
        /// for 8 sends nothing and tuningApplied stays false, while force sends it and sets true.
        /// The cache is not re-read here, and with m_lite nothing is sent.
        /// </summary>
        public override void setTuningParameter(int tuningID, int tuningValue, out Boolean tuningApplied, Boolean force = false)
        {
            tuningApplied = false;

            if (m_lite == false)
            {
                List<VL53L1_SERIAL_COMMS_DLL.VL53L1_TuningParameter> deviceTuningParamList = m_deviceTuningParams.tuningParameterArray.ToList();

                // compare with read tuning parameters
                if (deviceTuningParamList.Exists(item => item.paramKey == tuningID))
                {
                    if (tuningValue != deviceTuningParamList.Find(item => item.paramKey == tuningID).value || force)
                    {
                        m_vl53l1_SerialComms.SetTuningParameter(tuningID, tuningValue);
                        tuningApplied = true;
                    }
                }
            }
        }

    }
}
