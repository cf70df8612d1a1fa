using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Comms
{
    /// <summary>
    /// Interface Class for Nucleo Utility processors
    /// </summary>
    public class NucleoUtility
    {

        /// <summary>
        /// The native object is created once here and freed by the finalizer, so each instance owns
        /// exactly one native handle.
        /// </summary>
        public NucleoUtility()
        {
            //create the underlaying native object
            m_pNativeObject = createNucleoUtil();

            // This local copy is filled with NUL padding and then dropped; m_boardInfo is not
            // touched here.
            NucleoBoardInfo boardInfo = new NucleoBoardInfo();
          
            // The padding lengths match the SizeConst of the fields they fill.
            boardInfo.DevPath = new string('\0', cMaxPath); // NucUtil Dev enum path + unique dev Id
            boardInfo.EnumUniqueId = new string('\0', cSerialStrLen); // unique device ident
        }
        /// <summary>
        /// Runs on the finalizer thread; the handle is zeroed after disposal so a second pass would
        /// not free it again.
        /// </summary>
        ~NucleoUtility()
        {
            if (m_pNativeObject != IntPtr.Zero)
            {
                disposeNucleoUtil(m_pNativeObject);
                m_pNativeObject = IntPtr.Zero;
            }
        }


        #region Struct and enum

        /// <summary>
        /// structure for returning board info from Nucleo serial NucleoUtility
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NucleoBoardInfo
        {
            /// <summary>
            /// Fixed-size inline buffers; Unicode CharSet makes each character two bytes, and the
            /// lengths must match the native struct layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = cMaxPath)] 
            public string DevPath;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = cSerialStrLen)] 
            public string EnumUniqueId; 
            /// <summary>
            /// Explicit sizes here fix the field widths the native side expects: 4, 1, 1, 1, 2 and
            /// 2 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)] 
            public uint DeviceId;
            [MarshalAs(UnmanagedType.U1)] 
            public byte Major_Ver;
            [MarshalAs(UnmanagedType.U1)] 
            public byte Jtag_Ver; 
            [MarshalAs(UnmanagedType.U1)] 
            public byte Swim_Ver;
            [MarshalAs(UnmanagedType.U2)] 
            public ushort VID;
            [MarshalAs(UnmanagedType.U2)] 
            public ushort PID;
        }
        #endregion

        #region dll

        [DllImport("NucleoUtility.dll", 
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern int TestFunction(ref NucleoBoardInfo deviceInfo);

        // FUNCTION: createNucleoUtil()
        // create new instance of NucleoUtility class
        // RETURN: pointer to new Object
        // THROW : NONE!
        [DllImport("NucleoUtility.dll", 
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr createNucleoUtil();

        // FUNCTION: disposeNucleoUtil()
        // destuctour for wrapper function to delete instance of the native NucleoUtil class
        // RETURN: NONE!
        // THROW : NONE!
        [DllImport("NucleoUtility.dll", 
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern void disposeNucleoUtil(IntPtr pNucUtilObj);

        // FUNCTION: connectNucleo()
        // connect to a specific Nucleo identified by the pnpDevID string
        // RETURN: int -> Error type
        // THROW : NONE!
        [DllImport("NucleoUtility.dll",
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern int connectNucleo(IntPtr pNucUtilObj, 
                                               string pnpDevID);

        // FUNCTION: disconnectNucleo()
        // disconnect from currently connected Nucleo
        // RETURN: int -> Error tpye
        // THROW : NONE!
        [DllImport("NucleoUtility.dll", 
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern int disconnectNucleo(IntPtr pNucUtilObj);

        // FUNCTION: getNucleoBoardInfo()
        // reads the board info of the Nucleo identified by the pnpDevID string
        // RETURN: int -> Error type, board info in deviceInfo
        // THROW : NONE!
        [DllImport("NucleoUtility.dll",
                        CallingConvention = CallingConvention.Cdecl)]
        public static extern int getNucleoBoardInfo(IntPtr pNucUtilObj,
                                                    ref NucleoBoardInfo deviceInfo,
                                                    string pnpDevID);

#endregion dll

        #region constants

        /// <summary>
        /// Constant defining the maximum length of a device path
        /// </summary>
        public int MaxPath
        {
            // Read-only in effect: the setter discards any assigned value.
            get { return cMaxPath; }
            set { }
        }
        /// <summary>
        /// Matches the Windows MAX_PATH length of 260 characters.
        /// </summary>
        const int cMaxPath = 260;
        /// <summary>
        /// Constant defining the maximum length of the device serial number
        /// </summary>
        public int SerialStrLen
        {
            get { return cSerialStrLen; }
            set { }
        }
        const int cSerialStrLen = 32;
        /// <summary>
        /// Constant defining an OK return value 
        /// </summary>
        const UInt32 cRetValOk = 0;

        #endregion constants

        #region private data

        /// <summary>
        /// pointer to native object that provides actual implementation of functionality
        /// </summary>
        private IntPtr m_pNativeObject;

        /// <summary>
        /// Structure to hold board information for API methods that require it
        /// </summary>
        private NucleoBoardInfo m_boardInfo;

        /// <summary>
        /// Static lock, so native calls are serialised across every instance, not only within one.
        /// </summary>
        private static object m_locker = new object();

        #endregion


        #region properties
        /// <summary>
        /// property to access the Nucleo Device Information
        /// </summary>
        public NucleoBoardInfo BoardInfo
        {
            // Holds the result of the last successful GetBoardInfo; before that call it is a
            // default struct with null strings.
            get { return m_boardInfo; }
            set { }
        }
        #endregion
        #region method

        /// <summary>
        // FUNCTION: connect()
        /// Connect NucleoBoard.
        /// </summary>
        public void Connect(String pnpDevID)
        {
            int rtnValue = 0;

            try
            {
				// The native call and the return check both run under the shared lock.
				lock (m_locker)
				{  
                    rtnValue = connectNucleo(m_pNativeObject, pnpDevID);
                    if (rtnValue != cRetValOk)
                    {
                        // Caught just below and wrapped again, so callers see the device ID plus
                        // this text.
                        throw new Exception("connect::Failed");
                    }
				}
            }
            catch (Exception e)
            {
                // Any exception, including marshalling errors, is rethrown as a plain Exception;
                // the original stack trace is not kept as an inner exception.
                throw new Exception(string.Format("NucleoUtility:Connect({0}) Failed:{1}", pnpDevID, e.Message));
            }
        } 
      
        /// <summary>
        /// disconnect NucleoBoard.
        /// </summary>
        public void Disconnect()
        {
            int rtnValue = 0;
            try
            {
				lock (m_locker)
				{  
                    // Needs no device ID; it acts on whatever board the native object has
                    // connected.
                    rtnValue = disconnectNucleo(m_pNativeObject);
                    if (rtnValue != cRetValOk)
                    {
                        throw new Exception("disconnect::Failed");
                    }
				}
            }
            catch (Exception e)
            {
                throw new Exception("disconnect::Failed : " + e.Message);
            }
        }
       


        /// <summary>
        /// NucleBoard::getBoardInfo.
        /// </summary>
        public NucleoBoardInfo GetBoardInfo(String pnpDevID)
        {
            int rtnValue = 0;
            try
            {
				lock (m_locker)
				{  
                    // The native side fills m_boardInfo directly, so a failed call may still leave
                    // partial data in the field.
                    rtnValue = getNucleoBoardInfo(m_pNativeObject, ref m_boardInfo, pnpDevID);
                    if (rtnValue != cRetValOk)
                    {
                        throw new Exception("getDeviceInfo::Failed");
                    }
				}
            }
            catch (Exception e)
            {
                throw new Exception("getDeviceInfo::Failed : " + e.Message);
            }

            // Returns a copy of the struct, since it is a value type.
            return (m_boardInfo);
        } 
        #endregion  method
    }
}
