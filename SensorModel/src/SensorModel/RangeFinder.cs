/*
 * Runs a background loop that keeps reading range measurements from the shared sensor system,
 * tracks how often readings arrive, can log per-cycle timing to a CSV file, and passes results to
 * registered display and error callbacks. GetRangeFinder creates one shared instance on first use.
 * start sizes the data lists, starts the thread and initialises the sensor; after that the
 * m_ranging flag, set through resume, pause, stop or Ranging, decides whether the loop reads or
 * idles, and close ends the thread. Each read is copied under m_locker for LastRangeData.
 * Callbacks go through a WPF Dispatcher when one was registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Comms;
using Utilities;
using API;
using System.Windows.Threading;

namespace SensorModel {
    public class RangeFinder {
        /// <summary>
        /// Static lock that guards creating the shared instance, taking snapshot copies of range
        /// data, and writing to or closing the log file.
        /// </summary>
        private static readonly Object m_locker = new object();
        private static RangeFinder m_rangeFinderCache = null;    
        
        /// <summary>
        /// The first call creates the instance under m_locker and later calls return the same
        /// object; the field is read after the lock is released, and nothing here sets it back to
        /// null.
        /// </summary>
        public static RangeFinder GetRangeFinder()
        {
            lock (m_locker)
            {
                if (m_rangeFinderCache == null)
                {
                    m_rangeFinderCache = new RangeFinder();
                }
            }
            return m_rangeFinderCache;
        }
        private Thread m_mainRangeThread;
        private Thread m_singleRangeMeasThread;
        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings;
        private GeneralSettings m_generalSettings;
        private DisplayRangeDataDelegate displayData;
        private ReportErrorDelegate reportError;
        private bool m_threadRunning = false;
        private bool m_ranging = false;
        private bool m_rangingStopped = true;
        private DataFilter m_cycleTimes;
        private DataFilter m_freqFilter;
        private bool m_logData = false;
        private StreamWriter m_outputFile;
        private Stopwatch m_stopWatch;
        private float m_freq = 0;
        private long m_timeStamp_ms = 0;
        private int m_missedCycles = 0;
        /// <summary>
        /// Cycle times are averaged over the last 5 samples, and the frequency derived from that
        /// average is smoothed again over 20 values.
        /// </summary>
        private const int cDataFilterSamples = 5;
        private const int cFreqDataFilterSamples = 20;
        /// <summary>
        /// m_rangeData and m_barRangeData are the buffers the sensor system fills on each read; the
        /// m_last* fields hold copies made under m_locker for readers on other threads.
        /// </summary>
        private List<RangeData> m_rangeData = new List<RangeData>();
        private List<RangeData> m_lastRangeData = new List<RangeData>();
        private BarRangeData m_barRangeData = new BarRangeData();
        private BarRangeData m_lastBarRangeData = new BarRangeData();
        private Action m_action;
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Preallocates one RangeData per the comms library's MaxObjects; updateRangeData later
        /// resizes the lists to the configured TotalObjects. Neither thread is started here. When
        /// run starts the loop it builds a fresh thread that has only the STA apartment set.
        /// </summary>
        public RangeFinder() {
            int max = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjects;
            for (int i = 0; i < max; i++) {
                m_rangeData.Add(new RangeData());
                m_lastRangeData.Add(new RangeData());
            }
            m_sensorSystem = SensorSystem.GetSensorSystem(); 
            m_rangeSettings = m_sensorSystem.rangeSettings();
            m_generalSettings = m_sensorSystem.generalSettings();
            m_dispatcher = null;
            // default delegates, which don't do anything.  These will be overridden by calling RegisterOutputDelegates
            displayData = new DisplayRangeDataDelegate(displayDataDummy);  
            reportError = new ReportErrorDelegate(reportErrorDummy);
            m_freqFilter = new DataFilter(cFreqDataFilterSamples, false);
            m_action = new Action(()=>displayData.Invoke(m_freqFilter.mean()));
            m_mainRangeThread = new Thread(new ThreadStart(this.RangeThread));
            m_singleRangeMeasThread = new Thread(new ThreadStart(this.readRange));

            m_cycleTimes = new DataFilter(cDataFilterSamples, false) ;
            m_stopWatch = new Stopwatch();
            m_mainRangeThread.Priority = ThreadPriority.Highest;
            m_mainRangeThread.SetApartmentState(ApartmentState.STA);
            m_singleRangeMeasThread.SetApartmentState(ApartmentState.STA);
        }

        /// <summary>
        /// A null dispatcher means callbacks run directly on the ranging thread. Otherwise they are
        /// posted to that dispatcher and run later. The given delegates replace the do-nothing
        /// defaults.
        /// </summary>
        public void RegisterOutputDelegates(Dispatcher dispatcher, DisplayRangeDataDelegate displayDel, ReportErrorDelegate errorDel ) {
            m_dispatcherRequired = dispatcher!=null;
            if (m_dispatcherRequired) {
                m_dispatcher = dispatcher;
            }
            displayData = displayDel;
            reportError = errorDel;
            
        }

        public void setDisplayData(DisplayRangeDataDelegate displayDataDelegate) {
            displayData = displayDataDelegate;
        }

        /// <summary>
        /// The thread is started before the sensor is initialised, but it does not read until
        /// m_ranging is set, which start does only after this returns.
        /// </summary>
        protected void initialise() {
            run();
            m_sensorSystem.RangeSensor.initialise();
        }

        // Switch the ranging to active mode
        public void resume() {
            m_ranging = true;
        }

        // Pause the ranging unless the bar sensor is in use
        public void pause() {
            // While the bar sensor is active, pause leaves ranging on.
            if (!m_sensorSystem.EwokBar) {
                m_ranging = false;
            }
        }

        // Start the ranging thread if not already running
        public void run() {
            // m_threadRunning is set before the thread starts so the loop condition holds on
            // entry. If the previous thread is still alive, no second one is started.
            if (!m_threadRunning) {
                m_threadRunning = true;
                if (!m_mainRangeThread.IsAlive) {
                    m_mainRangeThread = new Thread(new ThreadStart(RangeThread));
                    m_mainRangeThread.SetApartmentState(ApartmentState.STA);
                    m_mainRangeThread.Start();
                }
            }
        }

        // Stop the ranging thread
        public void close() {
            // Clearing m_threadRunning makes the loop exit at its next check, and Join waits for
            // that: up to one 100 ms sleep when idle, or one full read when ranging. m_ranging is
            // cleared only after the join, so closing while ranging skips the loop's stop branch
            // that calls stopRanging and closes the log.
            m_threadRunning = false;
            if (m_mainRangeThread != null) {
                if (m_mainRangeThread.IsAlive) {
                    m_mainRangeThread.Join();
                }
            }
            m_ranging = false;
        }

        // start ranging
        public void start() {
            // The lists are resized before the thread begins reading. m_holdOff makes the first
            // readRange skip its cycle-time sample, because the stored timestamp belongs to an
            // earlier run.
            updateRangeData();
            initialise();
            m_ranging = true;
            m_holdOff = true;
        }

        // stop ranging
        public void stop() {
            m_ranging = false;
        }

        // clear the current range data objects
        public void clearRangeData() {
            // Only the first TotalObjects entries are cleared, which relies on updateRangeData
            // having sized the lists. With TotalObjects of 0 the bar data is left as it is.
            int numObjects = m_rangeSettings.TotalObjects;           
            for (int i = 0; i < numObjects; i++) {
                m_rangeData[i].clear();
                m_lastRangeData[i].clear();
                m_lastBarRangeData = new BarRangeData();
                m_barRangeData = new BarRangeData();
            }
        }

        // update the range data object to ensure it is the correct size
        public void updateRangeData() {
            // The lists are rebuilt only when their count differs from TotalObjects. For example,
            // 4 configured objects against 8 preallocated entries give fresh lists of 4, new bar
            // data, and a resize request to the sensor. When the counts match, the existing data
            // is kept.
            int numObjects = m_rangeSettings.TotalObjects;
            if (m_rangeData.Count != numObjects) { 
                m_rangeData = new List<RangeData>();
                m_lastRangeData = new List<RangeData>();
                for (int i = 0; i < numObjects; i++) {
                    m_rangeData.Add(new RangeData());
                    m_lastRangeData.Add(new RangeData());
                }
                m_lastBarRangeData = new BarRangeData();
                m_barRangeData = new BarRangeData();
                m_sensorSystem.RangeSensor.updateRangeData();
            }
        }

        // Is the background thread running
        public bool Running {
            get { return m_threadRunning; }
            set { }
        }

        // is the system ranging
        public bool Ranging {
            get { return m_ranging; } 
            // Setting false closes the log file right away, in addition to the close done by the
            // loop's stop branch.
            set { 
                m_ranging = value;   
                if (!m_ranging) {
                    if (m_logData)
                        closeOutputFile();
                }
            }
        }

        // is the data being logged
        public bool DataLogging {
            get { return m_logData; }
            set { m_logData = value; }
        }

        // background thread that controls the ranging operations
        public void RangeThread() {           
            try {
                while (m_threadRunning) {
                    if (m_ranging) { 
                        if (m_rangingStopped) {
                            m_rangingStopped = false;
                            m_stopWatch.Reset();
                            m_stopWatch.Start();
                            clearRangeData();
                        }
                        readRange();
                        m_sensorSystem.rangeDataUpdate();
                    } else {
                        if (!m_rangingStopped) {
                            m_rangingStopped = true;
                            m_sensorSystem.stopRanging();
                            readRange();
                            m_sensorSystem.rangeDataUpdate();
                            m_stopWatch.Stop();
                            m_cycleTimes.clear();
                            m_freqFilter.clear();
                            closeOutputFile();
                        }
                        Thread.Sleep(100);
                    }
                }                     
            } catch (Exception ex) {
                // Any exception takes the sensor system offline, stops ranging and reports through
                // the error callback. The thread then ends with m_threadRunning cleared, so run
                // can start a new one.
                m_sensorSystem.Offline = true;
                m_ranging = false;
                dispatchError(SensorId.DeviceName + " Failure", ex.Message );
            }
            m_threadRunning = false;
        }

        private int m_count = 0;
        private long m_cycleTime = 0;
        private long m_time1_ms = 0;
        private bool m_holdOff = true;
        private bool m_dispatcherRequired = false;

        // read in a new range measurement
        public void readRange() {
            bool newData = false;
            Utility.Status status = Utility.Status.Okay;
            m_time1_ms = m_stopWatch.ElapsedMilliseconds;
            m_cycleTime = m_time1_ms - m_timeStamp_ms;
            m_count++;
            if (m_holdOff) {
                m_holdOff = false;
            } else if (m_cycleTime>0) {
                // Only positive cycle times are averaged. Samples of 40, 50, 60, 50 and 50 ms have
                // a mean of 50 ms, which gives m_freq = 1000 / 50 = 20 Hz; that value is then
                // smoothed over 20 frequencies.
                m_cycleTimes.add(m_cycleTime);
                m_freq = 1000.0F / m_cycleTimes.mean();
                m_freqFilter.add(m_freq);
            }
            // Bar mode and multi-object mode fill different buffers. Only the multi-object read
            // reports a status, so in bar mode status stays Okay and newData alone decides.
            if (m_sensorSystem.EwokBar) {
                m_sensorSystem.readBarRange(ref m_barRangeData, ref newData);
                lock (m_locker) {
                    m_lastBarRangeData = new BarRangeData(m_barRangeData);
                }
            } else {
                m_sensorSystem.readRange(ref m_rangeData, out newData, out status);
                lock (m_locker) {
                    m_lastRangeData = new List<RangeData>(m_rangeData);
                }
            }
            if ((newData) && (status == Utility.Status.Okay)) {
                // Timing is logged only when the cycle time is positive, and logEnabled may open
                // the file on demand. The second value is how long this read took.
                if (logEnabled() && (m_cycleTime>0)) {
                    outputData(m_cycleTime, m_stopWatch.ElapsedMilliseconds-m_time1_ms, m_freq);
                }
                m_timeStamp_ms = m_time1_ms;
                try {
                    // Exceptions from the display callback are swallowed here; otherwise they
                    // would reach RangeThread's handler and take the sensor system offline.
                    dispatchDisplayData(m_freqFilter.mean());
                } catch (System.Reflection.TargetInvocationException) {
                    
                } catch (Exception ) {
                }
            }
        }

        /// <summary>
        /// Produces values that oscillate between 49 and 51 cm of range and between 9 and 11 Mcps
        /// of signal rate, driven by the read counter m_count.
        /// </summary>
        private void simulateRangeData(ref RangeData rangeData) {
            rangeData.count++;
            rangeData.status = 0;
            rangeData.trueRange_cm = 50.0F + ((float)System.Math.Sin(m_count * 0.1 + 50.0F));
            rangeData.signalRate_Mcps = 10.0F + ((float)System.Math.Cos(m_count * 0.01 + 10.0F));
        }

        /// <summary>
        /// Clears m_threadRunning and polls every 0.1 s until the old thread has ended, then starts
        /// a new thread.
        /// </summary>
        public void reset() {
            m_threadRunning = false;
            while (m_mainRangeThread.IsAlive) {
                Utility.Wait(0.1);
            }
            m_mainRangeThread = new Thread(new ThreadStart(RangeThread));
            m_mainRangeThread.SetApartmentState(ApartmentState.STA);
            m_mainRangeThread.Start();
        }

        /// <summary>
        /// This only opens a new timing log file, which happens only while logging is enabled.
        /// </summary>
        public void hardReset() { 
            // Open csv file in timing folder
            openOutputFile();
        }

        // extract the data measurement data for the current ranging cycle
        public List<RangeData> RangeMeasurementData {
            // Returns the snapshot list itself without taking m_locker, whereas LastRangeData
            // returns a copy made under the lock.
            get { return m_lastRangeData; }
            set { }
        }

        // Write the timing log data to a file
        void outputData(long cycleTime_ms, long rangeExecutionTime_ms, float freq) {
            try {
                lock (m_locker) {
                    // A StreamWriter that has been closed reports a null BaseStream, so rows are
                    // dropped once closeOutputFile has run.
                    if (m_logData && (m_outputFile.BaseStream != null)) {
                        m_outputFile.WriteLine(DateTime.Now.ToString("ss.fff") + "," + cycleTime_ms.ToString("0.0") + ","
                                                        + rangeExecutionTime_ms.ToString() + "," + freq.ToString("0.0") + "," + m_missedCycles);
                    }
                }

            } catch (Exception ex) {
                dispatchError(SensorId.DeviceName + " Failure", ex.Message );
            }
        }

        // Open file for writing the timing log
        private void openOutputFile() {
            // When logging is enabled, creates the Timing folder under the app data directory if
            // needed, closes any previous file, and starts a new CSV named with a timestamp,
            // beginning with a header row. AutoFlush writes each row to disk as it is written.
            // Errors are shown in a message box rather than sent through the error callback.
            try {
                if (m_logData) {
                    string folder = Utility.appDataDir(SensorId.DeviceName) + @"\Timing";
                    if (!Directory.Exists(folder)) {
                        Directory.CreateDirectory(folder);
                    }
                    closeOutputFile();
                    m_outputFile = new StreamWriter(folder + @"\timing_" + DateTime.Now.ToString("dd_MMM_yyyy_HHmm_ss_fff") + ".csv");
                    m_outputFile.AutoFlush = true;
                    m_outputFile.WriteLine("TimeStamp, Cycle Time(ms), Range Execution Time(ms), Freq Hz, Missed Cycles");
                }
            } catch (Exception ex) {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message + Utility.cStdErrMsg);
            }
        }

        // is the log file currently open or if required open it
        private bool logEnabled() {
            // When logging is on but there is no open writer, this opens the file, so the first
            // logged cycle after enabling creates it.
            bool result = false;
            try {
                if (m_logData) {
                    if ((m_outputFile == null) || (m_outputFile.BaseStream == null)) {
                        openOutputFile();
                    }
                    if (m_outputFile.BaseStream != null) {
                        result = true;
                    }
                }
            }
            catch (Exception ex) {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message + Utility.cStdErrMsg);
            }
            return result;
        }

        // Close the file handle for the csv output
        private void closeOutputFile() {
            // Nothing is closed while m_logData is false.
            try {
                lock (m_locker) {
                    if ( m_logData && (m_outputFile != null)) {
                        m_outputFile.Close();
                    }
                }
            } catch (Exception ex) {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message + Utility.cStdErrMsg);
            }
        }

        public BarRangeData LastBarRangeData {
            // Returns a new BarRangeData built from the buffer that readBarRange fills, not from
            // m_lastBarRangeData.
            get { return new BarRangeData(m_barRangeData); }
        }


        public List<RangeData> LastRangeData {
           // Copies the list under m_locker so a caller's list is not replaced or resized by the
           // next read.
           get { 
               List<RangeData> rangeData;
               lock (m_locker) {
                   rangeData = new List<RangeData>(m_lastRangeData);
               }
               return rangeData;
           }
        }

        /// <summary>
        /// With a dispatcher, this posts the error at Background priority and returns immediately;
        /// otherwise it calls the error delegate on the current thread.
        /// </summary>
        public void dispatchError(string deviceName, string errorMsg) {
            if (m_dispatcherRequired) {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() => reportError.Invoke(deviceName, errorMsg)));
            } else {
                reportError(deviceName, errorMsg);
            }
        }
        /// <summary>
        /// With a dispatcher, this posts at Input priority using the freq passed in. The direct
        /// path reads m_freqFilter.mean() again, which is the value readRange passes.
        /// </summary>
        public void dispatchDisplayData(float freq) {
            if (m_dispatcherRequired) {
                m_action = new Action(() => displayData.Invoke(freq));
                m_dispatcher.BeginInvoke(DispatcherPriority.Input, m_action);
            } else {
                displayData(m_freqFilter.mean()); 
            }
        }

        /// <summary>
        /// Do-nothing defaults so callbacks can be invoked before RegisterOutputDelegates has been
        /// called.
        /// </summary>
        void displayDataDummy(float freq) { }

        void reportErrorDummy(string title, string errMsg) { }





    }
}
