/*
 * Finds and opens a serial link to the expansion board, reports progress through two callbacks,
 * and flashes firmware on request. run starts a connect worker thread that picks a port via
 * comPortValid, which asks WMI for the matching serial ports and moves past a port whose last open
 * failed. connect then opens the link through the serial comms DLL and checks the board's version.
 * Each step goes through updateConnectionStatus, which records m_autoConnectState, the busy flags
 * and the status text, then posts the status callback to the dispatcher thread when one was given.
 * stop joins the worker before disconnect closes the link.
 */
using System;
using System.Windows.Threading;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using System.Management; 
using System.Linq;
using Utilities;
using Comms;

namespace SensorModel 
{
    public class SerialConnector
    {
        /// <summary>
        /// Owner-supplied callbacks, raised only through dispatchUpdateStatus and
        /// dispatchSetOnline; setOnline receives the inverse of SensorSystem.Offline.
        /// </summary>
        private DelegateAutoConnect updateStatus;
        private DelegateBoolArg setOnline;

        private SensorSystem m_sensorSystem;
        private SerialCommsStateData m_serialCommsStateData;
        /// <summary>
        /// Port whose last open threw in connect; together with m_comInitFailed it makes
        /// comPortValid start from the port after this one in the list instead of re-checking it.
        /// </summary>
        private string m_failedComPort = "";

        private const string cSerialCommsStateDataFilename = "VL53L0_ExpansionBoardStateData.txt";

        private const int cBootUpTime_ms = 2000; 

        private uint     m_baudRate = cDefaultBaudRate;
        private bool     m_connecting = false;
        private bool     m_autoConnecting = true;
        /// <summary>
        /// Current connection step; AutoConnectStatus looks it up in m_autoConnectUserInfo, so
        /// every state it can hold needs an entry there.
        /// </summary>
        private AutoConnectState   m_autoConnectState = AutoConnectState.NucleoCheck;
        private Dictionary<AutoConnectState,string>   m_autoConnectUserInfo;

        /// <summary>
        /// Rebuilt by the ComPortList getter and read by ComPortId, so ComPortId reflects the port
        /// list as of the last ComPortList read.
        /// </summary>
        private List<ComboBoxItemString> m_comPortList = new List<ComboBoxItemString>();
        private Dispatcher m_dispatcher;
        private NucleoUtility       m_nucleoUtility;
        private NucleoUtility.NucleoBoardInfo m_nucleoInfo;
        private NucleoFwDownloader  m_fwDownloader = new NucleoFwDownloader();

        private Thread m_connectThread;
        private bool   m_threadRunning = false;
        private bool   m_dispatcherRequired = false;
        private bool   m_comInitFailed = false;
        /// <summary>
        /// Default link speed; run swaps in cEwokBarBaudRate when SensorSystem.EwokBar is set, and
        /// BaudRate can change it before run.
        /// </summary>
        private const uint cDefaultBaudRate = 460800;
        private const uint cEwokBarBaudRate = 115200;

        /// <summary>
        /// Minimum board firmware accepted by performNucleoCheck: major 2, with a JTAG version of
        /// at least 26 when the major is exactly 2.
        /// </summary>
        private const int cStLinkMajor = 2;
        private const int cStLinkMinor = 26;

        /// <summary>
        /// Port and PnP identifier in use; comPortValid replaces it through ref, and PendingComPort
        /// can clear its port.
        /// </summary>
        private DeviceData m_device = new DeviceData("","");
        /// <summary>
        /// Last port list, refreshed as a side effect of comPortExists and used by comPortValid
        /// when choosing a replacement port.
        /// </summary>
        private List<DeviceData> m_devData;

        private DebugLog m_debugLog;
              
        public SerialConnector(Dispatcher dispatcher, DelegateAutoConnect update, DelegateBoolArg onlineDel)
        {
            m_debugLog = DebugLog.GetDebugLog("");

            // A null dispatcher means the callbacks are invoked directly on whatever thread raises
            // them.
            m_dispatcherRequired = (dispatcher != null);
            if (m_dispatcherRequired)
            {
                m_dispatcher = dispatcher;
            }

            // User-facing text per state; updateConnectionStatus rewrites the NucleoCheck,
            // AttemptingConnection and Reconnect entries at run time.
            m_autoConnectUserInfo = new Dictionary<AutoConnectState, string>();

            m_autoConnectUserInfo[AutoConnectState.NucleoCheck]          = "ST Link Check";
            m_autoConnectUserInfo[AutoConnectState.AttemptingConnection] = "Connecting";
            m_autoConnectUserInfo[AutoConnectState.NucleoNotDetected]    = "Expansion Board Not Detected!";
            m_autoConnectUserInfo[AutoConnectState.FlashingFw]           = "Flashing FW To Device.";
            m_autoConnectUserInfo[AutoConnectState.Reconnect]            = "Connecting";
            m_autoConnectUserInfo[AutoConnectState.ComPortUnknown]       = "COM Port Unknown.";
            m_autoConnectUserInfo[AutoConnectState.Success]              = "Success.";
            m_autoConnectUserInfo[AutoConnectState.NucleoSTLinkFail]     = "ST Link Upgrade Required!";
            m_autoConnectUserInfo[AutoConnectState.Failed]               = "Connection Failed.";

            m_sensorSystem = SensorSystem.GetSensorSystem();

            updateStatus = update;
            setOnline = onlineDel;

            m_serialCommsStateData = new SerialCommsStateData();

            m_nucleoUtility = new NucleoUtility();
        }
    
        public void run(bool force=false)
        {
            try
            {
                // Does nothing on a Bluetooth link unless force is set. The EwokBar rate is
                // written into m_baudRate and stays there for later runs.
                if(!m_sensorSystem.Bluetooth || force)
                {
                    if(m_sensorSystem.EwokBar)
                    {
                        m_baudRate  = cEwokBarBaudRate;
                    }

                    m_debugLog.writeLine(Utility.methodName());

                    // Only one connect thread at a time: an earlier one is joined and the link
                    // closed before the new thread starts.
                    if(m_threadRunning)
                    {
                        stop();
                    }

                    m_connectThread  = new Thread(connect);
                    // connect runs on a single-threaded-apartment thread, so run returns at once
                    // and progress arrives only through the callbacks.
                    m_connectThread.SetApartmentState(ApartmentState.STA);
                    m_connectThread.Start();

                    m_threadRunning = true;
                }
            }
            catch
            {
                // If creating or starting the thread throws, the error is absorbed and only the
                // running flag is cleared.
                m_threadRunning = false;
            }


        }
        public void stop()
        {

            // No effect on Bluetooth. Join blocks the caller until connect returns; disconnect
            // then closes the DLL link even if no thread was running.
            if(!m_sensorSystem.Bluetooth)
            {
                m_debugLog.writeLine(Utility.methodName());
                m_threadRunning = false;
                if((m_connectThread != null) && m_connectThread.IsAlive)
                {
                    m_connectThread.Join();
                }
                disconnect();
            }
        }

    /// <summary>
    /// Ignored on Bluetooth; otherwise a full stop followed by a run without force.
    /// </summary>
    public void restart()
    {
        if(!m_sensorSystem.Bluetooth)
        {
            stop();
            run();
        }
    }

    public NucleoUtility.NucleoBoardInfo NucleoBoardInfo
    {
        get { return m_nucleoInfo; }
    }
    /// <summary>
    /// Opens the board at pnpDevId, reads its info into m_nucleoInfo and closes it; if Connect or
    /// GetBoardInfo throws, Disconnect is skipped and the exception goes to the caller.
    /// </summary>
    public NucleoUtility.NucleoBoardInfo readNucleoBoardInfo(string pnpDevId)
    {
        m_debugLog.writeLine(Utility.methodName());
        
        try 
        {
            m_nucleoUtility.Connect(pnpDevId);
            m_nucleoInfo = m_nucleoUtility.GetBoardInfo(pnpDevId);
            m_nucleoUtility.Disconnect();
        }
        catch
        {
            throw ;
        }

        return m_nucleoInfo;


    }
    private void performNucleoCheck(string pnpDevId)
    {
        m_debugLog.writeLine(Utility.methodName());
        try
        {
                updateConnectionStatus(AutoConnectState.NucleoCheck);
                m_nucleoInfo = readNucleoBoardInfo(pnpDevId);
                m_sensorSystem.NucleoBoardInfo = m_nucleoInfo;

                // Example: version 2.25 fails, 2.26 passes, 3.x passes whatever its JTAG number,
                // and 1.x fails. A failure raises the message box in updateConnectionStatus but
                // does not stop connect.
                if (( m_nucleoInfo.Major_Ver < cStLinkMajor) ||
                    ((m_nucleoInfo.Major_Ver == cStLinkMajor) &&
                     (m_nucleoInfo.Jtag_Ver < cStLinkMinor)))
                {
                   updateConnectionStatus(AutoConnectState.NucleoSTLinkFail);
                }
        }
        catch
        {
            // Any failure to read the board is reported as NucleoNotDetected instead of being
            // thrown.
            updateConnectionStatus(AutoConnectState.NucleoNotDetected);
        }
    }

    private void connect()
    {
        m_debugLog.writeLine(Utility.methodName());
        
        bool fwFlash = false;
        
        try
        {
            m_connecting = true;

            // comPortValid may replace m_device with another port. When none is found, the state
            // is set here without a callback and only published by the call after the branch.
            if (!comPortValid(ref m_device))
            {
                m_autoConnectState = AutoConnectState.ComPortUnknown;
            }
            else
            {
                updateConnectionStatus(AutoConnectState.AttemptingConnection);        
                // Throws if the port can't be opened; the catch below then records this port so
                // the next run tries a different one.
                API.VL53L1_SERIAL_COMMS_DLL.initSerialComms(m_device.ComPort,m_baudRate);
                m_comInitFailed = false;

                // The board version check uses the chosen port's PnP identifier and is not run for
                // Bluetooth.
                if(!m_sensorSystem.Bluetooth)
                {
                    performNucleoCheck(m_device.PnpID);
                }

                updateConnectionStatus(AutoConnectState.Success);       
                // Success is already published; if the sensor system still reports offline and
                // checkDrives finds no board drive, the state is downgraded to NucleoNotDetected
                // for the final report.
                if(m_sensorSystem.Offline)     
                {
                    m_fwDownloader.checkDrives();
                    if(m_fwDownloader.NucleoAutoDetected)
                    {
                    }
                    else
                    {
                        if((!fwFlash) && (!m_sensorSystem.Bluetooth))
                        {
                            m_autoConnectState = AutoConnectState.NucleoNotDetected;
                        }
                    }
                }
            }
        
            // Publishes the last recorded state again, or for the first time in the ComPortUnknown
            // case, then reports online status.
            updateConnectionStatus(m_autoConnectState);
            dispatchSetOnline();
        }
        catch(Exception e)
        {
            // Any failure, including one from comPortValid, marks comms init as failed and records
            // the port so comPortValid moves past it next run. Example: with ports COM3 and COM5,
            // a failure on COM3 makes the next run pick COM5.
            m_debugLog.writeLine(Utility.methodName() + "Exception:" + e.Message);           
            m_connecting = false;
            m_autoConnecting = false;
            m_comInitFailed = true;
            m_failedComPort = m_device.ComPort;
            updateConnectionStatus(AutoConnectState.ComPortUnknown);
            dispatchSetOnline();
        }
    }
    /// <summary>
    /// Closes the DLL link; the sensor system is told of the disconnect only when the current port
    /// is still in the port list. All exceptions are swallowed.
    /// </summary>
    public void disconnect()
    {
        m_debugLog.writeLine(Utility.methodName());
        
        try
        {
            API.VL53L1_SERIAL_COMMS_DLL.commsTerminate();
            if(comPortExists(m_device))
            {
                m_sensorSystem.serialDisconnected();
            }

        }
        catch(Exception)
        {             
        }
    }

		/// <summary>
		/// Lists WMI serial ports whose Name contains the filter text, pairing each DeviceID with
		/// the fourth '&amp;'-separated segment of its PNPDeviceID; ports with fewer segments are
		/// skipped. Example: a PNPDeviceID of A&amp;B&amp;C&amp;D yields identifier D. Any
		/// exception ends the scan, keeping the entries gathered so far.
		/// </summary>
		private static void getAllStLinkComPorts(out List<DeviceData> devData)
		{
            devData = new List<DeviceData>();
            try
            {
                ManagementObjectCollection searcherInstances;
                using ( var searcher = new ManagementObjectSearcher("Select * From Win32_SerialPort") )
                {
                    searcherInstances = searcher.Get();
                }
                var st_serial_ports = searcherInstances.Cast<ManagementObject>().Where(x => x.Properties["Name"].Value.ToString().Contains("STMicroelectronics"));
                foreach(ManagementObject serialDevice in st_serial_ports)
                {
                    String[] pnpDeviceStrs = serialDevice.Properties["PNPDeviceID"].Value.ToString().Split('&');
                    if(pnpDeviceStrs.Length > 3)
                    {
                        devData.Add(new DeviceData(serialDevice.Properties["DeviceID"].Value.ToString(), pnpDeviceStrs[3]));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Diagnostic only: prints every property of every serial port to the console.
        /// </summary>
        private void searchSerialDevices()
        {
            ManagementObjectCollection searcherInstances;
            using ( var searcher = new ManagementObjectSearcher("Select * From Win32_SerialPort") )
            {
                searcherInstances = searcher.Get();
            }
                      
            foreach( ManagementObject serialDevice in searcherInstances )
            {
                outputAllProperties(serialDevice);
            }
        }
        /// <summary>
        /// Diagnostic only: prints every property of every USB controller association to the
        /// console.
        /// </summary>
        private void searchUsbDevices()
        {
            ManagementObjectCollection searcherInstances;
            using ( var searcher = new ManagementObjectSearcher("Select * From Win32_USBControllerDevice") )
            {
                searcherInstances = searcher.Get();
            }
                      
            foreach( ManagementObject Device in searcherInstances )
            {
                outputAllProperties(Device);
            }
        }

        /// <summary>
        /// Returns the first USB hub whose DeviceID contains the fourth '&amp;'-segment of the
        /// port's PNPDeviceID, printing both devices' details. Throws when the ID has fewer than
        /// four segments or no hub matches.
        /// </summary>
        private ManagementObject getUsbParentDevice(ManagementObject serialDevice)
        {
            String pnpdeviceid = serialDevice.Properties["PNPDeviceID"].Value.ToString();
            String[] pnpDeviceStrs = serialDevice.Properties["PNPDeviceID"].Value.ToString().Split('&');

            ManagementObjectCollection searcherAssoc;
            using ( var searcher = new ManagementObjectSearcher("Select * From Win32_USBHub") )
            {
                searcherAssoc = searcher.Get();
            }

            var allDevices = searcherAssoc.Cast<ManagementObject>().Where(x => x.Properties["DeviceID"].Value.ToString().Contains(pnpDeviceStrs[3]));

            var firstDevice = allDevices.First();

            Console.WriteLine(string.Format("Com Port:{0}\nUnique Identifier:{1}\nPNP DeviceID:{2}",serialDevice.Properties["DeviceID"].Value.ToString(), firstDevice.Properties["DeviceID"].Value.ToString(), firstDevice.Properties["PNPDeviceID"].Value.ToString()));

            outputAllProperties(serialDevice);

            outputAllProperties(firstDevice);

            return allDevices.First();
        }

        /// <summary>
        /// Prints each property as Name:Value; a null value prints as nothing after the colon.
        /// </summary>
        private void outputAllProperties(ManagementObject managementObject)
        {
            String nameStr = "";
            PropertyDataCollection details = managementObject.Properties;
            foreach(PropertyData d in details)
            {
                nameStr = d.Name;
                Console.WriteLine(string.Format("{0}:{1}",nameStr,d.Value));
            }   
        }

        /// <summary>
        /// Picks a WMI serial port by its Name filter. portNameOut keeps its incoming value when
        /// none matches or the query fails. When the first match is the port that last failed to
        /// open and a second match exists, the second is returned.
        /// </summary>
        private void detectFtdiComPort(ref string portNameOut)
        {
            string portName = "";
            m_debugLog.writeLine(Utility.methodName());
            
            try
            {

                ManagementObjectCollection searcherInstances;
                using ( var searcher = new ManagementObjectSearcher("Select * From Win32_SerialPort") )
                {
                    searcherInstances = searcher.Get();
                }
                var ftdi_serial_ports = searcherInstances.Cast<ManagementObject>().Where(x => x.Properties["Name"].Value.ToString().Contains("FTDI"));
                portName = "";
                if((ftdi_serial_ports != null) && (ftdi_serial_ports.ToArray().Length > 0))
                {
                    portName = (string)ftdi_serial_ports.First().GetPropertyValue("DeviceID");
                    if((ftdi_serial_ports.ToArray().Length > 1) && (m_comInitFailed) && (m_failedComPort == portName))
                    {
                        portNameOut = (string)ftdi_serial_ports.ToArray()[1].GetPropertyValue("DeviceID");
                    }
                    else
                    {
                        portNameOut = portName;
                    }
                }
            }
            catch (Exception e)
            {
                m_debugLog.writeLine(Utility.methodName() + e.Message);           
            }
        }


        /// <summary>
        /// Stores the device ID and port in a state file under the application data directory;
        /// unlike loadSerialCommsStateData, nothing here catches a write error.
        /// </summary>
        private void saveSerialCommsStateData(String deviceId,String comPort)
        {
            m_debugLog.writeLine(Utility.methodName());
            m_serialCommsStateData = new SerialCommsStateData(deviceId, comPort);
            StateDataFile sdf = new StateDataFile(Utility.appDataDir(SensorId.DeviceName),cSerialCommsStateDataFilename );
            sdf.write(m_serialCommsStateData);
        }
        /// <summary>
        /// Resets the state data to its default before reading, and swallows read errors, so a
        /// failed read leaves the default or whatever the read set before failing.
        /// </summary>
        private void loadSerialCommsStateData()
        {
            m_debugLog.writeLine(Utility.methodName());
            
            try
            {
                m_serialCommsStateData = new SerialCommsStateData();
                StateDataFile sdf = new StateDataFile(Utility.appDataDir(SensorId.DeviceName),cSerialCommsStateDataFilename );
                sdf.read(ref m_serialCommsStateData);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Refreshes m_devData from WMI even for an empty port, then checks for an exact string
        /// match of device.ComPort in that list.
        /// </summary>
        private bool comPortExists(DeviceData device)
        {
            m_debugLog.writeLine(Utility.methodName());
            bool result = false;
            getAllStLinkComPorts(out m_devData);
            if(device.ComPort != "")
            {
                foreach(DeviceData d in m_devData)
                {
                    if(device.ComPort == d.ComPort)
                    {
                        result = true; 
                        break;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Chooses the first port when lastComPort is empty, otherwise the one after lastComPort,
        /// wrapping to the first at the end. Example: [COM3, COM5] after COM5 gives COM3; [COM3]
        /// after COM3 keeps COM3. An empty list or a lastComPort not in the list throws, with the
        /// message prefixed by this method's name; a null list yields an empty device.
        /// </summary>
        private void getNextAvailableComPort(List<DeviceData> devData,out DeviceData device,string lastComPort)
        {
            device = new DeviceData("","");
            try
            {
                if(devData != null)
                {
                    if(lastComPort == "")
                    {
                        device = devData.First();
                    }
                    else
                    {
                        device = devData.Find(x=>x.ComPort == lastComPort);
                        if(device != null)
                        {
                            int currentPos = devData.IndexOf(device);
                            if(currentPos < devData.Count - 1)
                            {
                                device = devData[currentPos+1];
                            }
                            else if(currentPos > 0)
                            {
                                device = devData.First();
                            }
                        }
                        else
                        {
                            device = devData.First();
                            throw new Exception(string.Format("Can't Find {0}",lastComPort));
                        }
                    }
                }
            }
            catch(Exception e)
            {
                throw new Exception(Utility.methodName()+e.Message);
            }
            
        }

        /// <summary>
        /// With no recorded init failure, the current port is kept if it is still listed. Otherwise
        /// getNextAvailableComPort picks from m_devData, starting after m_failedComPort when the
        /// last open failed. When comPortExists is skipped here, m_devData is whatever list its
        /// last call left.
        /// </summary>
        private bool comPortValid(ref DeviceData device)
        {
            bool result = false;
            try
            {
                m_debugLog.writeLine(Utility.methodName());

                if(!m_comInitFailed)
                {
                    result = comPortExists(device);
                }

                if(!result)
                {
                    device.ComPort = "";
                    if(m_comInitFailed)
                    {
                        getNextAvailableComPort(m_devData,out device,m_failedComPort);
                        device.ComPort = device.ComPort;
                    }
                    else
                    {
                        getNextAvailableComPort(m_devData,out device,"");
                        device.ComPort = device.ComPort;
                    }
                    if(device.ComPort != "")
                    {  
                        result = true;
                    }
                }
            }
            catch(Exception e)
            {
                throw new Exception(Utility.methodName()+e.Message);
            }     
            return result;
        }

        private void resetComPort()
        {
            m_debugLog.writeLine(Utility.methodName());
        }
        public string ComPort 
        {
            get {return m_device.ComPort;}
            set {m_device.ComPort = value; } 
        }

        /// <summary>
        /// Each read re-queries WMI and clears m_device.ComPort when that port is no longer listed;
        /// the setter ignores its value.
        /// </summary>
        public string PendingComPort 
        {
            get
            {
                bool comPortOk = comPortExists(m_device);

                if(!comPortOk) 
                {
                    m_device.ComPort = ""; 
                }
                return m_device.ComPort;
            }
            set { ; } 
        }

        public uint BaudRate 
        {
            get {return m_baudRate;}
            set {m_baudRate= value; } 
        }

        /// <summary>
        /// Sets both busy flags, then clears them for Success, Failed, NucleoNotDetected and
        /// ComPortUnknown. AttemptingConnection and Reconnect text reads PendingComPort, which
        /// re-queries WMI and may clear the port. The status callback is posted before the version
        /// message box, which is raised on the calling thread.
        /// </summary>
        public void updateConnectionStatus(AutoConnectState connectState)
        {
            m_debugLog.writeLine(Utility.methodName());
            m_connecting = true;
            m_autoConnecting = true;
            m_autoConnectState = connectState;

            if(m_autoConnectState == AutoConnectState.Success ||
               m_autoConnectState == AutoConnectState.Failed)
            {
                m_connecting = false;
                m_autoConnecting = false;
            }

            else if(m_autoConnectState == AutoConnectState.NucleoCheck)
            {
                m_autoConnectUserInfo[AutoConnectState.NucleoCheck] = "Checking Nucleo Board ";
            }
            else if(m_autoConnectState == AutoConnectState.AttemptingConnection)
            {
                m_autoConnectUserInfo[AutoConnectState.AttemptingConnection] = "Attempting Connection to "+PendingComPort;
            }
            else if(m_autoConnectState == AutoConnectState.Reconnect)
            {
                m_autoConnectUserInfo[AutoConnectState.Reconnect] = "Connecting to "+PendingComPort;
            }

            dispatchUpdateStatus();

            if(m_autoConnectState == AutoConnectState.NucleoSTLinkFail)
            {
                Utility.commonErrorMsgBox("VL53L0 STLink Mismatch",
                                          String.Format("ST Link {0}.{1} Currently  Installed on Nucleo Board.\nPlease upgrade this to at least v{2}.{3}!", m_nucleoInfo.Major_Ver, m_nucleoInfo.Jtag_Ver,cStLinkMajor,cStLinkMinor));
            }
            else if(m_autoConnectState == AutoConnectState.NucleoNotDetected)
            {                      
                m_connecting = false;
                m_autoConnecting = false;                    
            }
            else if(m_autoConnectState == AutoConnectState.Failed)
            {                       
                m_connecting = false;
                m_autoConnecting = false;                    
            }
            else if(m_autoConnectState == AutoConnectState.ComPortUnknown)
            {                       
                m_connecting = false;
                m_autoConnecting = false;                    
            }
        }

        public AutoConnectState AutoConnectState 
        {
            get { return m_autoConnectState; }
            set { ;} 
        }

        /// <summary>
        /// True while either flag is set; both are cleared by the terminal states in
        /// updateConnectionStatus and by the catch in connect. The setter ignores its value.
        /// </summary>
        public bool Connecting
        {
            get 
            {
                return m_connecting || m_autoConnecting;
            }
            set {;}
        }

        /// <summary>
        /// Text for the current state; a state with no entry in m_autoConnectUserInfo would throw
        /// KeyNotFoundException.
        /// </summary>
        public String AutoConnectStatus
        {
            get
            {
                return m_autoConnectUserInfo[m_autoConnectState];
            }
            set {;}
        }

        /// <summary>
        /// Rebuilt from the system port names on every read. A blank entry with Value 0 comes
        /// first, then the ports numbered from 1; e.g. COM3 and COM7 give blank 0, COM3 1, COM7 2.
        /// </summary>
        public List<ComboBoxItemString> ComPortList
        {
            get 
            {

                string[] comPorts = SerialPort.GetPortNames();

                m_comPortList = new List<ComboBoxItemString>();
                m_comPortList.Add(new ComboBoxItemString{ ValueString = "", Value = 0}); 
                UInt32 key = 1;
                foreach(var port in comPorts)
                {
                    m_comPortList.Add(new ComboBoxItemString{ ValueString = port, Value = key}); 
                    key++;
                }
                return m_comPortList; 
            }
            set { ;} 
        }

        /// <summary>
        /// Returns the Value of the m_comPortList entry whose text equals ComPort, the last one if
        /// several match. It returns 0 when nothing matches, and an empty ComPort matches the blank
        /// entry, which is also 0.
        /// </summary>
        public UInt32 ComPortId
        {
            get
            {
                UInt32 comPortId = 0;
                foreach(ComboBoxItemString i in m_comPortList)
                {
                    if(i.ValueString == ComPort) {comPortId = i.Value;}
                }
                return comPortId; 
            }
            set 
            {
                ;
            }
        }

        /// <summary>
        /// Runs the parameterless flashFw, the overload that matches ThreadStart, on a new
        /// single-threaded-apartment thread and returns at once.
        /// </summary>
        public void flashAutonomousFw()
        {
            m_debugLog.writeLine(Utility.methodName());
            Thread loadThread = new Thread(flashFw);
            loadThread.SetApartmentState(ApartmentState.STA);            
            loadThread.Start();
        }

        /// <summary>
        /// Posts FlashingFw, pauses half a second, runs the download and then reports Success. If
        /// the download throws, the state stays FlashingFw with m_autoConnecting set.
        /// </summary>
        public void flashFw()
        {
            m_debugLog.writeLine(Utility.methodName());
            m_autoConnecting = true;
            m_autoConnectState = AutoConnectState.FlashingFw;
            dispatchUpdateStatus();
            Thread.Sleep(500);
            m_fwDownloader.flashAutonomousFw("", "");
            m_autoConnecting = false;
            m_autoConnectState = AutoConnectState.Success;
            dispatchUpdateStatus();
        }

        /// <summary>
        /// Same sequence as the parameterless overload, passing binStr and driveStr on; neither
        /// overload touches m_connecting.
        /// </summary>
        public void flashFw(string binStr="",string driveStr="")
        {
            m_debugLog.writeLine(Utility.methodName());
            m_autoConnecting = true;
            m_autoConnectState = AutoConnectState.FlashingFw;
            dispatchUpdateStatus();
            Thread.Sleep(500);
            m_fwDownloader.flashAutonomousFw(binStr,driveStr);
            m_autoConnecting = false;
            m_autoConnectState = AutoConnectState.Success;
            dispatchUpdateStatus();
        }

        /// <summary>
        /// With a dispatcher, the callback is queued without waiting at Background priority on the
        /// dispatcher's thread; without one, it runs synchronously on the calling thread.
        /// </summary>
        public void dispatchUpdateStatus()
        {
            if(m_dispatcherRequired)
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action (()=> updateStatus()));
            }
            else
            {
                updateStatus();
            }
        }

        /// <summary>
        /// In the queued case, SensorSystem.Offline is read when the callback runs, not when it is
        /// posted.
        /// </summary>
        public void dispatchSetOnline()
        {
            if(m_dispatcherRequired)
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action (()=> setOnline(!m_sensorSystem.Offline)));
            }
            else
            {
                setOnline(!m_sensorSystem.Offline);
            }
        }
    }
}
