/*
 * Drives the About tab as a WPF control that is its own binding source: getters read device
 * identity and version strings from the shared SensorSystem, and the XAML bindings pull them.
 * Outside the designer, the constructor fetches the sensor system and the debug log, builds the
 * XAML, sets DataContext and raises change notifications. Loaded and refresh raise those
 * notifications again, so the bindings re-read the getters. The setters are empty, so values flow
 * only from the sensor to the view. The flash button raises a bubbling routed event for an
 * ancestor to handle, and the software help button opens a PDF manual.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GuiUtilities;
using Utilities;
using SensorModel;
using System.Diagnostics;

namespace EwokEVK
{
    public partial class AboutTabUserControl : UserControl, INotifyPropertyChanged {

        // Routed event
        public delegate void NextPrimeDelegate ();
        /// <summary>
        /// Raised by flashFw_Click and bubbled to ancestors, which subscribe through FlashFw or
        /// AddHandler; this control does no flashing itself.
        /// </summary>
        public static readonly RoutedEvent FlashFwEvent = EventManager.RegisterRoutedEvent ("FlashFwEvent", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (AboutTabUserControl));
        const string cEwokDescription = "<Ewok Description TBC>";

        //------------------------------------------------------------------------
        // IMPLEMENT CLASS INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips the raise when no binding has subscribed yet, for example before
        /// DataContext is set.
        /// </summary>
        private void OnPropertyChanged(string name) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        //Member variables
        SensorSystem m_sensorSystem;
        DebugLog m_debugLog;

        //------------------------------------------------------------------------
        public AboutTabUserControl() {
            // In the designer neither the sensor system nor the log is fetched and
            // InitializeComponent is not called, so m_sensorSystem stays null there.
            if (!GuiUtility.IsInDesignerMode) {
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utility.methodName());
                InitializeComponent();
                // Binding to the control itself makes the XAML paths resolve against the
                // properties below; refreshDisplay then prompts the bindings to read their first
                // values.
                this.DataContext = this;                // for data binding
                refreshDisplay();
            }
        }

        //------------------------------------------------------------------------
        // When control is loaded refresh display values
        public void loaded(object sender, RoutedEventArgs e) {
            // Runs on each Loaded, so a reloaded tab shows the sensor values current at that
            // moment rather than those read at construction.
            if (!GuiUtility.IsInDesignerMode) {
                refreshDisplay();
            }
        }

        //------------------------------------------------------------------------
        // Refresh display values
        private void refreshDisplay() {
            // Each string must match a property name exactly, or that binding is not refreshed;
            // Version is not in this list, so it is read only when its binding first evaluates.
            OnPropertyChanged("DeviceName");
            OnPropertyChanged("DeviceProductType");
            OnPropertyChanged("DeviceRev");
            OnPropertyChanged("ApiVersion");
            OnPropertyChanged("ApiBuild");
            OnPropertyChanged("FwVersion");
            OnPropertyChanged("Description");
            OnPropertyChanged("SwHelpVisible");
            OnPropertyChanged("HwHelpVisible");
            OnPropertyChanged("FwVersionVisible");
        }

        //------------------------------------------------------------------------
        // Get Description message
        public string Description {
            // Always returns Utility.cNullStr, whatever the device state.
            get {   string description = Utility.cNullStr;

                return description;
            }
        }

        //------------------------------------------------------------------------
        // Get Version Message
        public string Version {
            get { 
                String retStr = string.Empty;
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                if (version != null) {
                    retStr = version.ToString();
                }
                else {
                    retStr = "unavailable";
                }
                return retStr;
            }
            set { }
        }
        //------------------------------------------------------------------------
        // Get Device Name     
        public string DeviceName {
            get {
                string retVal = "";
                // In offline mode the name field carries instructions instead of a name; otherwise
                // the name comes from the static SensorId.DeviceName, not from
                // m_sensorSystem.sensorId() as in the getters below.
                if (m_sensorSystem.Offline) {
                    retVal = "OFFLINE MODE – no device is connected.\nFor normal operation please attach the device then restart this application.";
                }
                else {
                    retVal = SensorId.DeviceName;
                }
                return retVal;
            }
            set { }         
        }
        //------------------------------------------------------------------------
        // Get Device Product Type
        public string DeviceProductType {
            get {
                string retVal = "";
                // Reads through sensorId() on each get, so every refresh shows whatever the sensor
                // ID object currently holds.
                retVal = m_sensorSystem.sensorId().DeviceTypeStr;
                return retVal;
            }
            set { }
        }
        //------------------------------------------------------------------------
        // Get Device Revision
        public string DeviceRev {
            get {
                string retVal = "";
                retVal = m_sensorSystem.sensorId().DeviceRevStr;
                return retVal;
            }
            set { }
        }
        //------------------------------------------------------------------------
        // Get Api Version
        public string ApiVersion {
            get {
                string retVal = "";
                retVal = m_sensorSystem.sensorId().ApiVersionStr;
                return retVal;
            }
            set { }
        }
        /// <summary>
        /// Always shown, because FwVersionVisible returns true.
        /// </summary>
        public string FwVersion {
            get {
                string retVal = "";
                retVal = m_sensorSystem.sensorId().FwVersionStr;
                return retVal;
            }
            set { }
        }
        //------------------------------------------------------------------------
        // Handler for button SwHelp pressed
        private void swHelp_Click(object sender, RoutedEventArgs e) {
            // Only the Vl53l1x flag opens a manual; SwHelpVisible returns the same flag, so the
            // button is hidden whenever this would do nothing.
            if (m_sensorSystem.Vl53l1x) {
                string manualPath = Utility.installDir() + "\\Resources\\VL53L1X_GUI_UserManual Rev1.pdf";
                try {
                    // Starting a document path opens it in the shell's associated application; any
                    // exception, such as no PDF reader or a missing file, shows a message box
                    // naming the path.
                    Process.Start(manualPath);
                }
                catch {
                    MsgBox msgBox = new MsgBox("Help", "Ok", "Could not open user manual:" + manualPath + ".\r\n\r\nPlease ensure that you have a .pdf reader installed.", "Cancel");
                    msgBox.ShowDialog();
                }
            }
        }
        //------------------------------------------------------------------------
        // Handler for button HwHelp pressed
        private void hwHelp_Click(object sender, RoutedEventArgs e) {
        }
        //------------------------------------------------------------------------
        public RoutedEventHandler RefreshHandler { get { return new RoutedEventHandler (refresh); } set { } }
        /// <summary>
        /// RefreshHandler wraps this method in a new delegate on each get, so other elements can
        /// attach it to their events and force a re-read.
        /// </summary>
        public void refresh(object sender, RoutedEventArgs e) {
            refreshDisplay();
        }
        //------------------------------------------------------------------------
        public bool SwHelpVisible {
            get { return m_sensorSystem.Vl53l1x; } set { }
        }
        //------------------------------------------------------------------------
        public bool HwHelpVisible {
            // The hardware help button is always hidden.
            get { return false; } set { }
        }
        //------------------------------------------------------------------------
        public bool FwVersionVisible {
            get { return true; } set { }
        }
        //------------------------------------------------------------------------
        // FlashFw event
        public event RoutedEventHandler FlashFw {
            // Forwards subscriptions to WPF's routed-event store, so a FlashFw attribute in XAML
            // and a direct AddHandler call register the same way.
            add { AddHandler (FlashFwEvent, value); }
            remove { RemoveHandler (FlashFwEvent, value); }
        }
        private void flashFw_Click(object sender, RoutedEventArgs e) {
            try {
                // The args name FlashFwEvent, and RaiseEvent sets this control as the source
                // before bubbling up.
                RoutedEventArgs newEventArgs = new RoutedEventArgs (FlashFwEvent);
                RaiseEvent (newEventArgs);
            }
            catch (Exception exception) {
                // Handlers of a routed event run synchronously inside RaiseEvent, so an exception
                // thrown while flashing lands here and is shown with the device name in the title.
                Utility.commonErrorMsgBox (SensorId.DeviceName + " Failure", exception.Message);
            }
        }
    }
}
