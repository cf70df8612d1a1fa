/*
 * Runs a background polling thread that tracks whether the sensor system is online and keeps
 * trying to reach it. The abstract base owns the thread and the three caller callbacks (online
 * flag, status update, error report). It routes each callback either through a WPF Dispatcher,
 * queued asynchronously at Background priority, or straight onto the polling thread when no
 * dispatcher is given. Each hardware-specific subclass supplies the loop body in
 * DetectDeviceThread, which wakes every 500 ms, reports only changes of online state and calls
 * detectDevice on the shared SensorSystem. Callers use start, then stop or reset, and the loop
 * ends once m_threadRunning goes false.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using Utilities;
using SensorModel;


namespace SensorModel
{
    public abstract class DeviceDetector
    {
        protected Thread m_detectionThread;
        /// <summary>
        /// Assigned by each subclass constructor from the shared SensorSystem; the base methods
        /// never read it.
        /// </summary>
        protected SensorSystem m_sensorSystem;
        protected DelegateBoolArg setOnline;
        protected DelegateAutoConnect updateStatus;
        protected ReportErrorDelegate reportError;
        private static Object m_locker = new Object();
        protected Dispatcher m_dispatcher;
        protected DebugLog m_debugLog;
        /// <summary>
        /// Loop flag read by DetectDeviceThread on each pass. stop and reset clear it from the
        /// caller's thread, and each subclass loop sets it back to true on entry, which is what
        /// lets reset restart without touching it.
        /// </summary>
        protected bool m_threadRunning = true;
        /// <summary>
        /// While true, both subclass loops skip detectDevice when the system is online, so probing
        /// does not interleave with ranging; set through Ranging.
        /// </summary>
        protected bool m_ranging = false;
        private bool m_dispatcherRequired = false;

        public DeviceDetector(Dispatcher dispatcher, DelegateAutoConnect updateDel, DelegateBoolArg onlineDel, ReportErrorDelegate errorDel)
        {
            // A null dispatcher means every callback runs synchronously on the detection thread;
            // otherwise callbacks are queued to the dispatcher's thread.
            m_dispatcherRequired = dispatcher != null;
            if (m_dispatcherRequired)
                m_dispatcher = dispatcher;
            reportError = errorDel;
            setOnline = onlineDel;
            updateStatus = updateDel;
            m_debugLog = Utilities.DebugLog.GetDebugLog("");
        }

        public void start()
        {
            m_debugLog.writeLine(Utility.methodName());
            m_detectionThread = new Thread(this.DetectDeviceThread);
            // SetApartmentState must be called before Start; reset creates its thread with the
            // same STA setting.
            m_detectionThread.SetApartmentState(ApartmentState.STA);
            // Set before Start so Running reads true at once, even before the thread body has run.
            m_threadRunning = true;
            m_detectionThread.Start();
        }

        public void stop()
        {
            m_debugLog.writeLine(Utility.methodName());
            // Clearing the flag lets the loop finish its current pass, including its 500 ms sleep
            // and any probe, and then exit; Join blocks the caller until that happens.
            m_threadRunning = false;
            if (m_detectionThread != null)
            {
                if (m_detectionThread.IsAlive)
                    m_detectionThread.Join();
            }
        }

        /// <summary>
        /// Unlike stop, waits by polling IsAlive with short Utility.Wait calls rather than Join,
        /// then starts a fresh thread. It does not set m_threadRunning back to true; the new
        /// thread's DetectDeviceThread does that on entry.
        /// </summary>
        public void reset()
        {
            m_debugLog.writeLine(Utility.methodName());
            m_threadRunning = false;
            if (m_detectionThread != null)
            {
                while (m_detectionThread.IsAlive)
                {
                    Utilities.Utility.Wait(0.1);
                }
            }
            m_detectionThread = new Thread(this.DetectDeviceThread);
            m_detectionThread.SetApartmentState(ApartmentState.STA);
            m_detectionThread.Start();
        }

        //--------------------------------------------------------------
        // Abstract function implemented by each hardware specific class
        //--------------------------------------------------------------
        public abstract void DetectDeviceThread();

        public bool Running
        {
            get { return m_threadRunning; }
            // The setter ignores its value, so Running only reflects what start, stop, reset and
            // the loop write.
            set { }
        }

        public bool Ranging
        {
            get { return m_ranging; }
            set { m_ranging = value; }
        }

        /// <summary>
        /// BeginInvoke returns without waiting, so setOnline later runs on the dispatcher thread
        /// with the captured value; the direct path runs it before returning. dispatchError and
        /// dispatchUpdateStatus below route their callbacks the same way.
        /// </summary>
        protected void dispatchSetOnline(bool online)
        {
            if (m_dispatcherRequired)
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    setOnline(online);
                }));
            }
            else
            {
                setOnline(online);
            }
        }

        protected void dispatchError(string deviceName, string errorMsg)
        {
            if (m_dispatcherRequired)
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    reportError(deviceName, errorMsg);
                }));
            }
            else
            {
                reportError(deviceName, errorMsg);
            }
        }

        protected void dispatchUpdateStatus()
        {
            if (m_dispatcherRequired)
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    updateStatus();
                }));
            }
            else
            {
                updateStatus();
            }
        }
    }

    public class DeviceDetectorNucleo : DeviceDetector
    {
        private SerialConnector m_serialConnector;
        public DeviceDetectorNucleo(Dispatcher dispatcher, DelegateAutoConnect updateDel, DelegateBoolArg onlineDel, ReportErrorDelegate errorDel, SerialConnector serialConnector) : base(dispatcher, updateDel, onlineDel, errorDel)
        {
            m_debugLog.writeLine(Utility.methodName());
            m_sensorSystem = SensorSystem.GetSensorSystem();
            // The loop uses this connector to re-establish the serial link while the system is
            // offline.
            m_serialConnector = serialConnector;
        }

        public override void DetectDeviceThread()
        {
            // showOnline holds the state last sent to setOnline, so later passes dispatch only on
            // a change; the first report is always sent before the loop starts.
            bool showOnline = !m_sensorSystem.Offline;
            m_threadRunning = true;

            m_debugLog.writeLine(Utility.methodName());
            dispatchSetOnline(showOnline);

            while (m_threadRunning)
            {
                try
                {
                    Thread.Sleep(500);

                    if (m_sensorSystem.Offline)
                    {
                        if (showOnline)
                        {
                            showOnline = false;
                            dispatchSetOnline(showOnline);
                        }

                        // Once auto-connect has succeeded, probe for the device and ask the caller
                        // to refresh status. Otherwise start a connection attempt with run(false),
                        // but only when none is already in progress and the system is not on
                        // Bluetooth.
                        if (m_serialConnector.AutoConnectState == AutoConnectState.Success)
                        {
                            m_sensorSystem.detectDevice();
                            dispatchUpdateStatus();
                        }
                        else
                        {
                            if (!m_serialConnector.Connecting)
                                if(!m_sensorSystem.Bluetooth)
                                m_serialConnector.run(false);
                        }
                    }
                    else
                    {
                        if (!showOnline)
                        {
                            showOnline = true;
                            dispatchSetOnline(showOnline);
                        }

                        // While online, probing pauses during ranging or auto-calibration. If the
                        // probe leaves the system offline, the current shown state (still true) is
                        // sent again; the next pass sees Offline and dispatches false.
                        if (!m_ranging && !m_sensorSystem.AutoCal.Calibrating)
                        {
                            m_sensorSystem.detectDevice();

                            if (m_sensorSystem.Offline)
                            {
                                dispatchSetOnline(showOnline);
                            }
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {  // This means we lost the connection so shutdown?
                    // Both handlers pass the message to Utility.commonErrorMsgBox and to the error
                    // callback, then the loop carries on with its next pass; an exception never
                    // ends the thread.
                    Utility.commonErrorMsgBox("Sensor Range Failure", Utility.methodName() + ex.Message);
                    dispatchError(SensorId.DeviceName + " Failure", ex.Message);
                }
                catch (Exception ex)
                {
                    Utility.commonErrorMsgBox("Sensor Range Failure", Utility.methodName() + ex.Message);
                    dispatchError(SensorId.DeviceName + " Failure", ex.Message);
                }
            }
        }
    }

    public class DeviceDetectorStack : DeviceDetector
    {

        public DeviceDetectorStack(Dispatcher dispatcher, DelegateAutoConnect updateDel, DelegateBoolArg onlineDel, ReportErrorDelegate errorDel) : base(dispatcher, updateDel, onlineDel, errorDel)
        {
            // Has no serial connector, so this variant relies on detectDevice alone to bring the
            // system back.
            m_sensorSystem = SensorSystem.GetSensorSystem();
            reportError = errorDel;
            setOnline = onlineDel;
            updateStatus = updateDel;

        }

        public override void DetectDeviceThread()
        {
            bool showOnline = !m_sensorSystem.Offline;
            m_threadRunning = true;
            dispatchSetOnline(showOnline);

            while (m_threadRunning)
            {
                try
                {
                    Thread.Sleep(500);

                    if (m_sensorSystem.Offline)
                    {
                        if (showOnline)
                        {
                            showOnline = false;
                            dispatchSetOnline(showOnline);
                        }
                        // Unlike the Nucleo loop, this probes on every offline pass with no
                        // connector step, and while online it ignores auto-calibration and pauses
                        // only for ranging.
                        m_sensorSystem.detectDevice();
                    }
                    else
                    {
                        if (!showOnline)
                        {
                            showOnline = true;
                            dispatchSetOnline(showOnline);
                        }
                        if (!m_ranging)
                        {
                            m_sensorSystem.detectDevice();
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {  // This means we lost the connection so shutdown?
                    Utility.commonErrorMsgBox("Sensor Range Failure", Utility.methodName() + ex.Message);
                    dispatchError(SensorId.DeviceName + " Failure", ex.Message);
                }
                catch (Exception ex)
                {
                    Utility.commonErrorMsgBox("Sensor Range Failure", Utility.methodName() + ex.Message);
                    dispatchError(SensorId.DeviceName + " Failure", ex.Message);
                }
            }
        }
    }
}
