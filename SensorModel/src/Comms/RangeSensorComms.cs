/*
 * Wraps the native range-sensor comms library through P/Invoke. initialise lists the devices and
 * opens the first reported ID, fini closes the link, and the other methods read the EVK firmware
 * version and set or read the I2C bus speed. A nonzero native return counts as failure, and the
 * error text is then fetched into the shared m_errorTxt buffer. Only initialise turns a failure
 * into a thrown CommsError; the other methods keep the text but do not report it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text;
using Utilities;

namespace Comms
{

    /// <summary>
    /// wrapper class to simplify use and handling of the native RangeSensorComms class interface
    /// </summary>
    public class RangeSensorComms
    {
        #region imports

        /// <summary>
        /// Capacity of m_errorTxt, which is handed to the native error-text call as its output
        /// buffer.
        /// </summary>
        private const int cErrorStrLen = 256;

        /// <summary>
        /// Each regulator is a single bit, so values can be OR'ed together; All (0x0F) is the OR of
        /// all four.
        /// </summary>
        public enum Regulator {VddVcsel = 0x0001, VddSensor = 0x0002, Dvdd = 0x0004, IoDvdd = 0x0008, All = 0x000F, None = 0x0000};
        public enum RegulatorState {Disable = 0x00, Enable = 0x01}

        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Enum_Devices(UInt32 dwDeviceIDArraySize, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] pcDeviceIDArray, ref uint pdwNumDevicesFound);
        
        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Set_I2C_Bus_Speed(UInt32 dwI2cBusSpeed); // where dwI2cBusSpeed is 100, 400, 1000, 3400 (kHz)
        
        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Get_I2C_Bus_Speed(ref UInt16 dwI2cBusSpeed); // dwI2cBusSpeed is returned speed in kHz.

         /// <summary>
         /// The StringBuilder array is marshalled as an array of ANSI string pointers.
         /// </summary>
         [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Init_V2W8(UInt32 dwCamID, UInt32  argc, 
                                            [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPStr)] StringBuilder [] argv); // array of strings
 

        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Fini_V2W8();

        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Get_Error_Text([MarshalAs(UnmanagedType.LPStr)] StringBuilder strDisplay);

        [DllImport("RANGING_SENSOR_COMMS.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint RANGING_SENSOR_COMMS_Read_EVK_Firmware_Version([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] pcValues, UInt32 dwBufferSize);
        #endregion imports

        /// <summary>
        /// Two bytes are requested into a new two-byte array, so dwByteCount must match the array
        /// length.
        /// </summary>
        public void readEvkFwVersion(out Byte[] data)
        {
            UInt32 dwByteCount = 2;
            data = new Byte[2];

            UInt32 ret_value = RANGING_SENSOR_COMMS_Read_EVK_Firmware_Version(data, dwByteCount);
            if (ret_value != 0)
            {
                RANGING_SENSOR_COMMS_Get_Error_Text(m_errorTxt);
            }

        }

        public void initialise()
        {
            UInt32 argc = 1;
            UInt32 pdwNumDevicesFound = 0;
            UInt32 ret_value;

            try
            {
                byte[] deviceIDArray = new byte[4];
                StringBuilder[] argv = new StringBuilder[argc];

                // The size passed, 4, matches deviceIDArray, and the first byte of that array is
                // later used as the device ID.
                ret_value = RANGING_SENSOR_COMMS_Enum_Devices(4, deviceIDArray, ref pdwNumDevicesFound);
                if (ret_value != 0)
                {
                    RANGING_SENSOR_COMMS_Get_Error_Text(m_errorTxt);
                    // Concatenating the StringBuilder calls its ToString, so the message carries
                    // the native error text.
                    throw new CommsError(ErrorCode.DeviceConfigFail, "RangeSensorComms::init():" + m_errorTxt);
                }

                ret_value = RANGING_SENSOR_COMMS_Init_V2W8(deviceIDArray[0], 0, argv);
                if (ret_value != 0)
                {
                    RANGING_SENSOR_COMMS_Get_Error_Text(m_errorTxt);
                    throw new CommsError(ErrorCode.DeviceConfigFail, "RangeSensorComms::init():" + m_errorTxt);
                }
                m_initialised = true;

            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace, and because it comes before the
                // assignment, m_initialised stays false on failure.
                throw;
            }
        }

        public void fini()
        {
            UInt32 ret_value = RANGING_SENSOR_COMMS_Fini_V2W8();
            if (ret_value != 0)
            {
                RANGING_SENSOR_COMMS_Get_Error_Text(m_errorTxt);
            }
            // Cleared even when the native fini reports an error.
            m_initialised = false;
        }

        public void setI2cSpeed(int speed)
        {
            // The cast wraps negative values, so -1 becomes 4294967295.
            UInt32 ret_value = RANGING_SENSOR_COMMS_Set_I2C_Bus_Speed((UInt32) speed);
            if (ret_value != 0)
            {

            }
            
        }
        public int getI2cSpeed()
        {
            UInt16 dwI2cBusSpeed = 0;
            UInt32 ret_value = RANGING_SENSOR_COMMS_Get_I2C_Bus_Speed(ref dwI2cBusSpeed);
            if (ret_value != 0)
            {

            }
            // The native speed is 16 bits wide, so it always fits in an int. It stays 0 if the
            // native call writes nothing.
            return (int)dwI2cBusSpeed;

        }

        #region interface
        /// <summary>
        /// The setter ignores its value, so only initialise and fini change this state.
        /// </summary>
        public bool Initialised { 
            get{return m_initialised;}
            set{}
        }
        #endregion interface

        #region private data
        private bool m_initialised = false;
        
        /// <summary>
        /// One buffer is reused by every failing call, and each fetch overwrites the previous text.
        /// </summary>
        private StringBuilder m_errorTxt = new StringBuilder(cErrorStrLen);
        #endregion private data
    
    }
}
