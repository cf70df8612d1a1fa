/*
 * Builds readable messages for communication failures by choosing a text from the error code and
 * the arguments given to each constructor, and stores it in m_msg from the Error base. A
 * constructor that gets an error code it does not handle assigns no message of its own.
 */
using System;
using Utilities;

namespace Comms
{
    #region commands

    class CommsError : Error<ErrorCode>
    {

        /// <summary>
        /// Only DeviceConfigFail gets a fixed text here.
        /// </summary>
        public CommsError(ErrorCode errorCode)
            : base(errorCode)
        {
            if (errorCode == ErrorCode.DeviceConfigFail)
            {
                m_msg = "I2cDev::Device Config Failed\n";
            }
        }
        public CommsError(ErrorCode errorCode, String msg)
            : base(errorCode)
        {
            m_msg = msg;
        }
        /// <summary>
        /// For DeviceOpenFail, the native return value is appended in decimal.
        /// </summary>
        public CommsError(ErrorCode errorCode, int arg)
            : base(errorCode)
        {
            if (errorCode == ErrorCode.DeviceOpenFail)
            {
                m_msg = "I2cDev::Open Failed, returned :" + arg;
            }
        }

        /// <summary>
        /// arg1 is the device address, formatted in hex, and arg2 is the return code, in decimal.
        /// The "X2" format pads to at least two upper-case digits, so 5 gives "05" and 0x1FF gives
        /// "1FF".
        /// </summary>
        public CommsError(ErrorCode errorCode, UInt32 arg1, UInt32 arg2)
            : base(errorCode)
        {
            switch (errorCode)
            {
                case ErrorCode.WriteFail:
                    m_msg = "I2cDev::Write Failed, Addr: 0x" + arg1.ToString("X2") + ", rtn :" + arg2;
                    break;
                case ErrorCode.WriteOffsetFail:
                    m_msg = "I2cDev::Write Offset Failed, Addr:" + arg1.ToString("X2") + ", rtn :" + arg2;
                    break;
                case ErrorCode.ReadFail:
                    m_msg = "I2cDev::Read Failed, Addr:" + arg1.ToString("X2") + ", rtn :" + arg2;
                    break;
            }
        }


        #region implemented

        public virtual void outputMsg()
        {
        }
        #endregion
    }

    public class CommsInterface
    {
        public void initialise()
        {
        }

        public void fini()
        {
            
        }



        #region interface
        public bool Initialised
        {
            get { return true; }
            set { }
        }
        #endregion
    }

    #endregion commands

}
