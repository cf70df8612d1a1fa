/*
 * Edits the sensor's threshold settings through three mode selectors and four numeric limit
 * inputs, all tied to the shared range settings taken from the sensor system singleton. The
 * constructor wires each child control to its settings item and subscribes userInputRefresh to all
 * seven, so any edit re-raises property-change notifications for the computed enable flags and
 * then raises a bubbling event for the host. The enable flags cascade: ThresholdsEnabled gates
 * RangeThresholdEnabled and SignalThresholdEnabled, which in turn gate the upper and lower flags.
 * The host drives the control through OnlineHandler and RefreshHandler, and VerticalCtrls
 * rearranges the limit inputs in the grid.
 */
using static API.VL53L1_SERIAL_COMMS_DLL;
using GuiUtilities;
using SensorModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EwokEVK
{
    /// <summary>
	/// ThresholdCtrlsUserControl.xaml provides a user control that allows setting of
    /// various threshold settings.
	/// </summary>
    public partial class ThresholdCtrlsUserControl : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
        private const string cStdErrMsg
            = "\nPlease re-connect the device and restart this application.";

        private const int m_rangeWidthDflt = 120;

        #region Threshold mode selector special tooltip strings

        /// <summary>
        /// Replaces the tooltip on thresholdmodeselector only when the device is Vl53l1x, and
        /// describes just the two modes that InitialiseControls leaves selectable for that device.
        /// </summary>
        private const string cThreshModeSelectXTooltip
           = "Defines the threshold mode of operation.\n" +
                "-NoFilter: Ranging performs as normal.\n" +
                "-DistanceOnly: Range measurements reported \n" +
                "only when distance threshold conditions apply.";
        #endregion

        /// <summary>
        /// Raised through OnPropertyChanged with the names of the computed properties below; those
        /// properties have no backing fields, so these notifications are the only way bindings
        /// learn that their values may have changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        #region Member Variables

        private SensorModel.SensorSystem            m_sensorSystem;
        /// <summary>
        /// Set in the constructor and fetched again by SetOnline when the device comes online;
        /// every enable flag reads its mode values from here.
        /// </summary>
        private SensorModel.RangeSettings           m_rangeSettings;
        private Utilities.DebugLog                  m_debugLog;
        private GeneralSettings                     m_generalSettings;


        #endregion Member Variables

        #region Event Defintions

        /// <summary>
        /// Raised by SetOnline with a BoolEventArgs carrying the online state, using tunnel
        /// routing.
        /// </summary>
        public static readonly System.Windows.RoutedEvent OnlineEvent
        = System.Windows.EventManager.RegisterRoutedEvent("OnlineEvent",
            System.Windows.RoutingStrategy.Tunnel, typeof(System.Windows.RoutedEventHandler), typeof(ThresholdCtrlsUserControl));

        public static readonly System.Windows.RoutedEvent RefreshEvent
            = System.Windows.EventManager.RegisterRoutedEvent("RefreshEvent",
                System.Windows.RoutingStrategy.Tunnel, typeof(System.Windows.RoutedEventHandler), typeof(ThresholdCtrlsUserControl));

        /// <summary>
        /// Raised by userInputRefresh after each child edit; bubble routing lets the hosting window
        /// see the edit, and UserInputAction exposes it as a CLR event.
        /// </summary>
        public static readonly System.Windows.RoutedEvent UserInputEvent
            = System.Windows.EventManager.RegisterRoutedEvent("UserInputEvent",
                System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(ThresholdCtrlsUserControl));

        #endregion Event Definitions

        #region Dependency controls

        /// <summary>
        /// Defaults to false, which matches m_verticalCtrls, so the layout set up by
        /// InitializeComponent stays in place until a different value is assigned.
        /// </summary>
        public static readonly DependencyProperty VerticalCtrlsProperty =
            DependencyProperty.Register("VerticalCtrls", typeof(Boolean), typeof(ThresholdCtrlsUserControl),
                new PropertyMetadata(false, OnVerticalCtrlsChanged));

        /// <summary>
        /// Runs only when the value actually changes and forwards it to setVerticalCtrls, which
        /// moves the limit inputs.
        /// </summary>
        private static void OnVerticalCtrlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ThresholdCtrlsUserControl)d).setVerticalCtrls((bool)e.NewValue);
        }

        #endregion

        /// <summary>
        /// Records the layout last applied, so setVerticalCtrls can skip a request for the layout
        /// already in place.
        /// </summary>
        private bool m_verticalCtrls = false;

        #region Constructor

        public ThresholdCtrlsUserControl()
        {
            // One-time presentation setup
            InitializeComponent();

            // The layout root has to be set up in the constructor and cannot be set up in the InitializeControls function.
            this.DataContext = this;

            // The sensor system, debug log and settings objects come from shared accessors, so
            // this control works on the same settings as the rest of the application.
            m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
            m_debugLog = Utilities.DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utilities.Utility.methodName());
            // Must be fetched before InitialiseControls, because every selector and input is
            // initialised from items of these range settings.
            m_rangeSettings = m_sensorSystem.rangeSettings();
            m_generalSettings = m_sensorSystem.generalSettings();

            InitialiseControls();
            RefreshSelectors();
            // When the property still equals m_verticalCtrls this does nothing; a later assignment
            // from markup reaches setVerticalCtrls through OnVerticalCtrlsChanged instead.
            setVerticalCtrls(VerticalCtrls);

            if (m_sensorSystem.Vl53l1x)
            {
                thresholdmodeselector.ToolTip = cThreshModeSelectXTooltip;
            }
         }

        #endregion Constructor

        #region Handlers

        /// <summary>
        /// Re-raises all notifications once the control is shown, so bindings pick up the current
        /// device state. Any exception is reported in a message box titled with the device name and
        /// is not passed on.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            //To cope with when this user control is displayed for the first time.
            try
            {
                RefreshControls();
                RefreshSelectors();
            }
            catch (System.Exception exc)
            {
                Utilities.Utility.commonErrorMsgBox(SensorModel.SensorId.DeviceName + " Failure",
                                                    exc.Message);
            }
        }

        /// <summary>
        /// Method for INotifyPropertyChange events
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            // There are no subscribers until bindings attach, so raising the event without this
            // check would fail.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        
        #endregion End handlers

        #region Routines

        #region InitialisingControls

        public void InitialiseControls()
        {
            // For Vl53l1x the five-entry mask keeps the first two ThresholdDetectionMode entries
            // selectable and hides the other three; other devices get every value.
            if (m_sensorSystem.Vl53l1x)
            {
                //3 resulting in 0,1 enums, 7 in 0, 1, 2. So mask out 1 and 2.
                List<bool> mask = new List<bool>();
                mask.Add(true);
                mask.Add(true);
                mask.Add(false);
                mask.Add(false);
                mask.Add(false);
                thresholdmodeselector.Initialise<ThresholdDetectionMode>(m_rangeSettings.ThresholdDetectionMode,
                                                                                                 mask);
            }
            else
            {
                thresholdmodeselector.Initialise<ThresholdDetectionMode>(m_rangeSettings.ThresholdDetectionMode);
            }

            distancemodeselector.Initialise<ThresholdMode>(
                                    m_rangeSettings.DistanceThresholdMode
                                    );

            sgnratemodeselector.Initialise<ThresholdMode>(
                                    m_rangeSettings.RateThresholdMode
                                    );

            // Each numeric input is bound to one settings item, so edits go straight into
            // m_rangeSettings.
            distancethresholdupper.Initialise(m_rangeSettings.DistanceThresholdHigh);
            distancethresholdlower.Initialise(m_rangeSettings.DistanceThresholdLow);

            sgnratethresholdupper.Initialise(m_rangeSettings.RateThresholdHighMcps);
            sgnratethresholdlower.Initialise(m_rangeSettings.RateThresholdLowMcps);


            // Calling InitialiseControls a second time adds another subscription, and each edit
            // would then refresh and raise UserInputEvent twice.
            distancethresholdupper.UserInputEventHandler += userInputRefresh;
            distancethresholdlower.UserInputEventHandler += userInputRefresh;

            sgnratethresholdupper.UserInputEventHandler += userInputRefresh;
            sgnratethresholdlower.UserInputEventHandler += userInputRefresh;

            thresholdmodeselector.UserInputEventHandler += userInputRefresh;
            distancemodeselector.UserInputEventHandler += userInputRefresh;
            sgnratemodeselector.UserInputEventHandler += userInputRefresh;


            // Brings the enable flags in line with the initial settings before the first display.
            RefreshControls();
            RefreshSelectors();
        }

        #endregion Initialising Controls

        #region Routed Event Functionality

        public void start()
        {
        }

        public void stop()
        {
        }

        /// <summary>
        /// Notifies the two flags that depend on the connection and the ranging mode rather than on
        /// the threshold selectors.
        /// </summary>
        public void RefreshControls()
        {
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("ControlsVisible");
        }
        
        /// <summary>
        /// Makes the child controls re-read their settings first, then notifies the flags from the
        /// master gate down, followed by the border and tooltip values that depend on them.
        /// </summary>
        public void RefreshSelectors()
        {
            thresholdmodeselector.refresh();
            distancemodeselector.refresh();
            sgnratemodeselector.refresh();

            distancethresholdupper.refresh();
            distancethresholdlower.refresh();

            sgnratethresholdupper.refresh();
            sgnratethresholdlower.refresh();

            OnPropertyChanged("ThresholdsEnabled");
            OnPropertyChanged("RangeThresholdEnabled");
            OnPropertyChanged("SignalThresholdEnabled");

            OnPropertyChanged("UpperRangeThresholdEnabled");
            OnPropertyChanged("LowerRangeThresholdEnabled");
                
            OnPropertyChanged("UpperSignalThresholdEnabled");
            OnPropertyChanged("LowerSignalThresholdEnabled");

            OnPropertyChanged("BorderThick");

            OnPropertyChanged("ThreshModeSelectTooltip");
        }

        /// <summary>
        /// Each get returns a new delegate to SetOnline and the setter ignores its value, so a host
        /// can read the property and attach the handler to its own online event.
        /// </summary>
        public System.Windows.RoutedEventHandler OnlineHandler
        {
            get { return new RoutedEventHandler(SetOnline); }
            set { }
        }

        /// <summary>
        /// Both this property and RefreshHandler point at refresh, so value-changed and refresh
        /// events from the host are handled in the same way.
        /// </summary>
        public System.Windows.RoutedEventHandler ValueChangedHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }

        public System.Windows.RoutedEventHandler RefreshHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }


        
        /// <summary>
        /// Provide local definition of UserInputAction event as a Bubble event to
        /// ensure that user input events are picked up by 
        /// the main user interface within which this control is hosted. 
        /// </summary>
        public event RoutedEventHandler UserInputAction
        {
            // Handlers are stored by the routed event system under UserInputEvent, so they also
            // receive bubbled events raised by this control.
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        /// <summary>
        /// Changing a mode selector changes which limit inputs are enabled, so the flags are
        /// re-evaluated before the host is told about the edit.
        /// </summary>
        private void userInputRefresh(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshControls();
            RefreshSelectors();

            var valueChangedEventArgs = new System.Windows.RoutedEventArgs(UserInputEvent);

            this.RaiseEvent(valueChangedEventArgs);
        }

        /// <summary>
        /// Refresh event handles refresh from the main UI (after any online/offline event is handled)
        /// </summary>
        public void refresh(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshControls();
            RefreshSelectors();
        }

        /// <summary>
        /// Set the state of this component as being either ofline or online.
        /// </summary>
        public void SetOnline(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException unless the event carries BoolEventArgs, so only
            // events raised with that type can be routed to this handler.
            BoolEventArgs args = (BoolEventArgs)e;
            bool Online = args.Enabled;
            if (Online)
            {
                // Settings are fetched again only on going online; when going offline the previous
                // object is kept, so the flags can still be evaluated.
                m_rangeSettings = m_sensorSystem.rangeSettings();
            }
            // Passes the same online state on as this control's own OnlineEvent.
            var boolEventArgs = new BoolEventArgs(ThresholdCtrlsUserControl.OnlineEvent, Online);
            this.RaiseEvent(boolEventArgs);
        }
        
        public bool ApplicationOnline
        {
            get
            {
                bool online = false;
                // Simply the inverse of the sensor system's Offline flag.
                online = !m_sensorSystem.Offline;
                return online;
            }
            set { }
        }

        public bool ControlsVisible
        {
            // Visibility follows only the ranging mode, so the controls stay visible while offline
            // and are merely disabled through ThresholdsEnabled.
            get { return AutonomousMode; }
        }

        public bool AutonomousMode
        {
            get 
            { 
                // True for Autonomous and LowPowerAutonomous; for example, any other ranging mode
                // hides the controls through ControlsVisible.
                return (m_rangeSettings.RangingMode.getVal() == RangingMode.Autonomous) ||
                       (m_rangeSettings.RangingMode.getVal() == RangingMode.LowPowerAutonomous);
            }
        }

       #endregion Event Functionality

        /// <summary>
        /// This is the master gate for all limits. It requires the device to be online, the ranging
        /// mode to be Autonomous or LowPowerAutonomous, and a detection mode other than NoFilter.
        /// </summary>
        public bool ThresholdsEnabled
        {
            get
            { 
                // For example, if the device is online and in Autonomous mode but the detection
                // mode is NoFilter, this is false and every limit input below is disabled.
                return (ApplicationOnline &&
                        AutonomousMode && 
                       (!(m_rangeSettings.ThresholdDetectionMode.getVal()  == ThresholdDetectionMode.NoFilter)));
            }
            set { }
        }
        public bool RangeThresholdEnabled
        {
            get
            {
                // True for DistanceOnly, DistAndRate and DistThenRate. SignalOnly leaves the
                // distance limits disabled even when ThresholdsEnabled is true.
                return (ThresholdsEnabled &&
                       (
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.DistanceOnly) ||
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.DistAndRate) ||
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.DistThenRate)));
            }
            set { }
        }
        public bool SignalThresholdEnabled
        {
            get
            {
                // Mirrors RangeThresholdEnabled: SignalOnly, DistAndRate and DistThenRate enable
                // the rate limits, and DistanceOnly does not.
                return (ThresholdsEnabled &&
                       (
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.SignalOnly) ||
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.DistAndRate) ||
                        (m_rangeSettings.ThresholdDetectionMode.getVal() == ThresholdDetectionMode.DistThenRate)));
            }
            set { }
        }
        public bool UpperRangeThresholdEnabled
        {
            get
            {
                // Only CrossedLow disables the upper limit; for example, CrossedHigh enables the
                // upper limit and disables the lower one, and any other mode enables both.
                return (RangeThresholdEnabled && !(m_rangeSettings.DistanceThresholdMode.getVal() == ThresholdMode.CrossedLow));
            }
            set { }
        }
        public bool LowerRangeThresholdEnabled
        {
            get
            {
                return (RangeThresholdEnabled && !(m_rangeSettings.DistanceThresholdMode.getVal() == ThresholdMode.CrossedHigh));
            }
            set { }
        }
        public bool UpperSignalThresholdEnabled
        {
            get
            {
                // Uses the same rule as the distance limits, but reads RateThresholdMode.
                return (SignalThresholdEnabled && !(m_rangeSettings.RateThresholdMode.getVal() == ThresholdMode.CrossedLow));
            }
            set { }
        }
        public bool LowerSignalThresholdEnabled
        {
            get
            {
                return (SignalThresholdEnabled && !(m_rangeSettings.RateThresholdMode.getVal() == ThresholdMode.CrossedHigh));
            }
            set { }
        }

        public void setVerticalCtrls(bool verticalCtrls)
        {
            // Skips the grid changes when the requested layout is already applied.
            if (!(m_verticalCtrls == verticalCtrls))
            {
                m_verticalCtrls = verticalCtrls;

                if (m_verticalCtrls)
                {
                    //Vertical stack.
                    Grid.SetRow(distancethresholdupper, 1);
                    // Vertical layout: each upper input is in row 1 and each lower input in row 2,
                    // both in column 1.
                    Grid.SetRow(distancethresholdlower, 2);

                    Grid.SetColumn(distancethresholdupper, 1);
                    Grid.SetColumn(distancethresholdlower, 1);

                    Grid.SetRow(sgnratethresholdupper, 1);
                    Grid.SetRow(sgnratethresholdlower, 2);

                    Grid.SetColumn(sgnratethresholdupper, 1);
                    Grid.SetColumn(sgnratethresholdlower, 1);
                }
                else
                {
                    //Horizontal stack.
                    Grid.SetRow(distancethresholdupper, 1);
                    // Horizontal layout: all four inputs are in row 1, with the upper limits in
                    // column 0 and the lower limits in column 1.
                    Grid.SetRow(distancethresholdlower, 1);

                    Grid.SetColumn(distancethresholdupper, 0);
                    Grid.SetColumn(distancethresholdlower, 1);

                    Grid.SetRow(sgnratethresholdupper, 1);
                    Grid.SetRow(sgnratethresholdlower, 1);

                    Grid.SetColumn(sgnratethresholdupper, 0);
                    Grid.SetColumn(sgnratethresholdlower, 1);
                }
            }
        }

        public bool VerticalCtrls
        {
            get
            {
                // WPF can set the dependency property without going through this wrapper, so any
                // reaction to a change belongs in OnVerticalCtrlsChanged, not here.
                return (bool)GetValue(VerticalCtrlsProperty);
            }
            set
            {
                SetValue(VerticalCtrlsProperty, value);
            }
        }

        /// <summary>
        /// Shows a one-unit border while thresholds are active and none otherwise; RefreshSelectors
        /// notifies it together with the enable flags so both stay in step.
        /// </summary>
        public System.Windows.Thickness BorderThick 
        { 
            get
            {
                System.Windows.Thickness thickness;

                if (ThresholdsEnabled)
                {
                    thickness = new System.Windows.Thickness()
                    {
                        Bottom = 1.0,
                        Top = 1.0,
                        Left = 1.0,
                        Right = 1.0
                    };
                }
                else
                {
                   thickness = new System.Windows.Thickness()
                    {
                        Bottom = 0.0,
                        Top = 0.0,
                        Left = 0.0,
                        Right = 0.0
                    };
                }
                return thickness;
            }
            // Assigned values are discarded; the thickness is always computed from
            // ThresholdsEnabled.
            set{}
        }

        #endregion Routines
    }
}
