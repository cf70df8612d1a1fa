using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace SensorModel
{
    /// <summary>
    /// State data information for the serial comms state machine.
    /// </summary>
    [Serializable]
    public class SerialCommsStateData {
        //store properties as members for use with binary serialization
        //no other good reason for this.
        string m_deviceId; //< Device id of the device we are likely to connect to
        string m_comPort; //< Com port nr that device was last discovered on

        /// <summary>
        /// Starts with empty strings rather than null so serialized output always has both values.
        /// </summary>
        public SerialCommsStateData() {
            DeviceId = "";
            ComPort = "";
        }

        public SerialCommsStateData(string devId, string comPort) {
            DeviceId = devId;
            ComPort = comPort;
        }

        //use simple properties when using xml serialization
        //can't serialize readonly properties!
        public string DeviceId { get => m_deviceId; set => m_deviceId = value; }
        /// <summary>
        /// Both properties need public setters because serializers cannot fill read-only
        /// properties; they wrap the fields so binary serialization, which stores fields, sees the
        /// same data.
        /// </summary>
        public string ComPort { get => m_comPort; set => m_comPort = value; }
    }

    /// <summary>
    /// Data for ewok comport device ie device on given com port
    /// </summary>
    class DeviceData {
        /// <summary>
        /// Pairs a COM port with the plug-and-play id of the device found on it; neither value is
        /// checked.
        /// </summary>
        public DeviceData(string comPort, string pnpId) {
            ComPort = comPort;
            PnpID = pnpId;
        }
        public string ComPort { get; set; }
        public string PnpID { get; set; }
    }

}
