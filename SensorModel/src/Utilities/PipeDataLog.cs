using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO.Pipes;
using System.Threading;
using System.Reflection;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Linq;
using System.IO.MemoryMappedFiles;

namespace Utilities
{
    // 
    // Class PipeDataLog - provides simple interface to create pipe based log
    //
    public class PipeDataLog<TDataType>
    {
        //
        // Constructor
        //
        public PipeDataLog( string title )
        {
            m_title = title;
        } // method - PipeDataLog - constructor

        //
        // Open the logfile with initial heading
        //
        public void open()
        {
            // m_running is only set inside the thread, so two quick open() calls can start two
            // threads.
            if( !m_running )
            {
                // Start the pipe thread
                m_pipeThread = new Thread( run );
                m_pipeThread.Start();
            }
        } // method - open

        //
        // Run the pipe thread
        //
        public void run()
        {
            //
            // Flag used to detect connection
            //
            bool pendingConnected = false;

            bool dataChanged = false;
            
            // Starts from the current count so data added before the thread ran is not resent.
            int lastCount = m_dataCount;

            m_running = true;

            // Create a pipe security object granting everyone full access
            PipeSecurity ps = new PipeSecurity();
            ps.AddAccessRule( new PipeAccessRule( "Everyone", PipeAccessRights.FullControl, AccessControlType.Allow ) );


            // Up to 2 server instances may share the pipe name, allowing a replacement server to
            // be created after a failure.
            NamedPipeServerStream pipeServer = new NamedPipeServerStream( m_title, PipeDirection.Out, 2, PipeTransmissionMode.Byte, PipeOptions.Asynchronous );

            StreamString ss;
            IAsyncResult res;
            while( m_running )
            {
                try
                {
                    if( !m_connected )
                    {
                        //
                        // Check if we need to wait for a connection
                        //
                        if( !pendingConnected )
                        {
                            //
                            // Wait for connection
                            //
                            pipeServer.BeginWaitForConnection( PipeConnected, pipeServer );
                            // Connection completes asynchronously; PipeConnected sets m_connected,
                            // which this loop polls.
                            ss = new StreamString( pipeServer );
                            pendingConnected = true;
                            // A new client gets the heading row before any data rows.
                            m_headingsWritten = false;
                        }
                        //
                        // Yield the thread
                        //
                        Thread.Sleep( 10 );
                    }
                    else
                    {
                        //
                        // Check if we need to finish connection process
                        //
                        if( pendingConnected )
                        {
                            //
                            // Complete connection establishment
                            //
                            pipeServer.EndWaitForConnection( m_asyncResult );
                            pendingConnected = false;
                        }

                        //
                        // Check for change in data
                        //
                        dataChanged = false;

                        lock( m_locker )
                        {
                            // Only sends when addData has run since the last send, and only the
                            // newest value; intermediate values are dropped.
                            if( lastCount != m_dataCount )
                            {
                                // Update the count
                                lastCount = m_dataCount;
                                dataChanged = true;

                                if( !m_headingsWritten )
                                {
                                    // Write the headings
                                    addHeading( m_data, pipeServer );

                                    // Flag headings written so that data will follow following calls
                                    m_headingsWritten = true;
                                }
                                else
                                {
                                    // Write the data
                                    outputData( m_data, pipeServer );
                                }
                            }
                        }
                        if( !dataChanged )
                        {
                            Thread.Sleep( 5 );
                        }
                    }
                }
                catch( Exception )
                {
                    // Any write or connect error, such as a client disconnect, discards the server
                    // and starts waiting for a new client.
                    pipeServer.Close();
                    m_connected = false;
                    pendingConnected = false;
                    pipeServer = new NamedPipeServerStream( m_title, PipeDirection.Out, 2, PipeTransmissionMode.Byte, PipeOptions.Asynchronous );
                }
            }
            pipeServer.Close();
        } // method - run

        //
        // Close the logfile
        //
        public void close()
        {
            if( m_running )
            {
                m_running = false;
                if( m_connected )
                {
                    // A connected thread leaves its loop once m_running is false; a thread blocked
                    // waiting for a connection is aborted instead.
                    m_pipeThread.Join();
                }
                else
                {
                    m_pipeThread.Abort();
                }
            }

            m_headingsWritten = false;
        } // method - close

        //
        // Called when connection is complete
        //
        private void PipeConnected(IAsyncResult result)
        {            
            try                                                          
            {
                // Stored for EndWaitForConnection on the pipe thread.
                m_asyncResult = result;

                // Flag that connection has been made
                m_connected = true;
            }
            catch( Exception )
            {
            } // catch 
        }            


        //
        // Output a data heading
        //
        private void addHeading<TType>( TType data, NamedPipeServerStream pipeServer, bool newLine = true )
        {
            try
            {
                //
                // Get access to the type information
                //
                Type type = data.GetType();
                FieldInfo[] infos = type.GetFields();
                FieldInfo lastInfo = infos[infos.Length - 1];
                StreamString pipeSS = new StreamString( pipeServer );

                string dataString = "";

                //
                // Iterate through the objects fields
                //
                foreach( FieldInfo info in infos )
                {
                    //
                    // Check for an array - write all items and their index
                    //
                    if( info.FieldType.IsArray )
                    {
                        //
                        // Check for null
                        //
                        Array array = (Array)info.GetValue( data );

                        if ( array != null )
                        {
                            int arrayIndex = 0;
                            for ( arrayIndex = 0; arrayIndex < array.Length; arrayIndex++ ) 
                            { 
                                // Array fields get one column per element, named field name plus
                                // index, e.g. vals0,vals1.
                                dataString += string.Format( "{0}{1}", info.Name, arrayIndex );

                                //
                                // Check for another value to be written
                                //
                                if ( arrayIndex < array.Length - 1 )
                                {
                                    //
                                    // Add a comma
                                    //
                                    dataString += ",";
                                }
                            }
                        }
                    }
                    else
                    {
                        dataString += info.Name;
                    }
                    // Every field except the last is followed by a comma.
                    if( info != lastInfo )
                    {
                        dataString += ",";
                    }
                }

                //
                // Check for blank lines
                //
                if ( newLine )
                {
                    dataString += "\n";
                }

                //
                // Write the command to the pipe
                //
                pipeSS.WriteString(dataString);
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch
        }

        //
        // Add some data
        //
        public void addData( TDataType data, bool newLine = true )
        {
            if( m_running )
            {
                lock( m_locker )
                {
                    m_data = data;
                    // The counter signals the pipe thread; only the latest data value is kept.
                    m_dataCount++;
                }
            }
        } // method - addData

        //
        // Output the data
        //
        private void outputData( TDataType data, NamedPipeServerStream pipeServer, bool newLine = true )
        {
            try
            {
                if( data == null )
                {
                    return;
                }

                CultureInfo usCulture = CultureInfo.CreateSpecificCulture( "en-US" );

                //
                // Get access to the type information
                //
                Type type = data.GetType();
                FieldInfo[] infos = type.GetFields();
                FieldInfo lastInfo = infos[infos.Length - 1];
                StreamString pipeSS = new StreamString(pipeServer);

                string dataString = "";

                //
                // Iterate through the objects fields
                //
                foreach( FieldInfo info in infos )
                {
                    //
                    // Check for an array - write all items and their index
                    //
                    if( info.FieldType.IsArray )
                    {
                        //
                        // Check for null
                        //
                        Array array = (Array)info.GetValue( data );

                        if ( array != null )
                        {
                            int arrayCount = array.Length - 1;
                            int arrayIndex = 0;
                            foreach ( object obj in array )
                            {
                                // Values are formatted with the US culture.
                                dataString += string.Format( usCulture, "{0}", obj );

                                //
                                // Check for another value to be written
                                //
                                if( arrayIndex < arrayCount )
                                {
                                    //
                                    // Add a comma
                                    //
                                    dataString += ",";
                                    arrayIndex++;
                                }
                            }
                        }
                    }
                    else
                    {
                        dataString += string.Format( usCulture, "{0}", info.GetValue( data ) );
                    }

                    //
                    // Check for the last field
                    //
                    if ( info != lastInfo )
                    {
                        //
                        // Add a comma
                        //
                        dataString += ",";
                    }
                }

                if (newLine){
                    dataString += "\n";
                }


                //
                // Write the command to the pipe
                //
                pipeSS.WriteString(dataString);
            }
            catch( Exception ex )
            {
                throw new Exception( Utility.methodName() + " : " + ex.Message );
            } // catch
        }

        /// <summary>
        /// Static per closed generic type, so all PipeDataLog instances of the same TDataType share
        /// it.
        /// </summary>
        protected static Object m_locker = new Object();

        private const int cThreadCount = 2;
        
        private Thread m_pipeThread;
        private string m_title;
        TDataType m_data;
        IAsyncResult m_asyncResult;

        //
        // Flag to keep track of headings written
        //
        private bool m_headingsWritten = false;

        //
        // Count of data points
        //
        private int m_dataCount = 0;

        // Run
        private bool m_running = false;

        // Connected
        private bool m_connected = false;

    } // class PipeDataLog
}
