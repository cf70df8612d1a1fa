using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Threading;

using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using Utilities;


namespace SensorModel
{
    public class AutoCalibration
    {
        SensorSystem m_sensorSystem = null;
        // Part ID
        SensorId m_sensorId;
        /// <summary>
        /// Object that represents the API
        /// </summary>
        private SensorApi m_api;
        // Dispatcher lets us call back on GUI thread
        Dispatcher m_dispatcher = null;
        
        // Delegates are used to invoke the updates to the UI, on client's thread
        private DelegateBoolArg m_updateXTalkAutoCalStatus = null;

        
        int m_xTalkCalStatus = 0;
        private const int cDefaultOffsetCalDist = 105;
        

        // Offset/Xtalk calibrations are time consuming, so we provide stopWatch so we can give
        // feedback to the user on the progress
        private Stopwatch m_stopWatch = null;
        NumericSetting<int> m_offsetCalDistSetting = null;
        
        Setting<bool> m_xTalkCalOverride = null;

        int m_offsetCalStatus = 0;
        int m_refSpadCalStatus = 0;
        

        public enum CalStatusVal
        {
            Ok = 0,
            Error = -16,
            WarningNotEnoughSpads = -28,
            WarningRateTooHigh = -29,
            WarningRateTooLow = -30

        }

        public enum CalState
        {
            NotCalibrated = 0,
            Calibrating = 1,
            AutoCal = 2,
            LoadFromFile = 3,
            ManualCal = 4,
            Failed = 5,

        }
        public enum OverallCalState
        {
            Disconnected = 0,
            NoCalibration,
            RefSpadCalibrated,
            XTalkCalibrated,
            OffsetCalibrated
        }     
        
        private CalState m_offsetCalState = CalState.NotCalibrated;
        private CalState m_mzOffsetCalState = CalState.NotCalibrated;
        private CalState m_xTalkCalState = CalState.NotCalibrated;
        private CalState m_refSpadCalState = CalState.NotCalibrated;
        private CalibrationData m_calData = null;
        private RangeSettings m_rangeSettings;
        private bool m_calDataLoaded = false;
        private bool m_calDataLoading = false;
        private FileLoadStatus m_fileLoadStatus = FileLoadStatus.Failed;
        private KeepCalDataUserPromptDel m_keepCalDataUserPromptDel = null;

        public enum FileLoadStatus
        {
            Success = 0,
            RangingModeMismatch = 1,
            SensorMismatch = 2,
            RoiMismatch = 3,
            DeviceIdMismatch = 4,
            Failed = 5,
        }

        TwoKeyDictionary<RangingMode, VL53L1Device, CalibrationData> m_singleZoneCalData;
        TwoKeyDictionary<RoiMode, VL53L1Device, CalibrationData> m_mzCalData;
        // ctor
        public AutoCalibration(SensorApi vl53l1Api, SensorId sensorId, RangeSettings rangeSettings)
        {
            m_api = vl53l1Api;
            m_stopWatch = new Stopwatch();
            m_rangeSettings = rangeSettings;
            m_offsetCalDistSetting = m_rangeSettings.OffsetCalHeight;
            m_xTalkCalOverride = m_rangeSettings.XTalkCalOverride;
            m_calData = new CalibrationData();
            m_sensorId = sensorId;

            m_singleZoneCalData = new TwoKeyDictionary<RangingMode, VL53L1Device, CalibrationData>();
            m_mzCalData = new TwoKeyDictionary<RoiMode, VL53L1Device, CalibrationData>();
        }
        /// <summary>
        /// Register dispatcher and delegate for CalDataLoadUserPrompt
        /// </summary>
        public void setCalDataUserPromptDelegate(Dispatcher dispatcher, KeepCalDataUserPromptDel del)
        {
            m_dispatcher = dispatcher;
            m_keepCalDataUserPromptDel = del;
        }
        /// <summary>
        /// Called by Mainform, to register it's calComplete callback
        /// </summary>
        public void registerCallBacks(Dispatcher dispatcher, DelegateBoolArg calComplete)
        {
            m_dispatcher = dispatcher;
            m_updateXTalkAutoCalStatus = calComplete;
        }



        /// <summary>
        /// public method that is called from runThread to perform cross talk calibration,
        /// calls the SensorAPI autoCrossTalk method
        /// </summary>
        public void performXTalkAutoCal()
        {
            try
            {
                if (initialised())
                {
                    m_xTalkCalState = CalState.Calibrating;

                    // Autonomous mode (sigma-Delta) calibrates offset and xtalk in a single proceedure
                    // so if Xtalk calibration is requested, we 
                    if (!SigmaDeltaCal)
                    {
                        if (MultiZoneRanging)
                        {
                            m_mzOffsetCalState = CalState.NotCalibrated;
                            m_calData.resetMzOffsetCalData();
                        }
                        else
                        {
                            m_offsetCalState = CalState.NotCalibrated;
                            m_calData.resetOffsetCalData();
                        }
                    }

                    // Tuning changes are applied first so the xtalk measurement runs with the
                    // current parameters.
                    m_api.applyTuningParametersIfChanged();
                    m_api.performXTalkCalibration(ref m_calData, ref m_xTalkCalStatus);
                    
                    // Success is judged from m_calData.XTalkCalStatus, not from the
                    // m_xTalkCalStatus out value.
                    if (m_calData.XTalkCalStatus == (int)CalStatusVal.Ok)
                    {
                        m_xTalkCalState = CalState.AutoCal;
                        if (MultiZoneRanging)
                        {
                            storeCurrentMzCalState();
                        }
                        else
                        {
                            storeCurrentCalState();
                        }
                        
                       // Doesn't make sense to save only xtalk or only offset, when in autonomous mode (sigma-delta)
                        // so we do a complete save
                        if (SigmaDeltaCal)
                            save(m_sensorId.PartIdStr);
                    }
                    else
                    {
                        m_xTalkCalState = CalState.Failed;
                        
                    }
                }
            }
            catch (Exception e)
            {
                // UI has it's own try-catch so exception goes back to the caller
                m_xTalkCalState = CalState.Failed;
                // -1 is none of the CalStatusVal codes, so a later check treats this data as
                // failed.
                m_calData.XTalkCalStatus = -1;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }




        /// <summary>
        /// Public method that is called from runThread to perform Offset autoCal,
        /// calls the Sensor API autoOffsetCalibration method
        /// </summary>
        public void performOffsetAutoCal()
        {
            try
            {
                if (initialised())
                {
                    if (MultiZoneRanging)
                    {
                        m_mzOffsetCalState = CalState.Calibrating;
                    }
                    else
                    {
                        m_offsetCalState = CalState.Calibrating;
                    }
                    // Autonomous mode (sigma-Delta) calibrates offset and xtalk in a single proceedure
                    // so if offset calibration is requested, we 
                    if (SigmaDeltaCal)
                    {
                        m_xTalkCalState = CalState.NotCalibrated;
                        m_calData.resetXTalkCalData();
                    }

                    // The target distance comes from the OffsetCalHeight setting; the class
                    // constant of 105 is not used for it.
                    m_api.performOffsetCalibration(ref m_calData, m_offsetCalDistSetting.getVal(), ref m_offsetCalStatus);

                    if (MultiZoneRanging)
                    {                        
                        if (m_calData.MzOffsetCalStatus == (int)CalStatusVal.Ok)
                        {
                            m_mzOffsetCalState = CalState.AutoCal;
                            storeCurrentMzCalState();

                            // If we are calibrating in single zone mode (sigmaDelta) we want to store offset AND xtalk
                            // calibration data (because sigma-delta cal proceedure calibrates offset and xtalk
                            // at the same time) so we perform a normal save.
                            if (!SigmaDeltaCal)
                                save(m_sensorId.PartIdStr);
                        }
                        else
                        {
                            m_mzOffsetCalState = CalState.Failed;
                        }
                    }
                    else
                    {
                        if (m_calData.OffsetCalStatus == (int)CalStatusVal.Ok)
                        {
                            m_offsetCalState = CalState.AutoCal;
                            storeCurrentCalState();


                            // If we are calibrating in single zone mode (sigmaDelta) we want to store offset AND xtalk
                            // calibration data so we perform a normal save.
                            if (!SigmaDeltaCal)
                                save(m_sensorId.PartIdStr);
                        }
                        else
                        {
                            m_offsetCalState = CalState.Failed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // UI has it's own try-catch so exception goes back to the caller
                if (MultiZoneRanging)
                {
                    m_mzOffsetCalState = CalState.Failed;
                }
                else
                {
                    m_offsetCalState = CalState.Failed;
                }
                m_calData.OffsetCalStatus = -1;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Public method that is called from runThread to perform Reference Spad calibration,
        /// calls the Sensor API performRefSpadCalibration method
        /// </summary>
        public void performRefSpadAutoCal()
        {
            try
            {
                if (initialised())
                {
                    m_refSpadCalState = CalState.Calibrating;

                    // We have to clear the other calibratino states as they become invalid
                    // when we redo refspad calibration
                    m_xTalkCalState = CalState.NotCalibrated;
                    if (MultiZoneRanging)
                    {
                        m_mzOffsetCalState = CalState.NotCalibrated;
                    }
                    else
                    {
                        m_offsetCalState = CalState.NotCalibrated;
                    }

                    // reset calData otherwise it may contain xtal or offset info
                    m_calData.reset();
                    m_api.performRefSpadCalibration(ref m_calData, ref m_refSpadCalStatus);

                    // Ref SPAD calibration counts as successful on Ok and on the three warning
                    // codes (-28, -29, -30). Any other non-zero status marks it Failed.
                    if (m_calData.RefSpadsCalStatus == (int)CalStatusVal.Ok
                        || m_calData.RefSpadsCalStatus == (int)CalStatusVal.WarningNotEnoughSpads 
                        || m_calData.RefSpadsCalStatus == (int)CalStatusVal.WarningRateTooHigh 
                        || m_calData.RefSpadsCalStatus == (int)CalStatusVal.WarningRateTooLow)
                    {
                        m_refSpadCalState = CalState.AutoCal;
                        
                        if (MultiZoneRanging)
                        {
                            storeCurrentMzCalState();
                        }
                        else
                        {
                            storeCurrentCalState();
                        }
                    }
                    else
                    {
                        m_refSpadCalState = CalState.Failed;
                    }
                }
            }
            catch (Exception e)
            {
                // UI has it's own try-catch so exception goes back to the caller
                m_refSpadCalState = CalState.Failed;
                m_calData.RefSpadsCalStatus = -1;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }


        /// <summary>
        /// There are multiple zones - When we perform a calibration we need to keep 
        /// the results with their matching key settings (device, zone resolution, etc)
        /// and store them in a dictionary
        /// the cal settings to that key
        /// 
        /// </summary>
        private void storeCurrentMzCalState()
        {
            try
            {
                RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
                VL53L1Device sensor = m_rangeSettings.VL53L1Device.getVal();
                
                // To be safe, set the calibration data info
                m_calData.DeviceIdStr = m_sensorId.PartIdStr;
                m_calData.RangingMode = m_rangeSettings.RangingMode.getVal();
                m_calData.Sensor = sensor;
                m_calData.RoiMode = roiMode;

                // Entries are keyed by ROI mode and sensor, not by device id. A copy is stored so
                // that later changes to m_calData leave the entry unchanged.
                m_mzCalData[roiMode, sensor] = new CalibrationData(m_calData);

            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

        }


        /// <summary>
        /// Store the current offset and xtalk calibration state in the dictionary
        /// This is used when we switch sensors in the GUI, so that we can set the state
        /// </summary>
        private void storeCurrentCalState()
        {
            try
            {
                RangingMode rangingMode = m_rangeSettings.RangingMode.getVal();
                VL53L1Device sensor = m_rangeSettings.VL53L1Device.getVal();
                // To be safe, set the calibration data info
                m_calData.DeviceIdStr = m_sensorId.PartIdStr;
                m_calData.RangingMode = m_rangeSettings.RangingMode.getVal();
                m_calData.Sensor = sensor;
                m_calData.Roi = getRoi();
                
                // Single-zone entries are keyed by ranging mode and sensor. The ROI is kept inside
                // the data and checked on reload, not used as a key.
                m_singleZoneCalData[rangingMode, sensor] = new CalibrationData(m_calData);

            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        public void reset()
        {
            RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
            RangingMode rangingMode = m_rangeSettings.RangingMode.getVal();
            VL53L1Device sensor = m_rangeSettings.VL53L1Device.getVal();

            m_xTalkCalState = CalState.NotCalibrated;
            m_offsetCalState = CalState.NotCalibrated;
            m_mzOffsetCalState = CalState.NotCalibrated;
            m_refSpadCalState = CalState.NotCalibrated;
            m_calData.reset();
            m_calDataLoading = false;
            m_calDataLoaded = false;

            if (MultiZoneRanging)
            {
                // Only the stored entry for the current key is dropped; entries for other modes
                // and sensors stay.
                if (m_mzCalData.ContainsKey(roiMode, sensor))
                {
                    m_mzCalData.Remove(roiMode, sensor);
                }
            }
            else
            {
                if (m_singleZoneCalData.ContainsKey(rangingMode, sensor))
                {
                    m_singleZoneCalData.Remove(rangingMode, sensor);
                }
            }
        }


        public void shutdown()
        {
        }

        /// <summary>
        /// equivalent to online
        /// </summary>
        private bool initialised()
        {
            bool initialised = true;
            try
            {
                // The sensor system is looked up once, on first use. Any exception there makes the
                // calibration methods do nothing instead of throwing.
                if (m_sensorSystem == null)
                {
                    m_sensorSystem = SensorSystem.GetSensorSystem();
                    // This replaces the OffsetCalHeight setting given to the constructor with the
                    // one from the sensor system.
                    m_offsetCalDistSetting = m_sensorSystem.rangeSettings().OffsetCalHeight;
                }
            }
            catch (Exception)
            {
                initialised = false;
            }
            return initialised;
        }

        /// <summary>
        /// Public interface to the internal roi, rtnSpads and refSpads
        /// </summary>
        public CalibrationData Data
        {
            get { return m_calData; }
        }

        /// <summary>
        /// Retrieve Cal Data for the folder "Calibration\DeviceId\"
        /// </summary>
        public void load(string fileName, string deviceId)
        {
            try
            {
                Utility.Status status = Utility.Status.Fail;
                m_calDataLoaded = false;
                m_calDataLoading = true;

                if (MultiZoneRanging)
                {
                    status = m_calData.loadMz(fileName);
                    if (status == Utility.Status.Okay)
                    { 
                        checkMzCalLoadResult(m_calData, deviceId, m_rangeSettings.RangingMode.getVal(), m_rangeSettings.VL53L1Device.getVal(), m_rangeSettings.RoiMode.getVal());
                    }
                }
                else
                {
                    status = m_calData.load(fileName);
                    if (status == Utility.Status.Okay)
                    { 
                        checkCalLoadResult(m_calData, deviceId, m_rangeSettings.RangingMode.getVal(), m_rangeSettings.VL53L1Device.getVal(), getRoi());
                    }
                }       
                // If load failed, cleanup
                if (status == Utility.Status.Fail)
                {
                    reset();
                }
                m_calDataLoading = false;
            }
            catch (Exception e)
            {
                m_calDataLoaded = false;
                m_calDataLoading = false;
                m_fileLoadStatus = FileLoadStatus.Failed;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            // This is outside the try so that a mismatch throws with its status name as the
            // message, for example "load:RoiMismatch".
            if (m_fileLoadStatus != FileLoadStatus.Success)
                throw new Exception($"{Utility.methodName()}:{m_fileLoadStatus.ToString()}");
        }

        private VL53L1_ROI getRoi()
        {
            VL53L1_ROI cal_roi = new VL53L1_ROI(
                (uint)m_rangeSettings.RoiLeft.getVal(),
                (uint)m_rangeSettings.RoiRight.getVal(),
                (uint)m_rangeSettings.RoiTop.getVal(),
                (uint)m_rangeSettings.RoiBottom.getVal());
            
            // Proximity mode has its own ROI settings, and these replace the general ROI for the
            // check and the stored key data.
            if (m_rangeSettings.RangingMode.getVal() == RangingMode.Proximity)
            {
                cal_roi = new VL53L1_ROI(
                    (uint)m_rangeSettings.ProxRoiLeft.getVal(),
                    (uint)m_rangeSettings.ProxRoiRight.getVal(),
                    (uint)m_rangeSettings.ProxRoiTop.getVal(),
                    (uint)m_rangeSettings.ProxRoiBottom.getVal());

              
            }
            return cal_roi;
        }
        /// <summary>
        /// Retrieve Cal Data for the folder "Calibration\DeviceId\"
        /// </summary>
        public void load(string deviceId)
        {
            try
            {
                // Stored in-memory data is tried first. The file is read only when nothing stored
                // matches the current ranging mode, ROI mode and sensor.
                Utility.Status status = loadFromMemory(deviceId);
                if (status == Utility.Status.Fail)
                {
                    status = loadFromFile(deviceId);
                }

            }
            catch (Exception e)
            {
                m_calDataLoaded = false;
                m_calDataLoading = false;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }


        /// <summary>
        /// Load the Cal file and set the UI trackbars accordingly
        /// </summary>
        /// Returns true if file exists
        public Utility.Status loadFromFile(string deviceId)
        {
            try
            {
                Utility.Status loadStatus = Utility.Status.Fail;
                RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
                RangingMode rangingMode = m_rangeSettings.RangingMode.getVal();
                VL53L1Device sensor = m_rangeSettings.VL53L1Device.getVal();

                m_calDataLoaded = false;
                m_calDataLoading = true;

                if (MultiZoneRanging)
                {
                    loadStatus = m_calData.loadMz(roiMode, sensor, true);
                    if (loadStatus == Utility.Status.Okay)
                    { 
                        checkMzCalLoadResult(m_calData, deviceId, rangingMode, sensor, roiMode);
                    }
                }
                else
                {
                    loadStatus = m_calData.load(rangingMode, sensor, true);
                    if (loadStatus == Utility.Status.Okay)
                    { 
                        checkCalLoadResult(m_calData, deviceId, rangingMode, sensor, getRoi());
                    }
                }                        
  
                // If load failed, cleanup
                if (loadStatus == Utility.Status.Fail)
                {
                    reset();
                }
                m_calDataLoading = false;
                return loadStatus;
            }
            catch (Exception e)
            {
                m_calDataLoaded = false;
                m_calDataLoading = false;
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        public Utility.Status loadFromMemory(string deviceId)
        {
            Utility.Status loadStatus = Utility.Status.Fail;
            try
            {
                RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
                RangingMode rangingMode = m_rangeSettings.RangingMode.getVal();
                VL53L1Device sensor = m_rangeSettings.VL53L1Device.getVal();

                CalibrationData calData;

                // First check if we have the data in memory - 
                if (MultiZoneRanging)
                {
                    if (m_mzCalData.ContainsKey(roiMode, sensor))
                    {
                        calData = m_mzCalData[roiMode, sensor];
                        // The check updates m_calDataLoaded and the cal states as a side effect,
                        // and only then is the stored copy taken. A mismatch therefore also clears
                        // the states before the method falls back to loading from file.
                        checkMzCalLoadResult(calData, deviceId, rangingMode, sensor, roiMode);
                        // We have the data in memory, and it matches our cal settings
                        if (m_calDataLoaded)
                        {
                            // Copying the stored entry keeps later calibrations, which change
                            // m_calData in place, from altering the dictionary entry.
                            m_calData = new CalibrationData(calData);
                            loadStatus = Utility.Status.Okay;
                        }
                    }
                }
                else
                {
                    if (m_singleZoneCalData.ContainsKey(rangingMode, sensor))
                    {
                        calData = m_singleZoneCalData[rangingMode, sensor];
                        checkCalLoadResult(calData, deviceId, rangingMode, sensor, getRoi());
                        // We have the data in memory, and it matches our cal settings
                        if (m_calDataLoaded)
                        {
                            m_calData = new CalibrationData(calData);
                            loadStatus = Utility.Status.Okay;
                        }
                    }
                }
                return loadStatus;

            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// This method checks if the calibration data is compatible with the current device, ranging mode and zone parameters
        /// If so, the sets the associated calibration states
        /// </summary>
        private void checkCalLoadResult(CalibrationData calData, string deviceId, RangingMode rangingMode, VL53L1Device sensor, VL53L1_ROI roi)
        {
            // The first mismatch found sets the status, in this order: device id, ranging mode,
            // sensor, ROI. A device id mismatch is reported as SensorMismatch; DeviceIdMismatch is
            // never set here.
            m_fileLoadStatus = FileLoadStatus.Success;
            if (deviceId != calData.DeviceIdStr)
            {
                m_fileLoadStatus = FileLoadStatus.SensorMismatch;
            }
            else if (rangingMode != calData.RangingMode)
            {
                m_fileLoadStatus = FileLoadStatus.RangingModeMismatch;
            }
            else if (sensor != calData.Sensor)
            {
                m_fileLoadStatus = FileLoadStatus.SensorMismatch;
            }
            else if (roi != calData.Roi)
            {
                m_fileLoadStatus = FileLoadStatus.RoiMismatch;
            }

            // The states are cleared whatever the result, so a mismatched file always leaves the
            // three parts NotCalibrated.
            m_xTalkCalState = CalState.NotCalibrated;
            m_offsetCalState = CalState.NotCalibrated;
            m_refSpadCalState = CalState.NotCalibrated;

            // Only set the cal state if the file matches the cal settings
            // otherwise we clear all the states
            if (m_fileLoadStatus == FileLoadStatus.Success)
            {
                m_offsetCalState = CalState.LoadFromFile;
                m_xTalkCalState = CalState.LoadFromFile;
                m_refSpadCalState = CalState.LoadFromFile;

                // Might not be a carried over error from a prevoius calibration
                if (calData.XTalkCalStatus != (int)CalStatusVal.Ok)
                {
                    m_xTalkCalState = CalState.Failed;
                }
                if (calData.OffsetCalStatus != (int)CalStatusVal.Ok)
                {
                    m_offsetCalState = CalState.Failed;
                }
                // A loaded ref SPAD status that holds only a warning code still sets Failed here,
                // even though a live calibration accepts those warnings.
                if (calData.RefSpadsCalStatus != (int)CalStatusVal.Ok)
                {
                    m_refSpadCalState = CalState.Failed;
                }

                // Loaded counts as true when at least one of the three parts came through Ok. A
                // file whose statuses are all non-Ok leaves m_calDataLoaded false even when it
                // matches the current setup.
                if (m_offsetCalState == CalState.LoadFromFile ||
                    m_xTalkCalState == CalState.LoadFromFile ||
                    m_refSpadCalState == CalState.LoadFromFile)

                {
                    m_calDataLoaded = true;
                }
            }
        }

        /// <summary>
        /// This method checks if the calibration data is compatible with the current device, ranging mode and zone parameters
        /// If so, the sets the associated calibration states
        /// </summary>
        private void checkMzCalLoadResult(CalibrationData calData, string deviceId, RangingMode rangingMode, VL53L1Device sensor, RoiMode roiMode)
        {
            m_fileLoadStatus = FileLoadStatus.Success;

            if (deviceId != calData.DeviceIdStr)
            {
                m_fileLoadStatus = FileLoadStatus.SensorMismatch;
            }
            else if (rangingMode != calData.RangingMode)
            {
                m_fileLoadStatus = FileLoadStatus.RangingModeMismatch;
            }
            else if (sensor != calData.Sensor)
            {
                m_fileLoadStatus = FileLoadStatus.SensorMismatch;
            }
            else if (roiMode != calData.RoiMode)
            {
                m_fileLoadStatus = FileLoadStatus.RoiMismatch;
            }

            // The multi-zone check compares the ROI mode instead of the ROI rectangle. It clears
            // the mz offset state and leaves the single-zone offset state untouched.
            m_xTalkCalState = CalState.NotCalibrated;
            m_mzOffsetCalState = CalState.NotCalibrated;
            m_refSpadCalState = CalState.NotCalibrated;

            // Only set the cal state if the file matches the cal settings
            // Most likely COM port is different
            if (m_fileLoadStatus == FileLoadStatus.Success)
            {
                m_mzOffsetCalState = CalState.LoadFromFile;
                m_xTalkCalState = CalState.LoadFromFile;
                m_refSpadCalState = CalState.LoadFromFile;

                // Might not be a carried over error from a prevoius calibration
                if (calData.MzOffsetCalStatus != (int)CalStatusVal.Ok)
                {
                    m_mzOffsetCalState = CalState.Failed;
                }
                if (calData.XTalkCalStatus != (int)CalStatusVal.Ok)
                {
                    m_xTalkCalState = CalState.Failed;
                }
                if (calData.RefSpadsCalStatus != (int)CalStatusVal.Ok)
                {
                    m_refSpadCalState = CalState.Failed;
                }
                if (m_mzOffsetCalState == CalState.LoadFromFile ||
                    m_xTalkCalState == CalState.LoadFromFile ||
                    m_refSpadCalState == CalState.LoadFromFile)
                {
                    m_calDataLoaded = true;
                }
            }
        }

        /// <summary>
        /// We write the cal values to the VL53l0X, and backup the file if required
        /// </summary>
        public void writeCalData()
        {
            bool keepCalData = true;
            try
            {
                // The prompt appears once per loaded file; the flag is cleared before the answer
                // is acted on.
                if (m_calData.CalDataCheckRequired)
                {
                    keepCalData = keepCalFileUserPrompt(m_calData.FileLoadData);
                    m_calData.CalDataCheckRequired = false;

                    if (!keepCalData)
                    {
                        // When the user rejects the file, it is renamed to .bak, replacing any
                        // older .bak, and every state is cleared, so nothing is written to the
                        // device.
                        BackupAndDeleteFile(m_calData.FileLoadData.FileName);
                        // If we are going to anew file, we clear all the cal states as now they are invalid
                        reset();
                    }
                }
                if (keepCalData)
                {
                    if (MultiZoneRanging)
                    {
                        writeMzCalData();
                    }
                    else
                    {
                        writeSingleZoneCalData();
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

        }

        public void writeNullXTalkCalData()
        {
            m_calData.resetXTalkCalData();
            m_api.setXTalkCalData(m_calData);
        }

        /// <summary>
        /// Back up all .cal files to .bak files
        /// </summary>
        public void BackupAndDeleteFile(string srcFilePath)
        {
            // Backup all the cal file by deleting existing .bak files, and renaming the .cal to .bak files
            string backupFilePath = srcFilePath + ".bak";
            // Any old backup is deleted first, because File.Move throws when the destination
            // already exists.
            if (System.IO.File.Exists(backupFilePath))
                System.IO.File.Delete(backupFilePath);
            if (System.IO.File.Exists(srcFilePath))
            {
                System.IO.File.Move(srcFilePath, backupFilePath);
            }
        }

        public bool keepCalFileUserPrompt(FileLoadInfo fileLoadInfo)
        {
            bool keepCal = true;
            if (m_dispatcher != null && m_keepCalDataUserPromptDel != null)
            {
                // The prompt delegate runs on the dispatcher thread and blocks this thread until
                // the user answers. With no dispatcher or delegate registered, the data is kept.
                keepCal = m_dispatcher.Invoke(() => m_keepCalDataUserPromptDel(fileLoadInfo),
                    DispatcherPriority.Input);
            }
            return keepCal;
        }

        /// <summary>
        /// This method used the loaded cal data, and writes it to the vl53l0x device
        /// </summary>
        private void writeSingleZoneCalData()
        {
            try
            {
                m_api.enableDebug();

                // Set refspad registers for SPAD manufacturing process variation
                if (m_refSpadCalState == CalState.LoadFromFile)
                {
                    m_api.setRefSpadEnables(m_calData);
                    m_refSpadCalState = CalState.ManualCal;
                }

                // XTalk is mm per sec
                if (m_xTalkCalState == CalState.LoadFromFile)
                {
                    m_api.setXTalkCalData(m_calData);
                    m_xTalkCalState = CalState.ManualCal;
                }

                // Offset is platforms distance error to barrett box
                if (m_offsetCalState == CalState.LoadFromFile)
                {
                    m_api.setOffsetCalData(m_calData);
                    m_offsetCalState = CalState.ManualCal;
                }

                m_api.disableDebug();

                // Once latest cal data has been set to the sensor, we are entitled to clear the cal loaded state
                // so no other file can override it
                m_calDataLoaded = false;
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }


        public void readCalData()
        {
            try
            {
                m_api.enableDebug();

                m_api.getRefSpadEnables(ref m_calData);
                m_api.getXTalkCalData(ref m_calData);
                m_api.getOffsetCalData(ref m_calData);
                m_api.getRetSpadEnables(ref m_calData);

                m_api.disableDebug();
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// This method used the loaded cal data, and writes it to the vl53l0x device
        /// </summary>
        public void writeMzCalData()
        {
            try
            {
                // We could just call the sub funcitons as the API handles errors, but the code
                // does deal with error codes atm, so leaving in this fashion
                m_api.enableDebug();

                // Set refspad registers for SPAD manufacturing process variation
                if (m_refSpadCalState == CalState.LoadFromFile)
                {
                    m_api.setRefSpadEnables(m_calData);
                    m_refSpadCalState = CalState.ManualCal;
                }

                // XTalk is mm per sec
                if (m_xTalkCalState == CalState.LoadFromFile)
                {
                    m_api.setXTalkCalData(m_calData);
                    m_xTalkCalState = CalState.ManualCal;
                }

                // Offset is platforms distance error to barrett box
                if (m_mzOffsetCalState == CalState.LoadFromFile)
                {
                    m_api.setMzOffsetCalData(m_calData);
                    m_mzOffsetCalState = CalState.ManualCal;
                }

                m_api.disableDebug();

                // Once latest cal data has been set to the sensor, we are entitled to clear the cal loaded state
                // so no other file can override it
                m_calDataLoaded = false;
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

        }

        public void readMzCalData()
        {
            try
            {
                m_api.enableDebug();

                m_api.getRefSpadEnables(ref m_calData);
                m_api.getXTalkCalData(ref m_calData);
                m_api.getMzOffsetCalData(ref m_calData);

                m_api.disableDebug();
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }
        

        /// <summary>
        /// Convenience method to simplify CalData read and writes
        /// </summary>
        public bool MultiZoneRanging
        {
            get
            {
                return m_rangeSettings.RangingMode.getVal() == RangingMode.MultiZone;
            }
        }
        /// <summary>
        /// Read the Smudge Detection configuration from the VL53L0X device
        /// </summary>
        public void readSmudgeDetection()
        {
            m_api.getXTalkCalData(ref m_calData);
        }



        public void setTuningParameter(int tuningID, int tuningValue)
        {
            try
            {
                bool tuningApplied = false;
                m_api.setTuningParameter(tuningID, tuningValue, out tuningApplied, true);
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// True when the ranging mode is low power autonomous (sigma-delta calibration)
        /// </summary>
        public bool SigmaDeltaCal
        {
            get
            {
                return m_rangeSettings.RangingMode.getVal() == RangingMode.LowPowerAutonomous;
            }
        }

        /// <summary>
        /// This method determines the overall calibration state (for UI purposes),
        /// based on the individual CalStates
        /// </summary>
        public OverallCalState SystemCalState
        {
            get
            {
                OverallCalState overallCalState = OverallCalState.NoCalibration;
                
                // The first branch needs offset, ref SPAD and xtalk all done; the xtalk override
                // stands in for a finished xtalk calibration. In sigma-delta mode that full set is
                // reported as XTalkCalibrated, not OffsetCalibrated.
                if ((getOffsetCalState() == CalState.AutoCal || getOffsetCalState() == CalState.ManualCal) &&
                    (m_refSpadCalState == CalState.AutoCal || m_refSpadCalState == CalState.ManualCal) &&
                    (m_xTalkCalState == CalState.AutoCal || m_xTalkCalState == CalState.ManualCal || m_xTalkCalOverride.getVal()))
                {
                    if (SigmaDeltaCal)
                    {
                        overallCalState = OverallCalState.XTalkCalibrated;
                    }
                    else
                    {
                        overallCalState = OverallCalState.OffsetCalibrated;
                    }
                }
                else if (!SigmaDeltaCal &&
                        (m_refSpadCalState == CalState.AutoCal || m_refSpadCalState == CalState.ManualCal) &&
                        (m_xTalkCalState == CalState.AutoCal || m_xTalkCalState == CalState.ManualCal || m_xTalkCalOverride.getVal()))
                {
                    overallCalState = OverallCalState.XTalkCalibrated;
                }
                else if (SigmaDeltaCal &&
                        (m_refSpadCalState == CalState.AutoCal || m_refSpadCalState == CalState.ManualCal) &&
                        (m_offsetCalState == CalState.AutoCal || m_offsetCalState == CalState.ManualCal))
                {
                    overallCalState = OverallCalState.OffsetCalibrated;
                }
                else 
                {
                    // With none of the combined conditions met, the state falls back to
                    // RefSpadCalibrated or NoCalibration. Disconnected is never returned here.
                    if (m_refSpadCalState == CalState.AutoCal || m_refSpadCalState == CalState.ManualCal)
                    {
                        overallCalState = OverallCalState.RefSpadCalibrated;
                    }
                    else
                    {
                        overallCalState = OverallCalState.NoCalibration;
                    }
         
                }
                return overallCalState;
            }
        }
        /// <summary>
        /// helper method for above - determines whether we want mz vs single zone cal state
        /// </summary>
        private CalState getOffsetCalState()
        {
            if (MultiZoneRanging)
            {
                return MzOffsetCalState;
            }
            return OffsetCalState;
        }



        /// <summary>
        /// This boolean is dependent on the individual cal states, as well as the spadStatus
        /// </summary>
        public bool Calibrating
        {
            get
            {
                bool calibrating = false;
                CalState state = getOffsetCalState();
                if (state == CalState.Calibrating ||
                    m_refSpadCalState == CalState.Calibrating ||
                    m_xTalkCalState == CalState.Calibrating)
                {
                    calibrating = true;
                }
                return calibrating;
            }
        }
        /// <summary>
        /// Gets Offset cal state
        /// </summary>
        public CalState OffsetCalState
        {
            get 
            { 
                return m_offsetCalState; 
            }
            set 
            { 
                m_offsetCalState = value;
                // In sigma-delta mode offset and xtalk are calibrated together, so starting offset
                // calibration also clears xtalk.
                if (m_offsetCalState == CalState.Calibrating && SigmaDeltaCal)
                {
                    m_xTalkCalState = CalState.NotCalibrated;
                }
            }
        }
        /// <summary>
        /// Gets/Sets state of Multi-zone offset calibration
        /// </summary>
        public CalState MzOffsetCalState
        {
            get
            {
                return m_mzOffsetCalState;
            }
            set
            {
                m_mzOffsetCalState = value;
                if (m_mzOffsetCalState == CalState.Calibrating && SigmaDeltaCal)
                {
                    m_xTalkCalState = CalState.NotCalibrated;
                }
            }
        }
        public CalState XTalkCalState
        {
            get
            {
                // The override makes xtalk read as AutoCal while the stored state stays unchanged;
                // getXTalkCalState() returns the stored value.
                if (m_xTalkCalOverride.getVal())
                {
                    return CalState.AutoCal;
                }
                return m_xTalkCalState;
            }
            set
            {
                m_xTalkCalState = value;
                
                // Setting xtalk to Calibrating outside sigma-delta mode clears both offset states,
                // matching what performXTalkAutoCal does.
                if (m_xTalkCalState == CalState.Calibrating && !SigmaDeltaCal)
                {
                    m_offsetCalState = CalState.NotCalibrated;
                    m_mzOffsetCalState = CalState.NotCalibrated;
                }
            }
        }

        /// <summary>
        /// Used to store/retrieve state in dictionary
        /// </summary>
        public CalState getXTalkCalState()
        {
            return m_xTalkCalState;
        }
        /// <summary>
        /// Used to store/retrieve state in dictionary
        /// </summary>
        public void setXTalkCalState(CalState data)
        {
            m_xTalkCalState = data;
        }
        public CalState RefSpadCalState
        {
            get
            {
                return m_refSpadCalState;
            }
            set
            {
                m_refSpadCalState = value;
                // RefSpadCalibration requires the barrier to be OUT so offset and xtalk cal
                // states are now invalid
                if (m_refSpadCalState == CalState.Calibrating)
                {
                    m_offsetCalState = CalState.NotCalibrated;
                    m_mzOffsetCalState = CalState.NotCalibrated;
                    m_xTalkCalState = CalState.NotCalibrated;
                }
            }
        }

        /// <summary>
        /// Used to store/retrieve state in dictionary
        /// </summary>
        public CalState getRefSpadCalState()
        {
            return m_refSpadCalState;
        }
        /// <summary>
        /// Used to store/retrieve state in dictionary
        /// </summary>
        public void setRefSpadCalState(CalState data)
        {
            m_refSpadCalState = data;
        }

        /// <summary>
        /// Write all three (xtalk/offset/refspad) to disk
        /// </summary>
        public void save(string deviceId)
        {
            if (MultiZoneRanging)
            {
                m_calData.saveMz(deviceId, m_rangeSettings.RoiMode.getVal(), m_rangeSettings.VL53L1Device.getVal());
            }
            else
            {
                m_calData.save(deviceId,
                m_rangeSettings.RangingMode.getVal(),
                m_rangeSettings.VL53L1Device.getVal(),
                getRoi());
            }
            // File info is refreshed after the write so that later prompts and checks see the file
            // just saved; the calibration just made stays in m_calData.
            updateCalFileInfo();
        }

        /// <summary>
        /// Used to test whether we have updated UI from a file load
        /// Windows app needs all it's GUI updates to be made on the GUI thread, so the load
        /// process is split into two processes: 1) The file load, and 2) update GUI actions. 
        /// onUpdateView() calls the GUI updates, if calDataLoaded is true.
        /// </summary>
        public bool CalDataLoaded
        {
            get { return m_calDataLoaded; }
        }
        /// <summary>
        /// If the file as finished loading, but we have not yet called back the GUI thread for the updates, it shows loading = true.
        /// </summary>
        public bool CalDataLoading
        {
            get { return m_calDataLoading; }
        }


        

      
        public void updateCalFileInfo()
        {
            // A new CalibrationData is used so the current calibration data is left untouched.
            CalibrationData cd = new CalibrationData();

            cd.checkExistingCalFiles();
            cd.loadFileInfo();
        }

        public void deleteMarkedFiles()
        {
            m_calData.deleteMarkedFiles();
            updateCalFileInfo();
        }
    }
}
