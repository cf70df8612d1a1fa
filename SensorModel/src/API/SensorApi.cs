using System;
using System.Diagnostics;
using System.Collections.Generic;

using static API.VL53L1_SERIAL_COMMS_DLL;
using Utilities;


namespace API
{
    /// <summary>
    /// Abstract class defining the methods and properties required to control the sensor
    /// </summary>
    public abstract class SensorApi
    {
        #region Constants
        /// <summary>
        /// The cI2cCommsSpeedKhz is the speed of i2c communications in kHz.  The default is 400 and is a read only constant
        /// </summary>
        protected const ushort cI2cCommsSpeedKhz = 400;

        /// <summary>
        /// The cSpiCommsSpeed is the speed of spi communications in kHz.  It is a read only constant
        /// </summary>
        protected const ushort cSpiCommsSpeedKhz = 0;

        /// <summary>
        /// Default buffer length for strings exchanged with the device layer.
        /// </summary>
        protected const int cDfltStrLen = 256;

        /// <summary>
        /// The cSpadEnablesRegisterCount is the read only constant for reference spads enables register count
        /// </summary>
        protected const int cSpadEnablesRegisterCount = 32;

        /// <summary>
        /// The cMmPerCm is the read only constant used to convert mm into cm
        /// </summary>
        protected const float cMmPerCm = 10f;

        /// <summary>
        /// The cUsPerMs is the read only constant used to convert us into ms
        /// </summary>
        protected const float cUsPerMs = 1000f;

        /// <summary>
        /// The cMsPerSec is the read only constant used for calculating frequency from elapsed time in ms
        /// </summary>
        protected const float cMsPerSec = 1000f;

        /// <summary>
        /// Converts between mega and kilo units, e.g. 2.5 Mcps / 1000 gives 0.0025 kilo-units in
        /// the other direction, or 2.5 * 1000 = 2500 kcps.
        /// </summary>
        protected const float cKiloPerMega = 1000f;

        /// <summary>
        /// The cUnitsPerKilo is the read only constant used to convert kcps into cps
        /// </summary>
        protected const float cUnitsPerKilo = 1000f;

        /// <summary>
        /// The cUmPerCm is the read only constant used to convert cm into um
        /// </summary>
        protected const float cUmPerCm = 10000f;

        /// <summary>
        /// The cUmPerMm is the read only constant used to convert mm into um
        /// </summary>
        protected const float cUmPerMm = 1000f;


        /// <summary>
        /// The cDeviceStrLen is the read only constant for device name string length
        /// </summary>
        protected const int cDeviceStrLen = 32;

        /// <summary>
        /// The cFreqFilterSamples is the read constatn specifying the number of samples to be averaged for frequency display
        /// </summary>
        protected const int cFreqFilterSamples = 5;
        #endregion

        #region Properties
        /// <summary>
        /// The CommsInitialised is the readonly Boolean property to true if communications have been initialised
        /// </summary>
        public abstract bool CommsInitialised { get; }

        /// <summary>
        /// The CommsInitMsg is the read only string property indicated the communications status
        /// </summary>
        public abstract string CommsInitMsg { get; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the connection to the device; when resetDevice is true the implementation may
        /// reset the sensor while doing so.
        /// </summary>
        public abstract void initialiseComms(bool resetDevice = false);

        /// <summary>
        /// Releases the connection opened by initialiseComms.
        /// </summary>
        public abstract void closeComms();


        /// <summary>
        /// Generates a power up off and on to temporarily disable a device.  This should revert the state of the device to "powered up with boot code loaded."  Typically used during intialisation in case "initialise communications" has failed on a previous close
        /// </summary>
        public abstract void cyclePower();

        /// <summary>
        /// Gets the API version
        /// </summary>
        /// <returns>the version information as a tring</returns>
        public abstract string versionInfo();

        /// <summary>
        /// Gets the Firmware version
        /// </summary>
        /// <returns>the version information as a tring</returns>
        public abstract string fwVersionInfo();
        #endregion

        #region Attributes
        /// <summary>
        /// The m_i2cSpeed is the speed of i2c communications in kHz.  The default is 400.
        /// </summary>
        protected int m_i2cSpeed = cI2cCommsSpeedKhz;

        /// <summary>
        /// The m_i2cEnabled represents the i2c mode state
        /// </summary>
        protected bool m_i2cEnabled = false;

        /// <summary>
        /// The m_ranging represents the ranging state
        /// </summary>
        protected bool m_ranging = false;

        /// <summary>
        /// The m_commsInitialised is a static boolean indicating whether communications have been initialised
        /// </summary>
        protected static bool m_commsInitialised = false;

        /// <summary>
        /// The m_stopWatch is a general stop watch that can be real by a timing any code
        /// </summary>
        protected Stopwatch m_stopWatch;

        /// <summary>
        /// The m_cycleTimes is the record of recent cycle time values in ticks
        /// </summary>
        protected DataFilter m_cycleTimes;

        /// <summary>
        /// The m_deviceName is the name of the device
        /// </summary>
        protected string m_deviceName;

        // To determine wether we can use the calibration / Device detection code.
        public enum DeviceDetectState
        {
            /// <summary>
            /// Values match those listed for DeviceDetectStatus: 0 not detected, 1 detected, -1
            /// undetermined.
            /// </summary>
            SensorNotDetected = 0,
            SensorDetected = 1,
            Other = -1
        };

        /// <summary>
        /// Starts as Other until a derived driver has run detection.
        /// </summary>
        protected DeviceDetectState m_deviceDetectStatus = DeviceDetectState.Other;
        #endregion

        #region Properties

        /// <summary>
        /// The DeviceDetectStatus is a readonly property to provide the status of the device detection
        /// It queries the firmware regsiter and will return an enumeration:
        /// 0 : Not Detected / Not Available.
        /// 1 : Device Detected, so Calibration can be considered.
        /// -1 : Undetermined.
        /// </summary>
        public DeviceDetectState DeviceDetectStatus
        {
            get { return m_deviceDetectStatus; }
        }


        /// <summary>
        /// The Ranging is a Read-Only property In Range Mode
        /// It will return a Boolean to indicate mode.
        /// True  : Ranging Mode
        /// False : Not Ranging Mode
        /// </summary>
        public bool Ranging
        {
            get { return m_ranging; }
        }
 
        /// <summary>
        /// The DeviceName is the define name for the device
        /// </summary>
        public string DeviceName { get { return m_deviceName; } set { m_deviceName = value; } }

        /// <summary>
        /// The I2cCommsSpeedKhz is a readonly property to indicate communications speed
        /// </summary>
        public static int I2cCommsSpeedKhz { get { return cI2cCommsSpeedKhz; } }

        #endregion
        #region abstract

        /// <summary>
        /// The I2cEnabled is a property to identify if the sensors I2C mode state is on or off
        /// </summary>
        public abstract bool I2cEnabled { get; set; }

        /// <summary>
        /// The reset method is an abstract method for device HW specific reset
        /// </summary>
        public abstract void reset();

        /// <summary>
        /// The pingDevice is an abstract method for device communication testing
        /// </summary>
        public abstract void pingDevice();

        /// <summary>
        /// The setActiveSensor() virtual method can override the member to perform sensor specific actions
        /// </summary>
        public abstract void setActiveSensor();

        /// <summary>
        /// The activeSensor() method returns selected sensor
        /// </summary>
        public abstract VL53L1Device activeSensor();

        /// <summary>
        /// Fills the supplied device information structure from the connected device.
        /// </summary>
        public abstract void deviceId(ref VL53L1_SERIAL_COMMS_DLL.VL53L1_DeviceInfo deviceInfo);

        /// <summary>
        /// The testRefSpadCharacters is an abstract method that obtains the spad characteristics 
        /// </summary>
        public abstract void testRefSpadCharacters();


        /// <summary>
        /// Calibration methods return results in calData and a result code in calStatus; both are
        /// passed by ref so the implementation writes into the caller's objects.
        /// </summary>
        public abstract void performXTalkCalibration(ref CalibrationData calData, ref int calStatus);

        public abstract void performRefSpadCalibration(ref CalibrationData calData, ref int calStatus);

        public abstract void setCalibrationData(CalibrationData calData);

        /// <summary>
        /// Returns the measured crosstalk value, giving up after timeout_ms milliseconds.
        /// </summary>
        public abstract float performXTalkMeasurement(int timeout_ms);

        /// <summary>
        /// calDist is the known target distance used as the reference for the offset calibration.
        /// </summary>
        public abstract void performOffsetCalibration(ref CalibrationData calData, float calDist, ref int calStatus);

        /// <summary>
        /// The set*CalData and setRefSpadEnables methods write stored calibration values to the
        /// device; the get* methods read them back into calData.
        /// </summary>
        public abstract void setRefSpadEnables(CalibrationData calData);

        public abstract void setOffsetCalData(CalibrationData calData);

        public abstract void setMzOffsetCalData(CalibrationData calData);

        public abstract void setXTalkCalData(CalibrationData calData);

        /// <summary>
        /// changed reports whether the stored value differed; force asks for the value to be taken
        /// even when unchanged. Changes take effect through applyTuningParametersIfChanged.
        /// </summary>
        public abstract void setTuningParameter(int tuningID, int tuningValue, out bool changed, bool force=false);

        public abstract void getRefSpadEnables(ref CalibrationData calData);

        public abstract void getRetSpadEnables(ref CalibrationData calData);

        public abstract void getOffsetCalData(ref CalibrationData calData);

        public abstract void getMzOffsetCalData(ref CalibrationData calData);

        public abstract void getXTalkCalData(ref CalibrationData calData);

        public abstract void applyTuningParametersIfChanged();

        public abstract void enableDebug();

        public abstract void disableDebug();

        /// <summary>
        /// testBegin, insertTestMsg and testEnd mark a named test section and messages within the
        /// debug trace.
        /// </summary>
        public abstract void testBegin(string testId);

        public abstract void insertTestMsg(string msg);

        public abstract void testEnd();

        /// <summary>
        /// Initialise settings to match device state.
        /// </summary>
        public abstract void initialiseRanging();

        /// <summary>
        /// Ends the ranging started after initialiseRanging; the Ranging property reflects
        /// m_ranging.
        /// </summary>
        public abstract void stopRanging();

        /// <summary>
        /// The readRange method reads range information from the device
        /// </summary>
        /// <param name="rangeData">the list containing the range information</param>
        /// <param name="newData">a boolean that when true indicates the data is new</param>
        /// <param name="status">the status of the read</param>
        public abstract void readRange(ref List<RangeData> rangeData, out bool newData, out Utility.Status status);

        /// <summary>
        /// Bar-mode counterpart of readRange; newData is ref rather than out, so the caller must
        /// initialise it.
        /// </summary>
        public abstract void readBarRange(ref BarRangeData barRangeData, ref bool newData);

        public abstract void readTuningParametersFromDevice();

        /// <summary>
        /// An empty filename leaves the choice of trace output to the implementation.
        /// </summary>
        public abstract void TraceConfig(bool enable, string filename = "");

        #endregion Abstract

        #region Constructor

        /// <summary>
        /// Constructor to initialise the sensor.
        /// </summary>
        protected SensorApi()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Hook for final cleanup; does nothing unless a derived class overrides it.
        /// </summary>
        public virtual void fini()
        {

        }

        #endregion
        /// <summary>
        /// Applies the driver's settings; derived classes decide what that covers.
        /// </summary>
        public abstract void initialiseSettings();
    }
}
