/*
 * Groups three reflectance inputs (max threshold, min threshold and calibration), each initialised
 * with its own range-settings value when the control is built. An edit in any of them refreshes
 * the online binding and bubbles a UserInputEvent, which parents subscribe to through
 * UserInputAction. start and stop set the Ranging flag and raise notifications for Ranging and
 * NotRanging, and stop also asks each input to refresh. The online state is read from the shared
 * sensor system on each read, and SetOnline forwards a new state as an OnlineEvent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using GuiUtilities;
using SensorModel;
using Utilities;
using System.Windows.Threading;

namespace EwokEVK
{
    /// Interaction logic for ReflectanceCtrlsUserControl.xaml
    public partial class ReflectanceCtrlsUserControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Tunnelling event that SetOnline raises to pass the online state on.
        /// </summary>
        public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel,
        typeof(RoutedEventHandler), typeof(ReflectanceCtrlsUserControl));

        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel,
             typeof(RoutedEventHandler), typeof(ReflectanceCtrlsUserControl));

        /// <summary>
        /// Bubbles, so handlers on this control and on its ancestors receive it; UserInputAction
        /// attaches handlers on this control.
        /// </summary>
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent",
                                                                            RoutingStrategy.Bubble,
                                                                            typeof(RoutedEventHandler), typeof(ReflectanceCtrlsUserControl));
       

        private const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

        public new event PropertyChangedEventHandler PropertyChanged;
        private SensorSystem m_sensorSystem;
        /// <summary>
        /// Backs Ranging; the setter raises no notification, so start and stop raise them.
        /// </summary>
        private bool m_ranging = false;
        private RangeSettings m_rangeSettings;
        private GeneralSettings m_generalSettings;
        private DebugLog m_debugLog;

        public ReflectanceCtrlsUserControl()
        {
            // InitialiseControls runs last because it needs both the child inputs from
            // InitializeComponent and m_rangeSettings.
            InitializeComponent();

            this.DataContext = this;
            m_sensorSystem = SensorSystem.GetSensorSystem();
            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());
            m_rangeSettings = m_sensorSystem.rangeSettings();
            m_generalSettings = m_sensorSystem.generalSettings();
            InitialiseControls();
        }

        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshControls();
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

        }

        //Initialise thhe display controls
        public void InitialiseControls()
        {
            // Each input is bound to the matching setting object from m_rangeSettings.
            reflectancemax.Initialise(m_rangeSettings.ReflectanceMaxThreshold);
            reflectancemin.Initialise(m_rangeSettings.ReflectanceMinThreshold);
            reflectancecal.Initialise(m_rangeSettings.ReflectanceCal);
            reflectancemax.UserInputEventHandler += new RoutedEventHandler(userInputRefresh);
            reflectancemin.UserInputEventHandler += new RoutedEventHandler(userInputRefresh);
            reflectancecal.UserInputEventHandler += new RoutedEventHandler(userInputRefresh);
            RefreshControls();
        }


        //Called from other controls when this control is needed
        public void start()
        {
            Ranging = true;
            OnPropertyChanged("NotRanging");
            OnPropertyChanged("Ranging");
        }

        //Called from other controls when this control is no longer needed
        public void stop()
        {
            Ranging = false;
            OnPropertyChanged("NotRanging");
            OnPropertyChanged("Ranging");
            // After ranging stops, each input is refreshed in turn.
            reflectancemax.refresh();
            reflectancemin.refresh();
            reflectancecal.refresh();
        }

        public void RefreshControls()
        {
            OnPropertyChanged("ApplicationOnline");
        }


        public RoutedEventHandler OnlineHandler
        {
            get { return new RoutedEventHandler(SetOnline); }
            set { }
        }
        public RoutedEventHandler ValueChangedHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }
        public RoutedEventHandler RefreshHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }
        public event RoutedEventHandler UserInputAction
        {
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }
        /// <summary>
        /// Shared by all three inputs: it refreshes the online binding, then raises UserInputEvent
        /// from this control.
        /// </summary>
        private void userInputRefresh(object sender, RoutedEventArgs e)
        {
            RefreshControls();

            //Pass the EVENT up
            RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputEvent);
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
        /// The state is forwarded unchanged as an OnlineEvent; the cast throws if the args are not
        /// a BoolEventArgs.
        /// </summary>
        public void SetOnline(object sender, RoutedEventArgs e)
        {
            BoolEventArgs pe = (BoolEventArgs)e;
            Boolean b = pe.Enabled;
            if (b)
            {
            }
            BoolEventArgs newEventArgs = new BoolEventArgs(OnlineEvent, b);
            RaiseEvent(newEventArgs);
        }



        // Return true if online
        public bool ApplicationOnline
        {
            get
            {
                Boolean rc = false;
                // Derived from the sensor system on every get; the setter ignores its value.
                rc = !m_sensorSystem.Offline;
                return rc;
            }// get 
            set { }
        }// ApplicationOnline()

        /// <summary>
        /// Always the inverse of Ranging, so it needs no field of its own.
        /// </summary>
        public bool  NotRanging
        {
            get {return !Ranging; }
        }

        public bool Ranging
        {
            get { return m_ranging; }
            set { m_ranging = value; }
        }
    }
}
