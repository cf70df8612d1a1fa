/*
 * User control that edits two range-settings limits, one for signal and one for sigma, each with
 * an enable check box. At construction it fetches the sensor system and its range settings, then
 * binds both child limit controls and both check boxes to them. A change in either child refreshes
 * this control and is re-raised as the bubbling UserInputEvent carrying the child's name, so
 * parents can react through UserInputAction. ApplicationOnline is exposed for binding and reports
 * whether the sensor system is online.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using GuiUtilities;
using SensorModel;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for LimitChecksUserControl.xaml
    /// </summary>
    public partial class LimitChecksUserControl : UserControl, INotifyPropertyChanged
    {
        public delegate void NextPrimeDelegate();
        /// <summary>
        /// Registered with bubble routing, so it travels up the element tree to any ancestor that
        /// has subscribed.
        /// </summary>
        public static readonly RoutedEvent UserInputEvent =
            EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble,
             typeof(RoutedEventHandler), typeof(LimitChecksUserControl));

        /// <summary>
        /// CLR wrapper that lets the routed event be subscribed with += in code.
        /// </summary>
        public event RoutedEventHandler UserInputAction
        {
            add
            {
                AddHandler(UserInputEvent, value);
            }
            remove
            {
                RemoveHandler(UserInputEvent, value);
            }
        }

        private const string cStdErrMsg =
          "\nPlease re-connect the device and restart this application.";

        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings = null;
        private CheckBoxHelper m_sigmaCheckEnable;
        private CheckBoxHelper m_signalCheckEnable;

        private DebugLog m_debugLog;

        /// <summary>
        /// The order matters. The range settings must be fetched, and InitializeComponent must
        /// create the named child controls, before InitialiseControls uses them. DataContext is set
        /// to this so the XAML bindings resolve against properties such as ApplicationOnline.
        /// </summary>
        public LimitChecksUserControl()
        {
            try
            {
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utilities.Utility.methodName());

                m_rangeSettings = m_sensorSystem.rangeSettings();
                InitializeComponent();

                this.DataContext = this;
                InitialiseControls();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The check-box helpers are created before IsChecked is assigned, because changing
        /// IsChecked raises Checked or Unchecked, and those handlers call update on the helpers.
        /// </summary>
        public void InitialiseControls()
        {
            this.signallimit.Initialise(m_rangeSettings.SignalLimit);
            this.sigmalimit.Initialise(m_rangeSettings.SigmaLimit);
            signallimit.UserInputEventHandler += userInputAction;
            sigmalimit.UserInputEventHandler += userInputAction;
            m_sigmaCheckEnable =
              new CheckBoxHelper(this.sigmalimitcheckenable, m_rangeSettings.SigmaCheckEnable);
            m_signalCheckEnable =
              new CheckBoxHelper(this.signallimitcheckenable, m_rangeSettings.SignalCheckEnable);
            this.sigmalimitcheckenable.IsChecked = 
                         m_rangeSettings.SigmaCheckEnable.getVal();
            this.signallimitcheckenable.IsChecked =
                         m_rangeSettings.SignalCheckEnable.getVal();
        }

        /// <summary>
        /// An error during refresh is shown in a message box titled with the device name instead of
        /// being propagated.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                refresh();
            }
            catch (Exception ex)
            {
                Utilities.Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        /// <summary>
        /// The sender must be a UserControl; its Name is forwarded so listeners can tell which
        /// limit changed.
        /// </summary>
        private void userInputAction(Object sender, RoutedEventArgs e)
        {
            string senderName = ((UserControl)sender).Name;
            this.refresh();
            notifyUserInputEvent(senderName);  // propagate back up
        }

        private void notifyUserInputEvent()
        {
            RoutedEventArgs newEventArgs =
                        new RoutedEventArgs(LimitChecksUserControl.UserInputEvent);
            RaiseEvent(newEventArgs);
        }

        private void notifyUserInputEvent(string msg)
        {
            StringEventArgs newEventArgs =
                    new StringEventArgs(LimitChecksUserControl.UserInputEvent, msg);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Raises PropertyChanged for ApplicationOnline, asks both limit controls to refresh, and
        /// re-reads both check boxes from the settings. Setting IsChecked to the value it already
        /// has raises no Checked or Unchecked event.
        /// </summary>
        public void refresh()
        {
            OnPropertyChanged("ApplicationOnline");
            signallimit.refresh();
            sigmalimit.refresh();
            this.sigmalimitcheckenable.IsChecked = 
                                     m_rangeSettings.SigmaCheckEnable.getVal();
            this.signallimitcheckenable.IsChecked = 
                                     m_rangeSettings.SignalCheckEnable.getVal();
        }

        /// <summary>
        /// False when there is no sensor system; otherwise the inverse of its Offline flag. The
        /// setter does nothing, so the value is read-only in effect.
        /// </summary>
        public bool ApplicationOnline
        {
            get
            {
                bool online = false;
                if (m_sensorSystem != null)
                {
                    online = !m_sensorSystem.Offline;
                }
                return online;
            }

            set { }
        }

        //Event handler for fire on change for bound properties.  
        public event PropertyChangedEventHandler PropertyChanged;
        PropertyChangedEventArgs m_propertyChangedEvArgs =
                              new PropertyChangedEventArgs("");

        /// <summary>
        /// Builds fresh event args on each call and keeps the latest in the field; nothing is
        /// raised when no handler is attached.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
                PropertyChanged(this, m_propertyChangedEvArgs);
            }
        }

        #region Event Handlers

        /// <summary>
        /// These Checked and Unchecked handlers push the new state into the matching settings value
        /// through its helper.
        /// </summary>
        private void sigmaLimitCheck_Checked(object sender, RoutedEventArgs e)
        {
            m_sigmaCheckEnable.update(true);
        }

        private void sigmaLimitCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            m_sigmaCheckEnable.update(false);
        }

        private void signalLimitCheck_Checked(object sender, RoutedEventArgs e)
        {
            m_signalCheckEnable.update(true);
        }

        private void signalLimitCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            m_signalCheckEnable.update(false);
        }

        #endregion
    }
}
