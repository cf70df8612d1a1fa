using System;

namespace Utilities
{
    /// <summary>
    /// Setting class providing override functionality as well as device initial state as default
    /// or setting default based state.
    /// </summary>
    public class Setting<TDataType>
    {
        /// <summary>
        /// Delegate type for calling the command set method.
        /// </summary>
        public delegate void SetDelegate(TDataType value);

        /// <summary>
        /// Delegate type for calling the command get method.
        /// </summary>
        public delegate TDataType GetDelegate();

        /// <summary>
        /// Command delegate used to configure a setting.
        /// </summary>
        protected SetDelegate m_setFunc;
        /// <summary>
        /// Command delegate used to update a cached representation of a setting (via getVal()) if it can
        /// be updated outside the control of the API. E.g. Group 20 system status.
        /// </summary>
        protected GetDelegate m_getFunc;

        /// <summary>
        /// Setting is pending until applied.
        /// </summary>
        protected TDataType m_pendingVal;

        /// <summary>
        /// This is the setting we will use instead of the default setting. Default storage for the override function.
        /// </summary>
        protected TDataType m_storedVal;

        /// <summary>
        /// This is used to store the actual value that is applied. Assumes that the sensor only configures what its told to. Way to 
        /// store device state without having to independently access the device.
        /// </summary>
        protected TDataType m_appliedVal;

        /// <summary>
        /// Used to restore the setting back to the default value (Selected by overrideDflt(bool overrideDflt)).
        /// </summary>
        protected TDataType m_default;

        /// <summary>
        /// Instructs that override function to configure based on the stored value (setVal(TDataType)) instead of the default value.
        /// </summary>
        protected bool m_overrideDflt = false;

        /// <summary>
        /// The stored value has been updated and is pending being written to the sensor.
        /// </summary>
        protected bool m_pending = false;

        /// <summary>
        /// Instructs how setting will behave when overring a sensor's initial default configuration. 
        /// OVERRIDE_ALWAYS: Allows override at any stage unlike other modes that need reset.
        /// PRESERVE_DEVICE_INITIAL_STATE: When overridden, sensors will always override back to 'm_storedVal' from device initial state.
        /// FORCE_DFLT_SETTING: Overrides always override back to fixed default when overridden and 'm_storedVal' is pushed at the same time.
        /// </summary>
        protected Mode m_mode = Mode.PRESERVE_DEVICE_INITIAL_STATE;
        public enum Mode
        {
            OVERRIDE_ALWAYS,
            PRESERVE_DEVICE_INITIAL_STATE,
            FORCE_DFLT_SETTING,
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="setFunc"> Command delegate used to configure a setting.</param>
        /// <param name="getFunc"> Command delegate used to update a cached representation of a setting (via getVal()) if it can
        /// be updated outside the control of the API. E.g. Group 20 system status.</param>
        /// <param name="dfltValue"> Default value. Passed as argument because of incomplete ObjsectSetting Open source declaration.</param>
        public Setting( SetDelegate setFunc, GetDelegate getFunc, TDataType dfltValue,  Mode mode = Mode.PRESERVE_DEVICE_INITIAL_STATE)
        {
            m_setFunc = setFunc;
            m_getFunc = getFunc;
            m_default = dfltValue;
            // Starts equal to the default so that an override enabled before any setVal() call
            // pushes the default rather than an unset value.
            m_storedVal = m_default;
            m_mode = mode;

            // Virtual call from the base constructor: a derived override runs before the derived
            // constructor body, so it may only touch base fields.
            initialiseData(dfltValue);

            // Modes act once at construction: OVERRIDE_ALWAYS only flags the override and writes
            // nothing, while FORCE_DFLT_SETTING writes the default to the device straight away.
            if (m_mode == Mode.OVERRIDE_ALWAYS)
            {
                m_overrideDflt = true;
            }
            else if (m_mode == Mode.FORCE_DFLT_SETTING)
            {
                // Calls the virtual overrideDflt, so a derived override runs here before the
                // derived constructor body has set its own fields.
                overrideDflt(false);
            }
        }

        /// <summary>
        /// Replaces both delegates together; passing null for either makes the later getVal() or
        /// apply() calls fail.
        /// </summary>
        public void SetCmdDelegates(SetDelegate setFunc, GetDelegate getFunc)
        {
            m_setFunc = setFunc;
            m_getFunc = getFunc;
        }

        /// <summary>
        /// Sets all properties to designated state.
        /// </summary>
        /// <param name="dfltValue"> Default value. Passed as argument because of incomplete ObjsectSetting Open source declaration.</param>
        protected virtual void initialiseData(TDataType dfltValue)
        {
            m_default = dfltValue;
        }

        /// <summary>
        /// Stage desired value to something other than the devices current value.
        /// </summary>
        /// <param name="val"> Target value.</param>
        public virtual void setVal(TDataType val)
        {
            try
            {
                // While overriding, a new value goes straight to the device; otherwise it is only
                // remembered and is pushed when the override is enabled.
                if (m_overrideDflt)
                {
                    m_pendingVal = val;
                    m_pending = true;

                    apply();
                }
                else
                {
                    m_storedVal = val;  // Value affected until val overriden.
                }
            }
            catch (Exception e)
            {
                // Rewraps as a plain Exception carrying only the message, so the original
                // exception type and stack trace are lost to callers.
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Sets the default value.
        /// </summary>
        public void setDefault(TDataType val)
        { 
            m_default = val;
        }

        /// <summary>
        /// Returns the default value.
        /// </summary>
        public virtual TDataType getDefault()
        {
            return m_default;
        }

        public Mode OverrideMode
        {
            get 
            { 
                return m_mode;
            }
            set 
            {
                m_mode = value;
            }
        }

        /// <summary>
        /// This function should be called to reset the default based on sensor properties.
        /// </summary>
        public virtual void synchroniseDefault()
        {
            // Reads the device through the get delegate, so this needs a live getter; the default,
            // pending and applied values all become that reading.
            m_default = getVal();
            m_pendingVal = m_default;
            m_appliedVal = m_default;
            // Clears the override flag without writing to the device, because the device already
            // holds the value just read.
            m_overrideDflt = false;
        }

        /// <summary>
        /// Returns device Object data.
        /// </summary>
        /// <returns></returns>
        public virtual TDataType getVal()
        {
            return m_getFunc();
        }

        /// <summary>
        /// Block application to device and stage desired value to be applied when call is made to apply().
        /// </summary>
        /// <param name="overrideDflt"></param>
        public virtual void overrideDflt(bool overrideDflt)
        {
            try
            {
                // In OVERRIDE_ALWAYS the argument is ignored: the call always re-applies the last
                // applied value as the override.
                if (m_mode == Mode.OVERRIDE_ALWAYS)
                {
                    overrideDflt = true;
                    m_storedVal = m_appliedVal; // Load stored val
                }

                if (overrideDflt)
                {
                    m_pendingVal = m_storedVal;
                }
                else 
                { 
                    m_pendingVal = m_default;
                    // Only when leaving an active override is the applied value saved, so that
                    // re-enabling restores it; calling with false twice keeps the first saved
                    // value.
                    if (m_overrideDflt)
                    {
                        storeAppliedOverrideVal();
                    }
                }

                // The flag and pending state are set before apply(); if the setter throws, the
                // flag stays changed and the value remains pending.
                m_overrideDflt = overrideDflt;
                m_pending = true;

                apply();
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Returns stored value.
        /// </summary>
        /// <returns></returns>
        public virtual TDataType overrideVal()
        {
            TDataType temp = m_storedVal;
            // While overriding, reports what was actually written to the device rather than the
            // staged stored value.
            if (m_overrideDflt)
            {
                temp = m_appliedVal;
            }
            return temp;
        }

        /// <summary>
        /// Extracts the applied value from the control link structure and writes it to the m_storedVal.
        /// </summary>
        protected virtual void storeAppliedOverrideVal()
        {
            m_storedVal = m_appliedVal;
        }

        /// <summary>
        /// Clear override and store applied properties.
        /// </summary>
        public void reset()
        {
            // overrideDflt(false) already stores the applied value when an override was active;
            // the second store here also covers the case where none was, copying the default just
            // applied.
            overrideDflt(false);
            storeAppliedOverrideVal();
        }

        /// <summary>
        /// Value redirected until cleared with reset().
        /// </summary>
        public bool OverrideDflt { get { return m_overrideDflt; } set { m_overrideDflt = value; } }

        public bool Pending { get { return m_pending; } set { m_pending = value; } }

        public TDataType Default { get { return m_default; } set { m_default = value; } }

        /// <summary>
        /// Call function handle.
        /// </summary>
        public virtual void reApply()
        {
            try
            {
                // Resends the last applied value without changing any state, for example after the
                // device has been reset externally.
                m_setFunc(m_appliedVal);
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }

        /// <summary>
        /// Apply desired value to the device.
        /// </summary>
        protected virtual void apply()
        {
            try
            {
                // Writes only when a value is staged, so repeated calls do not reach the device
                // again.
                if (m_pending)
                {
                    m_setFunc(m_pendingVal);
                    // Cleared and recorded only after the setter returns; a throwing setter leaves
                    // the value pending and the applied value unchanged.
                    m_pending = false;
                    m_appliedVal = m_pendingVal;
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }
    }
}
