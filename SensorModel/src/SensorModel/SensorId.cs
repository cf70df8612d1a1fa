using System;
using Utilities;

namespace SensorModel
{
    /// <summary>
    /// Class holding the id details of a VL53L1 device.
    /// Could be extended to support any unique part id
    /// </summary>
    public class SensorId
    {
        /// <summary>
        /// Enum for the various cuts/versions of sensor parts supported
        /// </summary>
        public enum CutId
        {
            Cut1_00, ///<At the moment we are only a single cut VL53L1
        }

        /// <summary>
        /// Static, so every SensorId instance and SensorSystem share one name; constructing a
        /// SensorId with different flags changes it for all of them.
        /// </summary>
        private static string m_deviceName = "VL53L1";
        private const string cDeviceNameEwokPlus25 = "VL53L1";
        private const string cDeviceNameEwokPlus25Nucleo = "VL53L1";
        private const string cDeviceNameEwokPlus25X = "VL53L1X";
        private API.SensorApi m_vl53l1Api;
        private API.VL53L1_SERIAL_COMMS_DLL.VL53L1_DeviceInfo m_deviceInfo;
        private string m_deviceTypeStr = "TBC";
        private string m_deviceRevStr = "TBC";
        private string m_apiVersionStr = "TBC";
        private string m_fwVersionStr = "N/A";
        private CutId m_cut = CutId.Cut1_00;
        private bool m_nucleo = false;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="vl53l1Api">reference to device comms API</param>
        public SensorId(API.SensorApi vl53l1Api, bool nucleo = false, bool vl53l1x = false)
        {
            m_vl53l1Api = vl53l1Api;
            m_nucleo = nucleo;

            // binding ewok device type to Nucleo, but no Nucleo support for Ewok 1
            if (m_nucleo)
            {
                // Only the X variant gets a distinct name; every other combination resolves to the
                // same base name.
                if (vl53l1x)
                {
                    m_deviceName = cDeviceNameEwokPlus25X;
                }
                else
                {
                    m_deviceName = cDeviceNameEwokPlus25Nucleo;
                }
            }

            // Runs even when nucleo is false, so the API always receives the current shared name.
            m_vl53l1Api.DeviceName = m_deviceName;
        }


        public string PartId 
        {
            get
            {
                // Always empty; use PartIdStr for the formatted unique id.
                return "";
            }    
        }

        public static string DeviceName
        {
            get
            {
                return m_deviceName;
            }
            set
            {
                m_deviceName = value;
            }
        }

        /// <summary>
        /// Derived from the shared device name, e.g. "VL53L1X" gives "VL53L1X-EVK"; assignments are
        /// ignored.
        /// </summary>
        public static string AppName
        {
            get
            {
                return m_deviceName + "-EVK";
            }
            set
            {                
            }
        }


        public static string deviceName()
        {
            return m_deviceName;
        }

        /// <summary>
        /// Gets the device type as returned in the identification registers.
        /// </summary>
        public string DeviceTypeStr
        {
            get
            {
                return m_deviceTypeStr;
            }
        }

        /// <summary>
        /// Gets the device revision as returned in the identification registers.
        /// </summary>
        public string DeviceRevStr
        {
            get
            {
                return m_deviceRevStr;
            }
        }


        /// <summary>
        /// Gets the api version as returned in the api.
        /// </summary>
        public string ApiVersionStr
        {
            get
            {
                return m_apiVersionStr;   
            }
        }

        /// <summary>
        /// Gets the FW version as returned in the api.
        /// </summary>
        public string FwVersionStr
        {
            get
            {
                return m_fwVersionStr;
            }
        }

        /// <summary>
        /// Gets the unique device id as a human readable formatted string
        /// </summary>
        public string PartIdStr
        {
            // Each field is shown as at least two uppercase hex digits, e.g. wafer 10, x 3, y 255
            // give "0A:03:FF". Before readId succeeds all three are zero.
            get
            {
                return string.Format("{0:X2}:{1:X2}:{2:X2}",
                               m_deviceInfo.wafer,
                               m_deviceInfo.xVal,
                               m_deviceInfo.yVal);
            }
        }

        /// <summary>
        /// Gets the Cut ID for the sensor
        /// </summary>
        public CutId Cut
        {
            get
            {
                return m_cut;
            }
        }

        /// <summary>
        /// Reads the device id, i.e. UPI and device details
        /// Also reads API version string.
        /// </summary>
        public void readId()
        {
            try
            {            
                m_apiVersionStr = m_vl53l1Api.versionInfo();
                m_fwVersionStr = m_vl53l1Api.fwVersionInfo();
                m_vl53l1Api.deviceId(ref m_deviceInfo);
                m_deviceTypeStr = string.Format("{0:X2}", m_deviceInfo.moduleType);
                m_deviceRevStr = string.Format("{0:X2}", m_deviceInfo.revisionId);

                // Only one cut exists, so the cut is set unconditionally rather than read from the
                // device.
                m_cut = CutId.Cut1_00;
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + e.Message);
            }
        }

        /// <summary>
        /// Cheap liveness check: a single version query that throws if comms are lost, also
        /// refreshing the API version string.
        /// </summary>
        public void ping()
        {
            try
            {            
                m_apiVersionStr = m_vl53l1Api.versionInfo();
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + e.Message);
            }
        }
    }
}
