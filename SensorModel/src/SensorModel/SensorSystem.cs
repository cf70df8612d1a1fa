using System;
using System.Collections.Generic;
using Utilities;
using System.Diagnostics;

namespace SensorModel {

    /// <summary>
    /// System class which switches between actual and RUN hardware
    /// if the actual hardware is not being used.
    /// </summary>
        public class SensorSystem {
            private static SensorSystem m_sensorSystemCache = null;
            private static object m_locker = new object();
            private bool m_offline = true;
            private bool m_initialised = false;
            private bool m_resetting = false;
            private RangeSensor m_rangeSensorRef;
            private RangeSensor1_0 m_rangeSensor1_0;
            private SensorId m_sensorId1_0;
            private SensorId m_sensorIdRef;
            private API.SensorApi m_apiRef;
            private API.VL53L1_NucleoApi m_vl53l1NucleoApi;
            private Stopwatch m_stopWatch;
            private Utilities.DebugLog m_debugLog;
            private Comms.NucleoUtility.NucleoBoardInfo m_nucleoInfo;
            private bool m_nucleo = true;
            private bool m_bluetooth = false;
            private bool m_multiSensor = true;
            private bool m_vl53l1x = true;
            private bool m_quavilor = false;
            private bool m_facialRecognition = false;
            private bool m_oneClickRefXTalkCal = true;

            private bool m_ewokBar = false;

            private Heatmap m_heatmap;
            private API.TuningParamReader m_tuningParamReader;

            /// <summary>
            /// Instantiate the singleton system object
            /// </summary>
            /// <returns>The singleton system object</returns>
            public static SensorSystem GetSensorSystem() {
                // block other threads, not strictly necessary, though
                // as this method is only exposed by a singleton.
                lock (m_locker) {
                    // The lock makes creation happen at most once even if two threads race here;
                    // the returned instance is shared.
                    if (m_sensorSystemCache == null) {
                        m_sensorSystemCache = new SensorSystem();
                    }
                }
                return m_sensorSystemCache;
            }
            /// <summary>
            /// Create a sensor system instance.
            /// This should only really be called once.
            /// </summary>
            private SensorSystem() {

                try {
                    m_debugLog = Utilities.DebugLog.GetDebugLog("");
                    m_debugLog.writeLine(Utilities.Utility.methodName());

                    //Prepare the timer ready for sensor use
                    m_stopWatch = new System.Diagnostics.Stopwatch();
                    // m_nucleo is initialised true, so this branch always runs and every
                    // API-dependent field is set here; later members dereference them without null
                    // checks.
                    if (m_nucleo) { //clones
                        m_debugLog.writeLine(string.Format("{0}:Create VL53L1NucleoApi", Utilities.Utility.methodName()));
                        m_vl53l1NucleoApi = new API.VL53L1_NucleoApi(SensorId.DeviceName, m_bluetooth, m_ewokBar, m_vl53l1x);
                        m_apiRef = m_vl53l1NucleoApi; //ewok api
                        m_sensorId1_0 = new SensorId(m_vl53l1NucleoApi, m_nucleo, m_vl53l1x);
                        m_rangeSensor1_0 = new RangeSensor1_0(m_vl53l1NucleoApi, m_sensorId1_0, m_stopWatch, m_vl53l1x);
                    } 
                    else {
 
                    }
                    //change this default depending on device bar or not
                    // for 1.0 sensor system always go to range defaults
                    m_rangeSensorRef = m_rangeSensor1_0;
                    m_sensorIdRef = m_sensorId1_0;

                    // The heatmap shares the range sensor's settings object, so changes to one are
                    // seen by the other.
                    m_heatmap = new Heatmap(m_rangeSensor1_0.rangeSettings());

                    m_tuningParamReader = API.TuningParamReader.getTuningParamReader();

                    // nullify all nucleo info to indicate no board yet available
                    if (m_nucleo) { //clones
                        m_nucleoInfo = new Comms.NucleoUtility.NucleoBoardInfo();
                    }
         
                }
                catch (Exception e) {
                    //flag to indicate still offline
                    //ie no batwing/onewire
                    m_initialised = false;
                    m_offline = true;
                    // The API may be null if construction failed before it was created, hence the
                    // checks before cleanup.
                    if (m_apiRef != null) {
                        m_apiRef.closeComms();
                    }
                    if (m_debugLog != null) {
                        m_debugLog.close();
                    }
                    throw new Exception(Utility.methodName() + e.Message);
                }
            }

            /// <summary>
            /// Try and re-establish comms with device by
            /// requesting re-detection of serial device and trying to perform
            /// some I2c transactions
            /// </summary>
            public void detectDevice() {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                try {
                    // Skipped while a reset is in progress so polling does not reopen comms
                    // mid-reset.
                    if (!m_resetting && !m_ewokBar) {
                        // Only a full reconnect when offline with comms down; otherwise ping and, if
                        // still offline, bring the device back online; a failed ping drops back to
                        // offline via the catch.
                        if (m_offline && !m_apiRef.CommsInitialised) {
                            m_apiRef.initialiseComms(false);
                            if (m_apiRef.CommsInitialised) { //if serial device detected in operational mode, goonline
                                initialiseDevice();
                                m_sensorIdRef.readId();
                                // Set online last, only after comms, initialisation and id read
                                // all succeeded.
                                m_offline = false;
                            }
                        }
                        else {
                            m_sensorIdRef.ping();
                            if (m_offline) {
                                initialiseDevice();
                                m_sensorIdRef.readId();
                                m_offline = false;
                            }
                        }
                    }
                    if (m_ewokBar) {
                        m_offline = false;
                    }
                }

                catch (Exception) {
                    m_initialised = false;
                    m_offline = true;
                    m_apiRef.closeComms();
                    //device detect polled, so don't print comms specific error messages here.
                }
            }

            public string CommsInitMsg {
                get {
                    return m_apiRef.CommsInitMsg;
                }
            }

            private void instantiateSensor() {
                // deprecated
                // choice is made and instantiated a_priori in the constructor
                m_debugLog.writeLine(Utilities.Utility.methodName());
            }


            /// <summary>
            /// Gets the offline indication
            /// </summary>
            public bool Offline {
                get {
                    return m_offline;
                }
                set {
                    m_offline = value;
                }
            }

            /// <summary>
            /// Initialise device, set online mode and attempt to read device id
            /// and store its id details.  
            /// </summary>
            private void initialiseDevice() {
                try {
                    m_debugLog.writeLine(Utilities.Utility.methodName());

                    bool newDevice = false;
                    // Id is read only for a device not yet initialised; the flag is cleared on
                    // every failure path so the next connect rereads it.
                    if (!m_initialised) {
                        newDevice = true;
                        m_sensorIdRef.readId();
                    }
                    if (newDevice) {
                        m_initialised = true;
                    }

                    initialiseSettings();
                }
                catch (Exception e) {
                    m_initialised = false;
                    m_offline = true;
                    m_apiRef.closeComms();
                    throw new Exception(Utility.methodName() + e.Message);
                }
            }
            /// <summary>
            /// Initialise setting values not stored in a singleton
            /// to their defaults.
            /// </summary>
            private void initialiseSettings() {
                try {
                    m_debugLog.writeLine(Utilities.Utility.methodName());
                    // no longer using 'single' instance settings, so initialise not needed.        
                }
                catch (Exception e) {
                    throw new Exception(Utility.methodName() + e.Message);
                }
            }


        /// <summary>
        /// Erase the stored settings
        /// </summary>
        public void eraseStoredSettings() {
            // no longer using 'single' instance settings, eraseStoredSettings no longer relevant
        }

            /// <summary>
            /// Perform a reset of the device
            /// </summary>
            public void reset() {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                try {
                    // Marked offline and resetting first so concurrent detectDevice polls neither
                    // ping nor reconnect during the reset. On success the system stays offline
                    // until detectDevice brings it back.
                    m_resetting = true;
                    m_offline = true;
                    m_apiRef.reset();
                    m_resetting = false;
                }
                catch (Exception e) {
                    m_initialised = false;
                    m_offline = true;
                    m_resetting = false;
                    m_apiRef.closeComms();

                    throw new Exception(Utility.methodName() + e.Message);
                }
            }

            /// <summary>
            /// Perform a hardware reset of the device
            /// </summary>
            public void hwReset() {
                try {
                    m_debugLog.writeLine(Utilities.Utility.methodName());
                    // Only resets a device that is online; when offline this does nothing and does
                    // not throw.
                    if (!m_offline) {
                        reset();
                    }
                }
                catch (Exception e) {
                    throw new Exception(Utility.methodName() + e.Message);
                }
            }
        /// <summary>
        /// Send command to enable/disable the sensor data logging
        /// </summary>
        /// <param name="enabled">True to enable the log</param>
        public void logData(bool enabled, string logFolderPath = null) {

            m_debugLog.writeLine(Utilities.Utility.methodName());
            m_rangeSensorRef.logData(enabled, logFolderPath);
        }
        /// <summary>
        /// Enable/Disable logging of sensor I2C comms
        /// </summary>
        /// <param name="enabled">Pass true to start logging and
        /// false to stop</param>
        public void logI2cData(bool enabled) {
            m_debugLog.writeLine(Utilities.Utility.methodName());
            m_rangeSensorRef.logI2cData(enabled);
        }
        /// <summary>
        /// Check whether the sensor data log control is enabled
        /// </summary>
        public bool LogEnabled {
            get {
                return m_rangeSensorRef.LogEnabled;
            }
        }

        /// <summary>
        /// Check whether the data log is complete or not
        /// </summary>
        public bool LogComplete {
            get {
                return m_rangeSensorRef.LogComplete;
            }
        }

        /// <summary>
        /// Check whether the I2C log control is enabled
        /// </summary>
        public bool i2cLogEnabled() {
            m_debugLog.writeLine(Utilities.Utility.methodName());
            return m_rangeSensorRef.i2cLogEnabled();
        }

        /// <summary>
        /// Perform device initialisation - wrapper for device, default behavior.
        /// </summary>
        public void initialise() {
            m_debugLog.writeLine(Utilities.Utility.methodName());

            //note: if impl changed, also update helper functions above that rely on setting initialisation
            try {
                // Offline calls are silent no-ops; a failure forces offline so detection must
                // reconnect before further use.
                if (!m_offline) {
                    m_rangeSensorRef.initialise();
                }
            }
            catch (Exception e) {
                m_offline = true;
                m_initialised = false;
                throw new Exception(Utilities.Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Perform Shutdown - device operation
        /// </summary>
        public void shutDown() {
            m_debugLog.writeLine(Utilities.Utility.methodName());
            m_rangeSensorRef.shutDown();                     
        }
        /// <summary>
        /// Stop if ranging
        /// </summary>
        public void stopRanging() {
            try {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                if (!m_offline) {
                    m_rangeSensorRef.stop();
                }
            }
            catch (Exception e) {
                m_offline = true;
                m_initialised = false;
                throw new Exception(Utilities.Utility.methodName() + " : " + e.Message);
            }
        }
        /// <summary>
        /// Send command to read range measurement from VL53L1
        /// </summary>
        /// <param name="rangeData">Last data collected from sensor</param>
        /// <param name="newData">Flag indicating whether the sensor has new data</param>
        public void readRange(ref List<API.RangeData> rangeData, out bool newData, out Utility.Status status) {
            try {
                // Outputs are preset so an offline call returns Fail with no new data rather than
                // throwing.
                status = Utility.Status.Fail;
                newData = false;
                m_debugLog.writeLine(Utilities.Utility.methodName());
                if (!m_offline) {
                    m_rangeSensorRef.readRange(ref rangeData, out newData, out status);
                }
            }
            catch (Exception e) {
                // A read failure closes comms as well as marking offline, unlike initialise and
                // stop, which leave comms open.
                m_apiRef.closeComms();
                m_offline = true;
                m_initialised = false;
                throw new Exception(Utilities.Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Send command to read range measurement from VL53L1
        /// </summary>
        /// <param name="rangeData">Last data collected from sensor</param>
        /// <param name="newData">Flag indicating whether the sensor has new data</param>
        public void readBarRange(ref API.BarRangeData rangeData, ref bool newData) {
            try {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                if (!m_offline) {
                    m_rangeSensorRef.readBarRange(ref rangeData, ref newData);
                }
            }
            catch (Exception e) {
                m_apiRef.closeComms();
                m_offline = true;
                m_initialised = false;
                throw new Exception(Utilities.Utility.methodName() + " : " + e.Message);
            }
        }
        /// <summary>
        /// Read model information as a string.
        /// </summary>
        /// <returns>Get the device model identification string</returns>
        public string deviceIdString() {
            return ""; //not supported in this release
        }
        /// <summary>
        /// Send command to clear the range filter history buffers
        /// </summary>
        public void clearFilter() {
            m_rangeSensorRef.clearFilter();
        }

        /// <summary>
        /// Set settings and log settings file path according to sensor variant
        /// </summary>
        public void setActiveSensor() {
            try {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                if (!m_offline) {
                    // Calibration is reloaded only when the active sensor actually changes, keyed
                    // by the current part id string.
                    API.VL53L1_SERIAL_COMMS_DLL.VL53L1Device oldActiveSensor = m_apiRef.activeSensor();
                    m_apiRef.setActiveSensor();
                    // if the sensor type changes then load settings appropriately
                    if (oldActiveSensor != m_apiRef.activeSensor()) {
                        // no longer settings per sensor
                        // all settings are now device generic
                        // but calibration saved per part-id
                        AutoCal.load(m_sensorIdRef.PartIdStr);
                    }
                }
            }
            catch (Exception e) {
                m_offline = true;
                m_initialised = false;
                throw new Exception(Utilities.Utility.methodName() + " : " + e.Message);
            }
        }
        /// <summary>
        /// Check whether the sensor part type of the connected sensor part
        /// is recognised
        /// </summary>
        /// <returns></returns>
        public bool recognisedPart() {
            return true; //no recognition for now
        }

        /// <summary>
        /// Obtain details of sensor id
        /// </summary>
        /// <returns>Sensor details</returns>
        public SensorId sensorId() {
            return m_sensorIdRef;
        }
        #region update_per_sensor_settings
        // update variant afecting setting
        // Returns a reference to the setting in the current selected range or distance object.
        // This reference can then be used to modify and send ui event and command.
        //
        public NumericSetting<int> DisplaySamplesSetting {
            get {
                return currentRangeSettings().DisplaySamples;
            }
        }
        public NumericSetting<int> SmoothSamplesSetting {
            get {
                return currentRangeSettings().SmoothSamples;
            }
        }
        public NumericSetting<int> StatsFilterSizeSetting {
            get {
                return currentRangeSettings().StatsFilterSize;
            }
        }
        public NumericSetting<int> DataLogSamplesSetting {
            get {
                return currentRangeSettings().DataLogSamples;
            }
        }
        public NumericSetting<int> RangeDisplayUpperSetting {
            get {
                return currentRangeSettings().RangeDisplayUpper;
            }
        }
        public NumericSetting<int> RangeDisplayLowerSetting {
            get {
                return currentRangeSettings().RangeDisplayLower;
            }
        }
        public NumericSetting<int> SignalRateDisplayUpperSetting {
            get {
                return currentRangeSettings().SignalRateDisplayUpper;
            }
        }
        public NumericSetting<int> SignalRateDisplayLowerSetting {
            get {
                return currentRangeSettings().SignalRateDisplayLower;
            }
        }
        public Setting<bool> DynamicDataLogSetting {
            get {
                return currentRangeSettings().DynamicDataLog;
            }
        }

        public GeneralSettings generalSettings() {
            return m_rangeSensor1_0.generalSettings();
        }

        /// <summary>
        /// To save setting values, this method can be called
        /// before a module exits.  So that if the module(state machine)
        /// is re-entered later then save will be used.
        /// </summary>
        public void setIdle(bool idle) {
            m_rangeSensorRef.setIdle(idle);
        }

        public bool Idle {
            get {
                return m_rangeSensorRef.Idle;
            }
            set {
            }
        }
        public RangeSettings rangeSettings() {
            return currentRangeSettings();
        }
        public HeatmapSettings heatmapSettings() {
            return m_heatmap.settings();
        }
        public Heatmap heatmap() {
            return m_heatmap;
        }
        /// <summary>
        /// Always reads from the 1.0 range sensor regardless of which sensor the reference field
        /// points at.
        /// </summary>
        private RangeSettings currentRangeSettings() {
            return m_rangeSensor1_0.rangeSettings();
        }

        public RangeSensor RangeSensor {
            get {
                return m_rangeSensorRef;
            }
        }
        #endregion
        #region Misc
        /// <summary>
        /// Finalise sensor system object, cleanup and shut down
        /// </summary>
        public void fini() {
            m_debugLog.writeLine(Utilities.Utility.methodName());
            m_rangeSensorRef.shutDown();
            
            m_apiRef.fini();
            m_debugLog.close();
            m_heatmap.shutDown();
        }
        #endregion

        /// <summary>
        /// Close device specific comms, but maintain load port comms if required
        /// pretty well as stop ranging...
        /// </summary>
        public void closeComms() {
            m_debugLog.writeLine(Utilities.Utility.methodName());
            m_apiRef.closeComms();
            m_initialised = false;
            m_offline = true;
        }
        /// <summary>
        /// Gets and sets information about the ewok board developed from sensor system.
        /// </summary>
        public Comms.NucleoUtility.NucleoBoardInfo NucleoBoardInfo {
            get {
                return m_nucleoInfo;
            }
            set {
                m_nucleoInfo = value;
            }
        }
        public bool NucleoBoard {
            get {
                return m_nucleo;
            }
        }
        public void serialConnected(bool powerCycle) {
            try {
                m_debugLog.writeLine(Utilities.Utility.methodName());
               // Any new connection starts offline; detectDevice performs the actual bring-up.
               m_offline = true;
            }
            catch (Exception) {
                //don't propogate problems here...
                //no device on power up or 'faulty' comm port still result in terminal flooding
                //cannot save when no device to configure.
            }
        }
        public void serialDisconnected() {
            try {
                m_debugLog.writeLine(Utilities.Utility.methodName());
                if (!m_offline) { //don't enter terminal state if we are already offline!
                    m_offline = true;
                }
            }
            catch (Exception) {
                //see above...
            }
            // Unconditional, so the device is offline after this even if logging threw.
            m_offline = true;
        }
        public bool Nucleo {
            get {
                return m_nucleo;
            }
        }
        public bool Bluetooth {
            get {
                return m_bluetooth;
            }
        }
        public bool MultiSensor {
            get {
                return m_multiSensor;
            }

        }
        public bool Vl53l1x {
            get {
                return m_vl53l1x;
            }
        }
        /// <summary>
        /// Check the connect status of the sensor device VL53L1
        /// This is a non-blocking call and so relies on having already
        /// called initialiseComms at some point in order to have obtained
        /// the information required to check the device status.
        /// </summary>
        /// <returns>The current sensor connect status</returns>
        public API.SensorApi.DeviceDetectState DeviceDetectStatus {
            get {
                API.SensorApi.DeviceDetectState curStatus = m_apiRef.DeviceDetectStatus;
                // For a bar board the detect state is forced to detected whenever the system is
                // online, ignoring what the API reports.
                if (m_ewokBar && !m_offline) {
                    curStatus = API.SensorApi.DeviceDetectState.SensorDetected;

                }
                return curStatus;
            }
        }
        #region nucleo_debug_comms_logging
        public void enableNucleoSerialCommLog() { //called from main on startup if enabled in build settings
            if (Nucleo) {   //this is achieved via atomic vcpcomms class
                m_debugLog.writeLine(string.Format("{0}:enable the Necleo Serial Comm log", Utilities.Utility.methodName()));
            }
        }
        public void disableNucleoSerialCommLog() {//called from main FormClosing if enabled in build settings
            if (Nucleo) {
                m_debugLog.writeLine(string.Format("{0}:disable the Necleo Serial Comm log", Utilities.Utility.methodName()));
            }
        }
        #endregion       
        public AutoCalibration AutoCal {
            get {
                return m_rangeSensorRef.AutoCal;
            }
        }
        public SoftSurfaceDetector SoftSurfaceDetector {
            get {
                return m_rangeSensorRef.SoftSurfaceDetector;
            }
        }
        /// <summary>
        /// Check whether sensor new ranging measurement data is available
        /// </summary>
        public void rangeDataUpdate() {       
            // The heatmap is refreshed only in multi-zone mode; in other modes it keeps its last
            // data.
            if (currentRangeSettings().RangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone) { //need this, maybe not read automatically in atomic mulitzone mode
                m_heatmap.update();
            }
        }
        public bool Quavilor {
            get {
                return m_quavilor;
            }
            set {
            }
        }
        public bool FacialRecognition {
            get {
                return m_facialRecognition;
            }
            set {
            }
        }
        public bool OneClickRefXTalkCal {
            get {
                // Available only on the X variant, whatever the stored flag says.
                return m_oneClickRefXTalkCal && Vl53l1x;
            }
            set {
            }
        }
        public bool EwokBar {
            get {
                return m_ewokBar;
            }
            set {
            }
        }
        /// <summary>
        /// Goes directly to the Nucleo API, so it relies on that API having been created in the
        /// constructor.
        /// </summary>
        public void testBegin(string testId) {
            m_vl53l1NucleoApi.testBegin(testId);
        }
        public void insertTestMsg(string message) {
            m_vl53l1NucleoApi.insertTestMsg(message);
        }
        public void testEnd() {
            m_vl53l1NucleoApi.testEnd();
        }
       
    }
}
