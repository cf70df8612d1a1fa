/*
 * Shows the proximity ranging settings and the calibration status of the shared sensor system, and
 * warns when the sensor recommends a different distance mode. The constructor reads the range and
 * general settings and initialises the child controls. Their user input runs userInputRefresh,
 * which refreshes this control and bubbles UserInputEvent to parents. start and stop set the flags
 * behind the ranging and warning properties, and displayData is fed each range result. Most bound
 * properties read live sensor state in their getters, so the view shows new values only after
 * RefreshControls or another OnPropertyChanged call.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using static API.VL53L1_SERIAL_COMMS_DLL;
using GuiUtilities;
using SensorModel;
using Utilities;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for ProximityCtrlsUserControl.xaml
    /// </summary>
    public partial class ProximityCtrlsUserControl : UserControl, INotifyPropertyChanged
    {
        const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnlineEvent and RefreshEvent tunnel from the root down toward the source, while
        /// UserInputEvent bubbles up to parents.
        /// </summary>
        public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ProximityCtrlsUserControl));
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ProximityCtrlsUserControl));
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProximityCtrlsUserControl));

        /// <summary>
        /// Set by stop and cleared by start, it forces NotRanging true and hides the warning even
        /// while the sensor still reports that it is ranging.
        /// </summary>
        bool m_stopping = false;
        bool m_validRange = false;
        /// <summary>
        /// Stays false after start until a valid result arrives, so no recommendation is shown
        /// before one exists.
        /// </summary>
        bool m_distanceModeWarningLatched = false;
        /// <summary>
        /// start does not reset this value, so the last valid recommendation carries into the next
        /// run until a new valid result replaces it.
        /// </summary>
        DistanceMode m_recommendedDistanceMode = DistanceMode.Long;

        SensorSystem m_sensorSystem = null;
        RangeSettings m_rangeSettings = null;
        DebugLog m_debugLog = null;
        private GeneralSettings m_generalSettings = null;

        public ProximityCtrlsUserControl()
        {
            InitializeComponent();

            // XAML bindings on this control resolve against the properties below.
            this.DataContext = this;

            m_sensorSystem = SensorSystem.GetSensorSystem();

            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());

            // These settings must be read before InitialiseControls, which passes them to the
            // child controls.
            m_rangeSettings = m_sensorSystem.rangeSettings();
            m_generalSettings = m_sensorSystem.generalSettings();

            InitialiseControls();
        }

        /// <summary>
        /// Any exception from the refresh is shown in a message box rather than passed to the
        /// caller.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Update control state.
                RefreshControls();

            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }

        }

        /// <summary>
        /// The name must match a property name exactly, or the binding is not refreshed.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void InitialiseControls()
        {
            // Distance Mode controls.
            distancemode.Initialise(m_rangeSettings.DistanceMode);
            proxthresh.Initialise(m_rangeSettings.ProxThreshMm);
            proxthreshhysteresis.Initialise(m_rangeSettings.ProxThreshMmHysteresis);
            rangedisplaymax.Initialise(m_generalSettings.RangeDisplayProxMax);
            // Each child control's user input goes through userInputRefresh.
            distancemode.UserInputEventHandler += userInputRefresh;
            proxthresh.UserInputEventHandler += userInputRefresh;
            proxthreshhysteresis.UserInputEventHandler += userInputRefresh;
            rangedisplaymax.UserInputEventHandler += userInputRefresh;

            roicontrols.UserInputAction += userInputRefresh;
            // The ROI values are passed in this order: spads, left, right, top, bottom.
            roicontrols.initialiseRoiControls(m_rangeSettings.ProxRoiSpads, m_rangeSettings.ProxRoiLeft, m_rangeSettings.ProxRoiRight, m_rangeSettings.ProxRoiTop, m_rangeSettings.ProxRoiBottom);

            roicontrols.refresh();
            RefreshControls();
        }

        /// <summary>
        /// Clearing the latch hides any warning from the previous run until a valid result arrives
        /// in this run.
        /// </summary>
        public void start()
        {
            m_stopping = false;
            m_distanceModeWarningLatched = false;

            Ranging = true;
            OnPropertyChanged("NotRanging");
            OnPropertyChanged("Ranging");
        }

        /// <summary>
        /// The warning properties are re-announced so the view re-reads them with m_stopping now
        /// true and hides the warning.
        /// </summary>
        public void stop()
        {
            Ranging = false;
            m_stopping = true;

            OnPropertyChanged("NotRanging");
            OnPropertyChanged("Ranging");
            OnPropertyChanged("DistanceModeWarningVisible");
            OnPropertyChanged("DistanceModeWarning");
        }

        /// <summary>
        /// The child controls are refreshed first, then this control's own derived properties are
        /// re-announced.
        /// </summary>
        public void RefreshControls()
        {
            // Refresh enum and int controls;
            distancemode.refresh();
            proxthresh.refresh();
            proxthreshhysteresis.refresh();
            rangedisplaymax.refresh();

            // Refresh online properties
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("RefSpadCalStatusColor");
            OnPropertyChanged("XTalkCalStatusColor");
            OnPropertyChanged("OffsetCalStatusColor");

            OnPropertyChanged("RefSpadCalStatusTooltip");
            OnPropertyChanged("XTalkCalStatusTooltip");
            OnPropertyChanged("OffsetCalStatusTooltip");

            OnPropertyChanged("DeveloperMode");
        }

        /// <summary>
        /// This getter and the two below return methods as delegates so XAML can attach them as
        /// handlers.
        /// </summary>
        public RoutedEventHandler OnlineHandler
        {
            get { return this.SetOnline; }
            set { }
        }
        public RoutedEventHandler ValueChangedHandler
        {
            get { return this.refresh; }
            set { }
        }
        public RoutedEventHandler RefreshHandler
        {
            get { return this.refresh; }
            set { }
        }

        /// <summary>
        /// The getter reads the flag from the general settings, and the setter runs
        /// RefreshControls.
        /// </summary>
        public bool DeveloperMode
        {
            get { return m_generalSettings.DeveloperMode.getVal(); }
            set { RefreshControls(); }
        }
        /// <summary>
        /// Subscribers are attached to the routed UserInputEvent, so they also receive events
        /// raised by userInputRefresh.
        /// </summary>
        public event RoutedEventHandler UserInputAction
        {
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        /// <summary>
        /// This control refreshes its own bindings before parents are told about the input.
        /// </summary>
        void userInputRefresh(Object sender, RoutedEventArgs e)
        {
            RefreshControls();
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ProximityCtrlsUserControl.UserInputEvent);
            RaiseEvent(newEventArgs);
        }

        public void refreshDisplay()
        {
        }

        public void refreshSettings()
        {

        }

        public void refresh(object sender, RoutedEventArgs e)
        {
            RefreshControls();
        }

        /// <summary>
        /// The args must be BoolEventArgs or the cast throws, and the Enabled flag is forwarded
        /// unchanged in a new OnlineEvent.
        /// </summary>
        public void SetOnline(object sender, RoutedEventArgs e)
        {
            BoolEventArgs tunnelEventArgs = (BoolEventArgs)e;
            bool bEnabled = tunnelEventArgs.Enabled;

            BoolEventArgs newEventArgs = new BoolEventArgs(ProximityCtrlsUserControl.OnlineEvent, bEnabled);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// The application counts as online whenever the sensor system is not offline.
        /// </summary>
        public bool ApplicationOnline
        {
            get
            {
                bool bEnabled = false;

                bEnabled = !m_sensorSystem.Offline;

                return bEnabled;
            }
            set { }
        }

        /// <summary>
        /// Example: if the sensor still reports that it is ranging but stop has set m_stopping,
        /// this returns true.
        /// </summary>
        public bool NotRanging
        {
            get { return (Ranging == false || m_stopping); }
        }

        public bool Ranging
        {
            get { return m_sensorSystem.RangeSensor.ranging(); }
            set { }
        }

        /// <summary>
        /// Only status 0 counts as a valid result. An invalid result leaves the latch and the
        /// recommended mode unchanged, so the last valid recommendation stays.
        /// </summary>
        public void displayData(API.RangeData rangeData, float freq, float displayFreq, bool refreshDisplay)
        {
            m_validRange = rangeData.status == 0;

            OnPropertyChanged("DistanceModeWarningVisible");
            OnPropertyChanged("DistanceModeWarning");

            if (m_validRange)
            {
                m_distanceModeWarningLatched = true;
                m_recommendedDistanceMode = rangeData.recommendedDistanceMode;
            }

        }

        /// <summary>
        /// Example: the setting is Short, the recommendation is Long, the sensor is ranging, the
        /// latch is set and the control is not stopping, so this returns true. If any one of these
        /// fails, it returns false.
        /// </summary>
        public bool DistanceModeWarningVisible
        {
            get
            {
                return m_rangeSettings.DistanceMode.getVal() != m_recommendedDistanceMode
                    && m_sensorSystem.RangeSensor.ranging()
                    && m_distanceModeWarningLatched
                    && !m_stopping;
            }
        }

        public string DistanceModeWarning
        {
            // Example: a recommendation of Long gives "Recommended Distance Mode:Long".
            get { return string.Format("Recommended Distance Mode:{0}", m_recommendedDistanceMode.ToString()); }
            set { }
        }

        /// <summary>
        /// Red is shown unless the reference SPAD calibration counts as done, which shows green.
        /// </summary>
        public SolidColorBrush RefSpadCalStatusColor
        {
            get
            {
                SolidColorBrush brush = GuiUtility.stRedBrush();
                if (RefSpadCalibrated)
                {
                    brush = GuiUtility.stGreenBrush();
                }
                return brush;
            }
        }

        public SolidColorBrush XTalkCalStatusColor
        {
            get
            {
                SolidColorBrush brush = GuiUtility.stRedBrush();
                if (XTalkCalibrated)
                {
                    brush = GuiUtility.stGreenBrush();
                }
                return brush;
            }
        }

        public SolidColorBrush OffsetCalStatusColor
        {
            get
            {
                SolidColorBrush brush = GuiUtility.stRedBrush();
                if (OffsetCalibrated)
                {
                    brush = GuiUtility.stGreenBrush();
                }
                return brush;
            }
        }

        public bool RefSpadCalibrated
        {
            get
            {
                // As the model's SystemCalState counts it: done by auto calibration, or written to
                // the device (ManualCal); data loaded but not yet written is not.
                return m_sensorSystem.AutoCal.RefSpadCalState == AutoCalibration.CalState.AutoCal
                    || m_sensorSystem.AutoCal.RefSpadCalState == AutoCalibration.CalState.ManualCal;
            }
        }

        /// <summary>
        /// The same two states count as calibrated as for reference SPADs.
        /// </summary>
        public bool XTalkCalibrated
        {
            get
            {
                return m_sensorSystem.AutoCal.XTalkCalState == AutoCalibration.CalState.AutoCal
                    || m_sensorSystem.AutoCal.XTalkCalState == AutoCalibration.CalState.ManualCal;
            }
        }

        /// <summary>
        /// Like the other two, only the AutoCal and ManualCal states count as calibrated.
        /// </summary>
        public bool OffsetCalibrated
        {
            get
            {
                return m_sensorSystem.AutoCal.OffsetCalState == AutoCalibration.CalState.AutoCal
                    || m_sensorSystem.AutoCal.OffsetCalState == AutoCalibration.CalState.ManualCal;
            }
        }

        /// <summary>
        /// The tooltip follows the same check as the status colour, so the two always agree.
        /// </summary>
        public string RefSpadCalStatusTooltip
        {
            get
            {
                string tooltip = "Ref Spads Not Calibrated.";
                if (RefSpadCalibrated)
                {
                    tooltip = "Ref Spads Calibrated.";
                }
                return tooltip;
            }
        }

        public string XTalkCalStatusTooltip
        {
            get
            {
                string tooltip = "XTalk Not Calibrated.";
                if (XTalkCalibrated)
                {
                    tooltip = "XTalk Calibrated.";
                }
                return tooltip;
            }
        }

        public string OffsetCalStatusTooltip
        {
            get
            {
                string tooltip = "Offset Not Calibrated.";
                if (OffsetCalibrated)
                {
                    tooltip = "Offset Calibrated.";
                }
                return tooltip;
            }
        }
    }
}
