/*
 * Setting for ICreateable types: the default passed in is replaced by the object its Create()
 * returns, and an applied override is saved as a Create() result instead of the applied reference.
 */
namespace Utilities
{
    public class ObjectSetting<TDataType>: Setting<TDataType> where TDataType : ICreateable<TDataType>
    {
        public ObjectSetting(SetDelegate setFunc, GetDelegate getFunc, TDataType dfltValue, Mode mode = Mode.PRESERVE_DEVICE_INITIAL_STATE) : 
            base(setFunc, getFunc, dfltValue, mode)
        {
        }

        protected override void initialiseData(TDataType dfltValue)
        {
            // This runs inside the base constructor after it assigns m_default and m_storedVal, so
            // these assignments replace them.
            m_default = dfltValue.Create();
            m_pendingVal = m_default;
            m_storedVal = m_default;
            m_appliedVal = m_default;
        }

        protected override void storeAppliedOverrideVal()
        {
            m_storedVal = m_appliedVal.Create();
        }
    }
}
