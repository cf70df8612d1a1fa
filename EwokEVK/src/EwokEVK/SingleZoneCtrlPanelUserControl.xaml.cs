using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using static API.VL53L1_DeviceParameters;
using GuiUtilities;
using SensorModel;
using Utilities;

namespace EwokEVK
{
    /// <summary>
    /// Control panel of the ranging tabs: calibration status, threshold controls, limit checks,
    /// reflectance controls and, in developer mode, the tuning parameter. With MultiZone set it
    /// also shows the ROI mode and display mode selectors. The panel passes its calls on to these
    /// children, and each child's user input on as this panel's UserInputEvent: a StringEventArgs
    /// whose Msg is the child's name (e.g. "roiselect").
    /// </summary>
    public partial class SingleZoneCtrlPanelUserControl : UserControl
    {
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SingleZoneCtrlPanelUserControl));

        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings;
        private bool m_multiZone = false;

        public SingleZoneCtrlPanelUserControl()
        {
            m_sensorSystem = SensorSystem.GetSensorSystem();
            m_rangeSettings = m_sensorSystem.rangeSettings();

            InitializeComponent();

            roiselect.Initialise<RoiMode>(m_rangeSettings.RoiMode);
            displaymode.Initialise<Mode3Display>(m_rangeSettings.Opm3Display);

            roiselect.UserInputEventHandler += userInputAction;
            displaymode.UserInputEventHandler += userInputAction;
            thresholdctrls.UserInputAction += userInputAction;
            limitchecks.UserInputAction += userInputAction;
            reflectancectrls.UserInputAction += userInputAction;
            tuningparamctrls.UserInputAction += userInputAction;
        }

        /// <summary>
        /// Runs each time the hosting tab is shown. Errors are shown in a message box rather than
        /// allowed to escape the Loaded handler.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                refresh(sender, e);
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        public event RoutedEventHandler UserInputAction
        {
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        private void userInputAction(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new StringEventArgs(UserInputEvent, ((UserControl)sender).Name));
        }

        public RoutedEventHandler OnlineHandler
        {
            get { return new RoutedEventHandler(setOnline); }
        }

        public RoutedEventHandler RefreshHandler
        {
            get { return new RoutedEventHandler(refresh); }
        }

        /// <summary>
        /// Expects BoolEventArgs, as the children that take the online state do.
        /// </summary>
        public void setOnline(object sender, RoutedEventArgs e)
        {
            thresholdctrls.OnlineHandler(sender, e);
            reflectancectrls.OnlineHandler(sender, e);
            refresh(sender, e);
        }

        public void refresh(object sender, RoutedEventArgs e)
        {
            refreshDisplay();
            refreshSettings();
        }

        /// <summary>
        /// Shows the state of the three calibrations: green once done (AutoCal or ManualCal, as the
        /// model's SystemCalState counts them), red otherwise. In multi-zone use the offset is the
        /// multi-zone offset.
        /// </summary>
        public void refreshDisplay()
        {
            AutoCalibration autoCal = m_sensorSystem.AutoCal;
            calstatus.RefSpadStatusColor = calStatusBrush(autoCal.RefSpadCalState);
            calstatus.XTalkStatusColor = calStatusBrush(autoCal.XTalkCalState);
            calstatus.OffsetStatusColor = calStatusBrush(m_multiZone ? autoCal.MzOffsetCalState : autoCal.OffsetCalState);
        }

        private static SolidColorBrush calStatusBrush(AutoCalibration.CalState state)
        {
            bool calibrated = state == AutoCalibration.CalState.AutoCal || state == AutoCalibration.CalState.ManualCal;
            return calibrated ? GuiUtility.stGreenBrush() : GuiUtility.stRedBrush();
        }

        /// <summary>
        /// Re-reads every setting shown by the panel and its children.
        /// </summary>
        public void refreshSettings()
        {
            roiselect.refresh();
            displaymode.refresh();
            thresholdctrls.RefreshControls();
            thresholdctrls.RefreshSelectors();
            limitchecks.refresh();
            reflectancectrls.RefreshControls();
            tuningparamctrls.refresh();
        }

        public bool DeveloperMode
        {
            set { tuningparamctrls.ControlVisibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool MultiZone
        {
            set
            {
                m_multiZone = value;
                multizonectrls.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void start()
        {
            thresholdctrls.start();
            reflectancectrls.start();
            tuningparamctrls.start();
        }

        public void stop()
        {
            thresholdctrls.stop();
            reflectancectrls.stop();
            tuningparamctrls.stop();
        }

        public void resume()
        {
            tuningparamctrls.resume();
        }

        /// <summary>
        /// The panel keeps no ranging data, so there is nothing to clear.
        /// </summary>
        public void reset()
        {
        }

        public void displayData(ref List<RangeData> rangeData, float freq, float displayFreq, bool refreshDisplay)
        {
            tuningparamctrls.displayData(ref rangeData);
        }
    }
}
