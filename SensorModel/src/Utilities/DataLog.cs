/*
 * Writes comma-separated log files whose columns come from the public fields of any object, found
 * by reflection. A log is opened in one of two ways: under the folder and title given to the
 * constructor, with a timestamp in the file name, or at an explicit path and file name. addHeading
 * writes the field names as a header row, and addData writes matching value rows in the same
 * column order. Nested classes, structs and arrays of them are flattened by calling the same
 * generic method again for their runtime type. addHeading, addData and close all take one lock
 * shared by every instance.
 */
using System;
using System.Globalization;
using System.IO;

namespace Utilities
{
    // 
    // Class DataLog - provides simple interface to create a log
    //
    public class DataLog
    {
        /// <summary>
        /// Created by open(); AutoFlush is set on it, so each Write reaches the file at once.
        /// </summary>
        protected StreamWriter m_outputFile;              // The log file writer
        /// <summary>
        /// Folder that the parameterless open() creates if needed and writes into.
        /// </summary>
        protected string       m_path;                    // The log folder
        protected string       m_title;                   // The log title
        /// <summary>
        /// Cleared on every open and close.
        /// </summary>
        protected bool         m_headingsWritten = false; // Headings written flag
        /// <summary>
        /// Counts how deep the reflective recursion of addHeading or addData is. Only a call at
        /// level zero ends the row, so nested objects add columns to the caller's line instead of
        /// starting new rows.
        /// </summary>
        protected int          m_recursionLevel = 0;      // Nesting level of reflected writes

        //
        // Constructor
        //
        public DataLog( string path, string title )
        {
            // The log goes into a DataLog subfolder beneath the given path.
            m_path = path + "\\DataLog\\";
            m_title = title;
        } // method - DataLog - constructor

        //
        // Constructor
        //
        public DataLog()
        {
            // Leaves folder and title empty, so the two-argument open(), which takes its own path
            // and file name, is the one to use with this constructor.
            m_path = "";
            m_title = "";
        } // method - DataLog - constructor

        //
        // Open the logfile
        //
        public void open()
        {
            // The timestamp runs to milliseconds, so each open normally gets a new file. For
            // example, a title Run gives Run_ followed by day, abbreviated month name, year, hours
            // and minutes, seconds and milliseconds, ending in .csv.
            string fullPath = m_path + "\\" + m_title + "_" + DateTime.Now.ToString( "dd_MMM_yyyy_HHmm_ss_fff" ) + ".csv";

            //
            // Check for the existance of the log folder and create if required
            //
            if( !Directory.Exists( m_path ) )
            {
                // Creates any missing parent folders as well.
                Directory.CreateDirectory( m_path );
            } // if

            // Releases a writer still open from an earlier open() before the field is replaced, so
            // its file handle is not left behind.
            close();

            // The true argument appends to an existing file rather than overwriting it.
            m_outputFile = new StreamWriter( fullPath, true );

            //
            // Set AutoFlush to ensure the data is stored as we go
            // - this may effect performance but should be ok 
            //   as sensor measurements are < 50Hz
            //
            m_outputFile.AutoFlush = true;

            // A new file starts without headings.
            m_headingsWritten = false;
        } // method - open

        //
        // Open the logfile
        //
        public void open( string path, string fileName )
        {
            //
            // Check for the existance of the log folder and create if required
            //
            if( !Directory.Exists( path ) )
            {
                // Creates any missing parent folders as well.
                Directory.CreateDirectory( path );
            } // if

            // Same order as the other overload: the previous writer is closed before the field is
            // overwritten.
            close();

            // Folder and file name are joined with a backslash; an existing file is appended to.
            m_outputFile = new StreamWriter( path + "\\" + fileName, true );

            //
            // Set AutoFlush to ensure the data is stored as we go
            // - this may effect performance but should be ok 
            //   as sensor measurements are < 50Hz
            //
            m_outputFile.AutoFlush = true;
            m_headingsWritten = false;
        } // method - open

        //
        // Check that the logfile is open
        //
        public bool isOpen()
        {
            // Stays false until open() has created a writer.
            bool isOpen = false;
            // A closed StreamWriter reports a null BaseStream, so this turns false after close()
            // even though the field still holds the writer.
            if( m_outputFile != null )
            {
                //
                // Check that the file is open
                //
                isOpen = (m_outputFile.BaseStream != null);
            } // if

            return isOpen;
        } // method - isOpen

        //
        // Close the logfile if open
        //
        public virtual void close()
        {
            // Same static lock as addHeading and addData, so a close cannot cut into a row being
            // written by another thread.
            lock( m_locker )
            {
                if( m_outputFile != null )
                {
                    // Flushes and releases the file. The writer object stays referenced, which is
                    // why isOpen() checks its stream rather than the field.
                    m_outputFile.Close();
                    m_headingsWritten = false;
                }
            }
        } // method - close

        //
        // Add a data heading
        //
        public void addHeading<T>( T data, bool start = true, bool newLine = true, string preTag = "", string postTag = "" )
        {
            // A null object writes nothing, not even a line break.
            if( data == null )
            {
                return;
            }

            // The lock is re-entrant for the same thread, so the reflective recursive calls below
            // can take it again while this call holds it.
            lock( m_locker )
            {
                // Writes are skipped silently when no file is open.
                if( isOpen() )
                {
                    //
                    // Get access to the type information
                    //
                    Type type = data.GetType();
                    // GetFields() returns public fields only, and their order sets the column
                    // order. addData uses the same call, so values line up under their headings.
                    System.Reflection.FieldInfo[] infos = type.GetFields();
                    // The type must have at least one public field, because the last one is
                    // indexed directly; it decides whether a trailing comma is written.
                    System.Reflection.FieldInfo lastInfo = infos[infos.Length - 1];

                    //
                    // Iterate through the objects fields
                    //
                    foreach( System.Reflection.FieldInfo info in infos )
                    {
                        //
                        // Check for an array - write all items and their index
                        //
                        if( info.FieldType.IsArray )
                        {
                            //
                            // Check for null
                            //
                            System.Array array = (System.Array)info.GetValue( data );
                            if( array != null )
                            {
                                // Index of the last element, used to leave out the comma after it.
                                int arrayCount = array.Length - 1;
                                int arrayIndex = 0;
                                foreach( object obj in array )
                                {
                                    //
                                    // Check for a class or struct
                                    //
                                    Type objType = obj.GetType();
                                    // TypeCode.Object means a class or struct other than string,
                                    // decimal, DateTime and the primitive types, so such elements
                                    // are expanded into their own fields.
                                    if( Type.GetTypeCode( objType ) == TypeCode.Object )
                                    {
                                        Type thisType = GetType();
                                        // Looks up the public generic addHeading and closes it
                                        // over the element's runtime type, so that element's own
                                        // fields are reflected.
                                        System.Reflection.MethodInfo method = thisType.GetMethod( "addHeading" );
                                        System.Reflection.MethodInfo generic = method.MakeGenericMethod( objType );
                                        // start is false and the postTag is the element index. For
                                        // example, element 2 of an array of points with fields X
                                        // and Y gives columns X_2 and Y_2, without the array
                                        // field's name.
                                        object[] parameters =
                                        {
                                            obj,
                                            false,
                                            newLine,
                                            "",
                                            string.Format( "_{0}", arrayIndex )
                                        };
                                        // Raised around the nested call so the nested call does
                                        // not end the row.
                                        m_recursionLevel++;
                                        generic.Invoke( this, parameters );
                                        m_recursionLevel--;
                                    }
                                    else
                                    {
                                        // Writes the field name and the element index as the
                                        // column name for primitive arrays.
                                        m_outputFile.Write( "{0}{1}", preTag + info.Name + postTag, arrayIndex );
                                    }
                                    // A comma follows each element unless it is the last element
                                    // of the last field in a call that ends the row. For example,
                                    // a last field int[3] Data with newLine gives
                                    // Data0,Data1,Data2.
                                    if( (arrayIndex < arrayCount) || (info != lastInfo) || !newLine )
                                    {
                                        m_outputFile.Write( "," );
                                        arrayIndex++;
                                    }
                                }
                            }
                        }
                        //
                        // Check for a string or class or struct
                        //
                        else if( info.FieldType.Name == "String" )
                        {
                            // In nested calls start is false, so a comma is written before the
                            // name as well.
                            if( !start )
                            {
                                m_outputFile.Write( "," );
                            }
                            m_outputFile.Write( preTag + info.Name + postTag );
                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                        //
                        // Check for a class or struct
                        //
                        else if( Type.GetTypeCode( info.FieldType ) == TypeCode.Object )
                        {
                            // A class or struct field is expanded with its name and an underscore
                            // as prefix, and the postTag is passed on unchanged. For example, a
                            // field Pos with fields X and Y gives Pos_X and Pos_Y.
                            Type thisType = GetType();
                            System.Reflection.MethodInfo method = thisType.GetMethod( "addHeading" );
                            System.Reflection.MethodInfo generic = method.MakeGenericMethod( info.FieldType );
                            object[] parameters =
                            {
                                info.GetValue( data ),
                                false,
                                newLine,
                                string.Format( "{0}_", info.Name ),
                                postTag
                            };
                            m_recursionLevel++;
                            generic.Invoke( this, parameters );
                            m_recursionLevel--;
                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                        else
                        {
                            m_outputFile.Write( preTag + info.Name + postTag );

                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                    }
                    // Only the outermost call ends the line, after all nested fields have been
                    // written.
                    if( newLine && (m_recursionLevel == 0) )
                    {
                        m_outputFile.WriteLine();
                    }
                }
            }
        } // method - addHeading

        //
        // Add some data
        //
        public void addData<T>( T data, bool start = true, bool newLine = true )
        {
            if( data == null )
            {
                return;
            }

            lock( m_locker )
            {
                if( isOpen() )
                {
                    // Values use the en-US culture so decimals use a point; under a culture with a
                    // comma decimal separator, a value such as 1,5 would split into two CSV
                    // columns.
                    CultureInfo usCulture = CultureInfo.CreateSpecificCulture( "en-US" );

                    //
                    // Get access to the type information
                    //
                    Type type = data.GetType();
                    // Same field list and order as addHeading, so each value falls under its
                    // heading.
                    System.Reflection.FieldInfo[] infos = type.GetFields();
                    System.Reflection.FieldInfo lastInfo = infos[infos.Length - 1];

                    //
                    // Iterate through the objects fields
                    //
                    foreach( System.Reflection.FieldInfo info in infos )
                    {
                        //
                        // Check for an array - write all items and their index
                        //
                        if( info.FieldType.IsArray )
                        {
                            //
                            // Check for null
                            //
                            System.Array array = (System.Array)info.GetValue( data );
                            if( array != null )
                            {
                                int arrayCount = array.Length - 1;
                                int arrayIndex = 0;
                                foreach( object obj in array )
                                {
                                    //
                                    // Check for a class or struct
                                    //
                                    Type objType = obj.GetType();
                                    if( Type.GetTypeCode( objType ) == TypeCode.Object )
                                    {
                                        Type thisType = GetType();
                                        // Nested elements recurse through addData for their
                                        // runtime type; values need no tags.
                                        System.Reflection.MethodInfo method = thisType.GetMethod( "addData" );
                                        System.Reflection.MethodInfo generic = method.MakeGenericMethod( objType );
                                        object[] parameters =
                                        {
                                            obj,
                                            false,
                                            newLine,
                                        };
                                        m_recursionLevel++;
                                        generic.Invoke( this, parameters );
                                        m_recursionLevel--;
                                    }
                                    else
                                    {
                                        // Simple array elements are formatted one by one and
                                        // separated by commas, like their headings.
                                        m_outputFile.Write( formatData( obj, usCulture ), usCulture );
                                    }
                                    if( (arrayIndex < arrayCount) || (info != lastInfo) || !newLine )
                                    {
                                        m_outputFile.Write( "," );
                                        arrayIndex++;
                                    }
                                }
                            }
                        }
                        //
                        // Check for a string or class or struct
                        //
                        else if( info.FieldType.Name == "String" )
                        {
                            if( !start )
                            {
                                m_outputFile.Write( "," );
                            }
                            // String values are written as they are.
                            m_outputFile.Write( info.GetValue( data ) );
                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                        //
                        // Check for a class or struct
                        //
                        else if( Type.GetTypeCode( info.FieldType ) == TypeCode.Object )
                        {
                            Type thisType = GetType();
                            System.Reflection.MethodInfo method = thisType.GetMethod( "addData" );
                            System.Reflection.MethodInfo generic = method.MakeGenericMethod( info.FieldType );
                            object[] parameters =
                            {
                                info.GetValue( data ),
                                false,
                                newLine,
                            };
                            m_recursionLevel++;
                            generic.Invoke( this, parameters );
                            m_recursionLevel--;
                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                        else
                        {
                            // Numbers, bools and other simple values go through formatData.
                            m_outputFile.Write( formatData( info.GetValue( data ), usCulture ), usCulture );
                            if( (info != lastInfo) || !newLine )
                            {
                                m_outputFile.Write( "," );
                            }
                        }
                    }
                    if( newLine && (m_recursionLevel == 0) )
                    {
                        m_outputFile.WriteLine();
                    } // if
                }
            }
        } // method - addData

        /// <summary>
        /// Turns a value into column text. float, double and decimal use the general format with
        /// the given culture, any other value uses its own ToString(), and null becomes an empty
        /// string.
        /// </summary>
        private string formatData<T>( T data, CultureInfo culture )
        {
            string text = "";
            if( (data is float) || (data is double) || (data is decimal) )
            {
                // An empty format string selects the general format; for example, 0.25f gives 0.25
                // under en-US.
                text = ((IFormattable)data).ToString( "", culture );
            }
            else if( data != null )
            {
                text = data.ToString();
            }
            return text;
        } // method - formatData        

        /// <summary>
        /// Static, so one lock serializes writes from every DataLog instance, not just this one.
        /// </summary>
        protected static Object m_locker = new Object();
    } // class DataLog
}
