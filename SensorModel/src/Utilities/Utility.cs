using System;
using System.Threading;
using System.Windows.Threading;
using System.Management;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;

namespace Utilities
{
    public static class Utility
    {
        /// <summary>
        /// Executes some common type checks on data type values.
        /// Currently supports only valutes of data type from underlying algorithms,
        /// not those of application specific such as decimal to stop double-dot, etc.
        /// </summary>

        /// <summary>
        /// Perform a generic type limits checking
        /// </summary>
        /// <typeparam name="TDataType">Desired checking data type</typeparam>
        /// <param name="value">Check the limits of the TDateType</param>
        /// <param name="lower">TDataType lower limit</param>
        /// <param name="upper">TDataType upper limit</param>
        /// <returns> limits checked output limit</returns>
        public static TDataType checkLimits<TDataType>(TDataType value, TDataType lower, TDataType upper)
            where TDataType : IComparable, IComparable<TDataType>
        {
            TDataType ret_val = value;
            // Upper is tested first, so a value above upper returns upper without reaching the
            // lower test.
            if (0 < value.CompareTo(upper))
            {
                ret_val = upper;
            }
            else if (0 > value.CompareTo(lower))
            {
                ret_val = lower;
            }
            return ret_val;
        }

        /// <summary>
        /// Check limits for float value reurns a decimal.
        /// </summary>
        /// <param name="value">value to check</param>
        /// <param name="lower">low limit</param>
        /// <param name="upper">high limit</param>
        /// <returns> value bounded by low and high</returns>
        public static decimal checkLimits(float value, float lower, float upper)
        {
            // The decimal conversion happens before any test. NaN, infinity or a magnitude beyond
            // decimal's range throws OverflowException, even where a bound would otherwise apply.
            decimal ret_val = (decimal)value;
            if (value > upper)
            {
                ret_val = (decimal)upper;
            }
            else if (value < lower)
            {
                ret_val = (decimal)lower;
            }
            return ret_val;
        }

        /// <summary>
        /// Check limits for int value. Specialized from the generic version to 
        /// avoid boxing conversion from int to int.
        /// </summary>
        /// <param name="value">value to check</param>
        /// <param name="lower">low limit</param>
        /// <param name="upper">high limit</param>
        /// <returns> value bounded by low and high</returns>
        public static int checkLimits(int value, int lower, int upper)
        {
            // Calls with int arguments bind to this overload, because C# prefers the non-generic
            // method when both match equally.
            int ret_val = value;
            if (value > upper)
            {
                ret_val = upper;
            }
            else if (value < lower)
            {
                ret_val = lower;
            }
            return ret_val;

        }


        // A null value in the Chip data structure. 
        public static string cNullStr = "";
        public static string cStdErrMsg = "";
        public enum Status
        {
            Okay = 0,
            Fail = -1
        }

        
        /// <summary>
        /// Common errror handling
        /// </summary>
        /// <param name="errMsg"></param>
        public static void commonErrorMsgBox(string title, string errMsg)
        {
            try
            {
                // Any exception from showing the box is swallowed, so reporting an error never
                // raises a second one.
                System.Windows.Forms.MessageBox.Show(errMsg, title);
            }
            catch(Exception)
            {
            }
            return;
        }
        /// <summary>
        /// Round value to nearest roundParam, useful for even number constraints.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="roundParam"></param>
        /// <returns></returns>
        static public int roundToNearest(int val, int roundParam)
        {
            // Integer division does the rounding, and ties go up. With roundParam 2, 7 gives
            // (7+1)/2*2 = 8. With 4, 6 gives 8 and 5 gives 4. A roundParam of 0 throws
            // DivideByZeroException.
            return (val + (roundParam / 2)) / roundParam * roundParam;
        }

        /// <summary>
        /// To find the installation directory.
        /// </summary>
        /// <returns></returns>
        public static string installDir()
        {
            // This is the folder of the assembly holding Utility. It can differ from the entry
            // executable's folder if this library is loaded from elsewhere.
            string executablePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string installDir = System.IO.Path.GetDirectoryName(executablePath);
            return installDir;
        }
        /// <summary>
        /// To find the "Applications Data" directory.
        /// </summary>
        /// <returns></returns>
        public static string appDataDir(string subFolder)
        {
            // This is the per-user local folder. An empty subFolder yields the base folder with a
            // trailing backslash.
            string appDataDir =  Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)  + "\\DalbeRio\\" + subFolder;

            if (!Directory.Exists(appDataDir))
            {
                // CreateDirectory also creates any missing parent folders, so a nested subFolder
                // works.
                Directory.CreateDirectory(appDataDir);
            }
            return appDataDir;
        }
        /// <summary>
        /// Common function to get a ".txt" file
        /// </summary>
        /// <param name="textFile">full path and filename</param>
        /// <param name="path">Directory w/o filename to start looking for txt files</param>
        /// <returns>true if file obtained otherwuse false</returns>
        public static bool getTextFile(ref string textFile, string path, string extension = ".txt")
        {
            // This shows a modal WinForms dialog, so it must be called on an STA thread such as
            // the UI thread.
            bool ret_val = false;
            string sDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Configure open file dialog box
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = extension; // Default file extension
            StringWriter filter = new StringWriter();
            // With ".txt" the filter becomes "(.txt)|*.txt", meaning display text, bar, pattern.
            // The extension must include its leading dot.
            filter.Write("({0})|*{1}", extension, extension);
            dlg.Filter = filter.ToString();
            dlg.InitialDirectory = path;

            // Open textFile dialog box 
            var result = dlg.ShowDialog();
            // Process open textFile dialog box results
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ret_val = true;
                // textFile changes only when the user confirms. On cancel the caller's value is
                // kept.
                textFile = dlg.FileName; //File selected/returned
            }
            return ret_val;
        }

        /// <summary>
        /// Common function to get  one-to-many ".txt" files
        /// </summary>
        /// <param name="textFiles">full path and filename</param>
        /// <param name="path">Directory w/o filename to start looking for txt files</param>
        /// <returns>true if file obtained otherwise false</returns>
        public static bool getTextFiles(ref List<string> textFiles, string path, string extension = ".txt")
        {
            bool ret_val = false;
            string sDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Configure open file dialog box
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = extension; // Default file extension
            StringWriter filter = new StringWriter();
            filter.Write("({0})|*{1}", extension, extension);
            dlg.Filter = filter.ToString();
            dlg.Multiselect = true; // Allow multiple ".txt" files
            dlg.InitialDirectory = path;
            
            // Open textFile dialog box
            var result = dlg.ShowDialog();
            // Process open textFile dialog box results
            if (result == System.Windows.Forms.DialogResult.OK)
            { 
                ret_val = true;
                // The list is cleared only after OK, so cancel keeps its old entries. It must be
                // non-null when the user confirms.
                textFiles.Clear();//Clear any existing entries from the list
                foreach(string s in dlg.FileNames)
                {
                    textFiles.Add(s);
                }
            }
            return ret_val;
        }     

//------------------ Casting utilities below ---------------------
        // Convert from bool to int
        public static int bool2Int(bool boolVal)
        {
            int intVal = 0;
            if(boolVal)
            {
                intVal = 1;
            }
            return intVal;
        }

        // Convert from int to bool
        public static bool int2Bool(int intVal)
        {
            // Every nonzero value maps to true. bool2Int(int2Bool(5)) therefore gives 1, not 5.
            return (intVal == 0) ? false : true;
        }
//------- Utilities following are questionable some as to their coding style ----
        public static bool tryParseAsciiHexBytes(ref uint intVal, char byte1, char byte0)
        {
            NumberStyles style;
            System.Globalization.CultureInfo provider;
            string hexNumber;

            style = NumberStyles.AllowHexSpecifier;
            provider = new System.Globalization.CultureInfo("en-US");
            StringWriter sw = new StringWriter();
            // A char has no hex format, so the X specifier is ignored and each char is written as
            // itself. '1' and 'F' give "1F", which parses to 31.
            sw.Write("{0:X}{1:X}", byte1, byte0);
            hexNumber = sw.ToString();
            uint persistVal;
            // Any non-hex char makes TryParse return false and set persistVal to 0, so intVal is
            // also set to 0 on failure.
            bool retVal = uint.TryParse(hexNumber, style, provider, out persistVal);//This will recast the int as a hex number.
            intVal = persistVal;
            return retVal;
        }

        //===

        public static bool tryParseAsciiHexBytes(ref uint intVal, char byte3, char byte2, char byte1, char byte0)
        {
            NumberStyles style;
            System.Globalization.CultureInfo provider;
            string hexNumber;

            style = NumberStyles.AllowHexSpecifier;
            provider = new System.Globalization.CultureInfo("en-US");
            StringWriter sw = new StringWriter();
            // byte3 is the most significant digit. 'A','B','C','D' give "ABCD", which is 43981.
            sw.Write("{0:X}{1:X}{2:X}{3:X}",byte3, byte2, byte1, byte0);
            hexNumber = sw.ToString();
            uint persistVal;
            bool retVal = uint.TryParse(hexNumber, style, provider, out persistVal);//This will recast the int as a hex number.
            intVal = persistVal;
            return retVal; ;
        }
        //========================
        public class Vector
        {
            private double di;
            private double dj;
            public double X { get { return di; } set { di = value; } }
            /// <summary>
            /// A managed Y member
            /// </summary>
            public double Y { get { return dj; } set { dj = value; } }
            /// <summary>
            /// Direct constructor from 2-D
            /// </summary>
            /// <param name="x">X vector component</param>
            /// <param name="y">Y vector component</param>
            public Vector(double x, double y)
            {
                X = x;
                Y = y;
            }
            /// <summary>
            /// Multi-constructor from points
            /// </summary>
            /// <param name="p1">from point</param>
            /// <param name="p2">to point</param>
            public Vector(Point p1, Point p2)
            {
                // The vector points from p1 to p2. (1,1) to (4,5) gives (3,4), whose magnitude is
                // 5.
                X = p2.X - p1.X;
                Y = p2.Y - p1.Y;
            }
            /// <summary>
            /// Vector summation
            /// </summary>
            /// <param name="v1">One vector to sum</param>
            /// <param name="v2">Other vector to sum</param>
            /// <returns></returns>
            public static Vector operator +(Vector v1, Vector v2)
            {
                return new Vector(v1.X + v2.X, v1.Y + v2.Y);
            }
            /// <summary>
            /// Vector difference
            /// </summary>
            /// <param name="v1">One vector to difference</param>
            /// <param name="v2">Another vector to difference</param>
            /// <returns></returns>
            public static Vector operator -(Vector v1, Vector v2)
            {
                return new Vector(v1.X - v2.X, v1.Y - v2.Y);
            }
            /// <summary>
            /// Vector product
            /// </summary>
            /// <param name="v1">One vector to product</param>
            /// <param name="v2">Given vector to product</param>
            /// <returns></returns>
            public static Vector operator *(Vector v1, Vector v2)
            {
                // This is a component-wise product, not a dot or cross product: (2,3) * (4,5) =
                // (8,15).
                return new Vector(v1.X * v2.X, v1.Y * v2.Y);
            }
            /// <summary>
            /// Magnitude of vector.
            /// </summary>
            /// <returns>The magnitude</returns>
            public double magnitude()
            {
                return Math.Sqrt(X * X + Y * Y);
            }
            /// <summary>
            /// Give a portion of a vector's length in fractions 0-1. Good for PAN interpolation.
            /// </summary>
            /// <param name="p1">starting point</param>
            /// <param name="magnitudeFraction">portion of the magnitude 0-1.</param>
            /// <param name="p2">resulting in ending point</param>
            public void interpolate(Point p1, double magnitudeFraction, ref Point p2)
            {
                // Steps along this vector from p1. With p1 (1,1), vector (4,2) and fraction 0.5
                // the result is (3,2). Fractions outside 0 to 1 extrapolate. p2 must already
                // exist, since only its fields are set.
                p2.X = p1.X + magnitudeFraction * X;
                p2.Y = p1.Y + magnitudeFraction * Y;
            }

        }
 
        /// <summary>
        /// 3-D vector like convenience class. 
        /// </summary>
        public class Vector3
        {
            private double di;
            private double dj;
            private double dk;
            /// <summary>
            /// A managed X member
            /// </summary>
            public double X { get { return di; } set { di = value; } }
            /// <summary>
            /// A managed Y member
            /// </summary>
            public double Y { get { return dj; } set { dj = value; } }
            /// <summary>
            /// A managed Z member
            /// </summary>
            public double Z { get { return dk; } set { dk = value; } }
            /// <summary>
            /// Direct constructor from 3-D
            /// </summary>
            /// <param name="x">X vector component</param>
            /// <param name="y">Y vector component</param>
            /// <param name="z">Z vector component</param>
            public Vector3(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
            }
            /// <summary>
            /// Multi-constructor from points
            /// </summary>
            /// <param name="p1">from point</param>
            /// <param name="p2">to point</param>
            public Vector3(Point3 p1, Point3 p2)
            {
                X = p2.X - p1.X;
                Y = p2.Y - p1.Y;
                Z = p2.Z - p1.Z;
            }
            /// <summary>
            /// Vector summation
            /// </summary>
            /// <param name="v1">One vector to sum</param>
            /// <param name="v2">Another vector to sum</param>
            /// <returns></returns>
            public static Vector3 operator +(Vector3 v1, Vector3 v2)
            {
                return new Vector3(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
            }
            /// <summary>
            /// Vector difference
            /// </summary>
            /// <param name="v1">One vector to difference</param>
            /// <param name="v2">Another vector to difference</param>
            /// <returns></returns>
            public static Vector3 operator -(Vector3 v1, Vector3 v2)
            {
                return new Vector3(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
            }
            /// <summary>
            /// Get the cross product of two vectors
            /// </summary>
            /// <param name="v1">A given vector</param>
            /// <param name="v2">A vector to product with the given</param>
            /// <returns></returns>
            public static Vector3 CrossProduct(Vector3 v1, Vector3 v2)
            {
                // Right-handed cross product: (1,0,0) and (0,1,0) give (0,0,1). Swapping the
                // arguments negates the result.
                return new Vector3(v1.Y * v2.Z - v1.Z * v2.Y,
                                   v1.Z * v2.X - v1.X * v2.Z,
                                   v1.X * v2.Y - v1.Y * v2.X);
            }
            /// <summary>
            /// Vector product has the same dimensions as the vectors being product.
            /// </summary>
            /// <param name="v1"></param>
            /// <param name="v2"></param>
            /// <returns></returns>
            public static Vector3 operator *(Vector3 v1, Vector3 v2)
            {
                // Component-wise, like the 2-D operator, not a dot product.
                return new Vector3(v1.X * v2.X, v1.Y * v2.Y, v1.Z * v2.Z);
            }
            /// <summary>
            /// magnitude of a vector
            /// </summary>
            /// <returns></returns>
            public double magnitude()
            {
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }
            /// <summary>
            /// Give a portion of a vector's length in fractions 0-1. Good for PAN interpolation.
            /// </summary>
            /// <param name="p1">starting point</param>
            /// <param name="magnitudeFraction">portion of the magnitude 0-1.</param>
            /// <param name="p2">resulting in ending point</param>
            public void interpolate(Point3 p1, double magnitudeFraction, ref Point3 p2)
            {
                p2.X = p1.X + magnitudeFraction * X;
                p2.Y = p1.Y + magnitudeFraction * Y;
                p2.Z = p1.Z + magnitudeFraction * Z;
            }
        }

        //============ POINTS ============
        public class Point
        {
            /// <summary>
            /// Point is a reference type, so assignment shares the instance. interpolate relies on
            /// this to write into the caller's p2.
            /// </summary>
            private double di;
            private double dj;
            /// <summary>
            /// Managed X-coordinate
            /// </summary>
            public double X { get { return di; } set { di = value; } }
            /// <summary>
            /// Managed Y-coordinate
            /// </summary>
            public double Y { get { return dj; } set { dj = value; } }
            /// <summary>
            /// Construct from double values
            /// </summary>
            /// <param name="x">X point deginition</param>
            /// <param name="y">Y point deginition</param>
            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }
            /// <summary>
            /// Default constructor to the origin
            /// </summary>
            public Point()
            {
                X = 0.0;
                Y = 0.0;
            }
        }

        //============ 3-D Points   ================
        public class Point3
        {
            private double di;
            private double dj;
            private double dk;
            /// <summary>
            /// A managed X member
            /// </summary>
            public double X { get { return di; } set { di = value; } }
            /// <summary>
            /// A managed Y member
            /// </summary>
            public double Y { get { return dj; } set { dj = value; } }
            /// <summary>
            /// A managed Z member
            /// </summary>
            public double Z { get { return dk; } set { dk = value; } }
            /// <summary>
            /// Constructor from components
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <param name="z"></param>
            public Point3(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
            }
            /// <summary>
            /// Constructor to the origin
            /// </summary>
            public Point3()
            {
                X = 0.0;
                Y = 0.0;
                Z = 0.0;
            }
        }

        public static void Wait(double seconds)
        {
            DispatcherFrame frame = new DispatcherFrame();
            // The sleep runs on its own thread, and clearing Continue from there ends the frame.
            // Meanwhile PushFrame keeps the calling thread pumping dispatcher messages, so the
            // user interface stays responsive. Other handlers, including ones that call Wait
            // again, can run during the wait.
            new Thread((ThreadStart)(() =>
            {
              // The new thread is a foreground thread, so it keeps the process alive until its
              // sleep finishes.
              Thread.Sleep(TimeSpan.FromSeconds(seconds));
              frame.Continue = false;
            })).Start();
            // Returns only after the worker thread has cleared Continue, about the given number of
            // seconds later.
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Method that returns the name of the calling method, facilitates error reporting.
        /// Note: slow.....but good for debugging or exception processing.
        /// </summary>
        /// <returns></returns>
        public static string methodName()
        {
            StackTrace stackTrace = new StackTrace();           // get call stack
            // Frame 0 is methodName itself, so frame 1 is its caller. Called from WriteString,
            // this returns "StreamString.WriteString():".
            StackFrame stackFrame = stackTrace.GetFrame(1);  // get calling method name
            MethodBase methodBase = stackFrame.GetMethod();
            string method = methodBase.Name;
            string className = methodBase.ReflectedType.Name;
            return string.Format("{0}.{1}():",className ,method);//<class>::<method> exception info
        }
        
//------------------------------ Conversion from API to data unit ----------------------
//------------------ Casting utilities below ---------------------
        /// <summary>
        /// Return a float equivalent of a 16.16 fixed point number
        /// </summary>
        /// <param name="value">16.16 integer</param>
        /// <returns>Floating point rep for 16.16 number</returns>
        public static float decodeFixPoint16_16(uint value)
        {
            // 0x00018000 (98304) decodes to 1.5. A float keeps 24 significant bits, so values
            // above 2^24 lose their low fraction bits.
            return (float)value / 65536.0f;           
        }
        /// <summary>
        /// Decode a fix_point16:8 value as a float
        /// </summary>
        /// <param name="wholePart">16 MSBits</param>
        /// <param name="fraction">8 LSBits</param>
        /// <returns>float of encoded number</returns>
        public static float decodeFixPoint16_8(UInt16 wholePart, byte fraction)
        {
            // Each fraction step is 1/256. wholePart 3 with fraction 64 gives 3.25.
            return ((float)wholePart + ((float)fraction / 256.0f));
        }

        /// <summary>
        /// Convert a double to a 16.16 fixed point value.
        /// </summary>
        /// <param name="value">double value to convert</param>
        /// <returns>unint with encoded 16.16 value</returns>
        public static uint encodeFixPoint16_16(float value)
        {
            // 1.5 gives 98304. Math.Round rounds exact halves to even by default. Inputs from 0 up
            // to just under 65536 fit a uint.
            return (uint)Math.Round(value * 65536.0);
        }
        /// <summary>
        /// Convert a float value to a 1.7 fixed point number for SetMaxSigmaThres API
        /// </summary>
        /// <param name="value">float value to covert/encode</param>
        /// <returns>1.7 encoded float</returns>
        public static byte encodeFixPoint1_7(float value)
        {
            // 0.5 gives 64 and 1.0 gives 128. A byte holds at most 255, which is 255/128 or about
            // 1.99.
            return (byte)Math.Round(value * 128.0);
        }

        /// <summary>
        /// decode a 1.7 fixed number into a float
        /// </summary>
        /// <param name="value">number to decode</param>
        /// <returns>float result</returns>
        public static float decodeFixPoint1_7(byte value)
        {
            return ((float)value / 128.0f);
        }
        /// <summary>
        /// encode a float into a 9.7 fixed point number
        /// </summary>
        /// <param name="value">float to encode</param>
        /// <returns>encode 9.7 number</returns>
        public static UInt16 encodeFixPoint9_7(float value)
        {
            // 2.25 gives 288. Sixteen bits hold up to 65535/128, about 511.99.
            return (UInt16)Math.Round(value * 128.0);
        }
        /// <summary>
        ///  decode a 9.7 fixed number into a float
        /// </summary>
        /// <param name="value">number to decode</param>
        /// <returns>float results</returns>
        public static float decodeFixPoint9_7(UInt16 value)
        {
            return ((float)value / 128.0f);
        }

        public static float decodeFixPoint4_12(UInt16 value)
        {
            // 1 << 12 is 4096, so 0x1800 (6144) decodes to 1.5.
            return ((float)value / (float)(1 << 12));
        }
        /// <summary>
        /// encode a float into a 3.13 fixed point number
        /// </summary>
        /// <param name="value">float to encode</param>
        /// <returns>encode 3.13 number</returns>
        public static UInt16 encodeFixPoint3_13(float value)
        {
            // 8192 is 2^13, so 1.0 gives 8192. The largest value is 65535/8192, about 7.9999.
            return (UInt16)Math.Round(value * 8192.0);
        }
        /// <summary>
        ///  decode a 3.13 fixed number into a float
        /// </summary>
        /// <param name="value">number to decode</param>
        /// <returns>float results</returns>
        public static float decodeFixPoint3_13(UInt16 value)
        {
            return ((float)value / 8192.0f);
        }

        /// <summary>
        /// encode a float into a 14.2 fixed format
        /// </summary>
        /// <param name="value">value to encode</param>
        /// <returns>encoded value</returns>
        public static UInt16 encodeFixPoint14_2(float value)
        {
            // Quarter steps: 2.75 gives 11, and 2.6 rounds to 10, which is 2.5. The largest value
            // is 16383.75.
            return (UInt16)Math.Round(value * 4.0);
        }
        /// <summary>
        /// Decode a 14.2 float
        /// </summary>
        /// <param name="value">encoded value</param>
        /// <returns>float value extracted</returns>
        public static float decodeFixPoint14_2(UInt16 value)
        {
            return ((float)value / 4.0f);
        }

        /// <summary>
        /// Extract a byte from a 32-bit, intended for data transfer needs
        /// </summary>
        /// <param name="data">32-bit to extract a byte from</param>
        /// <param name="byteNo">0 for LSB, 3 for MSB</param>
        /// <returns>extracted byte</returns>
        public static byte getByte(uint data, uint byteNo)
        {
            byte retVal = 0;
            // A byteNo above 3 returns 0 rather than throwing.
            if(byteNo <= (sizeof(uint) - 1))
            {
                int shift = 8 * (int)byteNo;
                uint mask = ((uint)0xFF << shift);
                // For 0x12345678 with byteNo 1, the mask is 0x0000FF00 and the result is 0x56.
                retVal = (byte)((data & mask) >> shift);
            }
            return retVal;
        }

        /// <summary>
        /// Greater of two generic values. Surprised this isn't part of C#
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val1">Value one</param>
        /// <param name="val2">Value two</param>
        /// <returns>greater of val1 or val2</returns>
        public static T greaterOf<T>(T val1, T val2) where T : System.IComparable<T>
        {
            // Equal values return val2.
            if(val1.CompareTo(val2) > 0)
            {
                return val1;
            }
            return val2;
        }

        /// <summary>
        /// Lesser of two generic values. Surprised this isn't part of C#
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val1">Value one</param>
        /// <param name="val2">Value two</param>
        /// <returns>lesser of val1 or val2</returns>
        public static T lesserOf<T>(T val1, T val2) where T : System.IComparable<T>
        {
            // The operands are compared in the opposite order to greaterOf, and equal values also
            // return val2.
            if (val2.CompareTo(val1) > 0)
            {
                return val1;
            }
            return val2;
        }

        // Converts from int to specified enum type, if posssible
        public static bool enumConvert<T>(int value, ref T enumVal)
            where T : IConvertible
        {
            bool ret_val = false;
            // Enum.IsDefined throws ArgumentException when T is not an enum or its underlying type
            // is not int. Flag combinations that are not a single named value return false.
            if (Enum.IsDefined(typeof(T), value))
            {
                // The int is boxed and unboxed as T. enumVal stays unchanged whenever false is
                // returned.
                enumVal = (T)(object)value;
                ret_val = true;
            }
            return ret_val;
        }

    }
}
