/*
 * Abstract base for a range sensor that wraps a SensorApi. It holds a stopwatch reference,
 * per-object statistics filters, data-log state and the surface detectors, while subclasses supply
 * reading, logging, calibration and shutdown. initialise restarts the stopwatch and starts ranging
 * on the API, reads go through the abstract readRange or readBarRange, and stop halts the API and
 * closes the data log. LogComplete uses m_logData, m_dataLogSampleCount and m_dataLogMaxSamples to
 * decide when a finite log has enough samples.
 */
using API;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Utilities;

namespace SensorModel {
    public abstract class RangeSensor {
                
        /// <summary>
        /// 5000 cm is 50 m.
        /// </summary>
        protected const float cMaxRangeVal = 5000.0F;              // Max measurement range in cm     
        protected const uint cFilterSamplesDflt = 20;

        /// <summary>
        /// Unit factors: 10 mm per cm and 1000 um per mm.
        /// </summary>
        protected const float cMmPerCm = 10.0F;
        protected const float cUmPerMm = 1000.0F;
        protected const int cDataFilterSize = 100;
        protected const int cSignalRateDataFilterSize = 20;
        protected const int cDisplayRangeDataFilterSize = 20;
        protected List<DataFilter> m_rangeDataFilter;
        protected List<DataFilter> m_displayRangeDataFilter;
        protected List<DataFilter> m_signalRateDataFilter;
        protected Stopwatch m_stopWatch;
        protected DataLog m_rangeDataLog;
        protected PipeDataLog<SimpleRangeData> m_rangePipeDataLog;
        protected PipeDataLog<MultiSimpleRangeLogData> m_multiRangePipeDataLog;
        protected string m_initFile = "";
        /// <summary>
        /// Starts true; initialise clears it and stop sets it again.
        /// </summary>
        protected bool m_idle = true;
        protected SensorApi m_api;
        protected bool m_logI2cData = false;
        protected bool m_logData = false;
        protected bool m_logVerboseinfo = false;
        protected int m_dataLogSampleCount = 0;
        /// <summary>
        /// Used only when m_dataLogInfinite is false.
        /// </summary>
        protected int m_dataLogMaxSamples = 0;
        protected bool m_dataLogInfinite = true;
        /// <summary>
        /// Set true by initialise.
        /// </summary>
        protected bool m_proxStart = false;
        protected SensorId m_sensorId;
        protected AutoCalibration m_autoCal;
        protected SoftSurfaceDetector m_softSurfaceDetector;
        protected FlatSurfaceDetector m_flatSurfaceDetector;

        /// <summary>
        /// Creates one filter of each kind per the comms library's MaxObjects, so index i in each
        /// list belongs to object i. The surface detectors come from their static getters rather
        /// than being constructed here.
        /// </summary>
        public RangeSensor(SensorApi vl53l1Api, SensorId sensorId, Stopwatch stopWatch, bool testChip = false) {
            m_api = vl53l1Api;
            m_sensorId = sensorId;
            m_stopWatch = stopWatch;
            m_rangeDataFilter = new List<DataFilter>();
            m_displayRangeDataFilter = new List<DataFilter>();
            m_signalRateDataFilter = new List<DataFilter>();
            int maxObjects = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjects;
            for (int i = 0; i < maxObjects; i++) {
                m_rangeDataFilter.Add(new DataFilter(cDataFilterSize, false));
                m_displayRangeDataFilter.Add(new DataFilter(cDisplayRangeDataFilterSize, false));
                m_signalRateDataFilter.Add(new DataFilter(cDataFilterSize, false));
            }
            m_softSurfaceDetector = SoftSurfaceDetector.getSoftSurfaceDetector();
            m_flatSurfaceDetector = FlatSurfaceDetector.getFlatSurfaceDetector();
        }

        // Is data logging currently enabled by the calling sensor system class
        public bool LogEnabled {
            get {
                return m_logData;
            }
        }

        public bool LogComplete {
            get {
                bool result = false;
                // A finite log counts as complete once the sample count reaches m_dataLogMaxSamples.
                // An infinite log (m_dataLogInfinite) never counts as complete.
                if (m_logData && !m_dataLogInfinite && ( m_dataLogSampleCount >= m_dataLogMaxSamples )) {
                    result = true;
                }
                return result;
            }
        } 

        // Enable logging of i2c traffic on the bus
        public void logI2cData(bool enable) {
            // The flag is set first. Enabling creates the I2C folder under app data and passes a
            // new timestamp-named .txt path to the API's tracing; disabling passes an empty path.
            m_logI2cData = enable;
            if (enable) {
                string folder = Utility.appDataDir(SensorId.DeviceName) + @"\I2C";
                string fileName = folder + @"\I2c_Log_" + DateTime.Now.ToString("dd_MMM_yyyy_HHmm_ss_fff") + ".txt";
                if (!Directory.Exists(folder)) {
                    Directory.CreateDirectory(folder);
                }
                m_api.TraceConfig(enable, fileName);
            } else {
                m_api.TraceConfig(enable, "");
            }
        }

        // Is i2c logging of bus traffic enabled
        public bool i2cLogEnabled() {
            return m_logI2cData;
        }

        // Stop the ranging operation        
        public void stop() {
            try {
                // m_idle is set before the API call, so the sensor reads as idle even when
                // stopRanging throws. Comms and sensor errors are both rethrown as InitFail
                // SensorErrors with the original message appended; other exceptions pass through
                // unchanged.
                m_idle = true;
                m_api.stopRanging();
                m_stopWatch.Stop();
                closeDataLog();
            } catch (Comms.CommsError ex) {
                throw (new SensorError(ErrorCode.InitFail, "RangeSensor::stop failed\n" + ex.msg()));
            } catch (SensorError ex) {
                throw new SensorError(ErrorCode.InitFail, "RangeSensor::stop failed\n" + ex.msg());
            }
        }

        // Initialise the range sensor API (configure the sensor ready for ranging )
        public void initialise() {            
            // The stopwatch restarts before the API call, so timings count from initialisation.
            // m_idle and m_proxStart change only if initialiseRanging returns without throwing.
            m_stopWatch.Reset();
            m_stopWatch.Start();
            m_api.initialiseRanging();           // initialise ranging        
            m_idle = false;
            m_proxStart = true;
        }

        protected void resetData() {
        }

        // Clear the filters used for ranging statistics
        public virtual void clearFilter() {
            // Clears the range and signal-rate filters for every possible object, not just the
            // configured ones; display filters are left unchanged.
            int max = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjects;
            for (int i = 0; i < max; i++) { 
                m_rangeDataFilter[i].clear();
                m_signalRateDataFilter[i].clear();
            }
        }

        public void reset() {
            m_api.reset();
        }

        // Update the range data storage, defined by extending classes
        public abstract void updateRangeData();

        public void setIdle(bool idle) {
            m_idle = idle;
        }

        public bool Idle {
            get { return m_idle; }
            set { }
        }

        // Ensure we use the most recently defined sample size for ranging statistical analysis
        public void resizeStatsDataFilter(int size) {
            // Replaces a range filter with an empty one of the requested size when its count()
            // differs from size, which discards its samples. Signal-rate and display filters are
            // not touched.
            int max = (int)VL53L1_SERIAL_COMMS_DLL.MaxObjects;
            for (int i = 0; i < max ; i++) {
                if (m_rangeDataFilter[i] != null) {
                    if (m_rangeDataFilter[i].count() != size) {
                        m_rangeDataFilter[i] = new DataFilter(size, false);
                    }
                }
            }
        }

        public void testRefSpadCharacters() {
            m_api.testRefSpadCharacters();
        }

        public void testRoiSpad() {
        }

        // Get access to the auto calibrtion object
        public AutoCalibration AutoCal {
            get { return m_autoCal; }
        }

        // Get access to the soft surface detector object
        public SoftSurfaceDetector SoftSurfaceDetector {
            get { return m_softSurfaceDetector; }
        }

        // Get access to the flat surface detector object
        public FlatSurfaceDetector FlatSurfaceDetector {
            get { return m_flatSurfaceDetector; }
        }
                       
        // Abstract methods defined by extending classes
         
       	public abstract void logData(bool enabled, string logFolderPath);

        /// <summary>
        /// Fills the caller's list and reports newData and status; RangeFinder treats a read as
        /// usable only when newData is true and status is Okay.
        /// </summary>
        public abstract void readRange(ref List<RangeData> rangeData, out bool newData, out Utility.Status status);

        /// <summary>
        /// Unlike readRange, this has no status output, so callers rely on newData alone.
        /// </summary>
        public abstract void readBarRange(ref BarRangeData rangeData, ref bool newData);

        public abstract void initialiseCalState();

        public abstract void closeDataLog();

        public virtual void performXTalkAutoCal() { }

        public virtual void performOffsetAutoCal() { }

        public virtual void performXTalkAutoMeas() { }

        public abstract void shutDown();

        public abstract bool ranging();

    }
}
