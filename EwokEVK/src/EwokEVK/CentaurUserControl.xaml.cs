/*
 * Drives the calibration tab: it fills the state lookup tables, uses command CanExecute handlers
 * to decide which calibrations are offered, and starts Ref SPAD, X-Talk and offset
 * auto-calibration on lazily built ThreadExecution workers. A Cal button only records a request
 * flag and refreshes the view. runButton_Executed, reached from the Run command or, for VL53L1X,
 * from a RunClickEvent the Cal handler raises itself, starts the calibrator for the first pending
 * request. Each worker's begin callback marks its AutoCal state Calibrating, and its complete
 * callback clears the request, updates range settings and may chain the next step. The bound
 * properties are recomputed from AutoCal states and the flags, and refreshCalDisplay,
 * refreshStatusDisplay and refreshInfoDisplay raise PropertyChanged for them.
 */
using static API.VL53L1_SERIAL_COMMS_DLL;
using GuiUtilities;
using SensorModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace EwokEVK
{
    public partial class CalTabUserControl : UserControl, INotifyPropertyChanged
    {
        #region Public Methods

        /// <summary>
        /// Setup order matters here. The range settings must exist before the file helper reads
        /// CalDataFile, and InitializeComponent must run before initialiseControls touches caldata
        /// and mzcaldata. DataContext is assigned last, after every lookup table used by the bound
        /// getters has been filled.
        /// </summary>
        public CalTabUserControl() 
        {
            // Required to initialize variables
            m_sensorSystem = SensorSystem.GetSensorSystem();
            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());
            m_rangeSettings = m_sensorSystem.rangeSettings();

            // Starts at the stored CalDataFile path, browses the application data folder for
            // SensorId.DeviceName and lists *.txt files.
            m_calDataFileHelper = new FileSelectionHelper(m_rangeSettings.CalDataFile, Utility.appDataDir(SensorId.DeviceName), "*.txt");

            // Initialise the GUI component.
            InitializeComponent();

            // Initialise Cal Ref SPAD Button
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.NotCalibrated] = "Ref SPAD Calibration Required.";
            // Each table below gets a key for all six CalState values, so state lookups in the
            // getters find an entry. Failed reuses the NotCalibrated text, and ManualCal reuses
            // the AutoCal text.
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.Failed] = "Ref SPAD Calibration Required.";
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.Calibrating] = "Calibrating Ref SPADS!";
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.LoadFromFile] = "Calibration Data Loaded From File!";
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.AutoCal] = "Ref SPAD Calibration Complete!";
            m_userInfoRefSpadMsgs[AutoCalibration.CalState.ManualCal] = "Ref SPAD Calibration Complete!";

            // Initialise Cal Offset Button
            m_userInfoOffsetMsgs[AutoCalibration.CalState.NotCalibrated] = "Offset Calibration Required.";
            m_userInfoOffsetMsgs[AutoCalibration.CalState.Failed] = "Offset Calibration Required.";
            m_userInfoOffsetMsgs[AutoCalibration.CalState.Calibrating] = "Calibrating Offset!";
            m_userInfoOffsetMsgs[AutoCalibration.CalState.LoadFromFile] = "Calibration Data Loaded From File!";
            m_userInfoOffsetMsgs[AutoCalibration.CalState.AutoCal] = "Offset Calibration Complete!";
            m_userInfoOffsetMsgs[AutoCalibration.CalState.ManualCal] = "Offset Calibration Complete!";

            // Initialise Cal X-Talk Button
            m_userInfoXTalkMsgs[AutoCalibration.CalState.NotCalibrated] = "X-Talk Calibration required before Offset Calibration.";
            // UserInfo shows these X-Talk texts at RefSpadCalibrated when SigmaDeltaCal is false,
            // and at XTalkCalibrated when it is true.
            m_userInfoXTalkMsgs[AutoCalibration.CalState.Failed] = "X-Talk Calibration required before Offset Calibration.";
            m_userInfoXTalkMsgs[AutoCalibration.CalState.Calibrating] = "Calibrating X-Talk!";
            m_userInfoXTalkMsgs[AutoCalibration.CalState.LoadFromFile] = "Calibration Data Loaded From File!";
            m_userInfoXTalkMsgs[AutoCalibration.CalState.AutoCal] = "X-Talk Calibration and Offset Complete!";
            m_userInfoXTalkMsgs[AutoCalibration.CalState.ManualCal] = "X-Talk Calibration and Offset Complete!"; 
            
            // Initialise State Colours
            m_calStateColours[AutoCalibration.CalState.NotCalibrated] = GuiUtility.stSoftRedBrush();
            // Red for NotCalibrated and Failed, yellow for Calibrating and LoadFromFile, green for
            // AutoCal and ManualCal. The three status colour properties index this table.
            m_calStateColours[AutoCalibration.CalState.Failed] = GuiUtility.stSoftRedBrush();
            m_calStateColours[AutoCalibration.CalState.Calibrating] = GuiUtility.stYellowBrush();
            m_calStateColours[AutoCalibration.CalState.LoadFromFile] = GuiUtility.stYellowBrush();
            m_calStateColours[AutoCalibration.CalState.AutoCal] = GuiUtility.stGreenBrush();
            m_calStateColours[AutoCalibration.CalState.ManualCal] = GuiUtility.stGreenBrush();

            // Initialise State Msgs
            m_calStateMsg[AutoCalibration.CalState.NotCalibrated] = "Uncalibrated";
            m_calStateMsg[AutoCalibration.CalState.Failed] = "Failed";
            m_calStateMsg[AutoCalibration.CalState.Calibrating] = "Calibrating";
            m_calStateMsg[AutoCalibration.CalState.LoadFromFile] = "Load From File";
            m_calStateMsg[AutoCalibration.CalState.AutoCal] = "Calibrated";
            m_calStateMsg[AutoCalibration.CalState.ManualCal] = "Calibrated";

            // Initialise State Info Msgs
            m_calStatusInfoMsg[AutoCalibration.CalState.NotCalibrated] = "Calibration Required";
            m_calStatusInfoMsg[AutoCalibration.CalState.Failed] = "Calibration Required";
            m_calStatusInfoMsg[AutoCalibration.CalState.Calibrating] = "Please Wait!";
            // The LoadFromFile text tells the user to click Write. writeButton_CanExecute enables
            // Write only while AutoCal.CalDataLoaded is true.
            m_calStatusInfoMsg[AutoCalibration.CalState.LoadFromFile] = "Click Write To Proceed";
            m_calStatusInfoMsg[AutoCalibration.CalState.AutoCal] = "Calibrated";
            m_calStatusInfoMsg[AutoCalibration.CalState.ManualCal] = "Calibrated";

            // Initialise Next Action Msgs
            if (VL53L1X)
            {
                // VL53L1X order: Ref SPAD, then offset, then cross talk, so XTalkCalibrated is the
                // finished state. The keys are fixed at construction, so this table does not
                // follow a later change of device.
                m_nextActionMsg[AutoCalibration.OverallCalState.Disconnected] = "Offline";
                m_nextActionMsg[AutoCalibration.OverallCalState.NoCalibration] = "Perform Ref Spad Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.OffsetCalibrated] = "Perform Cross Talk Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.RefSpadCalibrated] = "Perform Offset Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.XTalkCalibrated] = "None Required";
            }
            else
            {
                // Other devices: Ref SPAD, then cross talk, then offset, so OffsetCalibrated is
                // the finished state.
                m_nextActionMsg[AutoCalibration.OverallCalState.Disconnected] = "Offline";
                m_nextActionMsg[AutoCalibration.OverallCalState.NoCalibration] = "Perform Ref Spad Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.XTalkCalibrated] = "Perform Offset Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.RefSpadCalibrated] = "Perform Cross Talk Calibration, or else load previously saved calibration data from file.";
                m_nextActionMsg[AutoCalibration.OverallCalState.OffsetCalibrated] = "None Required";
            }
            // Wires the child cal-data controls and the Run handler, once.
            initialiseControls();

            // Set last, so bindings first read the properties with the tables already filled.
            DataContext = this;
        }

        /// <summary>
        /// Does nothing in the designer or while offline. Otherwise it refreshes the view and
        /// bubbles a ModeEvent carrying Mode.Calibrate to ancestors. Any exception ends in an error
        /// box instead of leaving the handler.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!GuiUtility.IsInDesignerMode)
                {
                    if (!m_sensorSystem.Offline)
                    {
                        // Initialise CAL GUI State
                        refreshCalDisplay();
                        ModeEventArgs args = new ModeEventArgs(ModeEvent, Mode.Calibrate);
                        RaiseEvent(args);
                    }
                }
            }
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }

        /// <summary>
        /// Both cal data children report user input to userInputAction. RunClickEvent is Direct, so
        /// only a handler on this element hears it. Registering runButton_Executed here is what
        /// lets the VL53L1X Cal handlers start a calibrator by raising that event on this control.
        /// </summary>
        private void initialiseControls()
        {
            caldata.UserInputEventHandler += userInputAction;
            mzcaldata.UserInputEventHandler += userInputAction;
            AddHandler(RunClickEvent, new RoutedEventHandler(runButton_Executed));
        }

        /// <summary>
        /// Exposes setOnline as a handler value that a parent or binding can attach.
        /// </summary>
        public RoutedEventHandler OnlineHandler
        {
            get { return setOnline; }
            set { }
        }


        /// <summary>
        /// The args must be a BoolEventArgs, or the cast throws InvalidCastException. Only going
        /// online acts: cal data is refreshed first, then the display. Going offline changes
        /// nothing here.
        /// </summary>
        public void setOnline(object sender, RoutedEventArgs e)
        {
            BoolEventArgs args = (BoolEventArgs)e;
            bool val = args.Enabled;
            if (val)
            {
                refreshCalData();
                refreshCalDisplay();
            }
        }

        public RoutedEventHandler DeveloperModeHandler
        {
            get { return developerMode; }
            set { }
        }

        /// <summary>
        /// Same BoolEventArgs contract as setOnline. It stores the flag and pushes it to both cal
        /// data children, whichever ranging mode is active.
        /// </summary>
        public void developerMode(object sender, RoutedEventArgs e)
        {
            BoolEventArgs args = (BoolEventArgs)e;
            bool val = args.Enabled;
            m_developerMode = val;
            caldata.DeveloperMode = m_developerMode;
            mzcaldata.DeveloperMode = m_developerMode;
        }

        public void refreshCalDisplay()
        {
            // Before the control is loaded nothing is notified. Calls made from setOnline or from
            // worker callbacks before that point leave the view unchanged.
            if (this.IsLoaded)
            {
                try
                {

                    OnPropertyChanged("OneClickCal");
                    OnPropertyChanged("RangeOffsetCalDist");
                    OnPropertyChanged("Idle");
                    OnPropertyChanged("ApplicationOnline");
                    OnPropertyChanged("NotCalibrating");
                    OnPropertyChanged("MultiZoneRanging");
                    OnPropertyChanged("SingleZoneRanging");
                    
                    // Refresh status
                    refreshStatusDisplay();
                }
                catch (Exception ex)
                {
                    GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
                }
            }
        }

        /// <summary>
        /// Refreshes only the child for the current ranging mode: mzcaldata in multi-zone mode,
        /// caldata otherwise.
        /// </summary>
        public void refreshCalData()
        {
            if(MultiZoneRanging)
            {
                mzcaldata.refresh();
            }
            else
            {
                caldata.refresh();
            }
        }


        #region User Input Event

        /// <summary>
        /// Provides a wrapper round Settings events
        /// The event we will raise(internally)
        /// </summary
        public event RoutedEventHandler UserInputAction
        {
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        /// <summary>
        /// Raises UserInputEvent, which bubbles to ancestors. The overload below also carries a
        /// message in StringEventArgs.
        /// </summary>
        private void notifyUserInputEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(UserInputEvent);
            RaiseEvent(args);
        }

        private void notifyUserInputEvent(string msg)
        {
            StringEventArgs args = new StringEventArgs(UserInputEvent, msg);
            RaiseEvent(args);
        }

        /// <summary>
        /// The sender must be a UserControl, or the cast throws. Input from either cal data child
        /// refreshes both children, not just the one for the current mode. Every call ends with a
        /// display refresh.
        /// </summary>
        private void userInputAction(object sender, RoutedEventArgs e)
        {
            String controlName = ((UserControl)sender).Name;
            if ((controlName == "caldata") || (controlName == "mzcaldata"))
            {
                caldata.refresh();
                mzcaldata.refresh();
            }
            refreshCalDisplay();
        }
        #endregion

        /// <summary>
        /// Clears all five pending-request flags, then refreshes. The latches and the AutoCal state
        /// are kept; resetButton_Executed is the full reset.
        /// </summary>
        public void reset()
        {
            m_calOffsetRequested = false;
            m_calOffsetRunRequested = false;

            m_calXTalkRequested = false;

            m_calRefSpadRequested = false;
            m_calRefSpadXTalkRequested = false;

            refreshCalDisplay();
        }

        #region Event Trigger Methods
        /// <summary>
        /// Add and remove forward to the routed StartRangingEvent, so handlers attached here are
        /// stored by WPF on this element.
        /// </summary>
        public event RoutedEventHandler StartRanging
        {
            add { AddHandler(StartRangingEvent, value); }
            remove { RemoveHandler(StartRangingEvent, value); }
        }


        /// <summary>
        /// Provides a wrapper round Settings events
        /// The event we will raise(internally)
        /// </summary
        public event RoutedEventHandler StopRanging
        {
            add { AddHandler(StopRangingEvent, value); }
            remove { RemoveHandler(StopRangingEvent, value); }
        }


        /// <summary>
        /// Provides a wrapper round Reset events
        /// The event we will raise(internally)
        /// </summary
        public event RoutedEventHandler ModeSelect
        {
            add { AddHandler(ModeEvent, value); }
            remove { RemoveHandler(ModeEvent, value); }
        }
        /// <summary>
        /// The Mode Button Event
        /// </summary>
        public static readonly RoutedEvent ModeEvent = EventManager.RegisterRoutedEvent("ModeEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalTabUserControl));

        /// <summary>
        /// The Refresh Button event
        /// </summary>
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(CalTabUserControl));


        /// <summary>
        /// The Cal Button Event
        /// </summary>
        public static readonly RoutedEvent CalClickEvent = EventManager.RegisterRoutedEvent("CalClickEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(CalTabUserControl));

        /// <summary>
        /// Bubbles from this control up the tree, so UserInputAction subscribers on ancestors
        /// receive it.
        /// </summary>
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalTabUserControl));

        /// <summary>
        /// The Cal Run Button event
        /// </summary>
        public static readonly RoutedEvent RunClickEvent = EventManager.RegisterRoutedEvent("RunClickEvent", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(CalTabUserControl));

        /// <summary>
        /// StartRangingEvent and StopRangingEvent bubble, so a parent element can handle them
        /// through the StartRanging and StopRanging wrappers.
        /// </summary>
        public static readonly RoutedEvent StartRangingEvent = EventManager.RegisterRoutedEvent("StartRangingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalTabUserControl));

        /// <summary>
        /// Provides Event Id for Stop button
        /// </summary>
        public static readonly RoutedEvent StopRangingEvent = EventManager.RegisterRoutedEvent("StopRangingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalTabUserControl));
        #endregion


        #region CanExecute Methods

        /// <summary>
        /// False while the X-Talk state or the offset state for the current ranging mode is
        /// Calibrating. The Ref SPAD state is not part of this test.
        /// </summary>
        public bool NotCalibrating
        {
            get { return (getOffsetCalState() != AutoCalibration.CalState.Calibrating) && (m_sensorSystem.AutoCal.XTalkCalState != AutoCalibration.CalState.Calibrating); }
            set { }
        }

        /// <summary>
        /// Combines the online check with NotCalibrating. refreshStatusDisplay renotifies it.
        /// </summary>
        public bool ControlsEnabled
        {
            get { return ApplicationOnline && NotCalibrating; }
            set {}
        }

        /// <summary>
        /// CanExecute calOffsetButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calOffsetButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // With SigmaDeltaCal, offset may run as soon as Ref SPAD is done (RefSpadCalibrated or
            // later). Otherwise it needs X-Talk done first; for example, at RefSpadCalibrated the
            // offset command stays disabled.
            if (SigmaDeltaCal)
            {
                e.CanExecute = ((m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated) ||
                                (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated) ||
                                (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated));
            }
            else
            {
                e.CanExecute = ((m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated) || 
                            (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated));
            }
        }

        /// <summary>
        /// CanExecute calRefSpadButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calRefSpadButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Ref SPAD can always be recalibrated unless the system reports Disconnected.
            e.CanExecute = !(m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.Disconnected);
        }

        /// <summary>
        /// CanExecute calRefSpadButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calRefSpadsXTalkButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.Disconnected);
        }

        /// <summary>
        /// CanExecute calXTalkButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calXTalkButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // With SigmaDeltaCal, X-Talk needs SystemCalState XTalkCalibrated or OffsetCalibrated.
            // Otherwise it opens at RefSpadCalibrated, for example right after a Ref SPAD run
            // completes.
            if (SigmaDeltaCal)
            {
                e.CanExecute = ((m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated) ||
                               (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated));
            }
            else
            {
                e.CanExecute = (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated) || 
                                (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated) ||
                                (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated);
            }
        }

        private void loadButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void writeButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Write is offered only while AutoCal reports loaded cal data, the state the
            // LoadFromFile info text asks the user to finish.
            e.CanExecute = m_sensorSystem.AutoCal.CalDataLoaded;
        }

        private void readButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void saveButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void runButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Run tracks CalibrateButtonEnabled: at least one pending request and no cal data
            // loading.
            e.CanExecute = CalibrateButtonEnabled;
        }

        /// <summary>
        /// CanExecute resetButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void resetButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// CanExecute calManagementButton function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calManagementButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        #endregion

        #region Executed Methods
        
        /// <summary>
        /// calRefSpadButton Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calRefSpadButton_Executed(object sender, RoutedEventArgs e)
        {
            // Records the request and clears the latch, then refreshes so UserInfo shows the Run
            // prompt and Options is blanked. For VL53L1X the handler raises RunClickEvent itself,
            // so the calibrator starts at once. Other devices wait for the Run command.
            try
            {
                m_calRefSpadRequested = true;
                m_calRefSpadLatch = false;
                refreshCalDisplay();
                refreshCalData();
                if (VL53L1X)
                {
                    // Tell caldemowindow to execute the cal button.
                    RoutedEventArgs args = new RoutedEventArgs(RunClickEvent);
                    RaiseEvent(args);
                }
            }   // try
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// calRefSpadsXTalkButton Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calRefSpadsXTalkButton_Executed(object sender, RoutedEventArgs e)
        {
            // Starts the Ref SPAD worker directly, without Run. Setting the flag first makes
            // setRefSpadAutoCalComplete go on to X-Talk, and setXTalkAutoCalComplete then queue an
            // offset request.
            try
            {
                m_calRefSpadXTalkRequested = true;
                refreshCalDisplay();
                refreshCalData();
                getRefSpadAutoCalibrator().run();
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
            }   // try
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }


        /// <summary>
        /// calOffsetButton executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calOffsetButton_Executed(object sender, RoutedEventArgs e)
        {
            // Same pattern as calRefSpadButton_Executed, for offset. runButton_Executed starts it
            // only if no Ref SPAD or X-Talk request is pending, since those are checked first.
            try
            {
                m_calOffsetRequested = true;
                m_calOffsetLatch = false;
                refreshCalDisplay();
                refreshCalData();
                if (VL53L1X)
                {
                    // Tell caldemowindow to execute the cal button.
                    RoutedEventArgs args = new RoutedEventArgs(RunClickEvent);
                    RaiseEvent(args);
                }
            }   // try
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }


        /// <summary>
        /// calXTalkButton executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calXTalkButton_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_calXTalkRequested = true;
                m_calXTalkLatch = false;
                // Unlike the other Cal handlers, this calls refreshInfoDisplay. Only info, button
                // and visibility properties are renotified here, not the status texts and colours.
                refreshInfoDisplay();
                refreshCalData();
                if (VL53L1X)
                {
                    // Tell caldemowindow to execute the cal button.
                    RoutedEventArgs args = new RoutedEventArgs(RunClickEvent);
                    RaiseEvent(args);
                }
            }   // try
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }


        /// <summary>
        /// loadButton executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadButton_Executed(object sender, RoutedEventArgs e)
        {
            // Nothing happens if loadFile returns false. In single-zone mode the file is loaded as
            // is. In multi-zone mode the RoiMode setting is also switched to a mode whose zone
            // count equals the loaded RoiCount, and an error box is shown when no mode matches.
            try
            {
                if (m_calDataFileHelper.loadFile())
                {
                    if (MultiZoneRanging)
                    {
                        bool roiModeMatched = false;
                        m_sensorSystem.AutoCal.load(m_calDataFileHelper.value(), m_sensorSystem.sensorId().PartIdStr);
                        // Captured once before the loop, so each comparison below is against the
                        // mode in force before loading, not against one just set.
                        RoiMode currentRoiMode = m_rangeSettings.RoiMode.getVal();
                        // Every RoiMode value is tested. When more than one preset shares the
                        // loaded count, setVal runs for each match and the last match in enum
                        // order remains.
                        foreach (RoiMode roiMode in (RoiMode[])Enum.GetValues(typeof(RoiMode)))
                        {
                            // Set GUI RoiMode to same as that loaded from cal data file
                            if (m_sensorSystem.AutoCal.Data.RoiCount == m_rangeSettings.roisPerMode(roiMode))
                            {
                                roiModeMatched = true;
                                // The custom ROI list is picked only when no preset mode has the
                                // same zone count, so a count shared with a preset resolves to
                                // that preset.
                                if (roiMode == RoiMode.RoiCustom)
                                {
                                    if ((roiMode != currentRoiMode) &&
                                    (m_sensorSystem.AutoCal.Data.RoiCount != m_rangeSettings.roisPerMode(RoiMode.Roi2x2)) &&
                                    (m_sensorSystem.AutoCal.Data.RoiCount != m_rangeSettings.roisPerMode(RoiMode.Roi3x3)) &&
                                    (m_sensorSystem.AutoCal.Data.RoiCount != m_rangeSettings.roisPerMode(RoiMode.Roi4x4)) &&
                                    (m_sensorSystem.AutoCal.Data.RoiCount != m_rangeSettings.roisPerMode(RoiMode.Roi10x10)))
                                    {
                                        m_rangeSettings.RoiMode.setVal(roiMode);
                                    }
                                }
                                else
                                {
                                    if (roiMode != currentRoiMode)
                                    {
                                        m_rangeSettings.RoiMode.setVal(roiMode);
                                    }
                                }
                            }
                        }
                        if (!roiModeMatched)
                        {
                            // This only reports the problem; the loaded cal data and the current
                            // RoiMode are kept.
                            Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", String.Format("Roi Count:{0} is not a valid Multi-Scanning .", m_sensorSystem.AutoCal.Data.RoiCount));
                        }
                    }
                    else
                    {
                        m_sensorSystem.AutoCal.load(m_calDataFileHelper.value(), m_sensorSystem.sensorId().PartIdStr);
                    }
                    // Refresh order: the info texts, then the child cal data view, then all status
                    // properties.
                    refreshInfoDisplay();
                    refreshCalData();
                    refreshCalDisplay();
                }
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// Save Button Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveButton_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves the AutoCal data under the sensor's PartIdStr, the same id that load
                // passes.
                m_sensorSystem.AutoCal.save(m_sensorSystem.sensorId().PartIdStr);
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// Write Button Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void writeButton_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reached only while CalDataLoaded is true. Afterwards the info texts, status and
                // child view are refreshed to show the new states.
                m_sensorSystem.AutoCal.writeCalData();
                refreshInfoDisplay();
                refreshCalDisplay();
                refreshCalData();
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// Read Button Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readButton_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the Mz cal data in multi-zone mode and the single-zone set otherwise,
                // matching the child view that refreshCalData updates.
                if (MultiZoneRanging)
                {
                    m_sensorSystem.AutoCal.readMzCalData();
                }
                else
                {
                    m_sensorSystem.AutoCal.readCalData();
                }
                refreshInfoDisplay();
                refreshCalDisplay();
                refreshCalData();
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// calOffset Run Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calOffsetRunButton_Executed(object sender, RoutedEventArgs e)
        {
            // Starts the offset worker without going through Run. The flag set after starting
            // makes a successful completion execute the save command.
            try
            {
                // Kick off autocalibration process
                getOffsetAutoCalibrator().run();
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                m_calOffsetRunRequested = true;
            }
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }

        /// <summary>
        /// Calibration Run Button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void runButton_Executed(object sender, RoutedEventArgs e)
        {
            // Starts only one calibrator per call, choosing in the fixed order Ref SPAD, X-Talk,
            // offset, and clears that flag first. For example, with X-Talk and offset both
            // pending, the first Run starts X-Talk and a second Run starts offset. With nothing
            // pending it does nothing.
            try
            {
                if (m_calRefSpadRequested)
                {
                    m_calRefSpadRequested = false;
                    // Kick off autocalibration process
                    getRefSpadAutoCalibrator().run();
                    System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                }
                else if (m_calXTalkRequested)
                {
                    m_calXTalkRequested = false;
                    // Kick off autocalibration process
                    getXTalkAutoCalibrator().run();
                    System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                }
                else if (m_calOffsetRequested)
                {
                    m_calOffsetRequested = false;
                    // Kick off autocalibration process
                    getOffsetAutoCalibrator().run();
                    System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                }
            }
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }

        /// <summary>
        /// calOffsetReset executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void resetButton_Executed(object sender, RoutedEventArgs e)
        {
            // Full reset of the AutoCal state, the three latches and three request flags. It also
            // returns the offset cal height to its default with the default override turned off.
            // The combined-sequence flag and m_calOffsetRunRequested are left as they are.
            try
            {
                m_sensorSystem.AutoCal.reset();
                m_calOffsetLatch = false;
                m_calXTalkLatch = false;
                m_calRefSpadLatch = false;
                m_calOffsetRequested = false;
                m_calXTalkRequested = false;
                m_calRefSpadRequested = false;
                m_sensorSystem.AutoCal.reset();
                m_rangeSettings.OffsetCalHeight.reset();
                m_rangeSettings.OffsetCalHeight.overrideDflt(false);
                refreshCalDisplay();
                refreshCalData();
            }   // try
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }

        /// <summary>
        /// calManagementButton_Executed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calManagementButton_Executed(object sender, RoutedEventArgs e) 
        {
            try
            {
                // Modal: ShowDialog blocks this handler until the window closes. The owner is the
                // window containing this control's Parent.
                CalManagementWindow calManagementWindow = new CalManagementWindow();
                calManagementWindow.Owner = Window.GetWindow(Parent);
                calManagementWindow.ShowDialog();
            }   // try
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }
        #endregion


        #region Private Getter/Setter methods

        // Return the last stored Range offset value.
        public int RangeOffset
        {
            get
            {
                // Returns the stored RangeOffset setting. If m_sensorSystem is null, or reading
                // throws (after an error box), cOffsetDflt, which is 0, is returned instead.
                try
                {
                    if (m_sensorSystem != null)
                    {
                        return m_rangeSettings.RangeOffset.getVal();
                    }
                }   // try
                catch (Exception ex)
                {
                    GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
                }
                return cOffsetDflt;
            }
            set { }
        }
        #endregion

        #region X Talk Auto Calibration

        /// <summary>
        /// Built on first use and reused for every later X-Talk run. It gets the application
        /// dispatcher, AutoCal.performXTalkAutoCal as the work, the begin and complete callbacks
        /// below, and reportError for failures.
        /// </summary>
        private ThreadExecution getXTalkAutoCalibrator()
        {
            if (m_xtalkAutoCalibrator == null)
            {
                m_xtalkAutoCalibrator = new ThreadExecution(System.Windows.Application.Current.Dispatcher,
                                                    m_sensorSystem.AutoCal.performXTalkAutoCal,            // This function will do the work.
                                                    setXTalkAutoCalBegin,                                   // CallDispatcherBeginDelegate
                                                    setXTalkAutoCalComplete,
                                                    reportError);
            }
            return m_xtalkAutoCalibrator;
        }
        private void setXTalkAutoCalBegin(bool calibrating)
        {
            // Only a true argument acts. It marks X-Talk as Calibrating and, unless SigmaDeltaCal,
            // sets the offset state for the current mode to NotCalibrated, since offset comes
            // after X-Talk in that order.
            if (calibrating)
            {
                m_sensorSystem.AutoCal.XTalkCalState = AutoCalibration.CalState.Calibrating;
                if (!SigmaDeltaCal)
                {
                    setOffsetCalState(AutoCalibration.CalState.NotCalibrated);   // Force complete recalibration
                }
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                refreshCalDisplay();
                refreshCalData();
            }
        }

        private void setXTalkAutoCalComplete(bool complete)
        {
            
            m_calXTalkRequested = false;
            // The XTalkCalibrated setting and the command requery happen only when AutoCal ends in
            // CalState.AutoCal. On any other ending only the flag is cleared and the view
            // refreshed.
            if (m_sensorSystem.AutoCal.XTalkCalState == AutoCalibration.CalState.AutoCal)
            {
                m_rangeSettings.XTalkCalibrated.setVal(complete);
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                // Raises CanExecuteChanged on CalCommands.calOffset. With SigmaDeltaCal false,
                // calOffsetButton_CanExecute opens offset at XTalkCalibrated.
                CalCommands.calOffset.RaiseCanExecuteChanged();
            }
            refreshCalData();
            refreshCalDisplay();

            // Last step of the combined sequence. The offset is only queued as a request, not
            // started, so UserInfo asks for the target at OffsetCalHeight and the user must click
            // Run.
            if (m_calRefSpadXTalkRequested)
            {
                m_calRefSpadXTalkRequested = false;
                m_calOffsetRequested = true;
                m_calOffsetLatch = false;
                refreshCalDisplay();
                refreshCalData();
            }           
        }

        #endregion

        #region Offset Auto Calibration

        /// <summary>
        /// Same lazy, reused construction as the X-Talk worker, with AutoCal.performOffsetAutoCal
        /// as the work.
        /// </summary>
        private ThreadExecution getOffsetAutoCalibrator()
        {
            if (m_offsetAutoCalibrator == null)
            {
                m_offsetAutoCalibrator = new ThreadExecution(System.Windows.Application.Current.Dispatcher,
                                                    m_sensorSystem.AutoCal.performOffsetAutoCal,          // This function will do the work.
                                                    setOffsetAutoCalBegin,                                // CallDispatcherBeginDelegate
                                                    setOffsetAutoCalComplete,
                                                    reportError);
            }
            return m_offsetAutoCalibrator;
        }

        private void setOffsetAutoCalBegin(bool calibrating)
        {
            // Only a true argument acts. It marks OffsetCalState as Calibrating and, when
            // SigmaDeltaCal, sets X-Talk to NotCalibrated, since X-Talk follows offset in that
            // order.
            if (calibrating)
            {
                m_sensorSystem.AutoCal.OffsetCalState = AutoCalibration.CalState.Calibrating;
                if (SigmaDeltaCal)
                {
                    m_sensorSystem.AutoCal.XTalkCalState = AutoCalibration.CalState.NotCalibrated;   // Force complete recalibration
                }
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                refreshCalDisplay();
                refreshCalData();
            }
        }

        private void setOffsetAutoCalComplete(bool complete)
        {
            // Stores the result in the OffsetCalibrated setting whatever it is. The request flag
            // is cleared in both branches below.
            m_rangeSettings.OffsetCalibrated.setVal(complete);   
            if (complete)
            {
                m_calOffsetRequested = false;
                if (m_calOffsetRunRequested)
                {
                    // Save the calibration data if it was run as a separate cal from Cal Management
                    m_calOffsetRunRequested = false;
                    // Executes CalCommands.save with this control as both arguments, so an offset
                    // run started by calOffsetRunButton_Executed ends with a save.
                    CalCommands.save.Execute(this, this);
                }
                refreshCalData();
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                m_calOffsetRequested = false;
                refreshCalData();
            }
            refreshCalDisplay();
        }

        #endregion

        #region RefSpad Auto Calibration

        /// <summary>
        /// Same lazy construction, with AutoCal.performRefSpadAutoCal as the work.
        /// </summary>
        private ThreadExecution getRefSpadAutoCalibrator()
        {
            if (m_refSpadAutoCalibrator == null)
            {
                m_refSpadAutoCalibrator = new ThreadExecution(System.Windows.Application.Current.Dispatcher,
                                                    m_sensorSystem.AutoCal.performRefSpadAutoCal,          // This function will do the work.
                                                    setRefSpadAutoCalBegin,                                // CallDispatcherBeginDelegate
                                                    setRefSpadAutoCalComplete,
                                                    reportError);
            }
            return m_refSpadAutoCalibrator;
        }

        private void setRefSpadAutoCalBegin(bool calibrating)
        {
            // Only a true argument acts; it marks RefSpadCalState as Calibrating before the
            // display refresh.
            if (calibrating)
            {
                m_sensorSystem.AutoCal.RefSpadCalState = AutoCalibration.CalState.Calibrating;
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
                refreshCalDisplay();
                refreshCalData();
            }
        }

        private void setRefSpadAutoCalComplete(bool complete)
        {
            if (complete)
            {
                m_calRefSpadRequested = false;
                refreshCalData();
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                // Raises CanExecuteChanged on CalCommands.calXTalk. With SigmaDeltaCal false,
                // calXTalkButton_CanExecute allows X-Talk from RefSpadCalibrated.
                CalCommands.calXTalk.RaiseCanExecuteChanged();
            }
            else
            {
                m_calRefSpadRequested = false;
                refreshCalData();
            }
            refreshCalDisplay();
            // Continues the combined sequence only when SystemCalState is exactly
            // RefSpadCalibrated after the run. Otherwise X-Talk is not started and the flag is
            // left as it is.
            if (m_calRefSpadXTalkRequested && (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated))
            {
                getXTalkAutoCalibrator().run();
                System.Threading.Thread.Sleep(cShortWaitPeriod_ms);
            }
        }

        #endregion

        /// <summary>
        /// Handler to refresh the calibration display.
        /// </summary>
        public RoutedEventHandler RefreshHandler
        {
            get { return refresh; }
            set { }
        }

        /// <summary>
        /// Handler form of refreshCalDisplay for parents that hold RefreshHandler. The sender and
        /// args are not used.
        /// </summary>
        public void refresh(object sender, RoutedEventArgs e)
        {
            refreshCalDisplay();
        }

        public bool VL53L1X
        {
            // Read from the sensor system on each access. Several tables and texts choose their
            // wording from it.
            get { return m_sensorSystem.Vl53l1x; }    
        }

        #region GUI Display State Methods

        /// <summary>
        /// Provides User information after executing an action
        /// </summary>
        public string UserInfo
        {
            // A pending request takes priority, in the order Ref SPAD, X-Talk, offset, and shows a
            // Run prompt. Otherwise the text comes from the state table for the step due next. For
            // example, with SigmaDeltaCal false, SystemCalState RefSpadCalibrated and
            // XTalkCalState NotCalibrated, the result is the X-Talk 'required before Offset' text.
            // OffsetCalibrated and Disconnected give an empty string.
            get
            {
                string str = "";
                if (m_calRefSpadRequested)
                {
                    str = "To perform Auto-Cal click 'Run'.";
                }
                else if (m_calXTalkRequested)
                {
                    if (VL53L1X)
                    {
                        // For VL53L1X, X-Talk needs a grey target at the XTalkCalHeight setting.
                        // Other devices need no target within 800 mm.
                        str = "To perform Auto-Cal, please please apply a Grey (17% reflectance) target at " + m_rangeSettings.XTalkCalHeight.getVal() + "mm ranage then click 'Run'.";
                    }
                    else
                        str = "To perform Auto-Cal, please ensure no target is within 800mm of the device then click 'Run'.";
                }
                else if (m_calOffsetRequested)
                {
                    // The distance comes from the OffsetCalHeight setting, read at each call.
                    str = "To perform Auto-Cal, please apply a Grey (17% reflectance) target at a " + m_rangeSettings.OffsetCalHeight.getVal().ToString() + "mm range, then click 'Run'.";
                }
                else // Normal state of Cal User Info
                {
                    if (SigmaDeltaCal)
                    {
                        switch (m_sensorSystem.AutoCal.SystemCalState)
                        {
                            case AutoCalibration.OverallCalState.NoCalibration:
                                str = m_userInfoRefSpadMsgs[m_sensorSystem.AutoCal.RefSpadCalState];
                                break;
                            case AutoCalibration.OverallCalState.RefSpadCalibrated:
                                str = m_userInfoOffsetMsgs[getOffsetCalState()];
                                break;
                            case AutoCalibration.OverallCalState.XTalkCalibrated:
                                str = m_userInfoXTalkMsgs[m_sensorSystem.AutoCal.XTalkCalState];
                                break;
                        }
                    }
                    else
                    {
                        switch (m_sensorSystem.AutoCal.SystemCalState)
                        {
                            case AutoCalibration.OverallCalState.NoCalibration:
                                str = m_userInfoRefSpadMsgs[m_sensorSystem.AutoCal.RefSpadCalState];
                                break;
                            case AutoCalibration.OverallCalState.RefSpadCalibrated:
                                str = m_userInfoXTalkMsgs[m_sensorSystem.AutoCal.XTalkCalState];
                                break;
                            case AutoCalibration.OverallCalState.XTalkCalibrated:
                                str = m_userInfoOffsetMsgs[getOffsetCalState()];
                                break;
                        }
                    }
                }
                return str;
            }

            set { }
        }

        /// <summary>
        /// Provides User information after calibration to inform user to save to file
        /// When if cal results are shown
        /// </summary>
        public string ResultsInfo
        {
            get
            {
                string str = "";
                // Reset on every read and set again only when a text is produced, so
                // ResultsInfoVisible follows this getter's last result.
                m_resultsInfoVisible = false;
                // Text appears only when the overall state matches a calibration whose latch is
                // set. SystemCalState holds one value, so at most one of the branches below yields
                // text.
                if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated)
                {
                    if (m_calRefSpadLatch)
                    {
                        str = "Ref SPADS Calibrated. See below for results. Click 'Save' to store to file.";
                        m_resultsInfoVisible = true;
                    }
                }
                if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated)
                {
                    if (m_calXTalkLatch)
                    {
                        str = "Signal Rate X-Talk Calibrated. See below for results. Click 'Save' to store to file.";
                        m_resultsInfoVisible = true;
                    }
                }
                else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated)
                {
                    if (m_calOffsetLatch)
                    {
                        str = "Offset Calibrated. See below for results. Click 'Save' to store to file.";
                        m_resultsInfoVisible = true;
                    }
                }
                return str;
            }

            set { }
        }

        /// <summary>
        /// Information as to whether the Cal data Text boxes should be visable.
        /// </summary>

        public bool ResultsInfoVisible
        {
            get 
            {
                // Reports the value left by the last read of ResultsInfo.
                return m_resultsInfoVisible;
            }
            set { }
        }

        public bool OptionsVisible
        {
            get 
            {
                // Reports the value left by the last read of Options.
                return m_optionsVisible;
            }
            set { }
        }

        public bool CalResultsVisible
        {
            get
            {
                return m_calResultsVisible;
            }
            set { }
        }

        /// <summary>
        /// Return the state of the Ref SPAD Calibration
        /// </summary>
        public string RefSpadCalStatus
        {
            get
            {
                return m_calStateMsg[m_sensorSystem.AutoCal.RefSpadCalState];
            }
            set { }
        }

        /// <summary>
        /// Return the state of the Offset Calibration (coloured text for user info)
        /// </summary>
        public string OffsetCalStatus
        {
            get
            {
                String str = "";
                // In multi-zone mode this uses MzOffsetCalState and, on failure, appends
                // Data.MzOffsetCalStatus in parentheses, giving 'Failed(' plus that status plus
                // ')'. Single-zone mode uses OffsetCalState and OffsetCalStatus the same way.
                if(MultiZoneRanging)
                {
                    str = m_calStateMsg[m_sensorSystem.AutoCal.MzOffsetCalState];
                    if(m_sensorSystem.AutoCal.MzOffsetCalState == AutoCalibration.CalState.Failed)
                    {
                        str += String.Format("({0})",m_sensorSystem.AutoCal.Data.MzOffsetCalStatus);
                    }
                }
                else
                {
                    str = m_calStateMsg[m_sensorSystem.AutoCal.OffsetCalState];
                    if(m_sensorSystem.AutoCal.OffsetCalState == AutoCalibration.CalState.Failed)
                    {
                        str += String.Format("({0})",m_sensorSystem.AutoCal.Data.OffsetCalStatus);
                    }
                }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Return the state of the X Talk Calibration
        /// </summary>
        public string XTalkCalStatus
        {
            get
            {
                // Same failure suffix rule for X-Talk, using Data.XTalkCalStatus.
                String str = m_calStateMsg[m_sensorSystem.AutoCal.XTalkCalState];
                if (m_sensorSystem.AutoCal.XTalkCalState == AutoCalibration.CalState.Failed)
                {
                    str += String.Format("({0})",m_sensorSystem.AutoCal.Data.XTalkCalStatus);
                }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Return the state of the Ref SPAD Calibration (coloured text for user info)
        /// </summary>
        public string RefSpadCalStatusInfo
        {
            get
            {
                return m_calStatusInfoMsg[m_sensorSystem.AutoCal.RefSpadCalState];
            }
            set { }
        }

        /// <summary>
        /// Return the state of the Offset Calibration (coloured text for user info)
        /// </summary>
        public string OffsetCalStatusInfo
        {
            get
            {
                // The single-zone text is looked up first and replaced in multi-zone mode, so
                // OffsetCalState is read in both modes.
                String str = m_calStatusInfoMsg[m_sensorSystem.AutoCal.OffsetCalState];
                if(MultiZoneRanging)
                {
                    str = m_calStatusInfoMsg[m_sensorSystem.AutoCal.MzOffsetCalState];
                }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Return the state of the X Talk Calibration (coloured text for user info)
        /// </summary>
        public string XTalkCalStatusInfo
        {
            get
            {
                return m_calStatusInfoMsg[m_sensorSystem.AutoCal.XTalkCalState];
            }
            set { }
        }

        /// <summary>
        /// Provides information on cal options available to the user
        /// </summary>
        public string Options
        {
            get
            {
                string str = "";
                // Reset here and set per state below; OptionsVisible reports it.
                m_optionsVisible = false;
                
                // The instruction text names the step due next for each device's order. For
                // example, at RefSpadCalibrated a VL53L1X shows offset instructions and other
                // devices show X-Talk ones. At XTalkCalibrated a VL53L1X gets options that are
                // visible but empty.
                if (VL53L1X)
                {
                    if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated)
                    {
                        m_optionsVisible = true;
                        str = cXTalkInstructions;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated)
                    {
                        m_optionsVisible = true;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated)
                    {
                        m_optionsVisible = true;
                        str = cOffsetInstructions;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.NoCalibration)
                    {
                        str = cRefSpadInstructions;
                        m_optionsVisible = true;
                    }
                }
                else
                {
                    if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.OffsetCalibrated)
                    {
                        m_optionsVisible = true;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.XTalkCalibrated)
                    {
                        m_optionsVisible = true;
                        str = cOffsetInstructions;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.RefSpadCalibrated)
                    {
                        m_optionsVisible = true;
                        str = cXTalkInstructions;
                    }
                    else if (m_sensorSystem.AutoCal.SystemCalState == AutoCalibration.OverallCalState.NoCalibration)
                    {
                        str = cRefSpadInstructions;
                        m_optionsVisible = true;
                    }
                }
                // Any pending request overrides the above and hides the options, leaving only the
                // Run prompt in UserInfo.
                if ((m_calOffsetRequested) || (m_calXTalkRequested) ||
                    (m_calRefSpadRequested))
                {
                    str = "";
                    m_optionsVisible = false;
                }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Determine whether the calibrate button is available to the user.
        /// </summary>
        public bool CalibrateButtonEnabled
        {
            get
            {
                bool enabled = false;
                
                // Negated form: true when some request flag is set while CalDataLoading is false.
                // For example, with offset requested and no loading, the first term is false, so
                // the conjunction is false and enabled becomes true. With loading, every term is
                // true and the button stays off.
                if (!((!m_calOffsetRequested || m_sensorSystem.AutoCal.CalDataLoading) &&
                    (!m_calXTalkRequested || m_sensorSystem.AutoCal.CalDataLoading) &&
                    (!m_calRefSpadRequested || m_sensorSystem.AutoCal.CalDataLoading)))
                {
                    enabled = true;
                }
                return enabled;
            }
            set { }
        }

        /// <summary>
        /// Used by refreshCalDisplay
        /// This method refreshes the GUI state strings:-
        /// UserInfo
        /// ManualInfo
        /// ResultsInfo
        /// CalInfo
        /// </summary>
        private void refreshInfoDisplay()
        {
            // Raised by refreshStatusDisplay and directly by handlers that change only requests or
            // loaded data. ResultsInfoVisible and OptionsVisible are notified after ResultsInfo
            // and Options, whose getters set the flags those two return.
            OnPropertyChanged("UserInfo");
            OnPropertyChanged("ResultsInfo");
            OnPropertyChanged("Options");
            OnPropertyChanged("NotSelecting");
            OnPropertyChanged("CalibrateButtonEnabled");
            OnPropertyChanged("ManualButtonEnabled");
            OnPropertyChanged("NotCalibrating");
            OnPropertyChanged("CalRefSpadEnabled");
            OnPropertyChanged("CalOffsetEnabled");
            OnPropertyChanged("CalXTalkEnabled");
            OnPropertyChanged("CalRefSpadEnabled");

            // Return whether the info should be shown
            OnPropertyChanged("ResultsInfoVisible");
            OnPropertyChanged("OptionsVisible");
        }


        /// <summary>
        /// Used by refreshCalDisplay
        /// This method refreshes the GUI status strings, colours and the row
        /// order of the offset and X-Talk status labels.
        /// </summary>
        /// 
        private void refreshStatusDisplay()
        {
            // Update Status Buttons
            OnPropertyChanged("RefSpadCalStatus");
            OnPropertyChanged("OffsetCalStatus");
            OnPropertyChanged("XTalkCalStatus");

            // Update Status Info Buttons
            OnPropertyChanged("RefSpadCalStatusInfo");
            OnPropertyChanged("OffsetCalStatusInfo");
            OnPropertyChanged("XTalkCalStatusInfo");

            // Update Button Colours
            OnPropertyChanged("OffsetCalStatusColour");
            OnPropertyChanged("XTalkCalStatusColour");
            OnPropertyChanged("RefSpadCalStatusColour");

            // Update next action msg
            OnPropertyChanged("NextActionMsg");
            // ControlsEnabled is renotified with the status, so inputs follow the online and
            // calibrating states. refreshInfoDisplay then updates the texts and buttons.
            OnPropertyChanged("ControlsEnabled");
            refreshInfoDisplay();

            // Swaps the offset and X-Talk rows of the status table. With SigmaDeltaCal, offset is
            // on row 1 and X-Talk on row 2; otherwise the rows are reversed, matching the order
            // each mode's CanExecute handlers allow.
            if(SigmaDeltaCal)
            {
                Grid.SetRow(offsetstatuslabel,1);
                Grid.SetRow(xtalkstatuslabel,2);
                Grid.SetRow(offsetstatusvalue,1);
                Grid.SetRow(xtalkstatusvalue,2);
                Grid.SetRow(offsetstatuscomment,1);
                Grid.SetRow(xtalkstatuscomment,2);
            }
            else
            {
                Grid.SetRow(offsetstatuslabel,2);
                Grid.SetRow(xtalkstatuslabel,1);
                Grid.SetRow(offsetstatusvalue,2);
                Grid.SetRow(xtalkstatusvalue,1);
                Grid.SetRow(offsetstatuscomment,2);
                Grid.SetRow(xtalkstatuscomment,1);
            }
        }
        #endregion

        /// <summary>
        /// return true when no calibration request is pending.
        /// </summary>

        private bool NotSelecting
        {
            // True only while no Ref SPAD, X-Talk or offset request is pending. refreshInfoDisplay
            // notifies it by name.
            get
            {
                bool enabled = true;
                
                if (m_calOffsetRequested || m_calXTalkRequested || m_calRefSpadRequested)
                {
                    enabled = false;
                }
                return enabled;
            }
            set
            {

            }
        }

        public bool SigmaDeltaCal
        {
            // True when the ranging mode setting is LowPowerAutonomous. It is read on each access,
            // so the calibration order used by the handlers follows the current setting.
            get { return (m_rangeSettings.RangingMode.getVal() == RangingMode.LowPowerAutonomous); }
        }

        private void setOffsetCalState(AutoCalibration.CalState calState)
        {
            // Writes MzOffsetCalState in multi-zone mode and OffsetCalState otherwise.
            // getOffsetCalState reads the same pair, so both follow the ranging mode at the time
            // of the call.
            if (MultiZoneRanging)
            {
                m_sensorSystem.AutoCal.MzOffsetCalState = calState;
            }
            else
            {
                m_sensorSystem.AutoCal.OffsetCalState = calState;
            }
        }

        private AutoCalibration.CalState getOffsetCalState()
        {
            if (MultiZoneRanging)
            {
                return m_sensorSystem.AutoCal.MzOffsetCalState;
            }
            else
            {
                return m_sensorSystem.AutoCal.OffsetCalState;
            }
        }

        /// <summary>
        /// Passed to each ThreadExecution as its error callback; shows the title and message in the
        /// common error box.
        /// </summary>
        public void reportError(string title, string errMsg)
        {
            GuiUtility.commonErrorMsgBox(title, errMsg);
        }

        public bool SingleZoneRanging
        {
            // Negation of MultiZoneRanging; refreshCalDisplay notifies both together.
            get { return (!MultiZoneRanging); }
        }

        public bool MultiZoneRanging
        {
            // True when the ranging mode setting is MultiZone. It decides which offset state, cal
            // data view and read method the tab uses.
            get { return (m_rangeSettings.RangingMode.getVal() == RangingMode.MultiZone); }
        }
        #endregion
    }
}
