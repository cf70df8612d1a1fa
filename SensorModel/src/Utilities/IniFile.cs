// INI reading and writing using C/C++ Kernel 32 calls
// extended here to handle all primitive types, classes, structs and arrays
// using Reflections

using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Utilities
{
    //-------------------------------------------------------------------------
    // Class IniFile provides methods to write all primitive types, classes, 
    // structs and arrays to the Windows INI file format as a generic class
    //-------------------------------------------------------------------------
    public class IniFile
    {
        //---------------------------------------------------------------------
        // import from KERNEL32, note path
        //---------------------------------------------------------------------
        [DllImport( "kernel32", EntryPoint = "WritePrivateProfileString" )]
        private static extern long WritePrivateProfileString( string section, string key, string val, string filePath );

        /// <summary>
        /// Copies the value for a key into the buffer and returns the number of characters copied;
        /// the default string is used when the key is missing.
        /// </summary>
        [DllImport( "kernel32", EntryPoint = "GetPrivateProfileString" )]
        private static extern int GetPrivateProfileString( string section, string key, string def, StringBuilder retVal, int size, string filePath );

        //---------------------------------------------------------------------
        // Public member variable
        //---------------------------------------------------------------------
        public string path;

        //---------------------------------------------------------------------
        // enum ErrorCode - read and write error codes
        //---------------------------------------------------------------------
        public enum ErrorCode
        {
            /// <summary>
            /// Raised by IniWriteValue when the write call returns zero.
            /// </summary>
            WriteError,
            /// <summary>
            /// Raised by IniReadValue when a key yields no text.
            /// </summary>
            ReadError
        } // enum - IniFile::ErrorCode

        //------------------------------------------------------------------------------------------------
        // Constructor
        // - INIPath is the fully qualified path to the INI file
        //------------------------------------------------------------------------------------------------
        public IniFile( string INIPath )
        {
            // Passed unchanged as the file path to every kernel32 call.
            path = INIPath;
        }

        //------------------------------------------------------------------------------------------------
        // PUBLIC METHODS
        //------------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------------
        // Method - IniWriteValue
        //
        // Write a single key value item for a given section
        //------------------------------------------------------------------------------------------------
        public void IniWriteValue( string Section, string Key, string Value )
        {
            // A zero result means the write failed; the exception message lists the section, key
            // and value.
            long result = WritePrivateProfileString( Section, Key, Value, path );
            if( result == 0 )
            {
               throw new Error<ErrorCode>( ErrorCode.WriteError, "Failed To Write:" + Section + ":" + Key + ":" + Value );
            }
        }

        //------------------------------------------------------------------------------------------------
        // Method - IniReadValue
        //
        // Read a single key value item for a given section
        //------------------------------------------------------------------------------------------------
        public string IniReadValue( string Section, string Key )
        {
            // Values are read into a 4096-character buffer, so longer values come back cut short.
            var temp = new StringBuilder( 4096 );
            // The empty default makes a missing key come back as an empty string.
            int result = GetPrivateProfileString( Section, Key, "", temp, 4096, path );
            // A missing key and a key with an empty value both give no text, so both throw
            // ReadError, and callers cannot tell them apart.
            if( (temp.ToString() == "") || (result == 0) )
            {
                throw new Error<ErrorCode>( ErrorCode.ReadError, "Failed To Read:" + Section + ":" + Key );
            }
            return temp.ToString();
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadData
        //
        // Read a string value for a given section
        //------------------------------------------------------------------------------------------------
        public bool ReadData( string sectionStr, string itemStr, ref string dataStr )
        {
            // Only true is ever returned; every failure arrives as an exception instead.
            bool result = true;

            try
            {
                dataStr = IniReadValue( sectionStr, itemStr );
            }
            catch( Exception ex )
            {
                // Any failure is rethrown as a plain Exception whose message starts with
                // Utility.methodName() and keeps only the inner message, not the original
                // exception or its type. The other read and write methods wrap errors the same
                // way.
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadDataItem
        //
        // Read a single data item
        //------------------------------------------------------------------------------------------------
        public bool ReadDataItem<TDataType>( string sectionStr, string itemStr, ref TDataType value )
        {
            bool result = true;

            try
            {
                var dataStr = IniReadValue( sectionStr, itemStr );
                // The TypeConverter for the target type parses the text. A value written by
                // WriteDataItem with ToString(), such as 42 or True, reads back as the same int or
                // bool; text the converter rejects throws.
                value = (TDataType)TypeDescriptor.GetConverter( typeof( TDataType ) ).ConvertFromString( dataStr );
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadDataArray
        //
        // Read an array of data items
        //------------------------------------------------------------------------------------------------
        public bool ReadDataArray<TDataType>( string sectionStr, string itemStr, ref TDataType[] values )
        {
            bool result = true;

            try
            {
                var dataStr = IniReadValue( sectionStr, itemStr );
                // Items are separated by single spaces, as WriteDataArray writes them.
                var lineData = dataStr.Split( ' ' );

                int count = lineData.Length;
                // The caller sizes the array. With text 1 2 3, an int[5] gets its first three
                // elements set and keeps the last two, while an int[2] takes only 1 and 2.
                if( values.Length < lineData.Length )
                {
                    // Read requested data for values array size
                    count = values.Length;
                }

                for( int index = 0; index < count; index++ )
                {
                    // Each item is converted on its own, so one bad item throws and leaves the
                    // earlier elements already set.
                    values[index] = (TDataType)TypeDescriptor.GetConverter( typeof( TDataType ) ).ConvertFromString( lineData[index] );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadDataArrayHex
        //
        // Read an array of hex data items
        //------------------------------------------------------------------------------------------------
        public bool ReadDataArrayHex<TDataType>( string sectionStr, string itemStr, ref TDataType[] values ) where TDataType : IConvertible
        {
            bool result = true;

            try
            {
                var dataStr = IniReadValue( sectionStr, itemStr );
                var lineData = dataStr.Split( ' ' );

                int count = lineData.Length;
                if( values.Length < lineData.Length )
                {
                    // Read requested data for values array size
                    count = values.Length;
                }

                // An empty array reads nothing.
                if( values.Length > 0 )
                {
                    int intData;
                    for( int index = 0; index < count; index++ )
                    {
                        // Items are parsed as hexadecimal without a 0x prefix, the form
                        // WriteDataArrayHex writes; for example, 0A gives 10 and FF gives 255.
                        bool success = int.TryParse( lineData[index], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out intData );
                        // An item that does not parse leaves that element unchanged, without an
                        // error.
                        if ( success )
                        {
                            // The int is converted to the element type, and a value that does not
                            // fit, such as 12C into a byte, throws an overflow that is wrapped
                            // below. FFFFFFFF parses to -1, so negative values written by
                            // WriteDataArrayHex read back as negative.
                            values[index] = (TDataType)Convert.ChangeType( intData, typeof( TDataType ) );
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadDataStruct
        //
        // Read a struct
        //------------------------------------------------------------------------------------------------
        public bool ReadDataStruct<TDataType>( string sectionStr, ref TDataType data ) where TDataType : struct
        {
            bool result = true;

            try
            {
                // The struct is boxed so the field-setting ReadData, which needs a reference type,
                // changes the boxed copy. Setting fields on an unboxed struct would change a
                // temporary copy and be lost.
                object obj = data;
                result = ReadData( sectionStr, ref obj );
                // Unboxing copies the updated fields back into the caller's struct.
                data = (TDataType)obj;
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - ReadData
        //
        // Read a class item
        //------------------------------------------------------------------------------------------------
        public bool ReadData<TDataType>( string sectionStr, ref TDataType data ) where TDataType : class
        {
            bool result = true;

            try
            {
                //
                // Get access to the type information
                //
                Type type = data.GetType();
                // Each public field is read from a key of the same name in the section, the layout
                // WriteData produces.
                FieldInfo[] infos = type.GetFields();
                FieldInfo lastInfo = infos[infos.Length - 1];

                //
                // Iterate through the objects fields
                //
                for( int index = 0; index < infos.Length; index++ )
                {
                    FieldInfo info = infos[index];

                    // Only byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, float, double, bool
                    // and string are read. Fields of any other type are skipped and keep their
                    // current values.
                    Type fieldType = info.FieldType;

                    //
                    // Convert according to field type
                    //
                    if( fieldType.Equals( typeof( byte ) ) )
                    {
                        byte fieldData = 0;
                        // success is true whenever the call returns, since a read failure throws.
                        // A missing key therefore ends the whole read, with the fields before it
                        // already set.
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            // SetValue acts on the object itself; for a struct passed through
                            // ReadDataStruct, this is the box.
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( Int16 ) ) )
                    {
                        Int16 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( UInt16 ) ) )
                    {
                        UInt16 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( Int64 ) ) )
                    {
                        Int64 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( UInt64 ) ) )
                    {
                        UInt64 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( float ) ) )
                    {
                        float fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( Int32 ) ) )
                    {
                        Int32 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( UInt32 ) ) )
                    {
                        UInt32 fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( bool ) ) )
                    {
                        bool fieldData = false;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( string ) ) )
                    {
                        string fieldData = "";
                        // Strings go through the string overload, which keeps the text without
                        // conversion.
                        bool success = ReadData( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                    else if( fieldType.Equals( typeof( double ) ) )
                    {
                        double fieldData = 0;
                        bool success = ReadDataItem( sectionStr, info.Name, ref fieldData );
                        if( success )
                        {
                            info.SetValue( data, fieldData );
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - WriteData
        //
        // Write a string value for a given section
        //------------------------------------------------------------------------------------------------
        public bool WriteData( string sectionStr, string itemStr, string dataStr )
        {
            bool result = true;

            try
            {
                // An existing value for the key is replaced.
                IniWriteValue( sectionStr, itemStr, dataStr );
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - WriteData
        //
        // Write a data items to the section given
        //------------------------------------------------------------------------------------------------
        public bool WriteData<TDataType>( string sectionStr, TDataType data )
        {
            bool result = true;

            try
            {
                //
                // Get access to the type information
                //
                Type type = data.GetType();
                // Each public field is written as its own key under the section, so ReadData can
                // read the section back into the same type.
                FieldInfo[] infos = type.GetFields();
                FieldInfo lastInfo = infos[infos.Length - 1];

                //
                // Iterate through the objects fields
                //
                foreach( FieldInfo info in infos )
                {
                    // Values use ToString(), so a bool writes True, and the field value must not
                    // be null.
                    IniWriteValue( sectionStr, info.Name, info.GetValue( data ).ToString() );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - WriteDataItem
        //
        // Write a data item
        //------------------------------------------------------------------------------------------------
        public bool WriteDataItem<TDataType>( string sectionStr, string itemStr, TDataType data )
        {
            bool result = true;
            try
            {
                // ToString() gives the text that ReadDataItem later converts back.
                IniWriteValue( sectionStr, itemStr, data.ToString() );
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }


        //------------------------------------------------------------------------------------------------
        // Method - WriteDataArray
        //
        // Write an array of data items
        //------------------------------------------------------------------------------------------------
        public bool WriteDataArray<TDataType>( string sectionStr, string itemStr, TDataType[] data )
        {
            bool result = true;
            string dataStr = "";
            int count = data.Length;

            try
            {
                // Every item but the last is followed by one space, so {1, 2, 3} becomes 1 2 3,
                // the form ReadDataArray splits.
                for( int index = 0; index < count - 1; index++ )
                {
                    dataStr = dataStr + data[index].ToString() + ' ';
                }
                // The last item is appended without a space. An empty array has no last item and
                // fails here, and the error is wrapped below.
                dataStr += data[count - 1].ToString();
                IniWriteValue( sectionStr, itemStr, dataStr );
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            return result;
        }

        //------------------------------------------------------------------------------------------------
        // Method - WriteDataArrayHex
        //
        // Write an array of data items as hex, read back by ReadDataArrayHex
        //------------------------------------------------------------------------------------------------
        public bool WriteDataArrayHex<TDataType>( string sectionStr, string itemStr, TDataType[] data ) where TDataType : IConvertible
        {
            try
            {
                // Each item is converted to int and written with at least two uppercase hex
                // digits, separated by spaces; for example, {10, 255} gives 0A FF and 300 gives
                // 12C.
                IniWriteValue( sectionStr, itemStr, string.Join( " ", data.Select( item => Convert.ToInt32( item ).ToString( "X2" ) ) ) );
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch

            // Returns true on success; failures throw.
            return true;
        }
    }
}
