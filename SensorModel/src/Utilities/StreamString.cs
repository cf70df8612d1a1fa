using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Threading;


namespace Utilities
{
    // Defines the data protocol for StreamString communications 
    public class StreamString
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ioStream">Communication stream</param>
        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
            // UnicodeEncoding is UTF-16 little-endian, two bytes per character for most text, so
            // "AB" travels as 4 payload bytes. Both ends must decode with the same encoding.
            streamEncoding = new UnicodeEncoding();
        }
        
        /// <summary>
        /// Receive string
        /// </summary>
        /// <returns>string</returns>
        public string ReadString()
        {
            string inString = "";
            int len = 0;

            // Strings are prepended with a two byte length -- first byte is high byte, second is low byte
            len = ioStream.ReadByte() * 256;
            // The length prefix is big-endian. A 300-byte payload arrives as 0x01 then 0x2C,
            // giving 1*256 + 44.
            len += ioStream.ReadByte();
            byte[] bytes = new byte[len];
            int read = 0;
            while (read < len)
            {
                int n = ioStream.Read(bytes, read, len - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            inString = streamEncoding.GetString(bytes, 0, read);
            return inString;
        }

        /// <summary>
        /// Transmist string
        /// </summary>
        /// <param name="outString">string to send</param>
        /// <returns>Length of string sent, including the prepended 2 byte length</returns>
        public int WriteString(string outString)
        {
            int retBytes = 0;

            try
            {
                byte[] outBytes = streamEncoding.GetBytes(outString);
                int len = outBytes.Length;
                if (len > UInt16.MaxValue)
                {
                    len = (int)UInt16.MaxValue;
                }
                // The length is capped at 65535 so it fits the two-byte prefix. It is written high
                // byte first, the order ReadString expects.
                ioStream.WriteByte((byte)(len / 256));
                ioStream.WriteByte((byte)(len & 255));
                ioStream.Write(outBytes, 0, len);
                ioStream.Flush();
                retBytes = outBytes.Length + 2;
            }
            catch(Exception e)
            {
                // methodName here yields "StreamString.WriteString():", so the rethrown text reads
                // "StreamString.WriteString(): " followed by the original message.
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return retBytes;
        }
        private Stream ioStream;
        private UnicodeEncoding streamEncoding;      
    }
}
