/*
 * Presents calibration results and settings for a ranging sensor and lets the user change the
 * offset and crosstalk calibration distances, the ranging mode and two calibration flags. The
 * control reads the shared sensor system and its range and general settings, and binds itself as
 * its own DataContext, so the XAML binds to the string and bool properties here. Those getters
 * read calibration data on demand, which is why refresh() raises change notifications for them by
 * name. Edits in the child controls go to userInputAction, which re-reads everything and then
 * raises the bubbling UserInputEvent with the name of the edited control, so a parent can react.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using GuiUtilities;
using System.Linq;

namespace EwokEVK
{
    ///<summary>
    /// CalDataUserControl.xaml
    ///</summary>
    public partial class CalDataUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged; an empty name was the initial value of
        /// m_propertyChangedEvArgs, and each raise replaces it with one for the given property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Obtained from SensorSystem.GetSensorSystem() in the constructor; every calibration
        /// property below reads its AutoCal data through it.
        /// </summary>
        SensorModel.SensorSystem m_sensorSystem;
        SensorModel.RangeSettings m_rangeSettings;
        SensorModel.GeneralSettings m_generalSettings;
        /// <summary>
        /// Each helper links a XAML check box to a range setting; the Checked and Unchecked
        /// handlers write through it.
        /// </summary>
        GuiUtilities.CheckBoxHelper m_applyOffset;
        GuiUtilities.CheckBoxHelper m_overrideXTalkCal;

        Utilities.DebugLog m_debugLog;

        PropertyChangedEventArgs m_propertyChangedEvArgs = new PropertyChangedEventArgs("");

        public delegate void NextPrimeDelegate();
        List<int> m_offsetData = new List<int>();

        /// <summary>
        /// Defaults to true; the callback copies each new value onto IsEnabled, so setting Enabled
        /// in XAML or in code enables or disables the whole control.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(CalDataUserControl),
        new PropertyMetadata(true, new PropertyChangedCallback(OnEnabledChanged)));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }
        /// <summary>
        /// WPF calls this static callback for any instance; it casts to this type and hands the
        /// change to the instance overload.
        /// </summary>
        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalDataUserControl sender = d as CalDataUserControl;
            sender.OnEnabledChanged(e);
        }

        private void OnEnabledChanged(DependencyPropertyChangedEventArgs e)
        {
            bool newEnabledValue = (bool)e.NewValue;
            this.IsEnabled = newEnabledValue;
        }

        /// <summary>
        /// Defaults to Visible; the callback copies each new value onto the control's own
        /// Visibility.
        /// </summary>
        public static readonly DependencyProperty ControlVisibilityProperty = DependencyProperty.Register("ControlVisibility", typeof(Visibility), typeof(CalDataUserControl),
        new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnControlVisibilityChanged)));

        public Visibility ControlVisibility
        {
            get { return (Visibility)GetValue(ControlVisibilityProperty); }
            set { SetValue(ControlVisibilityProperty, value); }
        }
        private static void OnControlVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CalDataUserControl sender = d as CalDataUserControl;
            sender.OnControlVisibilityChanged(e);
        }
        private void OnControlVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            Visibility newVisibilityValue = (Visibility)e.NewValue;
            this.Visibility = newVisibilityValue;
        }

        // member function for raising the PropertyChanged event
        private void OnPropertyChanged(string name)
        {
            // With no subscribers nothing is raised, and the stored event args are left unchanged.
            if (PropertyChanged != null)
            {
                m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
                PropertyChanged(this, m_propertyChangedEvArgs);
            }
        }

        bool m_developerMode = false;

        /// <summary>
        /// Order matters: the sensor system and settings are fetched before InitializeComponent,
        /// and initialiseControls runs after it, because it uses named XAML elements that do not
        /// exist until InitializeComponent has built them.
        /// </summary>
        public CalDataUserControl()
        {
            try
            {
                m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
                m_debugLog = Utilities.DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utilities.Utility.methodName());

                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();

                //! Do not add code above this

                InitializeComponent();

                //! Do not add code below this line
                initialiseControls();

                // Fills m_offsetData with the 100 values 0 to 99.
                for (int i = 0; i < 100; ++i)
                    m_offsetData.Add(i);

                // Setting DataContext last means bindings resolve against this control only once
                // its fields and child controls are ready.
                DataContext = this;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Feeds the current range settings into the child controls and subscribes to their edits;
        /// it is called once, from the constructor.
        /// </summary>
        private void initialiseControls()
        {
            // these don't work from property bindings after a called to SensoSystem.Init() happens!!!
            rangeoffsetcaldist.Initialise(m_rangeSettings.OffsetCalHeight);
            xtalkcaldist.Initialise(m_rangeSettings.XTalkCalHeight);
            // For a VL53L1X sensor, the six flags mark the first three entries false and the next
            // three true, and the ranging mode control is given them along with the setting; other
            // sensors get no flag list.
            if (m_sensorSystem.Vl53l1x)
            {
                List<bool> validModes = new List<bool>();
                validModes.Add(false);
                validModes.Add(false);
                validModes.Add(false);
                validModes.Add(true);
                validModes.Add(true);
                validModes.Add(true);
                rangingmode.Initialise<API.VL53L1_SERIAL_COMMS_DLL.RangingMode>(m_rangeSettings.RangingMode, validModes);
            }
            else
            {
                rangingmode.Initialise<API.VL53L1_SERIAL_COMMS_DLL.RangingMode>(m_rangeSettings.RangingMode);
            }

            // All three child controls share one handler, which refreshes this control and
            // forwards the sender's Name.
            rangeoffsetcaldist.UserInputEventHandler += new RoutedEventHandler(userInputAction);
            xtalkcaldist.UserInputEventHandler += new RoutedEventHandler(userInputAction);

            rangingmode.UserInputEventHandler += new RoutedEventHandler(userInputAction);

            // The helpers are created after the check boxes exist, taking the checkbox elements
            // and their matching range settings.
            m_applyOffset = new CheckBoxHelper(applyoffset, m_rangeSettings.ApplyOffsetCorrection);
            m_overrideXTalkCal = new CheckBoxHelper(overridextalkcal, m_rangeSettings.XTalkCalOverride);
        }

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent(
            "UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalDataUserControl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler UserInputEventHandler
        {
            // Handlers attach to the routed event, so any ancestor can also listen for
            // UserInputEvent as it bubbles up.
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        // This method raises the UserInputEvent event
        void userInputAction(object sender, RoutedEventArgs e)
        {
            // The sender is cast to UserControl to read its Name; a sender of another type would
            // throw here.
            string name = ((UserControl)sender).Name;
            // Refreshing before raising the event means listeners see bindings that already
            // reflect the edit.
            refresh();
            notifyUserInputEvent(name);
        }

        void notifyUserInputEvent(string msg)
        {
            // Wraps the message in a StringEventArgs tied to UserInputEvent, so handlers receive
            // the name of the control that changed.
            StringEventArgs newEventArgs = new StringEventArgs(CalDataUserControl.UserInputEvent, msg);
            RaiseEvent(newEventArgs);
        }

        public void start()
        {
        }

        public void stop()
        {
            // stop() only calls clearData(); start() and resume() do nothing.
            clearData();
        }

        public void resume()
        {
        }

        public void loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the sensor system is not queried, so notifications and refresh are
            // skipped.
            if (!GuiUtility.IsInDesignerMode)
            {
                OnPropertyChanged("ApplicationOnline");
                OnPropertyChanged("MultiZoneRanging");
                OnPropertyChanged("SingleZoneRanging");
                OnPropertyChanged("DeveloperMode");
                OnPropertyChanged("CalXTalkReady");

                refresh();
            }
        }

        public void displayData()
        {
            try
            {
                refresh();
            }
            catch (Exception e)
            {
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + e.Message);
            }
        }

        /// <summary>
        /// Raises a change for every bound property so each binding re-reads its getter, then
        /// resyncs the child controls and the two check boxes from the range settings.
        /// </summary>
        public void refresh()
        {

            OnPropertyChanged("VL53L1X");
            OnPropertyChanged("NotVL53L1X");
            OnPropertyChanged("VL53L1XOffset");
            OnPropertyChanged("InnerOffset");
            OnPropertyChanged("OuterOffset");
            OnPropertyChanged("NumberOfRefSpads");
            OnPropertyChanged("RefSpadCalStatus");
            OnPropertyChanged("VL53L1XXTalkCalStatus");
            OnPropertyChanged("VL53L1XOffsetCalStatus");
            OnPropertyChanged("RefSpadLocation");
            OnPropertyChanged("VL53L1XXTalkVal");
            OnPropertyChanged("XTalkPlaneOffset");
            OnPropertyChanged("XTalkXPlaneGradient");
            OnPropertyChanged("XTalkYPlaneGradient");
            OnPropertyChanged("XTalkShapeBinData");
            OnPropertyChanged("RefSpadEnables");
            OnPropertyChanged("DeveloperMode");
            OnPropertyChanged("CalXTalkReady");
            OnPropertyChanged("ModeControlVisible");
            OnPropertyChanged("DisplayAdditionalXTalkData");
            OnPropertyChanged("RunButtonVisible");

            rangeoffsetcaldist.refresh();
            rangingmode.refresh();
            applyoffset.IsChecked = m_rangeSettings.ApplyOffsetCorrection.getVal();
            overridextalkcal.IsChecked = m_rangeSettings.XTalkCalOverride.getVal();

            // When the ranging mode is LowPowerAutonomous, the crosstalk panel moves to column 2
            // at 0.5* and the offset panel to column 1 at 0.4*; otherwise the widths and columns
            // swap. This needs at least three column definitions in caldatagrid.
            if (SigmaDeltaCal) // just a lot of hassle to adjust column sizes!
            {
                caldatagrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(0.4, GridUnitType.Star);
                caldatagrid.ColumnDefinitions.ElementAt(2).Width = new GridLength(0.5, GridUnitType.Star);
                Grid.SetColumn(xtalkpanel, 2);
                Grid.SetColumn(offsetpanel, 1);
            }
            else
            {
                caldatagrid.ColumnDefinitions.ElementAt(1).Width = new GridLength(0.5, GridUnitType.Star);
                caldatagrid.ColumnDefinitions.ElementAt(2).Width = new GridLength(0.4, GridUnitType.Star);
                Grid.SetColumn(xtalkpanel, 1);
                Grid.SetColumn(offsetpanel, 2);
            }
        }

        private void clearData()
        {
            try
            {
            }
            catch (Exception e)
            {
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + e.Message);
            }
        }

        /// <summary>
        /// False when there is no sensor system; otherwise the inverse of its Offline flag. The
        /// setter discards its value, and the same holds for every empty setter below.
        /// </summary>
        public bool ApplicationOnline
        {
            get
            {
                bool ret = false;
                if (m_sensorSystem != null)
                {
                    ret = (!m_sensorSystem.Offline);
                }
                return ret;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the same text as InnerOffset.
        /// </summary>
        public string VL53L1XOffset
        {
            get
            {
                return InnerOffset;
            }
            set
            {
            }
        }

        public string InnerOffset
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.InnerOffset.ToString();
            }
            set
            {
            }
        }

        public string OuterOffset
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.OuterOffset.ToString();
            }
            set
            {
            }
        }

        public string VL53L1XOffsetCalStatus
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.OffsetCalStatus.ToString();
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the same text as XTalkPlaneOffset.
        /// </summary>
        public string VL53L1XXTalkVal
        {
            get
            {
                return XTalkPlaneOffset;
            }
            set
            {
            }
        }

        public string VL53L1XXTalkCalStatus
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.XTalkCalStatus.ToString();
            }
            set
            {
            }
        }


        public string XTalkPlaneOffset
        {
            get
            {
                // Formatted to two decimals with the current culture, so for example 12.345 shows
                // as "12.35" (or "12,35" where a comma is the decimal separator).
                return m_sensorSystem.AutoCal.Data.XTalkPlaneOffset_kcps.ToString("0.00");
            }
            set
            {
            }
        }

        public string XTalkXPlaneGradient
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.XTalkXPlaneGradient_kcps.ToString("0.00");
            }
            set
            {
            }
        }

        public string XTalkYPlaneGradient
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.XTalkYPlaneGradient_kcps.ToString("0.00");
            }
            set
            {
            }
        }

        /// <summary>
        /// The text comes ready-formatted from the calibration data object.
        /// </summary>
        public string XTalkShapeBinData
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.getXTalkShapeBinDataStr();
            }
            set
            {
            }
        }

        public string RefSpadEnables
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.getRefSpadEnablesStr();
            }
            set
            {
            }
        }

        public string NumberOfRefSpads
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.RefSpadEnableCount.ToString();
            }
            set
            {
            }
        }

        public string RefSpadCalStatus
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.RefSpadCalStatus.ToString();
            }
            set
            {
            }
        }

        public string RefSpadLocation
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.RefSpadLocation.ToString();
            }
            set
            {
            }
        }

        /// <summary>
        /// Always the inverse of MultiZoneRanging, so exactly one of the two is true.
        /// </summary>
        public bool SingleZoneRanging
        {
            get
            {
                return (!MultiZoneRanging);
            }
        }

        public bool MultiZoneRanging
        {
            get
            {
                return (m_rangeSettings.RangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone);
            }
        }

        /// <summary>
        /// True only when the ranging mode is LowPowerAutonomous; it decides the column layout in
        /// refresh().
        /// </summary>
        public bool SigmaDeltaCal
        {
            get
            {
                return (m_rangeSettings.RangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous);
            }
        }

        public bool NotSigmaDeltaCal
        {
            get
            {
                return !SigmaDeltaCal;
            }
        }

        /// <summary>
        /// The getter reads the flag from general settings. The setter stores the value in
        /// m_developerMode and notifies DeveloperMode and DisplayAdditionalXTalkData, which depends
        /// on it.
        /// </summary>
        public bool DeveloperMode
        {
            get
            {
                return m_generalSettings.DeveloperMode.getVal();
            }
            set
            {
                m_developerMode = value;
                OnPropertyChanged("DeveloperMode");
                OnPropertyChanged("DisplayAdditionalXTalkData");
            }
        }

        public bool DisplayAdditionalXTalkData
        {
            get
            {
                // True only in developer mode on a sensor that is not a VL53L1X.
                return (DeveloperMode && NotVL53L1X);
            }
            set
            {
            }
        }

        public bool CalXTalkReady
        {
            get
            {
                // True when the overall calibration state is NoCalibration, RefSpadCalibrated or
                // XTalkCalibrated; any other state gives false.
                bool ret = ((m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.NoCalibration) || (m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.RefSpadCalibrated) || (m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.XTalkCalibrated));
                return ret;
            }
            set
            {
            }
        }

        public bool OneClickCal
        {
            get
            {
                // Requires the sensor system's one-click option and a sensor that is not a
                // VL53L1X.
                return (m_sensorSystem.OneClickRefXTalkCal && !VL53L1X);
            }
        }

        /// <summary>
        /// These two handlers only store the flag and raise no UserInputEvent, unlike the override
        /// handlers below.
        /// </summary>
        private void applyOffset_Checked(object sender, RoutedEventArgs e)
        {
            //save applyOffset to RangeSettings object!
            m_applyOffset.update(true);
        }

        private void applyOffset_Unchecked(object sender, RoutedEventArgs e)
        {
            //save applyOffset to RangeSettings object!
            m_applyOffset.update(false);
        }

        private void overrideXTalkCal_Checked(object sender, RoutedEventArgs e)
        {
            // The event message is the checkbox element name, matching the names userInputAction
            // forwards for the other controls.
            m_overrideXTalkCal.update(true);
            notifyUserInputEvent("overridextalkcal");
        }

        private void overrideXTalkCal_Unchecked(object sender, RoutedEventArgs e)
        {
            m_overrideXTalkCal.update(false);
            notifyUserInputEvent("overridextalkcal");
        }

        public bool ModeControlVisible
        {
            get
            {
                // The mode control is hidden for a VL53L1X sensor.
                return (!m_sensorSystem.Vl53l1x);
            }
        }

        public bool VL53L1X
        {
            get
            {
                return m_sensorSystem.Vl53l1x;
            }
            set
            {
            }
        }

        public bool NotVL53L1X
        {
            get
            {
                return !VL53L1X;
            }
            set
            {
            }
        }

        public bool RunButtonVisible
        {
            get
            {
                // Visible only for sensors that are not a VL53L1X.
                return NotVL53L1X;
            }
        }
    }
}
