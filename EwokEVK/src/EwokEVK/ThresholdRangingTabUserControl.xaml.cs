/*
 * A WPF tab that shows live threshold-ranging results and coordinates three child controls:
 * ctrlpanel, rangedisplay and sgnratedisplay. The constructor takes the shared sensor system and
 * its settings objects, then attaches the children's handlers to two tunnelling routed events on
 * this control. Online changes arrive through SetOnline and are passed to ctrlpanel as
 * OnlineEvent. Refreshes are raised as RefreshEvent. start, reset, stop and each data batch are
 * forwarded to the children. The first sample of each batch is cached and shown through formatted
 * text properties, with change notification and DataContext set to the control itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SciChartUtilities;
using API;
using SensorModel;
using System.Collections.Generic;
using Utilities;
using GuiUtilities;


namespace EwokEVK
{
    public partial class ThresholdRangingTabUserControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Raised by SetOnline on this control; InitialiseControls attaches ctrlpanel.OnlineHandler
        /// to it here.
        /// </summary>
        public static readonly RoutedEvent OnlineEvent =
            EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ThresholdRangingTabUserControl));

        /// <summary>
        /// Raised by RefreshData and userInputAction; InitialiseControls attaches the refresh
        /// handlers of all three children to it.
        /// </summary>
        public static readonly RoutedEvent RefreshEvent =
            EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ThresholdRangingTabUserControl));
        private const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing store for LowPowerMode, which loaded reads to choose which autonomous ranging
        /// mode to enforce.
        /// </summary>
        public static readonly DependencyProperty LowPowerModeProperty = DependencyProperty.Register("LowPowerMode", typeof(bool), typeof(ThresholdRangingTabUserControl), new PropertyMetadata());

        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings;
        private DebugLog m_debugLog;
        private GeneralSettings m_generalSettings;

        /// <summary>
        /// Copied from rangeData[0] in displayData; a NaN value makes the matching text property
        /// show "-".
        /// </summary>
        private float m_trueRange_cm = 0.0f;
        private float m_sgnRate_Mcps = 0.0f;
        private float m_ambRate_Mcps = 0.0f;
        private float m_rangeStatus = 0.0f;

        /// <summary>
        /// True when the latest sample's status is nonzero; it hides range, signal and ambient
        /// text, but not the status text.
        /// </summary>
        bool m_rangeError = false;
        /// <summary>
        /// Sample index passed to both displays before it is incremented, so the first sample after
        /// reset is index 0.
        /// </summary>
        int m_dataSampleCount = 0;
        /// <summary>
        /// Lets the first Loaded event pass without touching the device or refreshing.
        /// </summary>
        bool m_firstTime = true;

        bool m_developerMode = false;
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent must run before InitialiseControls, because that method uses the
        /// named child controls it creates.
        /// </summary>
        public ThresholdRangingTabUserControl()
        {
            m_sensorSystem      = SensorSystem.GetSensorSystem();
            m_debugLog          = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());
            m_rangeSettings     = m_sensorSystem.rangeSettings();
            m_generalSettings   = m_sensorSystem.generalSettings();

            InitializeComponent();
            InitialiseControls();
            this.DataContext    = this;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only Loaded events after the first one do work. When online, the device ranging mode is
        /// brought into line with LowPowerMode before the data and controls are refreshed. Any
        /// exception is shown in a message box.
        /// </summary>
        public void loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_firstTime)
                {
                    m_firstTime = false;
                }
                else
                {
                    if (ApplicationOnline)
                    {
                        if (LowPowerMode)
                        {
                            // setVal is called only when the mode differs, so repeated loads with
                            // the mode already correct send nothing.
                            if (m_rangeSettings.RangingMode.getVal() != VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous)
                        {
                                // Application ranging mode must be this mode
                                m_rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous); // Device modes must track app settings if changed
                            }
                        }
                        else
                        {
                            if (m_rangeSettings.RangingMode.getVal() != VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous)
                            {
                                // Application ranging mode must be this mode
                                m_rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous); // Device modes must track app settings if changed
                            }
                        }
                    }

                    RefreshData();
                    RefreshControls();
                }
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each read returns a new delegate to developerMode; assignments are ignored.
        /// </summary>
        public RoutedEventHandler DeveloperModeHandler { get { return new RoutedEventHandler(developerMode); } set { } }
        public void developerMode(Object sender, RoutedEventArgs e)
        {
            // The cast assumes the sender passed a BoolEventArgs; any other args type throws here.
            BoolEventArgs eventArgs = (BoolEventArgs)e;
            m_developerMode = eventArgs.Enabled;
            ctrlpanel.DeveloperMode = m_developerMode;

            OnPropertyChanged("DeveloperMode");
        }
        public bool LowPowerMode
        {
            get
            {
                return (bool)GetValue(LowPowerModeProperty);
            }
            set
            {
                SetValue(LowPowerModeProperty, value);
            }
        }

        #endregion

       #region Methods
        /// <summary>
        /// Notifies only when at least one listener is attached.
        /// </summary>
        private void OnPropertyChanged (string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Handlers are added, not replaced. The children's handlers run when this control raises
        /// the events, because they are attached to this control itself.
        /// </summary>
        public void InitialiseControls()
        {
            // Setup event listeners
            AddHandler(ThresholdRangingTabUserControl.OnlineEvent, new RoutedEventHandler(ctrlpanel.OnlineHandler));
            AddHandler(ThresholdRangingTabUserControl.RefreshEvent, new RoutedEventHandler(rangedisplay.RefreshHandler));
            AddHandler(ThresholdRangingTabUserControl.RefreshEvent, new RoutedEventHandler(sgnratedisplay.RefreshHandler));
            AddHandler(ThresholdRangingTabUserControl.RefreshEvent, new RoutedEventHandler(ctrlpanel.RefreshHandler));
            // User input in ctrlpanel runs userInputAction, which refreshes everything and raises
            // RefreshEvent.
            ctrlpanel.UserInputAction += new RoutedEventHandler(userInputAction);
        }

        /// <summary>
        /// Refreshes the bindings, then raises RefreshEvent so each child runs its attached refresh
        /// handler.
        /// </summary>
        private void RefreshData()
        {
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("TrueRangeText");

            RoutedEventArgs eventArgs = new RoutedEventArgs(ThresholdRangingTabUserControl.RefreshEvent);
            RaiseEvent(eventArgs);
        }
        private void RefreshControls()
        {
            OnPropertyChanged("ApplicationOnline");
        }

        public RoutedEventHandler OnlineHandler { get { return new RoutedEventHandler(SetOnline); } set { } }
        /// <summary>
        /// ValueChangedHandler and RefreshHandler both lead to refresh, which does not raise
        /// RefreshEvent.
        /// </summary>
        public RoutedEventHandler ValueChangedHandler { get { return new RoutedEventHandler(refresh); } set { } }
        public RoutedEventHandler RefreshHandler { get { return new RoutedEventHandler(refresh); } set { } }

        /// <summary>
        /// Same refresh as refresh, but it also raises RefreshEvent, so the children's
        /// RefreshHandlers run as well.
        /// </summary>
        private void userInputAction(Object sender, RoutedEventArgs e)
        {
            refreshRangeDisplay();
            RefreshThresholds();

            RoutedEventArgs eventArgs = new RoutedEventArgs(ThresholdRangingTabUserControl.RefreshEvent);
            RaiseEvent(eventArgs);
        }

        public void refresh(Object sender, RoutedEventArgs e)
        {
            refreshRangeDisplay();
            RefreshThresholds();
            RefreshControls();
        }

        public void refreshRangeDisplay()
        {
            OnPropertyChanged("DeveloperMode");
            rangedisplay.refreshDisplay();
            sgnratedisplay.refreshDisplay();
            ctrlpanel.refreshDisplay();
            ctrlpanel.refreshSettings();
        }

        public void RefreshThresholds()
        {
            sgnratedisplay.refreshThresholds();
            rangedisplay.refreshThresholds();
        }

        /// <summary>
        /// When going online, range settings are fetched again from the sensor system, so loaded
        /// later checks the current object. The flag is then passed on unchanged as OnlineEvent.
        /// </summary>
        public void SetOnline(Object sender, RoutedEventArgs e)
        {
            BoolEventArgs eventArgs = (BoolEventArgs)e;
            bool online = eventArgs.Enabled;

            if (online)
            {
                m_rangeSettings = m_sensorSystem.rangeSettings();
            }

            BoolEventArgs onlineEventArgs = new BoolEventArgs(OnlineEvent, online);
            RaiseEvent(onlineEventArgs);
        }

        /// <summary>
        /// Recomputed from the sensor system on every read; the setter ignores values so two-way
        /// bindings do not fail.
        /// </summary>
        public bool ApplicationOnline
        {
            get
            {
                bool value = false;

                value = !m_sensorSystem.Offline;
                return value;
            }
            set
            {
                // ignore
            }
        }

        public string TrueRangeText
        {
            get
            {
                string value = "-";

                // float.Equals treats NaN as equal to NaN, unlike ==, so this test does detect
                // NaN. Example: 123.46 with status 0 shows as "123.5".
                if ((!m_rangeError) && (!m_trueRange_cm.Equals(float.NaN)))
                {
                    value = m_trueRange_cm.ToString("0.0");
                }

                return value;
            }
            set
            {
                // ignore
            }
        }

        public string SignalRateText
        {
            get
            {
                string value = "-";

                // Two decimals, e.g. 1.234 becomes "1.23"; shows "-" on error or NaN.
                if ( (!m_rangeError) && (!m_sgnRate_Mcps.Equals(float.NaN)) )
                {
                    value = m_sgnRate_Mcps.ToString("0.00");
                }

                return value;
            }
            set
            {
                // ignore
            }
        }

        public string AmbientRateText
        {
            get
            {
                string value = "-";

                // Same rule as SignalRateText, applied to the ambient rate.
                if ((!m_rangeError) && (!m_ambRate_Mcps.Equals(float.NaN)))
                {
                    value = m_ambRate_Mcps.ToString("0.00");
                }

                return value;
            }
            set
            {
                // ignore
            }
        }

        public string RangeStatusText
        {
            get
            {
                string value = "-";

                // The status is shown even when m_rangeError is set, rounded to a whole number,
                // e.g. 4 becomes "4".
                if (!m_rangeStatus.Equals(float.NaN))
                {
                    value = m_rangeStatus.ToString("0");
                }

                return value;
            }
            set
            {
                // Ignore inputs
            }
        }

        public void start() 
        {
            ctrlpanel.start();
            rangedisplay.start();
            sgnratedisplay.start();
        }
        /// <summary>
        /// The counter is zeroed first, so both displays restart from sample 0.
        /// </summary>
        public void reset()
        {
            m_dataSampleCount = 0;
            sgnratedisplay.reset(m_dataSampleCount);
            rangedisplay.reset(m_dataSampleCount);

            ctrlpanel.reset();
        }
        public void stop()
        { 
            ctrlpanel.stop(); 
            rangedisplay.stop(); 
            sgnratedisplay.stop();
        }
        /// <summary>
        /// Only rangeData[0] is used here and by the two displays, while ctrlpanel receives the
        /// whole list by ref. An empty list throws at the indexing. The catch then shows a message
        /// box, and the cached values and counter stay unchanged.
        /// </summary>
        public void displayData(List<RangeData> rangeData, float freq, float displayFreq, bool refreshDisplay)
        {
            try
            {
                rangedisplay.displayData(rangeData[0], freq, displayFreq, m_dataSampleCount, refreshDisplay);
                sgnratedisplay.displayData(rangeData[0], freq, displayFreq, m_dataSampleCount, refreshDisplay);
                ctrlpanel.displayData(ref rangeData, freq, displayFreq, refreshDisplay);

                // Isolate local use of range data
                m_rangeError = rangeData[0].status != 0 ? true : false;
                // Cached after the children have drawn the sample, then announced so the bound
                // text updates.
                m_trueRange_cm = rangeData[0].trueRange_cm;
                m_sgnRate_Mcps = rangeData[0].signalRate_Mcps;
                m_rangeStatus = rangeData[0].status;
                m_ambRate_Mcps = rangeData[0].ambientRate_Mcps;

                OnPropertyChanged("TrueRangeText");
                OnPropertyChanged("SignalRateText");
                OnPropertyChanged("AmbientRateText");
                OnPropertyChanged("RangeStatusText");

                // Incremented only after a sample is handled without an exception.
                m_dataSampleCount++;
            }
            catch (Exception ex)
            {
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Read straight from the sensor system on each access; no change notification is raised
        /// for it.
        /// </summary>
        public bool SigmaDelta
        {
            get
            {
                return m_sensorSystem.Vl53l1x;
            }
        }
        /// <summary>
        /// Always the inverse of SigmaDelta.
        /// </summary>
        public bool NotSigmaDelta
        {
            get
            {
                return !SigmaDelta;
            }
        }
        #endregion
    }
}
