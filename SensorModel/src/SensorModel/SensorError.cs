using System.Runtime.Serialization.Formatters.Binary;
// Disable warning about unused private fields.  There are some about fields reserved for future use.
#pragma warning disable 0169

namespace SensorModel {
    /// <summary>
    /// Base class for sensor error codes.
    /// </summary>
    internal class SensorError
               : Utilities.Error<SensorModel.ErrorCode>
    {
        /// <summary>
        /// Carries only the error code; the message stays at whatever the base class gives it.
        /// </summary>
        public SensorError(SensorModel.ErrorCode errorCode)
            : base(errorCode)
        {
        }

        /// <summary>
        /// Stores a caller-supplied message alongside the code in the base class's message field.
        /// </summary>
        public SensorError(SensorModel.ErrorCode errorCode, string msg)
            : base(errorCode)
        {
            m_msg = msg;
        }
    }
}
