/*
 * Extends Setting with upper and lower limits and a default, each of which can be a fixed value or
 * a delegate polled on every read. Two constructors take fixed limits and two take limit
 * delegates; separately, the default is either a value or a delegate, which is called once to feed
 * the base constructor and again on each getDefault(). The override path matches the base class,
 * except that restoring the default goes through getDefault(), so a delegate-backed default is
 * re-read before it is applied.
 */
using System;

namespace Utilities
{
    public class NumericSetting<TDataType> : Setting<TDataType> where TDataType : IComparable<TDataType>
    {
        private TDataType m_max;
        private TDataType m_min;
        private GetDelegate m_getMaxLimitFunc;
        private GetDelegate m_getMinLimitFunc;
        private GetDelegate m_getDefaultFunc;
        /// <summary>
        /// Both flags start false and are set only in the constructor bodies, which run after the
        /// base constructor, so when the base constructor calls overrideDflt(false) in
        /// FORCE_DFLT_SETTING mode, getDefault() returns the value passed to base and does not call
        /// the delegate.
        /// </summary>
        private bool m_dynamicLimits = false;
        private bool m_dynamicDflt = false;

        public NumericSetting(TDataType max, TDataType min, TDataType dfltVal, SetDelegate setFunc, GetDelegate getFunc, Mode mode = Mode.FORCE_DFLT_SETTING) : 
            base(setFunc, getFunc, dfltVal, mode) 
        {
            m_max = max;
            m_min = min;
        }

        public NumericSetting(GetDelegate getMaxFunc, GetDelegate getMinFunc, TDataType dfltVal, SetDelegate setFunc, GetDelegate getFunc, Mode mode = Mode.FORCE_DFLT_SETTING) :
             base(setFunc, getFunc, dfltVal, mode)
        {
            m_getMaxLimitFunc = getMaxFunc;
            m_getMinLimitFunc = getMinFunc;
            m_dynamicLimits = true;
        }

        public NumericSetting(GetDelegate getMaxFunc, GetDelegate getMinFunc, GetDelegate dfltValFunc, SetDelegate setFunc, GetDelegate getFunc, Mode mode = Mode.FORCE_DFLT_SETTING) :
            base(setFunc, getFunc, dfltValFunc(), mode)
        {
            m_getMaxLimitFunc = getMaxFunc;
            m_getMinLimitFunc = getMinFunc;
            m_getDefaultFunc = dfltValFunc;
            m_dynamicLimits = true;
            m_dynamicDflt = true;
        }

        public NumericSetting(TDataType max, TDataType min, GetDelegate dfltValFunc, SetDelegate setFunc, GetDelegate getFunc, Mode mode = Mode.FORCE_DFLT_SETTING) :
            base(setFunc, getFunc, dfltValFunc(), mode) 
        {
            m_max = max;
            m_min = min;
            m_getDefaultFunc = dfltValFunc;
            m_dynamicDflt = true;
        }

        public TDataType UpperLimit 
        {
            // With dynamic limits each read calls the delegate and caches the result in m_max, so
            // a value written through the setter is replaced on the next read.
            get 
            {
                if (m_dynamicLimits)
                {
                    m_max = m_getMaxLimitFunc();
                }
                return m_max;
            }
            set
            { 
                m_max = value;
            }
        }

        public TDataType LowerLimit
        {
            get
            {
                if (m_dynamicLimits)
                {
                    m_min = m_getMinLimitFunc();
                }
                return m_min;
            }
            set
            {
                m_min = value;
            }
        }

        public override TDataType getDefault()
        {
            // With a delegate default, each call overwrites m_default, so the Default property
            // then returns the last polled value.
            if (m_dynamicDflt)
            {
                m_default = m_getDefaultFunc();
            }
            return m_default;
        }

        public override void overrideDflt(bool overrideDflt)
        {
            try
            {
                // In OVERRIDE_ALWAYS mode the argument is ignored and the applied value becomes
                // the stored value, so the call re-applies the current device value.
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
                    m_pendingVal = getDefault();
                    if (m_overrideDflt)
                    {
                        storeAppliedOverrideVal();
                    }
                }

                m_overrideDflt = overrideDflt;
                m_pending = true;

                apply();
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
        }
    }
}
