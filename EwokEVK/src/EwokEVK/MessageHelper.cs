using System;
using System.Runtime.InteropServices;

namespace EwokEVK
{
    /// <summary>
    /// Window-message data: a string passed to the program by another process.
    /// </summary>
    public class MessageHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
    }
}
