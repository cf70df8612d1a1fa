/*
 * Wires the sensor model to the main window. The constructor builds the serial connector and
 * device detector with callbacks into this window, registers displayData with the range finder,
 * and starts detection last. Ranging, logging and calibration requests come from the control
 * buttons' routed commands, from TestController window messages and from EwokGuiServer COM calls,
 * and they all end in the same public methods. startRanging writes the ranging mode for the
 * selected tab before starting, so the chosen tab decides how the device ranges, and displayData
 * sends each new frame to whichever tab is selected when it arrives. Handlers run their model
 * calls through tryModel, so a failure shows an error box instead of escaping the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using API;
using GuiUtilities;
using SensorModel;
using Utilities;

namespace EwokEVK
{
    /// <summary>
    /// The main window: the control buttons and one tab per job. It creates the serial connector,
    /// the device detector and the range finder, hands each new range to the current tab, and
    /// takes the automation calls of TestController (window messages) and EwokGuiServer (COM).
    /// </summary>
    public partial class EwokApp : Window
    {
        private SensorSystem m_sensorSystem;
        private SerialConnector m_serialConnector;
        private DeviceDetector m_deviceDetector;
        private RangeFinder m_rangeFinder;
        private RegistrationServices m_comRegistration = new RegistrationServices();
        /// <summary>
        /// m_comCookie stays -1 until sourceInitialized registers EwokGuiServer, and closing
        /// unregisters only when it holds a real cookie.
        /// </summary>
        private int m_comCookie = -1;
        /// <summary>
        /// This folder is handed to every logData call. It stays null unless automation sets
        /// DataLogFolderPathString, and it is passed on unchanged.
        /// </summary>
        private string m_dataLogFolderPath = null;
        /// <summary>
        /// Sample index for the lite signal-rate plot. displayData passes the value and then
        /// increments it, so the first lite frame is sample 0 and the next is 1; the reset command
        /// sets it back to 0.
        /// </summary>
        private int m_liteSampleCount = 0;

        public EwokApp()
        {
            m_sensorSystem = SensorSystem.GetSensorSystem();
            InitializeComponent();

            // CtrlButtons uses the connector when it loads, so it is handed over here.
            m_serialConnector = new SerialConnector(Dispatcher, new DelegateAutoConnect(updateConnectStatus), new DelegateBoolArg(setOnline));
            ctrlbuttons.setSerialConnector(ref m_serialConnector);
            // The detector gets the same status and online callbacks as the connector, plus the
            // error reporter, and it is handed that same connector.
            m_deviceDetector = new DeviceDetectorNucleo(Dispatcher, new DelegateAutoConnect(updateConnectStatus), new DelegateBoolArg(setOnline),
                                                        new ReportErrorDelegate(reportError), m_serialConnector);

            m_rangeFinder = RangeFinder.GetRangeFinder();
            // The range finder receives this window's Dispatcher together with displayData and
            // reportError; displayData then reads LastRangeData from this same finder.
            m_rangeFinder.RegisterOutputDelegates(Dispatcher, new DisplayRangeDataDelegate(displayData), new ReportErrorDelegate(reportError));
            // AutoCal asks keepCalData whether to keep calibration data loaded from a file, and it
            // calls calComplete when a calibration ends.
            m_sensorSystem.AutoCal.setCalDataUserPromptDelegate(Dispatcher, new KeepCalDataUserPromptDel(keepCalData));
            m_sensorSystem.AutoCal.registerCallBacks(Dispatcher, new DelegateBoolArg(calComplete));
            datalogtab.setDefaultDataPath(Utility.appDataDir("DataLog"));
            // Setting IsChecked from code raises Checked, not Click, so developerMode_Click does
            // not run here. The tabs receive the mode later, when setOnline calls
            // setDeveloperMode.
            developerMode.IsChecked = m_sensorSystem.generalSettings().DeveloperMode.getVal();

            // Detection starts only after every callback above is registered, so the first status
            // or online callback finds the control buttons and tabs already wired.
            m_deviceDetector.start();
        }

        #region automation
        public SensorSystem SensorSystem { get { return m_sensorSystem; } }

        /// <summary>
        /// The setter changes the visible tab, which calCommand relies on before it runs a
        /// calibration command.
        /// </summary>
        public TabItem CurrentTab
        {
            get { return (TabItem)tabs.SelectedItem; }
            set { tabs.SelectedItem = value; }
        }

        public string DataLogFolderPathString
        {
            get { return m_dataLogFolderPath; }
            set { m_dataLogFolderPath = value; }
        }

        /// <summary>
        /// For example, with the multi-zone tab selected, RangingMode becomes MultiZone and
        /// OutputMode becomes Strongest, then multizonetab.Ranging is set and multizonetab.start
        /// runs. With the lite ranging tab only RangingMode is written and no tab start is called.
        /// With any other tab, such as calibration or data log, no mode is written and ranging
        /// starts in whatever mode is already stored.
        /// </summary>
        public void startRanging()
        {
            // The tab on show ranges in its own mode, as its loaded handler writes it.
            RangeSettings rangeSettings = m_sensorSystem.rangeSettings();
            if (CurrentTab == tabItemMultiObjRanging)
            {
                rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging);
                rangeSettings.OutputMode.setVal(VL53L1_SERIAL_COMMS_DLL.OutputMode.All);
            }
            else if (CurrentTab == tabItemMultiZoneRanging)
            {
                rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone);
                rangeSettings.OutputMode.setVal(VL53L1_SERIAL_COMMS_DLL.OutputMode.Strongest);
            }
            else if (CurrentTab == tabItemRanging) rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging);
            else if (CurrentTab == tabItemThreshold) rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous);
            else if (CurrentTab == tabItemLowPower) rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous);
            else if (CurrentTab == tabItemProximity) rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity);

            // The model leaves idle and the detector is told ranging is on before the range finder
            // starts. The tab starts come last, after the buttons show the ranging state.
            m_sensorSystem.setIdle(false);
            m_deviceDetector.Ranging = true;
            m_rangeFinder.start();
            ctrlbuttons.Ranging = true;
            if (CurrentTab == tabItemMultiObjRanging) { multiobjtab.Ranging = true; multiobjtab.start(); }
            else if (CurrentTab == tabItemMultiZoneRanging) { multizonetab.Ranging = true; multizonetab.start(); }
            else if (CurrentTab == tabItemThreshold) thresholdtab.start();
            else if (CurrentTab == tabItemLowPower) lowpowertab.start();
            else if (CurrentTab == tabItemProximity) proxtab.start();
        }

        /// <summary>
        /// Every ranging tab is stopped, whichever one is selected, so the tab that started ranging
        /// is stopped even if another tab has been selected since. The range finder stops first,
        /// before the model is marked idle.
        /// </summary>
        public void stopRanging()
        {
            m_rangeFinder.stop();
            m_deviceDetector.Ranging = false;
            m_sensorSystem.setIdle(true);
            ctrlbuttons.Ranging = false;
            multiobjtab.Ranging = false;
            multiobjtab.stop();
            multizonetab.Ranging = false;
            multizonetab.stop();
            thresholdtab.stop();
            lowpowertab.stop();
            proxtab.stop();
        }

        public void enableDataLog()
        {
            m_sensorSystem.logData(true, m_dataLogFolderPath);
        }

        public void disableDataLog()
        {
            m_sensorSystem.logData(false, m_dataLogFolderPath);
        }

        public void setDataLogCount(int count)
        {
            Setting<int> setting = m_sensorSystem.DataLogSamplesSetting;
            setting.overrideDflt(true);
            setting.setVal(count);
        }

        public void shutDown()
        {
            Close();
        }

        /// <summary>
        /// Each calibration automation call selects the calibration tab and runs the matching
        /// CalCommands routed command there.
        /// </summary>
        public void calRefSpadsSetup() { calCommand(CalCommands.calRefSpad); }
        public void calXTalkSetup() { calCommand(CalCommands.calXTalk); }
        public void calOffsetSetup() { calCommand(CalCommands.calOffset); }
        public void calExecute() { calCommand(CalCommands.run); }
        public void calRead() { calCommand(CalCommands.read); }
        public void calSave() { calCommand(CalCommands.save); }

        public void testBegin(string testId) { m_sensorSystem.testBegin(testId); }
        public void insertTestMsg(string msg) { m_sensorSystem.insertTestMsg(msg); }
        public void testEnd() { m_sensorSystem.testEnd(); }

        /// <summary>
        /// Calibration calls run on the calibration tab, which holds their command bindings.
        /// </summary>
        private void calCommand(RoutedCommand command)
        {
            // The tab is selected before the command runs, so the calibration tab is on show. The
            // null parameter means the bindings receive no command argument.
            CurrentTab = tabItemCalibration;
            command.Execute(null, caltab);
        }
        #endregion automation

        #region model
        private void updateConnectStatus()
        {
            ctrlbuttons.RefreshHandler(this, null);
        }

        /// <summary>
        /// Each tab receives the online state in a BoolEventArgs, and the about tab is refreshed.
        /// </summary>
        private void setOnline(bool online)
        {
            ctrlbuttons.setOnline(online);
            multiobjtab.OnlineHandler(this, new BoolEventArgs(MultiObjRangingTabUserControl.OnlineEvent, online));
            multizonetab.OnlineHandler(this, new BoolEventArgs(MultiZoneRangingTabUserControl.OnlineEvent, online));
            thresholdtab.OnlineHandler(this, new BoolEventArgs(ThresholdRangingTabUserControl.OnlineEvent, online));
            lowpowertab.OnlineHandler(this, new BoolEventArgs(ThresholdRangingTabUserControl.OnlineEvent, online));
            proxtab.OnlineHandler(this, new BoolEventArgs(ProxThresholdRangingTabUserControl.OnlineEvent, online));
            caltab.OnlineHandler(this, new BoolEventArgs(CalTabUserControl.RefreshEvent, online));
            abouttab.RefreshHandler(this, null);
            // Developer mode is applied again from the stored setting after the online refresh, so
            // every tab shows its developer controls from that same value.
            setDeveloperMode(m_sensorSystem.generalSettings().DeveloperMode.getVal());
        }

        /// <summary>
        /// Keeps the developer-mode setting and hands it to every tab.
        /// </summary>
        private void setDeveloperMode(bool developerMode)
        {
            // The value is stored in the model before the tabs are told, so a later setOnline
            // applies the same mode again.
            m_sensorSystem.generalSettings().DeveloperMode.setVal(developerMode);
            multiobjtab.DeveloperModeHandler(this, new BoolEventArgs(MultiObjRangingTabUserControl.RefreshEvent, developerMode));
            multizonetab.DeveloperModeHandler(this, new BoolEventArgs(MultiZoneRangingTabUserControl.RefreshEvent, developerMode));
            thresholdtab.DeveloperModeHandler(this, new BoolEventArgs(ThresholdRangingTabUserControl.RefreshEvent, developerMode));
            lowpowertab.DeveloperModeHandler(this, new BoolEventArgs(ThresholdRangingTabUserControl.RefreshEvent, developerMode));
            proxtab.DeveloperModeHandler(this, new BoolEventArgs(ProxThresholdRangingTabUserControl.RefreshEvent, developerMode));
            caltab.DeveloperModeHandler(this, new BoolEventArgs(CalTabUserControl.RefreshEvent, developerMode));
        }

        /// <summary>
        /// Hands the newest range data to the tab on show.
        /// </summary>
        private void displayData(float freq)
        {
            // LastRangeData is read once and passed to the selected tab; when some other tab is
            // selected, nothing is displayed. freq is passed as both frequency arguments, and the
            // final true asks the display to refresh.
            List<RangeData> rangeData = m_rangeFinder.LastRangeData;
            if (CurrentTab == tabItemMultiObjRanging) multiobjtab.displayData(rangeData, freq, freq, true);
            else if (CurrentTab == tabItemMultiZoneRanging) multizonetab.displayData(ref rangeData, freq, freq, true);
            else if (CurrentTab == tabItemThreshold) thresholdtab.displayData(rangeData, freq, freq, true);
            else if (CurrentTab == tabItemLowPower) lowpowertab.displayData(rangeData, freq, freq, true);
            else if (CurrentTab == tabItemProximity) proxtab.displayData(rangeData, freq, freq, true);
            else if (CurrentTab == tabItemRanging)
            {
                // The lite tab uses only the first entry: literange shows it, and litesgnrate
                // plots it against m_liteSampleCount.
                literange.displayData(rangeData[0]);
                litesgnrate.displayData(rangeData[0], freq, freq, m_liteSampleCount++, true);
            }
        }

        private void reportError(string title, string errMsg)
        {
            Utility.commonErrorMsgBox(title, errMsg);
        }

        private bool keepCalData(FileLoadInfo fileLoadInfo)
        {
            string msg = String.Format("Calibration data loaded from {0}\ndevice {1}, saved {2}.\nKeep this calibration data?",
                                       fileLoadInfo.FileName, fileLoadInfo.DeviceId, fileLoadInfo.FileTimestamp);
            // Returns true only when the answer is Yes, which keeps the loaded calibration data.
            return MessageBox.Show(this, msg, SensorId.DeviceName, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        private void calComplete(bool success)
        {
            // success is not read; the calibration tab reloads its state either way.
            caltab.RefreshHandler(this, null);
        }
        #endregion model

        #region window events
        private void sourceInitialized(object sender, EventArgs e)
        {
            // The window handle exists only from SourceInitialized onward, so the TestController
            // hook and the COM registration happen here rather than in the constructor.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(TestController.ExecuteCommand);
            // LocalServer exposes the class to clients in other processes, and MultipleUse lets
            // them share one registered class object. The returned cookie is kept for
            // unregistering in closing.
            m_comCookie = m_comRegistration.RegisterTypeForComClients(typeof(EwokGuiServer), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
        }

        private void closing(object sender, CancelEventArgs e)
        {
            // Ranging stops first; its errors are shown rather than thrown, so closing continues.
            // COM is unregistered next so no new client can create the server, then the detector,
            // range finder and connector stop before the model is finalised.
            tryModel(stopRanging);
            if (m_comCookie != -1)
                m_comRegistration.UnregisterTypeForComClients(m_comCookie);
            m_deviceDetector.stop();
            m_rangeFinder.close();
            m_serialConnector.stop();
            m_sensorSystem.fini();
        }

        /// <summary>
        /// Runs a handler's model calls: an error shows the common error box, as in the tabs.
        /// </summary>
        private void tryModel(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Only the exception's message is shown, under a title with the device name. The
                // exception is not rethrown, so the caller carries on.
                reportError(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        private void startCommand_Executed(object sender, ExecutedRoutedEventArgs e) { tryModel(startRanging); }
        private void stopCommand_Executed(object sender, ExecutedRoutedEventArgs e) { tryModel(stopRanging); }

        /// <summary>
        /// Reset stops ranging, resets the model, then clears every tab's display and the lite
        /// sample counter. If any step throws, the later steps are skipped and the error box is
        /// shown.
        /// </summary>
        private void resetCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            tryModel(() =>
            {
                stopRanging();
                m_sensorSystem.reset();
                multiobjtab.reset();
                multizonetab.reset();
                thresholdtab.reset();
                lowpowertab.reset();
                proxtab.reset();
                literange.reset();
                litesgnrate.reset();
                m_liteSampleCount = 0;
            });
        }

        private void hwResetCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            tryModel(() =>
            {
                stopRanging();
                m_sensorSystem.hwReset();
            });
        }

        private void dataLogCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles logging: if it is on it is turned off, and the reverse. It uses the same
            // folder as the automation calls.
            tryModel(() => m_sensorSystem.logData(!m_sensorSystem.LogEnabled, m_dataLogFolderPath));
        }

        private void ctrlButtons_Reset(object sender, RoutedEventArgs e)
        {
            tryModel(stopRanging);
        }

        private void ctrlButtons_UserInput(object sender, RoutedEventArgs e)
        {
            // Only the control buttons' sensor selection input needs the model; other messages are
            // ignored here.
            if (((StringEventArgs)e).Msg == "sensorselection")
                tryModel(m_sensorSystem.setActiveSensor);
        }

        private void resizeDataDisplay(object sender, RoutedEventArgs e)
        {
            tryModel(m_rangeFinder.updateRangeData);
        }

        private void calTab_ModeSelect(object sender, RoutedEventArgs e)
        {
            // Calibration needs the device idle.
            if (((ModeEventArgs)e).OperationalMode == Mode.Calibrate)
                tryModel(stopRanging);
        }

        private void dataLog_Select(object sender, RoutedEventArgs e)
        {
            tryModel(() => m_sensorSystem.logData(((BoolEventArgs)e).Enabled, m_dataLogFolderPath));
        }

        private void i2cLog_Select(object sender, RoutedEventArgs e)
        {
            tryModel(() => m_sensorSystem.logI2cData(((BoolEventArgs)e).Enabled));
        }

        private void flashFw(object sender, RoutedEventArgs e)
        {
            tryModel(m_serialConnector.flashAutonomousFw);
        }

        private void developerMode_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing it with true turns a null (indeterminate)
            // state into false.
            tryModel(() => setDeveloperMode(developerMode.IsChecked == true));
        }
        #endregion window events
    }
}
