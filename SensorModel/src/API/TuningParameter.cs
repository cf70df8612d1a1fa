/*
 * Holds one tuning parameter as a key and integer value pair, built from two ints, from another
 * instance, or from the device's VL53L1_TuningParameter. Both properties can be set, so instances
 * can change after construction.
 */
using static API.VL53L1_SERIAL_COMMS_DLL;
namespace API
{
    /// <summary>
    /// Unified tuning parameters.
    /// </summary>
    public class TuningParameter
    {
        private int m_paramKey;
        private int m_paramValue;

        /// <summary>
        /// Key and value pair as read from the tuning parameter file.
        /// </summary>
        public TuningParameter(int paramKey, int paramValue)
        {
            m_paramKey = paramKey;
            m_paramValue= paramValue;
        }

        /// <summary>
        /// Takes the two values at construction, so later changes to the source instance do not
        /// show here.
        /// </summary>
        public TuningParameter(TuningParameter tuningParameter)
        {
            m_paramKey = tuningParameter.ParamKey;
            m_paramValue= tuningParameter.Value;
        }

        public TuningParameter(VL53L1_TuningParameter deviceTuningParameter)
        {
            m_paramKey = deviceTuningParameter.paramKey;
            m_paramValue = deviceTuningParameter.value;
        }

        public int ParamKey
        {
            get { return m_paramKey; }
            set { m_paramKey = value; }
        }

        public int Value
        {
            get { return m_paramValue; }
            set { m_paramValue = value; }
        }


    }


}
